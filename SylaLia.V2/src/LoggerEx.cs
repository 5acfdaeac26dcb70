/*
 * Adds Serilog helpers as extension methods. Some derive loggers that carry extra properties: a
 * tag, a Sentry flag, an optimization flag or build info. Others write debug traces and error or
 * fatal entries stamped with the caller's file, member and line, or log each element of an
 * observable. Each context method returns a new logger, so calls chain, as Fatal does with WithTag
 * and then WithAppContextInfo.
 */
using Serilog;
using Serilog.Core.Enrichers;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Common;
using Fody;

namespace SylaLia.V2
{
    [ConfigureAwait(false)]
    public static class LoggerEx
    {
        /// <summary>
        /// Tags the global Log.Logger with the Name from GetTypeEx for the instance plus a colon,
        /// so a Name of Foo gives the tag "Foo:".
        /// </summary>
        public static ILogger Logger<T>(this T instance) => Log.Logger.WithTag(instance);

        public static ILogger WithSentry(this ILogger logger) => logger.ForContext("SentryEvent", true);

        public static ILogger Optimization(this ILogger logger) => logger.ForContext("Optimization", "On");

        public static ILogger WithTag(this ILogger logger, string tag) => logger.ForContext("Tag", tag);

        public static ILogger WithTag(this ILogger logger, object tag) => logger.WithTag(tag.GetTypeEx().Name + ":");

        public static ILogger WithAppContextInfo(this ILogger logger, bool updateContext = false, System.Collections.Generic.Dictionary<string, string> info = null)
        {
            // A null info falls back to BuildInfo.GetDictionary(). A null or empty dictionary adds
            // no properties; otherwise each key/value pair becomes its own property.
            info = info ?? BuildInfo.GetDictionary();
            logger = info != null && info.Any() ? logger.ForContext(info.Select(a => new PropertyEnricher(a.Key, a.Value))) : logger;

            // When updateContext is true, the same info is also added as one multi-line
            // ContextInfo text property.
            return !updateContext ? logger : logger.ForContext("ContextInfo", Environment.NewLine + info.ToText() + Environment.NewLine);
        }

        public static void Trace(this ILogger logger, 
            string message = null,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string fileName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Caller attributes fill these in at the call site. Empty values become "Unknown", and
            // the path is cut to its file name, so /src/Pages/Home.cs gives Home.cs.
            memberName = string.IsNullOrEmpty(memberName) ? "Unknown" : memberName;
            fileName = string.IsNullOrEmpty(fileName) ? "Unknown" : Path.GetFileName(fileName);
            if (string.IsNullOrEmpty(message))
            {
                logger.Debug("Tracing from: {FileName}->{MemberName}:{LineNumber}", fileName, memberName, lineNumber);
                return;
            }
            logger.Debug("Tracing from: {FileName}->{MemberName}:{LineNumber} - - - > {Message}", fileName, memberName, lineNumber, message);
        }

        /// <summary>
        /// Attaches the exception and also renders its stack trace into the message text, next to
        /// the caller's file, member and line.
        /// </summary>
        public static void Error(this ILogger logger, Exception exception,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string fileName = "",
            [CallerLineNumber] int lineNumber = 0) =>
            logger.Error(exception, "Error logged in {FileName}->{MemberName}:{LineNumber} \n\r {StackTrace}",
                        string.IsNullOrEmpty(fileName) ? "Unknown" : Path.GetFileName(fileName),
                        memberName.IsNullOrEmpty() ? "Unknown" : memberName,
                        lineNumber,
                        exception.StackTrace);

        public static void Fatal(this ILogger logger, Exception exception,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string fileName = "",
            [CallerLineNumber] int lineNumber = 0) =>
            logger.WithTag("Unhandled Exception").WithAppContextInfo().Fatal(exception, "{Message}  {FileName}->{MemberName}:{LineNumber} \n\r {StackTrace}", exception.Message,
                string.IsNullOrEmpty(fileName) ? "Unknown" : Path.GetFileName(fileName),
                memberName.IsNullOrEmpty() ? "Unknown" : memberName,
                lineNumber,
                exception.StackTrace);

        /// <summary>
        /// A blank tag uses the untagged Log.Logger. Log.Logger is read here once, when the
        /// pipeline is built.
        /// </summary>
        public static IObservable<T> LogDebug<T>(this IObservable<T> observable, Func<T, string> messageFactory, string tag = null) => observable.LogDebug((string.IsNullOrWhiteSpace(tag) ? Log.Logger : Log.Logger.WithTag(tag)), messageFactory);

        /// <summary>
        /// Do calls messageFactory for every element and passes the sequence through unchanged. A
        /// null logger is replaced by the Log.Logger current at that element. Errors and completion
        /// are not logged.
        /// </summary>
        public static IObservable<T> LogDebug<T>(this IObservable<T> observable, ILogger logger, Func<T, string> messageFactory) => observable.Do(x => (logger ?? Log.Logger).Debug(messageFactory(x)));

        public static IObservable<T> LogInformation<T>(this IObservable<T> observable, Func<T, string> messageFactory, string tag = null) => observable.LogInformation((string.IsNullOrWhiteSpace(tag) ? Log.Logger : Log.Logger.WithTag(tag)), messageFactory);

        public static IObservable<T> LogInformation<T>(this IObservable<T> observable, ILogger logger, Func<T, string> messageFactory) => observable.Do(x => (logger ?? Log.Logger).Information(messageFactory(x)));
    }
}
