/*
 * Records which one-time migration steps have already run, as a set of MigrationFlag values
 * serialized under "flags". PerformIfUnaware runs a step only when its flag is absent and adds the
 * flag after success. Each addition pushes a Unit through the subject, so a subscriber can save
 * the whole set.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json.Serialization;
using Campus.Common.SharedHelpers;
using Campus.Common.SharedHelpers.Extensions;
using Serilog;

namespace SylaLia.V2.Services
{
    public class MigrationFlags : IObservable<Unit>
    {
        private readonly Subject<Unit> changedSubject = new Subject<Unit>();

        private HashSet<MigrationFlag> performedFlags;

        [JsonPropertyName("flags")]
        public ICollection<MigrationFlag> Flags
        {
            get => performedFlags;
            // An empty collection leaves the set null, so the getter then returns null instead of
            // an empty collection; otherwise the values are copied into a new HashSet, which drops
            // duplicates.
            set => performedFlags = value.IsNullOrEmpty() ? null : new HashSet<MigrationFlag>(value);
        }

        public void PerformIfUnaware(MigrationFlag       flag,
                                     Action              migrateAction)
        {
            if (!IsUnaware(flag))
            {
                Log.Logger.Information("Migration action for {0} flag already performed, chill there", flag);
                return;
            }

            try
            {
                migrateAction();

                // Reached only if the action returns normally; when it throws, the flag stays
                // unmarked and the step runs again on the next call.
                MarkCompleted(flag);
            }
            catch (Exception ex)
            {
                Log.Logger.Fatal(ex, "Exception caught while performing migration action for {0} flag!", flag);
            }
        }

        public bool IsUnaware(MigrationFlag flag)
        {
            return performedFlags.IsNullOrEmpty() || !performedFlags.Contains(flag);
        }

        private void MarkCompleted(MigrationFlag flag)
        {
            performedFlags
            ??= new HashSet<MigrationFlag>();

            performedFlags.Add(flag);

            changedSubject.OnNext(Unit.Default);

            Log.Logger.Information("Migration action for {0} flag performed", flag);
        }

        // A hot version of observable! Changes won't be piped into new Subscribers
        // Use this to autosave changes
        public IDisposable Subscribe(IObserver<Unit> observer)
        {
            return changedSubject.Subscribe(observer);
        }
    }
}
