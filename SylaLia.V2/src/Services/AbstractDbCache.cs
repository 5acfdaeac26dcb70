/*
 * Gives subclasses one lazily opened SQLite connection to a cache database for T, holding a table
 * named after T. The first read of AsyncConnection, or a subscription to ForceInitObservable,
 * builds the file path and deletes older files for T. It then opens the connection and creates the
 * table if it is missing, and only after that emits the single InitObservable signal and completes
 * it. Subclasses await AsyncConnection for queries and wrap SQLite calls in AttemptAndRetry to
 * ride out transient SQLite errors.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Polly;
using Serilog;
using SQLite;
using Xamarin.Essentials;

namespace SylaLia.V2.Services
{
    public abstract class AbstractDbCache<T> where T : new()
    {
        /// <summary>
        /// A ReplaySubject lets subscribers that arrive after initialization still receive the one
        /// signal and the completion.
        /// </summary>
        private readonly ISubject<Unit> initSubject = new ReplaySubject<Unit>();
        /// <summary>
        /// With ExecutionAndPublication, concurrent first callers share one Task, so the database
        /// setup runs only once per instance.
        /// </summary>
        private readonly Lazy<Task<SQLiteAsyncConnection>> asyncConnection;
        private const string defaultEnding = "def";
        private const string dbExtension = "db";
        protected readonly ILogger Logger;
        protected string TableName;

        protected Task<SQLiteAsyncConnection> AsyncConnection =>
            asyncConnection.Value;
        /// <summary>
        /// Subscribing here never starts initialization; it only reports it once something reads
        /// AsyncConnection or ForceInitObservable.
        /// </summary>
        public IObservable<Unit> InitObservable => initSubject.AsObservable();
        /// <summary>
        /// Each subscription awaits the shared lazy task, which starts the setup on first use, and
        /// emits one Unit when the connection is ready.
        /// </summary>
        public IObservable<Unit> ForceInitObservable => Observable
            .FromAsync(() => asyncConnection.Value)
            .Select(_ => Unit.Default);

        protected AbstractDbCache()
        {
            Logger                 = LoggerEx.Logger(this);
            TableName = typeof(T).Name;
            // Task.Run moves the file and connection work off the caller's thread; if
            // CreateConnectionAsync throws, the task faults and initSubject never emits.
            asyncConnection        = new Lazy<Task<SQLiteAsyncConnection>>(() => Task.Run(async () =>
            {
                var c = await CreateConnectionAsync();
                initSubject.OnNext(Unit.Default);
                initSubject.OnCompleted();
                return c;
            }), LazyThreadSafetyMode.ExecutionAndPublication);
        }

        private static string CreateDatabasePath()
        {
            var package       = AppInfo.PackageName;
            // The dots are stripped from the version, so for T named Foo and version "1.2.3" the
            // file is "Foo_123.db".
            var version       = !string.IsNullOrEmpty(AppInfo.VersionString)
                ? AppInfo.VersionString.Replace(".", string.Empty)
                : defaultEnding;
            var fileName      = typeof(T).Name + "_" + version + "." + dbExtension;
            string folder;
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // On iOS the per-package folder sits under an "Application Support" directory
                // inside app data, and that directory is created first.
                var temp = Path.Combine(FileSystem.AppDataDirectory, "Application Support");
                if (!Directory.Exists(temp)) Directory.CreateDirectory(temp);
                folder = Path.Combine(temp, package);
            }
            else
            {
                folder = Path.Combine(FileSystem.AppDataDirectory, package);
            }
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            // Runs before the path is returned, so files for other versions are deleted before the
            // current file is opened.
            CleanUp(folder, fileName);
            return Path.Combine(folder, fileName);
        }

        private static void CleanUp(string path, string fileToKeep)
        {
            var localDbFileMask = typeof(T).Name + "_*." + dbExtension;
            var databaseFiles = Directory
                .EnumerateFiles(path, localDbFileMask, SearchOption.TopDirectoryOnly)
                .Where(x => !x.EndsWith(fileToKeep))
                .ToArray();
            foreach (var filename in databaseFiles)
            {
                File.Delete(filename);
            }

            if (databaseFiles.Any())
            {
                Log.Logger.Information("Removed cache db's: {Filenames}", string.Join(',', databaseFiles.Select(Path.GetFileName)));
            }
        }

        /// <summary>
        /// An existing table means the file was set up earlier, so the method returns at once;
        /// write-ahead logging is enabled and the table is created only for a fresh database.
        /// </summary>
        private static async Task<SQLiteAsyncConnection> CreateConnectionAsync()
        {
            var databasePath = CreateDatabasePath();
            var connection = new SQLiteAsyncConnection(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
            var tableInfo = await connection.GetTableInfoAsync(typeof(T).Name).ConfigureAwait(false);
            if (tableInfo.NotNullAndAny())
            {
                return connection;
            }
            await connection.EnableWriteAheadLoggingAsync().ConfigureAwait(false);
            await connection.CreateTableAsync<T>().ConfigureAwait(false);
            Log.Logger.Information("Db was created for {TypeName} cache: {DbFileName}", typeof(T).Name, Path.GetFileName(databasePath));

            return connection;
        }

        /// <summary>
        /// Only SQLiteException triggers a retry, up to numRetries times after the first try,
        /// waiting 2^n ms before retry n: 2, 4 … 1024 ms for the default 10, about 2 s in all; the
        /// last failure propagates.
        /// </summary>
        protected static Task<TIt> AttemptAndRetry<TIt>(Func<Task<TIt>> action, int numRetries = 10) {
            static TimeSpan PollyRetryAttempt(int attemptNumber) => TimeSpan.FromMilliseconds(Math.Pow(2, attemptNumber));

            return Policy
                .Handle<SQLiteException>()
                .WaitAndRetryAsync(numRetries, PollyRetryAttempt)
                .ExecuteAsync(action);
        }
    }
}
