// Stand-in for Sentry's SDK (SentrySdk, Scope, User, SentryXamarin): the scope (user, contexts) and the reports and
// breadcrumbs that the Serilog sink hands in are kept in memory; each report is printed. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sentry
{
    public class User
    {
        public string Id { get; set; }

        public string Email { get; set; }
    }

    public class Scope
    {
        public User User { get; set; }

        public Dictionary<string, object> Contexts { get; } = new Dictionary<string, object>();

        internal Scope Copy()
        {
            var copy = new Scope
            {
                User = User == null ? null : new User { Id = User.Id, Email = User.Email },
            };
            foreach (var context in Contexts)
            {
                copy.Contexts[context.Key] = context.Value;
            }

            return copy;
        }
    }

    /// <summary>One crash report: a log event at or above the sink's event level, with the scope it was made in.</summary>
    public class SentryReport
    {
        internal SentryReport(DateTimeOffset timestamp, string level, string message, Exception exception, Scope scope,
            IReadOnlyList<SentryBreadcrumb> breadcrumbs)
        {
            Timestamp = timestamp;
            Level = level;
            Message = message;
            Exception = exception;
            Scope = scope;
            Breadcrumbs = breadcrumbs;
        }

        public DateTimeOffset Timestamp { get; }
        public string Level { get; }
        public string Message { get; }
        public Exception Exception { get; }
        public Scope Scope { get; }
        public IReadOnlyList<SentryBreadcrumb> Breadcrumbs { get; }
    }

    /// <summary>A lesser log event kept as the trail before the next report.</summary>
    public class SentryBreadcrumb
    {
        internal SentryBreadcrumb(DateTimeOffset timestamp, string level, string message)
        {
            Timestamp = timestamp;
            Level = level;
            Message = message;
        }

        public DateTimeOffset Timestamp { get; }
        public string Level { get; }
        public string Message { get; }
    }

    public static class SentrySdk
    {
        private const int MaxBreadcrumbs = 100;
        private static readonly object Sync = new object();
        private static readonly Scope CurrentScope = new Scope();
        private static readonly List<SentryReport> reports = new List<SentryReport>();
        private static readonly Queue<SentryBreadcrumb> breadcrumbs = new Queue<SentryBreadcrumb>();

        public static bool IsEnabled { get; private set; }

        public static string Dsn { get; private set; }

        /// <summary>Where reports are printed; standard error unless set.</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Error;

        public static IReadOnlyList<SentryReport> Reports
        {
            get
            {
                lock (Sync)
                {
                    return reports.ToList();
                }
            }
        }

        public static void ConfigureScope(Action<Scope> configure)
        {
            lock (Sync)
            {
                configure?.Invoke(CurrentScope);
            }
        }

        internal static void Init(string dsn)
        {
            if (string.IsNullOrWhiteSpace(dsn) || !Uri.TryCreate(dsn, UriKind.Absolute, out _))
            {
                throw new ArgumentException("The Sentry DSN is not a URL", nameof(dsn));
            }

            Dsn = dsn;
            IsEnabled = true;
        }

        internal static void AddBreadcrumb(DateTimeOffset timestamp, string level, string message)
        {
            if (!IsEnabled)
            {
                return;
            }

            lock (Sync)
            {
                breadcrumbs.Enqueue(new SentryBreadcrumb(timestamp, level, message));
                while (breadcrumbs.Count > MaxBreadcrumbs)
                {
                    breadcrumbs.Dequeue();
                }
            }
        }

        internal static void CaptureEvent(DateTimeOffset timestamp, string level, string message, Exception exception)
        {
            if (!IsEnabled)
            {
                return;
            }

            SentryReport report;
            lock (Sync)
            {
                report = new SentryReport(timestamp, level, message, exception, CurrentScope.Copy(), breadcrumbs.ToList());
                // Each report takes the trail and empties it here, unlike Sentry, whose scope
                // keeps its breadcrumbs across events, so a second report in a row carries none of
                // the breadcrumbs the first one had.
                breadcrumbs.Clear();
                reports.Add(report);
            }

            var output = Output ?? Console.Error;
            lock (output)
            {
                output.WriteLine($"[sentry] {level}: {message}{(exception == null ? "" : " | " + exception.GetType().Name + ": " + exception.Message)} (user {report.Scope.User?.Id ?? "-"})");
                output.Flush();
            }
        }
    }

    public class SentryXamarinOptions
    {
        public string Dsn { get; set; }

        public bool XamarinFormsIntegration { get; internal set; }
    }

    public static class SentryXamarin
    {
        public static void Init(Action<SentryXamarinOptions> configure)
        {
            var options = new SentryXamarinOptions();
            configure?.Invoke(options);
            SentrySdk.Init(options.Dsn);
        }
    }

    public static class SentryXamarinFormsOptionsExtensions
    {
        /// <summary>On the phone this adds Forms' navigation as breadcrumbs; here it is only noted.</summary>
        public static void AddXamarinFormsIntegration(this SentryXamarinOptions options)
        {
            options.XamarinFormsIntegration = true;
        }
    }
}
