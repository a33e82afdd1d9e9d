using System;
using System.Net;
using Client.IssueArea.Client;
using Client.IssueArea.Models;
using RestSharp;
using Serilog;

namespace Example
{
    /// <summary>
    /// Sets an order number and text on a device, then reads its status back:
    /// dotnet run --project example -- ADDRESS ORDER TEXT
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PlatformClient client = new PlatformClient(new LoggerConfiguration().WriteTo.Console().CreateLogger());
            IPAddress address = IPAddress.Parse(args[0]);
            RestResponse set = client.SetInfo(address, new PlatformParam { OrderNumber = args[1], Text = args[2] });
            RestResponse<PlatformResponse> info = client.GetInfo(address);
            if (set.ErrorException != null || info.ErrorException != null)
            {
                Console.WriteLine("Error: " + (set.ErrorMessage ?? info.ErrorMessage));
                return;
            }

            Console.WriteLine("State: " + info.Data.State + ", last activation: " + info.Data.LastActivation
                + ", order number: " + info.Data.OrderNumber + ", text: " + info.Data.Text);
        }
    }
}
