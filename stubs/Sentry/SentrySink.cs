// Stand-in for Sentry.Serilog: the Serilog sink (WriteTo.Sentry) that turns log events into Sentry breadcrumbs and
// reports, by the levels in its options.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    public class SentrySerilogOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;

        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;

        /// <summary>False: the SDK is set up elsewhere (SentryXamarin.Init); the sink only feeds it.</summary>
        public bool InitializeSdk { get; set; } = true;

        /// <summary>The SDK's own diagnostics; this stand-in has none to print.</summary>
        public bool Debug { get; set; }
    }

    internal sealed class SentrySink : ILogEventSink
    {
        private readonly SentrySerilogOptions options;

        internal SentrySink(SentrySerilogOptions options)
        {
            this.options = options;
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var level = logEvent.Level.ToString();
            if (logEvent.Level >= options.MinimumEventLevel)
            {
                SentrySdk.CaptureEvent(logEvent.Timestamp, level, message, logEvent.Exception);
            }
            else if (logEvent.Level >= options.MinimumBreadcrumbLevel)
            {
                SentrySdk.AddBreadcrumb(logEvent.Timestamp, level, message);
            }
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configure)
        {
            var options = new SentrySerilogOptions();
            configure?.Invoke(options);
            return loggerConfiguration.Sink(new SentrySink(options), LevelAlias.Minimum);
        }
    }
}
