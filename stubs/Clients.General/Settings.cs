// Stand-in for the maker's shared client library Clients.General: the members this project calls.
using System;
using System.Diagnostics;
using Clients.General.Enums;
using RestSharp;

namespace Clients.General.Settings
{
    /// <summary>
    /// How one call is logged.
    /// </summary>
    public class LoggingSettings
    {
        public Func<LoggingArgs, LoggingSettings, string> GetLogStringFunc { get; set; }

        public HandlingType ExceptionHandling { get; set; }

        public LoggingType LoggingFormat { get; set; }
    }

    /// <summary>
    /// What a log line is built from.
    /// </summary>
    public class LoggingArgs
    {
        public RestClient RestClient { get; set; }

        public RestRequest RestRequest { get; set; }

        public RestResponse RestResponse { get; set; }

        public Stopwatch StopWatch { get; set; }

        public string Content { get; set; }

        public string Body { get; set; }
    }
}
