// Stand-in for the maker's shared client library Clients.General: the members this project calls.
using System;
using System.Diagnostics;
using System.Linq;
using Clients.General.Enums;
using Clients.General.Settings;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;

namespace Clients.General.Extensions
{
    /// <summary>
    /// Runs a request and writes one log event per try.
    /// </summary>
    public static class RestClientExtensions
    {
        /// <summary>
        /// Runs the request once through RestSharp's Execute.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger, LoggingSettings settings)
        {
            return Run(client, request, logger, settings, () => client.Execute<T>(request));
        }

        /// <summary>
        /// Tries up to attempts times while no answer comes back; never throws.
        /// </summary>
        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger logger, int attempts, LoggingSettings settings = null)
        {
            try
            {
                RestResponse response = null;
                for (int i = 0; i < attempts && response?.ResponseStatus != ResponseStatus.Completed; i++)
                {
                    response = Run(client, request, logger, settings ?? new LoggingSettings(), () => client.Execute(request));
                }

                return response;
            }
            catch (Exception ex)
            {
                return new RestResponse { ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        private static TResponse Run<TResponse>(RestClient client, RestRequest request, ILogger logger, LoggingSettings settings, Func<TResponse> call)
            where TResponse : RestResponse
        {
            Stopwatch stopWatch = Stopwatch.StartNew();
            TResponse response = call();
            stopWatch.Stop();
            BodyParameter body = request.Parameters.OfType<BodyParameter>().FirstOrDefault();
            LoggingArgs args = new LoggingArgs
            {
                RestClient = client,
                RestRequest = request,
                RestResponse = response,
                StopWatch = stopWatch,
                Content = response.Content,
                Body = body == null ? null : new JsonNetSerializer().Serialize(body)
            };
            string line = settings.LoggingFormat == LoggingType.Formatted && settings.GetLogStringFunc != null
                ? settings.GetLogStringFunc(args, settings)
                : $"{request.Method} {client.BuildUri(request)} {(int)response.StatusCode} {response.Content}";
            if (settings.ExceptionHandling == HandlingType.Full && response.ErrorException != null)
            {
                logger.Error(response.ErrorException, "{Line:l}", line);
            }
            else
            {
                logger.Information("{Line:l}", line);
            }

            return response;
        }
    }
}
