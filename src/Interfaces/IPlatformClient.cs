/*
 * Contract for reading and writing a device's info endpoint, addressed by IP address.
 */
using System.Net;
using Client.IssueArea.Models;
using RestSharp;

namespace Client.IssueArea.Interfaces
{
    public interface IPlatformClient
    {
        RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging = true);

        RestResponse SetInfo(IPAddress ipAddress, PlatformParam info);
    }
}
