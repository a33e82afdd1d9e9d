/*
 * Exercises PlatformClient against an in-process DeviceServer and captures the client's log events
 * by acting as the Serilog sink. xUnit builds a new instance for each fact, so each test has its
 * own device, on its own loopback address, and its own event list. The constructor starts the
 * device and Dispose stops it. Assertions check both the parsed response and the rendered log
 * lines, so they depend on the exact line formats the client produces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Client.IssueArea.Client;
using Client.IssueArea.Enums;
using Client.IssueArea.Models;
using Device;
using RestSharp;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Client.IssueArea.Tests
{
    public class PlatformClientTests : ILogEventSink, IDisposable
    {
        // Each instance gets a device of its own on the next loopback address.
        private static int _lastHost = 1;
        private readonly IPAddress _address = IPAddress.Parse("127.0.0." + ++_lastHost);
        private readonly DeviceServer _device;
        private readonly List<LogEvent> _events = new List<LogEvent>();
        private readonly PlatformClient _client;

        static PlatformClientTests()
        {
            // The client blocks pool threads that the in-process device's listener needs, and the first
            // calls JIT RestSharp and Json.NET: either can outlast the client's 500 ms limit.
            ThreadPool.SetMinThreads(8, 8);
            // Disposing the warm-up stops its device again, so only the JIT and thread-pool
            // effects carry over to the tests.
            using (PlatformClientTests warmUp = new PlatformClientTests())
            {
                warmUp._client.SetInfo(warmUp._address, new PlatformParam());
                warmUp._client.GetInfo(warmUp._address);
            }
        }

        public PlatformClientTests()
        {
            _device = new DeviceServer(_address.ToString());
            _device.Start();
            // With this instance as the sink, every event the client logs lands in _events in the
            // order it was written.
            _client = new PlatformClient(new LoggerConfiguration().WriteTo.Sink(this).CreateLogger());
        }

        public void Emit(LogEvent logEvent)
        {
            _events.Add(logEvent);
        }

        public void Dispose()
        {
            // Closing the listener ends the device's serving thread and releases its address
            // prefix.
            _device.Stop();
        }

        private List<string> Lines()
        {
            // The message template renders the line literally, so each entry is exactly the line
            // text.
            return _events.Select(e => e.RenderMessage()).ToList();
        }

        [Fact]
        public void GetInfoReadsStatusAndLogsTheCustomLine()
        {
            PlatformResponse info = _client.GetInfo(_address).Data;

            Assert.Equal(PlatformState.Deactivated, info.State);
            // A fresh device stamps its start time in whole seconds, so the value can lie up to a
            // second before the call; the one-minute window also leaves room for a slow start.
            Assert.InRange(info.LastActivation, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Equal("", info.OrderNumber);
            Assert.Matches(@"^\[GET\] \[127\.0\.0\.\d+\] /api/v1/info OK \(200\) \d+ ms Content: \{""state"":""Deactivated""", Assert.Single(Lines()));
        }

        [Fact]
        public void GetInfoWithPlainLoggingReadsTheSameStatus()
        {
            Assert.Equal(PlatformState.Deactivated, _client.GetInfo(_address, false).Data.State);
            // Passing false selects the plain line of method, full URI, status code and content,
            // so the JSON body follows right after "200 ".
            Assert.StartsWith($"Get http://{_address}/api/v1/info 200 {{", Assert.Single(Lines()));
        }

        [Fact]
        public void SetInfoStoresOrderNumberAndTextAndLogsTheBody()
        {
            // The device drops fractions of a second. An activation at 10:00:05.900 reads back as
            // 10:00:05, which is earlier than a bound taken at 10:00:05.500. Subtracting one
            // second covers this.
            DateTime before = DateTime.Now.AddSeconds(-1);
            RestResponse set = _client.SetInfo(_address, new PlatformParam { OrderNumber = "42", Text = "Gate 3" });
            PlatformResponse info = _client.GetInfo(_address).Data;

            Assert.Equal(HttpStatusCode.OK, set.StatusCode);
            Assert.Equal(PlatformState.Activated, info.State);
            Assert.Equal("42", info.OrderNumber);
            Assert.Equal("Gate 3", info.Text);
            Assert.InRange(info.LastActivation, before, DateTime.Now);
            // GetInfo logs after SetInfo, so the POST line is found by its prefix. The logged body
            // is the serialized PlatformParam with the device's snake_case names.
            Assert.Matches(@"^\[POST\] \[127\.0\.0\.\d+\] /api/v1/info OK \(200\) \d+ ms Body: \{""order_number"":""42"",""text"":""Gate 3""\}$", Lines().Last(l => l.StartsWith("[POST]")));
        }

        [Fact]
        public void UnreachableDeviceGivesErrorResponsesWithoutThrowing()
        {
            IPAddress nobody = IPAddress.Parse("127.0.0.9");
            RestResponse set = _client.SetInfo(nobody, new PlatformParam { OrderNumber = "1", Text = "x" });
            RestResponse<PlatformResponse> info = _client.GetInfo(nobody, false);

            Assert.NotNull(set.ErrorException);
            Assert.NotNull(set.ErrorMessage);
            Assert.NotNull(info.ErrorMessage);
            // The first five events are expected to be SetInfo's tries, each with no status code
            // and still carrying the request body. The sixth belongs to GetInfo and is logged as
            // an error with the same exception object its response holds.
            Assert.All(Lines().Take(5), l => Assert.Matches(@"^\[POST\] .* \(0\) \d+ ms Body: ", l));
            Assert.Equal(LogEventLevel.Error, _events[5].Level);
            Assert.Same(info.ErrorException, _events[5].Exception);
        }
    }
}
