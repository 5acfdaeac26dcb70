using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Common;
using SylaLia.V2.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Filters;
using Sentry;
using Sentry.Serilog;
using Xamarin.Essentials;

namespace SylaLia.V2.Services
{
    public static class LogService
    {
        public const string TagKey = "Tag";
        public const string TagDefault = "Common Info:";
        public const string TagFatal = "Unhandled Exception";

        public const string SentryTag = "SentryEvent";
        private static LoggingLevelSwitch LevelSwitch { get; } = new LoggingLevelSwitch(LogEventLevel.Information);

        public static bool IsEnabled
        {
            get => LevelSwitch.MinimumLevel <= LogEventLevel.Information;
            set => LevelSwitch.MinimumLevel = value ? LogEventLevel.Information : LogEventLevel.Error;
        }

        private const string LogTemplate = "[{Timestamp:HH:mm:ss.fff} mem:{MemoryUsage} {Level:u3}] {Tag} {Message:lj} <{ThreadId}><{ThreadName}>{NewLine}{Exception}" +
#if DEBUG
        "{ContextInfo}";
#else
                                           "";
#endif

        public static LoggerConfiguration Configure(Func<LoggerConfiguration,  LoggerConfiguration> nativePart)
        {
            string logsFilePath = Path.Combine(Constants.Paths.LogsFolder, ".log");

            // Explicitly init SentryXamarin to define options for native integrations
            SentryXamarin.Init(o =>
            {
                o.Dsn = "https://examplepublickey@sentry.example/1";
                o.AddXamarinFormsIntegration();
            });

            var globalConfig = new LoggerConfiguration()
                .Enrich.WithThreadId()
                .Enrich.WithThreadName()

                .WriteTo.Logger(config => 
                    config
                        .MinimumLevel.Error()
                        .WriteTo.Sentry(o =>
                                        {
                                            o.MinimumBreadcrumbLevel = LogEventLevel.Information;
                                            o.MinimumEventLevel = LogEventLevel.Error;
                                            o.InitializeSdk = false;
#if DEBUG
                                            o.Debug = true;
#endif
                                        })
                )

                .WriteTo.Logger(config => 
                    config
                        .MinimumLevel.Verbose()
                        .Filter.ByIncludingOnly(Matching.WithProperty(SentryTag))
                        .WriteTo.Sentry(o =>
                                        {
                                            o.MinimumBreadcrumbLevel = LogEventLevel.Verbose;
                                            o.MinimumEventLevel = LogEventLevel.Verbose;
                                            o.InitializeSdk = false;
                                        })
                 )

                .MinimumLevel.ControlledBy(LevelSwitch)
                .WriteTo.Async(sink => sink.File(logsFilePath,
                                                 outputTemplate: LogTemplate,
                                                 restrictedToMinimumLevel: LogEventLevel.Verbose,
                                                 shared: false,
                                                 retainedFileCountLimit: 4,
                                                 fileSizeLimitBytes: 50 * Megabyte,

                                                 // Has no effect
                                                 hooks: new LogFileLifecycleHooks(SetLogAttachment),

                                                 rollingInterval: RollingInterval.Day,
                                                 rollOnFileSizeLimit: false),
                               10000, blockWhenFull: false
                              )
                .Apply(nativePart)
                .Enrich.WithProperty(TagKey, TagDefault, destructureObjects: false);

            AppDomain.CurrentDomain.UnhandledException += (sender, args) => UnhandledExceptionRaiser(sender, args.ExceptionObject as Exception);
            TaskScheduler.UnobservedTaskException += (sender, args) => UnhandledExceptionRaiser(sender, args.Exception);
            

            return globalConfig;
        }

        private const int Megabyte = 1048576;

        public const string ZipExtension = ".logs.zip";

        public static async Task<string> ZipLogFolder()
        {
            string appPath = Constants.Paths.PackageFolder;
            string logFolder = Constants.Paths.LogsFolder;

            string sourcePath = logFolder;
            string targetPath = Path.Combine(appPath, $"{DateTime.Now:dd-MM-yyyy_HHmmss}{ZipExtension}");

            return await Task.Run(() => {
                try
                {
                    //remove duplicates (will be)
                    var zips = Directory.EnumerateFiles(appPath, $"*{ZipExtension}").ToArray();
                    foreach (var zip in zips)
                    {
                        if (File.Exists(zip))
                        {
                            File.Delete(zip);
                        }
                    }

                    System.IO.Compression.ZipFile.CreateFromDirectory(sourcePath, targetPath);
                    return targetPath;
                }
                catch (Exception ex)
                {
                    Log.Logger.Error(ex);
                    return null;
                }
            });
        }

        public static void SetUser(Campus.API.V2.RestClient.DTOs.User user = null)
        {
            SentrySdk.ConfigureScope(scope =>
                                     {
                                         scope.User = new Sentry.User
                                                        {
                                                            Id    = user?.Id.ToString(),
                                                            Email = user?.Email
                                                        };
                                     });
        }

        public static void SetAppContext()
        {
            var appData = BuildInfo.GetDictionary();
            SentrySdk.ConfigureScope(scope =>
                                     {
                                         scope.Contexts["BuildInfo"] = appData;
                                     });

            Log.Logger
               .WithAppContextInfo(updateContext: false, appData)
               .Information("{Application} started", nameof(SylaLia));
        }

        public static async Task ShareZipLog()
        {
            try
            {
                Log.Logger.WithSentry().Information("Sharing zipped log file");
                string zipFile = await ZipLogFolder();

                Log.Logger.Information("Zipped log file created: {ZippedLogFile}", zipFile);

                if (zipFile.IsNullOrEmpty())
                {
                    return;
                }

                await Share.RequestAsync(new ShareFileRequest(new ShareFile(zipFile)));
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex);
            }
        }

        private static void SetLogAttachment(string path)
        {
            SentrySdk.ConfigureScope(scope =>
                                     {
                                     });
        }

        private static T Apply<T>(this T builder,
                                  Func<T, T> builderFunc)
        {
            return builderFunc(builder);
        }

        private static void UnhandledExceptionRaiser(object sender,
                                                     Exception ex)
        {
            Log.Logger.Fatal(ex);
        }
    }
}
