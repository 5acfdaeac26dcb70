/*
 * Abstract view-model for one schedule event. It copies a ScheduleEventData into reactive
 * properties, can then fill missing teacher and subject names asynchronously from lookup caches,
 * and maps the event type to a widget kind. The cache overload of ValidateWith reads TeacherId and
 * SubjectId, which the data overload sets, so calling it first only looks up ids assigned some
 * other way. Refreshing, time-state updates and period arithmetic are left to subclasses.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace SylaLia.V2.ViewModels
{
    public abstract class ScheduleItemVm : BaseItemVm, IScheduleTimeItem, IDisposable, IVmFor<ScheduleEventData>,
                                           IWidgetItem, IVisitUpdatableItem
    {
        /// <summary>
        /// The new modifier hides the base member, so code holding a BaseItemVm reference reads the
        /// base property, not this instance.
        /// </summary>
        public new ScheduleTimeExtraInfo TimeInfo { get; set; } = new ScheduleTimeExtraInfo();

        [Reactive] public TimeSpan Duration { get; protected set; }
        [Reactive] public TimeSpan ParticipateInterval { get; private set; }
        [Reactive] public DateTimeOffset StartTime { get; protected set; }
        [Reactive] public DateTimeOffset EndTime { get; protected set; }
        
        public Guid SubjectId { get; set; }
        public Guid TeacherId { get; set; }

        public string Name { get; set; }
        public string Details { get; set; }

        [Reactive] public string TeacherName { get; set; }
        [Reactive] public string SubjectName { get; set; }
        [Reactive] public string Location { get; set; }

        public ScheduleType Type { get; private set; }
        public WidgetType WidgetType
        {
            get
            {
                // Only lessons, homework and tests get a widget. Any unknown event type maps to
                // Ignore.
                return Type.ScheduleEventType switch
                       {
                               ScheduleEventType.Lesson => WidgetType.Lesson,
                               ScheduleEventType.Homework => WidgetType.Homework,
                               ScheduleEventType.Test => WidgetType.Test,
                               _ => WidgetType.Ignore
                       };
            }
        }

        [Reactive] public bool IsVisited { get; set; }
        
        [Reactive] public ScheduleTimeState TimeState { get; set; }
        public SchedulePollingPeriod TimePollingPeriod { get; set; }
        
        /// <summary>
        /// Throws before assigning anything, so input that IsDefault rejects leaves the item
        /// unchanged.
        /// </summary>
        public void ValidateWith(ScheduleEventData data)
        {
            if (data.IsDefault())
            {
                throw new ArgumentException("ScheduleItemVm ScheduleEventData is default");
            }
            
            Id = data.Id;
            TeacherId = data.TeacherId;
            Name = data.Name;
            Details = data.Details;
            Type = data.Type;

            // The compound assignment keeps a name already resolved, for example by the cache
            // lookup, and fills it from the event only while it is still null.
            SubjectName ??= data.Subject?.Name;
            // The nested subject's id wins over the flat SubjectId; with Subject null the flat
            // value is used.
            SubjectId = data.Subject?.Id ?? data.SubjectId;
            // A missing location becomes "-", and a present one always overwrites the previous
            // value.
            Location = data.Location ?? "-";
            
            Logger.Debug("EventData time info: ScheduledAt {0}, EndTime {1}, Duration {2}, ParticipateInterval {3}",
                         data.ScheduledAt.ToString(), data.EndTime.ToString(),
                         data.Duration?.ToString(), data.ParticipateInterval?.ToString());
            StartTime = data.ScheduledAt;
            EndTime = data.EndTime;
            // Missing durations become TimeSpan.Zero, so subclasses never see a null interval.
            Duration = data.Duration ?? TimeSpan.Zero;
            ParticipateInterval = data.ParticipateInterval ?? TimeSpan.Zero;
        }

        public void ValidateWith(ICachedItemsProvider<Guid, TeacherParticipantData> teachersCache,
                                 ICachedItemsProvider<Guid, SubjectData> subjectsCache)
        {
            // A lookup starts only when the name is unknown, the id is non-default and a cache is
            // given; the name is assigned when the task completes, and a null cache result leaves
            // it null.
            if (TeacherName == null && !TeacherId.IsDefaultStruct() && !teachersCache.IsDefault())
            {
                Observable.FromAsync(() => teachersCache.GetByKeyAsync(TeacherId))
                          .Select(x => x?.GetFullName())
                          .Subscribe(x => TeacherName = x);
            }

            // Same pattern as the teacher lookup, using the subject's Name.
            if (SubjectName == null && !SubjectId.IsDefaultStruct() && !subjectsCache.IsDefault())
            {
                Observable.FromAsync(() => subjectsCache.GetByKeyAsync(SubjectId))
                          .Select(x => x?.Name)
                          .Subscribe(x => SubjectName = x);
            }
        }

        public override string ToString()
        {
            return $"{Type.Common}: Id={Id}, Name={Name})";
        }

        // Overrides
        public abstract IObservable<Unit> Refresh { get; }

        public abstract void UpdateTimeState(DateTimeOffset now);
        
        public abstract TimeSpan GetPassedPeriodFromStart(DateTimeOffset now);

        public abstract TimeSpan TimePeriodToEnd { get; }
        
        /// <summary>
        /// Empty here so subclasses that hold subscriptions or timers can override it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
