/*
 * Wraps a device's HTTP info endpoint. GetInfo sends a GET to /api/v1/info and deserializes the
 * reply into PlatformResponse, while SetInfo posts a PlatformParam as JSON to the same path. Each
 * call builds its own RestClient for the device's address on port 80, with a 500 ms timeout, and
 * disposes it when the call ends. Both methods share one logger and one LoggingSettings whose
 * formatter is GetLogString. Both turn thrown exceptions into error responses instead of
 * rethrowing them.
 */
using System;
using System.Net;
using System.Text;
using Client.IssueArea.Enums;
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using Clients.General.Enums;
using Clients.General.Extensions;
using Clients.General.Settings;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Client.IssueArea.Client
{
    public class PlatformClient : IPlatformClient
    {
        /// <summary>
        /// The same path serves both reading (GET) and writing (POST).
        /// </summary>
        private const string UriInfo = "/api/v1/info";
        private readonly ILogger _logger;
        private readonly LoggingSettings _settings;

        public PlatformClient(ILogger logger)
        {
            _logger = logger;
            // This is a process-wide static, so it also affects other ServicePointManager
            // connections in the process, and it is set again on every construction.
            ServicePointManager.UseNagleAlgorithm = false;
            // Shared by every extended-logging call, so all of them log in GetLogString's one-line
            // format.
            _settings = new LoggingSettings()
            {
                GetLogStringFunc = GetLogString
            };
        }

        /// <summary>
        /// Builds one line with the upper-case method, host, path, status name and numeric code,
        /// and elapsed ms. It appends the response content for GET and the request body for any
        /// other method, e.g. "[GET] [host] /api/v1/info OK (200) 12 ms Content: ...".
        /// </summary>
        private string GetLogString(LoggingArgs args, LoggingSettings settings)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("[{0}] [{1}] {2} {3} ({4}) {5} ms", Enum.GetName(typeof(Method), args.RestRequest.Method).ToUpper(), args.RestClient.Options.BaseUrl.Host, args.RestClient.BuildUri(args.RestRequest).AbsolutePath, Enum.GetName(typeof(HttpStatusCode), args.RestResponse.StatusCode), ((int)args.RestResponse.StatusCode).ToString(), args.StopWatch.ElapsedMilliseconds.ToString("0.###"));
            if (args.RestRequest.Method == Method.Get)
            {
                stringBuilder.AppendFormat(" Content: {0}", args.Content);
            }
            else
            {
                stringBuilder.AppendFormat(" Body: {0}", args.Body);
            }

            return stringBuilder.ToString();
        }

        public RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging = true)
        {
            RestClientOptions restClientOptions =
                new RestClientOptions();
            // Plain http on port 80, with the host taken from the IP address's string form.
            restClientOptions.BaseUrl = new UriBuilder("http", ipAddress.ToString(), 80).Uri;
            restClientOptions.MaxTimeout = 500;
            using (RestClient restClient = new RestClient(restClientOptions))
            {
                restClient.UseNewtonsoftJson();
                try
                {
                    var restRequest = new RestRequest()
                    {
                        Resource = PlatformClient.UriInfo,
                        Method = Method.Get
                    };
                    // With extendedLogging off, fresh per-call settings (full exception handling,
                    // unformatted output) replace the shared GetLogString formatter.
                    return !extendedLogging
                        ? restClient.Execute<PlatformResponse>(restRequest, this._logger,
                            new LoggingSettings()
                            {
                                ExceptionHandling = HandlingType.Full,
                                LoggingFormat = LoggingType.Unformatted
                            })
                        : restClient.Execute<PlatformResponse>(restRequest, this._logger, this._settings);
                }
                catch (Exception ex)
                {
                    // Callers detect failure through ErrorException and ErrorMessage rather than
                    // by catching.
                    return new RestResponse<PlatformResponse> { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }

        public RestResponse SetInfo(IPAddress ipAddress, PlatformParam info)
        {
            RestClientOptions restClientOptions =
                new RestClientOptions();
            restClientOptions.BaseUrl = new UriBuilder("http", ipAddress.ToString(), 80).Uri;
            restClientOptions.MaxTimeout = 500;
            using (RestClient restClient = new RestClient(restClientOptions))
            {
                restClient.UseNewtonsoftJson();
                try
                {
                    var restRequest = new RestRequest()
                    {
                        Resource = PlatformClient.UriInfo,
                        Method = Method.Post
                    }.AddJsonBody(info);
                    // Unlike GetInfo, the POST goes through SafeExecute and always uses the shared
                    // settings.
                    return restClient.SafeExecute(restRequest, this._logger, 5,
                        settings: this._settings);
                }
                catch (Exception ex)
                {
                    return new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }
    }
}
