/*
 * Three caches fill keyed, database-backed item stores from REST calls, and the remaining
 * declarations are the app's shared contracts. Each cache passes its database cache and API
 * handler to the CachedItemsProvider base and overrides the GetItems hook. Inside GetItems, the
 * API call goes through the base class's RequestAsync helper. A null response passes through as
 * null, and a non-null sequence is collected into an array. Everything after the caches is enums
 * for app, attachment, upload, tracker and schedule states, plus interfaces for schedule items,
 * repositories, navigation, preferences, tokens, dialogs and local files.
 */
namespace SylaLia.V2.Cache
{
  /// <summary>
  /// Organization cache keyed by Guid. It is tagged with the IAvailableRoleResource marker, while
  /// the subject and teacher caches carry IRoleResource and IClearableResource. The marker
  /// interfaces below declare no members, so these tags add no obligations beyond the base class.
  /// </summary>
  public class OrganizationsCache : SylaLia.V2.Services.ItemsCache.CachedItemsProvider<System.Guid, Campus.API.V2.RestClient.DTOs.Organization>, SylaLia.V2.Services.IAvailableRoleResource
  {
    /// <summary>
    /// API client used only by GetItems to fetch every organization. The database cache and handler
    /// live in the base class.
    /// </summary>
    private readonly Campus.API.V2.RestClient.Services.IOrganizationService apiService;

    /// <summary>
    /// The first two arguments go straight to the base constructor, and only the organization
    /// service is kept here.
    /// </summary>
    public OrganizationsCache(SylaLia.V2.Services.ItemsCache.IDbCache<System.Guid, Campus.API.V2.RestClient.DTOs.Organization> dbCache, SylaLia.V2.Services.IApiHandlerService apiHandlerService, Campus.API.V2.RestClient.Services.IOrganizationService apiService)
      : base(dbCache, apiHandlerService)
    {
      this.apiService = apiService;
    }

    /// <summary>
    /// Gets the full organization list in one request. A null result from RequestAsync comes back
    /// as null rather than an empty array, so callers can tell a null response apart from an empty
    /// list.
    /// </summary>
    protected override async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.Organization>> GetItems()
    {
      // The generic argument is pinned to IEnumerable<Organization>, so RequestAsync unwraps the
      // service's task to that sequence type.
      var organizations = await RequestAsync<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.Organization>>(() => apiService.GetOrganizations());
      // Collects the sequence into an array once, so later reads of the result don't re-enumerate
      // the API's sequence. The second argument is passed as null.
      return organizations == null
        ? null
        : Campus.Common.SharedHelpers.Extensions.IEnumerableEx.VerifyAndCollectToArray(organizations, null);
    }
  }
  /// <summary>
  /// Subject cache keyed by Guid. Its item type matches the subjectsCache parameter that
  /// IScheduleTimeItem.ValidateWith expects.
  /// </summary>
  public class SubjectsCache : SylaLia.V2.Services.ItemsCache.CachedItemsProvider<System.Guid, Campus.API.V2.RestClient.DTOs.SubjectData>, SylaLia.V2.Services.IRoleResource, Campus.Common.SharedHelpers.Models.IClearableResource
  {
    /// <summary>
    /// Subject API client, read only by GetItems.
    /// </summary>
    private readonly Campus.API.V2.RestClient.Services.ISubjectService apiService;

    /// <summary>
    /// Same shape as the organization cache: database cache and handler go to the base, and the
    /// service is stored.
    /// </summary>
    public SubjectsCache(SylaLia.V2.Services.ItemsCache.IDbCache<System.Guid, Campus.API.V2.RestClient.DTOs.SubjectData> dbCache, SylaLia.V2.Services.IApiHandlerService apiHandlerService, Campus.API.V2.RestClient.Services.ISubjectService apiService)
      : base(dbCache, apiHandlerService)
    {
      this.apiService = apiService;
    }

    /// <summary>
    /// Loads all subjects through RequestAsync. A null response gives null, and otherwise the
    /// result is an array.
    /// </summary>
    protected override async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.SubjectData>> GetItems()
    {
      // ListSubjects is called with a null argument on every load. The async lambda awaits the
      // service task before RequestAsync receives the result.
      var subjects = await RequestAsync<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.SubjectData>>(async () => await apiService.ListSubjects(null));
      // Null-checks before collecting, just as the organization cache does, so a null response is
      // never handed to VerifyAndCollectToArray.
      return subjects == null
        ? null
        : Campus.Common.SharedHelpers.Extensions.IEnumerableEx.VerifyAndCollectToArray(subjects, null);
    }
  }
  /// <summary>
  /// Teacher cache keyed by Guid. Its item type matches the teachersCache parameter of
  /// IScheduleTimeItem.ValidateWith.
  /// </summary>
  public class TeachersCache : SylaLia.V2.Services.ItemsCache.CachedItemsProvider<System.Guid, Campus.API.V2.RestClient.DTOs.TeacherParticipantData>, SylaLia.V2.Services.IRoleResource, Campus.Common.SharedHelpers.Models.IClearableResource
  {
    /// <summary>
    /// Users API client, used only to fetch teachers.
    /// </summary>
    private readonly Campus.API.V2.RestClient.Services.IUsersService apiService;

    /// <summary>
    /// Unlike the other two caches, the service comes before the API handler here. Positional
    /// construction must follow this order, even though the base receives the same pair.
    /// </summary>
    public TeachersCache(SylaLia.V2.Services.ItemsCache.IDbCache<System.Guid, Campus.API.V2.RestClient.DTOs.TeacherParticipantData> dbCache, Campus.API.V2.RestClient.Services.IUsersService apiService, SylaLia.V2.Services.IApiHandlerService apiHandlerService)
      : base(dbCache, apiHandlerService)
    {
      this.apiService = apiService;
    }

    /// <summary>
    /// Fetches every teacher through RequestAsync and returns null on a null response, or an array
    /// otherwise.
    /// </summary>
    protected override async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.TeacherParticipantData>> GetItems()
    {
      // GetTeachers takes no arguments, so each load asks for the whole teacher set.
      var teachers = await RequestAsync<System.Collections.Generic.IEnumerable<Campus.API.V2.RestClient.DTOs.TeacherParticipantData>>(async () => await apiService.GetTeachers());
      return teachers == null
        ? null
        : Campus.Common.SharedHelpers.Extensions.IEnumerableEx.VerifyAndCollectToArray(teachers, null);
    }
  }
}

namespace Campus.API.V2.RestClient.DTOs
{
  /// <summary>
  /// Exposes a file's path on the device. ILocalFileService accepts it in its Exists and Delete
  /// overloads.
  /// </summary>
  public interface ILocalFileInfo
  {
    /// <summary>
    /// Read-only path string that those ILocalFileService overloads take the file's location from.
    /// </summary>
    string LocalPath { get; }
  }
}
namespace SylaLia.V2
{
  /// <summary>
  /// Takes disposables through Add, so they can be tied to one lifetime and kept together.
  /// </summary>
  public interface IScopeLifetime
  {
    void Add(System.IDisposable disposable);
  }
  /// <summary>
  /// Adds no members to IDisposable. It only gives the scope's disposer a distinct type.
  /// </summary>
  public interface IScopeDisposer : System.IDisposable
  {
  }
}
namespace SylaLia.V2.Common
{
  /// <summary>
  /// T is covariant (out), so an IDisposable&lt;Derived&gt; can be used where an
  /// IDisposable&lt;Base&gt; is expected. Disposing it comes from System.IDisposable.
  /// </summary>
  public interface IDisposable<out T> : System.IDisposable
  {
    T Value { get; }
  }
}
namespace SylaLia.V2.Common.Validation
{
  /// <summary>
  /// A property validator that is disposable. IsValid pushes validity changes as an observable,
  /// IsInvalid gives the current answer as a plain bool, and Message holds the text that goes with
  /// the property.
  /// </summary>
  public interface IValidatableProperty : System.IDisposable
  {
    string Message { get; }
    System.IObservable<bool> IsValid { get; }
    bool IsInvalid { get; }
  }
}
namespace SylaLia.V2.Models
{
  /// <summary>
  /// App lifecycle states. Values 1 to 8 line up with TrackerEventType's App and Switch members at
  /// an offset of nine: Terminated 1 matches AppTerminated 10, and SwitchedToSingleWindow 8 matches
  /// SwitchToSingleWindow 17. Renumbering one side alone breaks that correspondence.
  /// </summary>
  public enum AppState : int
  {
    Unknown = 0,
    Terminated = 1,
    Suspended = 2,
    Background = 3,
    Inactive = 4,
    LowMemory = 5,
    Active = 6,
    SwitchedToMultiWindow = 7,
    SwitchedToSingleWindow = 8,
  }
  /// <summary>
  /// Shares Intact = 0 with SubmitAttachmentState, but Saving, Cached and Opening are 1 to 3 here
  /// and 4 to 6 there. Casting between the two enums by number therefore lands on different names:
  /// Saving 1 here becomes SubmitError there.
  /// </summary>
  public enum AttachmentState : int
  {
    Intact = 0,
    Saving = 1,
    Cached = 2,
    Opening = 3,
  }
  /// <summary>
  /// UserDefined is 0, so an unset value of this type means UserDefined.
  /// </summary>
  public enum CommentAttachmentsType : int
  {
    UserDefined = 0,
    Attachments = 1,
    Comment = 2,
  }
  /// <summary>
  /// Error and Done have the same numbers as in FileCacheStatus, but Canceled is 2 here and
  /// FileCacheStatus uses 2 for AlreadyExists. Casting AlreadyExists to this type gives Canceled.
  /// </summary>
  public enum FileUploadStatus : int
  {
    Error = 0,
    Done = 1,
    Canceled = 2,
  }
  /// <summary>
  /// Identifies what a cached file belongs to: an Id and schedule Type from its base interfaces,
  /// plus subject and teacher Guids. IFileCacheService's save methods take it with each file.
  /// </summary>
  public interface ICacheItemInfo : SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType
  {
    System.Guid SubjectId { get; set; }
    System.Guid TeacherId { get; set; }
  }
  /// <summary>
  /// Stored form of one cached item: its key plus a byte array. TItem must be an item model keyed
  /// by the same TKey, and TKey must support equality.
  /// </summary>
  public interface ICachedItemModel<TKey, TItem> : SylaLia.V2.Models.ICachedItemModel where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey>
  {
    /// <summary>
    /// Settable key, so a store can fill it when it reads the row back.
    /// </summary>
    TKey Key { get; set; }
    /// <summary>
    /// The item's contents as bytes. These declarations fix no encoding.
    /// </summary>
    byte[] Data { get; set; }
  }
  /// <summary>
  /// Declares no members. It lets code hold cached models of any key and item type under one type.
  /// </summary>
  public interface ICachedItemModel
  {
  }
  /// <summary>
  /// Read-only interval with DateTimeOffset bounds, which keep their offset from UTC.
  /// </summary>
  public interface IDateInterval
  {
    System.DateTimeOffset BeginTime { get; }
    System.DateTimeOffset EndTime { get; }
  }
  /// <summary>
  /// Single read-only schedule Type. ICacheItemInfo and every schedule item interface inherit it.
  /// </summary>
  public interface IHasScheduleType
  {
    Campus.API.V2.RestClient.DTOs.Schedule.ScheduleType Type { get; }
  }
  /// <summary>
  /// Cached model with a time span, stored as long values rather than the DateTimeOffset used by
  /// IDateInterval. Writers and readers must use one consistent unit for these numbers.
  /// </summary>
  public interface ITemporalCachedItemModel<TKey, TItem> : SylaLia.V2.Models.ICachedItemModel<TKey, TItem>, SylaLia.V2.Models.ICachedItemModel where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey>
  {
    long BeginTime { get; set; }
    long EndTime { get; set; }
  }
  /// <summary>
  /// Covers the submit cycle (SubmitError, Submitting, Submitted) before the same Saving, Cached
  /// and Opening steps as AttachmentState, but numbered 4 to 6.
  /// </summary>
  public enum SubmitAttachmentState : int
  {
    Intact = 0,
    SubmitError = 1,
    Submitting = 2,
    Submitted = 3,
    Saving = 4,
    Cached = 5,
    Opening = 6,
  }
}
namespace SylaLia.V2.Models.Cache
{
  /// <summary>
  /// Result of a file cache save, copy or delete. AlreadyExists is its own outcome, separate from
  /// Done.
  /// </summary>
  public enum FileCacheStatus : int
  {
    Error = 0,
    Done = 1,
    AlreadyExists = 2,
    Cancelled = 3,
  }
  /// <summary>
  /// Open outcome. NotExists (2) has no counterpart in FileCacheStatus.
  /// </summary>
  public enum FileOpenStatus : int
  {
    Error = 0,
    Done = 1,
    NotExists = 2,
  }
}
namespace SylaLia.V2.Models.Classroom
{
  /// <summary>
  /// Metadata kinds are grouped by tens: 11 and 12 for questions, 21 for answer selection, 31 for
  /// text answers, and 41 and 42 for attachment answers. Unknown stays 0 as the default.
  /// </summary>
  public enum EventMetadataType
  {
    Unknown = 0,
    QuestionSelect = 11,
    QuestionStatus = 12,
    AnswersSelectionUpdate = 21,
    TextAnswerUpdate = 31,
    AttachmentAnswerSubmit = 41,
    AttachmentAnswerDelete = 42,
  }
  /// <summary>
  /// Metadata sent with a tracker event. IClassroomTrackerClient.Send takes it as optional data,
  /// and Type says which kind it is.
  /// </summary>
  public interface ITrackEventMetadata
  {
    SylaLia.V2.Models.Classroom.EventMetadataType Type { get; }
  }
  /// <summary>
  /// Join results use 52, 53 and 56, which fit the gaps in TrackerEventType around RequestJoin 51
  /// and Active 55, so neither enum reuses the other's numbers.
  /// </summary>
  public enum JoinInfoType
  {
    JoinRejected = 52,
    JoinGranted = 53,
    JoinPreGranted = 56,
  }
  /// <summary>
  /// Tracker event codes, passed as the first argument to IClassroomTrackerClient.Send. Numbers are
  /// grouped by range: 1 for connection, 10 to 17 for app state, 51 to 76 for the join and
  /// completion cycle, 201 and up for questions, and 301 and up for attachments.
  /// </summary>
  public enum TrackerEventType
  {
    Unknown = 0,
    Connect = 1,
    AppTerminated = 10,
    AppSuspended = 11,
    AppBackground = 12,
    AppInactive = 13,
    AppLowMemory = 14,
    AppActive = 15,
    SwitchToMultiWindow = 16,
    SwitchToSingleWindow = 17,
    RequestJoin = 51,
    Active = 55,
    PartialCompleted = 71,
    Completed = 73,
    SubmitError = 76,
    QuestionSelect = 201,
    QuestionUpdate = 211,
    AttachmentOpened = 301,
    AttachmentClosed = 302,
  }
}
namespace SylaLia.V2.Models.Notifications
{
  /// <summary>
  /// Information carried by a notification. EventId and SubjectId are read-only, while
  /// AppliedEventId, GroupId and EventTime can be set after creation.
  /// </summary>
  public interface IIntentInfo
  {
    SylaLia.V2.Models.Notifications.NotifyEventType EventType { get; }
    Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventType ScheduleEventType { get; }
    System.Guid EventId { get; }
    System.Guid AppliedEventId { get; set; }
    System.Guid SubjectId { get; }
    string GroupId { get; set; }
    System.DateTime EventTime { get; set; }
  }
  /// <summary>
  /// Starts at 1 with no zero member, so default(NotifyEventType) is 0, which matches no named
  /// value.
  /// </summary>
  public enum NotifyEventType : int
  {
    Upcoming = 1,
    Started = 2,
    Missed = 3,
    GradePublished = 4,
    New = 5,
    Cancelled = 6,
    Passed = 7,
    Failed = 8,
    Message = 9,
  }
}
namespace SylaLia.V2.Models.Schedule
{
  /// <summary>
  /// Time-based schedule item with a flexible start. Start and Reset are its actions, StartedTime
  /// is nullable so it can report having no start time, and RemainingParticipateInterval gives the
  /// time left.
  /// </summary>
  public interface IFlexibleStartScheduleItem : SylaLia.V2.Models.Schedule.IScheduleTimeItem, SylaLia.V2.Models.Schedule.ISchedulePeriodItem, SylaLia.V2.Models.Schedule.IScheduleItem, SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>, SylaLia.V2.Models.Schedule.IStartTimeItem, SylaLia.V2.ViewModels.IWidgetItem, SylaLia.V2.ViewModels.IVisitUpdatableItem, SylaLia.V2.ViewModels.IVisitableItem, System.ComponentModel.INotifyPropertyChanged
  {
    void Start();
    System.Nullable<System.DateTimeOffset> StartedTime { get; }
    System.TimeSpan RemainingParticipateInterval { get; }
    void Reset();
  }
  /// <summary>
  /// Guid identity shared by every schedule item and by ICacheItemInfo. It is settable.
  /// </summary>
  public interface IScheduleId
  {
    System.Guid Id { get; set; }
  }
  /// <summary>
  /// Root of the schedule item hierarchy, with name, details, teacher and subject names and a
  /// command to open details. ISchedulePeriodItem extends it, IScheduleTimeItem extends that, and
  /// the presence, status and flexible-start items extend the time item.
  /// </summary>
  public interface IScheduleItem : SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>
  {
    string Name { get; set; }
    string Details { get; set; }
    ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> OpenDetailsCommand { get; }
    string TeacherName { get; set; }
    string SubjectName { get; set; }
  }
  /// <summary>
  /// Stands outside the hierarchy, so an item offers joining by also implementing this. JoinCommand
  /// takes the classroom event to join.
  /// </summary>
  public interface IScheduleJoinableItem
  {
    ReactiveUI.ReactiveCommand<Campus.API.V2.RestClient.DTOs.Schedule.IClassroomEventInfo, System.Reactive.Unit> JoinCommand { get; }
  }
  /// <summary>
  /// Adds the period's Duration, ParticipateInterval and EndTime to the StartTime inherited from
  /// IStartTimeItem.
  /// </summary>
  public interface ISchedulePeriodItem : SylaLia.V2.Models.Schedule.IScheduleItem, SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>, SylaLia.V2.Models.Schedule.IStartTimeItem
  {
    System.TimeSpan Duration { get; }
    System.TimeSpan ParticipateInterval { get; }
    System.DateTimeOffset EndTime { get; }
  }
  /// <summary>
  /// Time-based item with presence data. PresenceNotChecked is settable, while WasAbsent is
  /// read-only.
  /// </summary>
  public interface ISchedulePresenceItem : SylaLia.V2.Models.Schedule.IScheduleTimeItem, SylaLia.V2.Models.Schedule.ISchedulePeriodItem, SylaLia.V2.Models.Schedule.IScheduleItem, SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>, SylaLia.V2.Models.Schedule.IStartTimeItem, SylaLia.V2.ViewModels.IWidgetItem, SylaLia.V2.ViewModels.IVisitUpdatableItem, SylaLia.V2.ViewModels.IVisitableItem, System.ComponentModel.INotifyPropertyChanged
  {
    bool PresenceNotChecked { get; set; }
    bool WasAbsent { get; }
  }
  /// <summary>
  /// Like the joinable interface, this sits apart from the item hierarchy and adds only a
  /// parameterless StartCommand.
  /// </summary>
  public interface IScheduleStartItem
  {
    ReactiveUI.ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> StartCommand { get; }
  }
  /// <summary>
  /// Time-based item that also exposes a TestStatusVm through Status.
  /// </summary>
  public interface IScheduleStatusItem : SylaLia.V2.Models.Schedule.IScheduleTimeItem, SylaLia.V2.Models.Schedule.ISchedulePeriodItem, SylaLia.V2.Models.Schedule.IScheduleItem, SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>, SylaLia.V2.Models.Schedule.IStartTimeItem, SylaLia.V2.ViewModels.IWidgetItem, SylaLia.V2.ViewModels.IVisitUpdatableItem, SylaLia.V2.ViewModels.IVisitableItem, System.ComponentModel.INotifyPropertyChanged
  {
    SylaLia.V2.ViewModels.TestStatusVm Status { get; }
  }
  /// <summary>
  /// Time-aware schedule item. UpdateTimeState and GetPassedPeriodFromStart take the current time
  /// as an argument rather than reading a clock, so callers pick the reference moment, and the same
  /// "now" can be used for several items.
  /// </summary>
  public interface IScheduleTimeItem : SylaLia.V2.Models.Schedule.ISchedulePeriodItem, SylaLia.V2.Models.Schedule.IScheduleItem, SylaLia.V2.Models.ICacheItemInfo, SylaLia.V2.Models.Schedule.IScheduleId, SylaLia.V2.Models.IHasScheduleType, System.IDisposable, SylaLia.V2.ViewModels.IVmFor<Campus.API.V2.RestClient.DTOs.Schedule.ScheduleEventData>, SylaLia.V2.Models.Schedule.IStartTimeItem, SylaLia.V2.ViewModels.IWidgetItem, SylaLia.V2.ViewModels.IVisitUpdatableItem, SylaLia.V2.ViewModels.IVisitableItem, System.ComponentModel.INotifyPropertyChanged
  {
    SylaLia.V2.Models.Schedule.ScheduleTimeState TimeState { get; }
    SylaLia.V2.Models.Schedule.SchedulePollingPeriod TimePollingPeriod { get; set; }
    SylaLia.V2.Models.Schedule.ScheduleTimeExtraInfo TimeInfo { get; set; }
    /// <summary>
    /// Recomputes TimeState for the given moment. Polling period and extra info are settable
    /// separately.
    /// </summary>
    void UpdateTimeState(System.DateTimeOffset now);
    System.TimeSpan GetPassedPeriodFromStart(System.DateTimeOffset now);
    System.TimeSpan TimePeriodToEnd { get; }
    /// <summary>
    /// Takes the teacher and subject providers. Their Guid and item type arguments match what
    /// TeachersCache and SubjectsCache store.
    /// </summary>
    void ValidateWith(SylaLia.V2.Services.ICachedItemsProvider<System.Guid, Campus.API.V2.RestClient.DTOs.TeacherParticipantData> teachersCache, SylaLia.V2.Services.ICachedItemsProvider<System.Guid, Campus.API.V2.RestClient.DTOs.SubjectData> subjectsCache);
  }
  public interface IStartTimeItem
  {
    System.DateTimeOffset StartTime { get; }
  }
  /// <summary>
  /// Idle is 0, so an unset polling period means Idle.
  /// </summary>
  public enum SchedulePollingPeriod
  {
    Idle = 0,
    Rare = 1,
    Seconds = 2,
  }
  /// <summary>
  /// Time states ordered from InFuture through Started and IsEnding to HasPassed, WasYesterday and
  /// Unactual. Unknown (0) and Invalid (1) come before the time-ordered values.
  /// </summary>
  public enum ScheduleTimeState : int
  {
    Unknown = 0,
    Invalid = 1,
    InFuture = 2,
    Tomorrow = 3,
    UpcomingToday = 4,
    Upcoming = 5,
    CanJoin = 6,
    Started = 7,
    IsEnding = 8,
    HasPassed = 9,
    WasYesterday = 10,
    Unactual = 11,
  }
}
namespace SylaLia.V2.Services
{
  /// <summary>
  /// Stable is 0, so a default status reads as Stable.
  /// </summary>
  public enum ConnectionStatus : int
  {
    Stable = 0,
    Unstable = 1,
    NoInternet = 2,
  }
  /// <summary>
  /// Account state with synchronization from ISynchronizable. Each of CurrentUser, CurrentRole and
  /// AvailableRoles has a snapshot property and a matching observable for change pushes.
  /// </summary>
  public interface IAccountService : SylaLia.V2.Services.ISynchronizable
  {
    Campus.API.V2.RestClient.DTOs.User CurrentUser { get; }
    Campus.API.V2.RestClient.DTOs.UserOrganizationRole CurrentRole { get; }
    System.Collections.Generic.IList<Campus.API.V2.RestClient.DTOs.UserOrganizationRole> AvailableRoles { get; }
    void UpdateUser(Campus.API.V2.RestClient.DTOs.User user);
    System.IObservable<bool> IsAuthenticatedObservable { get; }
    System.IObservable<System.Collections.Generic.IList<Campus.API.V2.RestClient.DTOs.UserOrganizationRole>> AvailableRolesObservable { get; }
    System.IObservable<Campus.API.V2.RestClient.DTOs.UserOrganizationRole> CurrentRoleObservable { get; }
    System.IObservable<Campus.API.V2.RestClient.DTOs.User> CurrentUserObservable { get; }
    /// <summary>
    /// Takes a role Guid and reports success as a bool.
    /// </summary>
    ReactiveUI.ReactiveCommand<System.Guid, bool> AuthorizeWithRoleCommand { get; }
    /// <summary>
    /// Takes a pair of strings and returns a nullable ErrorCodes. Callers should treat a null
    /// result as "no error code".
    /// </summary>
    ReactiveUI.ReactiveCommand<System.ValueTuple<string, string>, System.Nullable<Campus.API.V2.RestClient.DTOs.ErrorCodes>> AuthenticateCommand { get; }
    System.IObservable<bool> IsBusyObservable { get; }
    bool NeedSetRole { get; }
  }
  /// <summary>
  /// Runs API calls with retry, timeout, token refresh and cancellation options. The request is a
  /// factory taking a CancellationToken rather than an already started Task, so the handler can
  /// invoke it again on each of up to maxAttempts tries (default 4).
  /// </summary>
  public interface IApiHandlerService
  {
    /// <summary>
    /// A protected interface constant, 10 seconds. The timeoutSeconds defaults below use the
    /// literal 10, so changing this value does not change those defaults.
    /// </summary>
    protected const int DefaultTimeoutSec = 10;
    System.IObservable<SylaLia.V2.Services.ConnectionStatus> Connectivity { get; }
    /// <summary>
    /// Overload for calls that return DefaultResponse&lt;TResult&gt;. The result comes back wrapped
    /// in ResponseInfo&lt;TResult&gt;.
    /// </summary>
    System.Threading.Tasks.Task<SylaLia.V2.Services.ResponseInfo<TResult>> TryRequestAsync<TResult>(System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<Campus.API.V2.RestClient.DTOs.DefaultResponse<TResult>>> unsafeRequest, bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), int maxAttempts = 4);
    System.Threading.Tasks.Task<SylaLia.V2.Services.ResponseInfo<TResult>> TryRequestAsync<TResult>(System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task<TResult>> unsafeRequest, bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), int maxAttempts = 4);
    /// <summary>
    /// Overload for calls with no result value. It returns the non-generic ResponseInfo.
    /// </summary>
    System.Threading.Tasks.Task<SylaLia.V2.Services.ResponseInfo> TryRequestAsync(System.Func<System.Threading.CancellationToken, System.Threading.Tasks.Task> unsafeRequest, bool needRetry = true, int timeoutSeconds = 10, bool autoRefreshTokens = true, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken), int maxAttempts = 4);
  }
  /// <summary>
  /// Both observer and observable of AppState, so the same object is fed new states and subscribed
  /// to. CurrentState gives the latest value without subscribing.
  /// </summary>
  public interface IAppTrackingService : System.Reactive.Subjects.ISubject<SylaLia.V2.Models.AppState>, System.Reactive.Subjects.ISubject<SylaLia.V2.Models.AppState, SylaLia.V2.Models.AppState>, System.IObserver<SylaLia.V2.Models.AppState>, System.IObservable<SylaLia.V2.Models.AppState>
  {
    /// <summary>
    /// Pushes a state together with an optional member name, which defaults to null.
    /// </summary>
    void OnNextWithLog(SylaLia.V2.Models.AppState value, string memberName = null);
    SylaLia.V2.Models.AppState CurrentState { get; }
  }
  /// <summary>
  /// TKey is contravariant (in), so a provider keyed by a base key type can stand in for one keyed
  /// by a derived type. Lookups come both synchronous and asynchronous.
  /// </summary>
  public interface ICachedItemsProvider<in TKey, TItem> where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey>
  {
    /// <summary>
    /// Readiness flag as an observable, so callers can wait until the provider can serve items.
    /// </summary>
    System.IObservable<bool> ReadyObservable { get; }
    TItem GetByKey(TKey key);
    System.Threading.Tasks.Task<TItem> GetByKeyAsync(TKey key);
    System.Collections.Generic.IEnumerable<TItem> GetAll();
  }
  /// <summary>
  /// Device file cache for attachments. It is tagged as a user resource and as clearable. Save,
  /// local save, copy and delete report a FileCacheStatus, and each save links the file to an
  /// ICacheItemInfo.
  /// </summary>
  public interface IFileCacheService : SylaLia.V2.Services.IUserResource, Campus.Common.SharedHelpers.Models.IClearableResource
  {
    System.Threading.Tasks.Task<bool> CheckIfCachedAndValid(Campus.API.V2.RestClient.DTOs.ExtendedFileInfo fileInfo);
    System.Threading.Tasks.Task<Campus.API.V2.RestClient.DTOs.CachedFileInfo> Get(System.Guid id);
    System.Threading.Tasks.Task<Campus.API.V2.RestClient.DTOs.CachedFileInfo> Get(Campus.API.V2.RestClient.DTOs.StoredFileInfo fileInfo);
    System.Threading.Tasks.Task<SylaLia.V2.Models.Cache.FileCacheStatus> SaveAsync(Campus.API.V2.RestClient.DTOs.ExtendedFileInfo fileInfo, SylaLia.V2.Models.ICacheItemInfo cacheItemInfo, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
    System.Threading.Tasks.Task<SylaLia.V2.Models.Cache.FileCacheStatus> SaveLocalAsync(Campus.API.V2.RestClient.DTOs.StoredFileInfoStream fileInfo, SylaLia.V2.Models.ICacheItemInfo cacheItemInfo, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
    System.Threading.Tasks.Task<SylaLia.V2.Models.Cache.FileCacheStatus> CopyAndCacheAsync(Xamarin.Essentials.FileResult fileResult, Campus.API.V2.RestClient.DTOs.ExtendedFileInfo fileInfo, SylaLia.V2.Models.ICacheItemInfo cacheItemInfo, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
    /// <summary>
    /// Returns a disposable together with whether the data was opened. The caller owns the
    /// disposable.
    /// </summary>
    System.Threading.Tasks.Task<(System.IDisposable disposable, bool isDataOpened)> OpenAsync(Campus.API.V2.RestClient.DTOs.ExtendedFileInfo fileInfo);
    System.Threading.Tasks.Task<SylaLia.V2.Models.Cache.FileCacheStatus> Delete(Campus.API.V2.RestClient.DTOs.ExtendedFileInfo fileInfo);
  }
  /// <summary>
  /// Service with a single Start entry point. ILocaleService extends it.
  /// </summary>
  public interface IGlobalService
  {
    void Start();
  }
  public interface IAppStartupService
  {
    void Start();
  }
  /// <summary>
  /// Empty marker interface. IFileCacheService carries it.
  /// </summary>
  public interface IUserResource
  {
  }
  /// <summary>
  /// Empty marker interface implemented by the subject and teacher caches.
  /// </summary>
  public interface IRoleResource
  {
  }
  /// <summary>
  /// Empty marker interface implemented by the organization cache.
  /// </summary>
  public interface IAvailableRoleResource
  {
  }
  /// <summary>
  /// A source that is itself an observable of DateTimeInterval and keeps a settable Interval. It
  /// exposes view models in a DynamicData cache keyed by TKey, along with HasItems, loading state
  /// and Refresh.
  /// </summary>
  public interface IIntervalSource<TKey, TItem, TItemVm> : System.IObservable<SylaLia.V2.Models.DateTimeInterval>, SylaLia.V2.Services.ItemsCache.IIntervalLoadingState, System.IDisposable where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey> where TItemVm : SylaLia.V2.ViewModels.IVmFor<TItem>
  {
    DynamicData.IObservableCache<TItemVm, TKey> Source { get; }
    System.IObservable<bool> HasItems { get; }
    SylaLia.V2.Models.DateTimeInterval Interval { get; set; }
    System.Threading.Tasks.Task Refresh();
  }
  /// <summary>
  /// Item store shaped by time intervals. AddInterval subscribes to an interval stream and returns
  /// an IDisposable, and ClearMemoryFor drops the in-memory items for given intervals. It also
  /// offers add, update and remove by item or key, and counts, refresh, suspend and clear.
  /// </summary>
  public interface IItemsRepository<TKey, TItem> : SylaLia.V2.Services.IRepositoryState, Campus.Common.SharedHelpers.Models.ISuspendable, Campus.Common.SharedHelpers.Models.IClearableResource where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey>
  {
    System.IObservable<int> CountChanged { get; }
    bool IsRefreshing { get; set; }
    System.IObservable<SylaLia.V2.Services.IntervalLoadingStateChangedArgs> IntervalLoadingStateChanged { get; }
    /// <summary>
    /// Returns a DynamicData observable cache of the items keyed by TKey.
    /// </summary>
    DynamicData.IObservableCache<TItem, TKey> Connect();
    System.IDisposable AddInterval(System.IObservable<SylaLia.V2.Models.DateTimeInterval> interval);
    void ClearMemoryFor(System.Collections.Generic.IEnumerable<SylaLia.V2.Models.DateTimeInterval> intervals);
    void AddOrUpdate(TItem item);
    void AddOrUpdate(System.Collections.Generic.IEnumerable<TItem> items);
    void Remove(TItem item);
    void Remove(System.Collections.Generic.IEnumerable<TItem> items);
    /// <summary>
    /// Removes by key, as an alternative to the TItem overloads when only the key is known.
    /// </summary>
    void Remove(TKey item);
    void Remove(System.Collections.Generic.IEnumerable<TKey> items);
    System.Threading.Tasks.Task<TItem> GetByKeyAsync(TKey item);
    System.Threading.Tasks.Task Refresh();
  }
  /// <summary>
  /// Gives out view models over repository items. Fork takes an interval source, returns the forked
  /// cache through an out parameter and hands back an IDisposable that the caller owns.
  /// </summary>
  public interface IItemsSource<TKey, TItem, TItemVm> : SylaLia.V2.Services.IRepositoryState where TKey : System.IEquatable<TKey> where TItem : Campus.API.V2.RestClient.DTOs.IItemModel<TKey> where TItemVm : SylaLia.V2.ViewModels.IVmFor<TItem>
  {
    System.IDisposable Fork(SylaLia.V2.Services.IIntervalSource<TKey, TItem, TItemVm> intervalSource, out DynamicData.IObservableCache<TItemVm, TKey> source);
    System.Threading.Tasks.Task<TItemVm> FindByKeyAsync(TKey key);
    System.Threading.Tasks.Task Refresh();
  }
  /// <summary>
  /// Locale control. Both SetLocale overloads report success as a bool, and VerifyUICulture takes
  /// the thread to check.
  /// </summary>
  public interface ILocaleService : SylaLia.V2.Services.IGlobalService
  {
    System.Globalization.CultureInfo[] AvailableCultures { get; }
    System.Globalization.CultureInfo AppCulture { get; }
    bool SetLocale(string locale);
    bool SetLocale(System.Globalization.CultureInfo culture);
    void VerifyUICulture(System.Threading.Thread thread);
    System.Threading.Tasks.Task PlatformChangeLocale();
  }
  /// <summary>
  /// Navigation request without a view model. Completion is signalled through a Unit
  /// TaskCompletionSource, and PopupToRemove names a popup page.
  /// </summary>
  public interface INavigationRequest
  {
    SylaLia.V2.Services.NavigationService.NavigationType NavigationType { get; }
    System.Threading.Tasks.TaskCompletionSource<System.Reactive.Unit> CompletionSource { get; }
    Rg.Plugins.Popup.Pages.PopupPage PopupToRemove { get; }
  }
  /// <summary>
  /// Navigation request that builds its view model through an async factory. Its CompletionSource
  /// is typed to the view model.
  /// </summary>
  public interface INavigationRequest<TVm>
  {
    SylaLia.V2.Services.NavigationService.NavigationType NavigationType { get; }
    System.Func<System.Threading.Tasks.Task<TVm>> ViewModelFactory { get; }
    System.Threading.Tasks.TaskCompletionSource<TVm> CompletionSource { get; }
  }
  public interface INavigationService :  SylaLia.V2.Services.OverlayPresenter.INavigationOverlayWireup, SylaLia.V2.Services.INavigationToastWireup
  {
    /// <summary>
    /// Returns a nested task. Awaiting once yields an inner task, and that inner task must be
    /// awaited again to get the view model. TVm must be a class implementing IBaseVm.
    /// </summary>
    System.Threading.Tasks.Task<System.Threading.Tasks.Task<TVm>> Navigate<TVm>(SylaLia.V2.Services.INavigationRequest<TVm> request) where TVm : class, SylaLia.V2.ViewModels.IBaseVm;
    System.Threading.Tasks.Task<System.Threading.Tasks.Task> Navigate(SylaLia.V2.Services.INavigationRequest request);
    bool HasPopups { get; }
    /// <summary>
    /// Pushes each view model that navigation removes.
    /// </summary>
    System.IObservable<SylaLia.V2.ViewModels.IBaseVm> OnRemove { get; }
  }
  public interface INavigationToastWireup
  {
    SylaLia.V2.Services.IToastHolder ToastHolder { get; }
  }
  /// <summary>
  /// Preference storage that raises property changes. Get takes a fallback value, and secure values
  /// have separate async Get and SetOrRemove methods. The Store... methods take a reactive object
  /// and a property expression and return an IDisposable that the caller owns.
  /// </summary>
  public interface IPreferencesService : System.ComponentModel.INotifyPropertyChanged
  {
    SylaLia.V2.Services.MigrationFlags Migration { get; }
    string AppCultureName { get; set; }
    bool LogsEnabled { get; set; }
    T BindSerializable<T>(string propertyName, System.IObservable<T> observable);
    T Get<T>(string propertyName, T defaultVal = default(T));
    void SetOrRemove<T>(string propertyName, T x);
    System.IDisposable StoreWhenChanged<TSender, TProperty>(TSender source, System.Linq.Expressions.Expression<System.Func<TSender, TProperty>> exp) where TSender : ReactiveUI.IReactiveObject;
    System.Threading.Tasks.Task<T> GetSecureAsync<T>(string propertyName, T defaultVal = default(T));
    System.Threading.Tasks.Task SetOrRemoveSecureAsync<T>(string propertyName, T val);
    System.IDisposable StoreSecureWhenChanged<TSource, TProperty>(TSource source, System.Linq.Expressions.Expression<System.Func<TSource, TProperty>> exp) where TSource : ReactiveUI.IReactiveObject;
  }
  /// <summary>
  /// Single async token refresh. ITokenProvider holds an instance of it.
  /// </summary>
  public interface IRefreshTokensDelegate
  {
    System.Threading.Tasks.Task RefreshAuthorizationToken();
  }
  /// <summary>
  /// Repository state as both an observable stream (StateCnx) and the current value (State).
  /// </summary>
  public interface IRepositoryState
  {
    System.IObservable<SylaLia.V2.Services.ItemsCache.RepositoryState> StateCnx { get; }
    SylaLia.V2.Services.ItemsCache.RepositoryState State { get; }
  }
  public interface ISuspendableTracking
  {
    void Suspend();
    void Resume();
  }
  /// <summary>
  /// Synchronize takes a CancellationToken and reports success as a bool. ReadyObservable pushes
  /// readiness.
  /// </summary>
  public interface ISynchronizable
  {
    System.Threading.Tasks.Task<bool> Synchronize(System.Threading.CancellationToken ct);
    System.IObservable<bool> ReadyObservable { get; }
  }
  public interface IToastHolder
  {
    void ShowToast(SylaLia.V2.Services.ToastRequest request);
    void HideToast();
  }
  public interface IToastPresenter
  {
    /// <summary>
    /// showTime is nullable, so omitting it passes null instead of a fixed duration.
    /// </summary>
    void Show(string text, SylaLia.V2.Services.ToastType type, System.Nullable<System.TimeSpan> showTime = null);
    void Hide();
  }
  /// <summary>
  /// Holds the authorization token, which is settable, plus two settable delegates. The delegates'
  /// methods share names with the provider's own RefreshAuthorizationToken and ProcessUnauthorized.
  /// </summary>
  public interface ITokenProvider
  {
    Campus.API.V2.RestClient.Token.TokenInfo AuthorizationToken { get; set; }
    SylaLia.V2.Services.IRefreshTokensDelegate RefreshTokenDelegate { get; set; }
    SylaLia.V2.Services.IUnauthorizedProcessingDelegate UnauthorizedProcessingDelegate { get; set; }
    System.Threading.Tasks.Task RefreshAuthorizationToken();
    void ProcessUnauthorized();
  }
  public interface IUnauthorizedProcessingDelegate
  {
    void ProcessUnauthorized();
  }
  /// <summary>
  /// None is 0. The only other member is 1.
  /// </summary>
  public enum MigrationFlag : int
  {
    None = 0,
    TokenPrefPropsChangedFromStringToTokenInfo = 1,
  }
  /// <summary>
  /// Unauthenticated is 0, so a default status is Unauthenticated, not PendingInitialization.
  /// </summary>
  public enum SyncStatus : int
  {
    Unauthenticated = 0,
    PendingInitialization = 1,
    InitializationError = 2,
    Ready = 3,
  }
  /// <summary>
  /// Positive is 0, so an unset toast type is Positive.
  /// </summary>
  public enum ToastType : int
  {
    Positive = 0,
    Negative = 1,
  }
}
namespace SylaLia.V2.Services.ClassroomTrackerClient
{
  /// <summary>
  /// Classroom tracker connection. Start returns an observable of responses, Ping takes a
  /// cancel-after span, and Send posts a TrackerEventType with optional metadata and reports
  /// success as a bool.
  /// </summary>
  public interface IClassroomTrackerClient : System.IDisposable
  {
    System.IObservable<SylaLia.V2.Models.Classroom.TrackerResponse> Start();
    void Ping(System.TimeSpan cancelAfter);
    System.Threading.Tasks.Task<bool> Send(SylaLia.V2.Models.Classroom.TrackerEventType trackType, SylaLia.V2.Models.Classroom.ITrackEventMetadata data = null, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
  }
}
namespace SylaLia.V2.Services.DialogService
{
  /// <summary>
  /// User dialogs. DisplayAlert returns a bool, and the generic DisplayActionSheet returns a T from
  /// the chosen Func.
  /// </summary>
  public interface IDialogService
  {
    System.Threading.Tasks.Task<bool> DisplayAlert(string message, string title = "", string cancelTitle = "", string acceptTitle = "");
    /// <summary>
    /// The destruction default is default(KeyValuePair), whose Key and Value are both null. Actions
    /// is a params array, so it can also be empty.
    /// </summary>
    System.Threading.Tasks.Task<bool> DisplayActionSheet(string title = null, string cancel = null, System.Collections.Generic.KeyValuePair<string, System.Action> destruction = default(System.Collections.Generic.KeyValuePair<string, System.Action>), params System.Collections.Generic.KeyValuePair<string, System.Action>[] actions);
    System.Threading.Tasks.Task<T> DisplayActionSheet<T>(string title = null, string cancel = null, System.Collections.Generic.KeyValuePair<string, System.Func<T>> destruction = default(System.Collections.Generic.KeyValuePair<string, System.Func<T>>), params System.Collections.Generic.KeyValuePair<string, System.Func<T>>[] actions);
    System.Threading.Tasks.Task ShowBummerAlert();
  }
}
namespace SylaLia.V2.Services.ExpiredUploader
{
  /// <summary>
  /// Single async CheckAndLoad entry point.
  /// </summary>
  public interface IExpiredUploader
  {
    System.Threading.Tasks.Task CheckAndLoad();
  }
}
namespace SylaLia.V2.Services.FileCache
{
  /// <summary>
  /// Device file operations. Exists takes either a raw path or an ILocalFileInfo, and Delete and
  /// Move report success as a bool.
  /// </summary>
  public interface ILocalFileService
  {
    bool Exists(string filePath);
    bool Exists(Campus.API.V2.RestClient.DTOs.ILocalFileInfo file);
    bool Delete(Campus.API.V2.RestClient.DTOs.ILocalFileInfo file);
    /// <summary>
    /// Byte-array overload. The stream overload below has the same path and token parameters and
    /// also returns a bool.
    /// </summary>
    System.Threading.Tasks.Task<bool> OpenWrite(string path, byte[] fileBytes, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
    System.Threading.Tasks.Task<bool> OpenWrite(string path, System.IO.Stream contentStream, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
    bool Move(string file, string newPath);
  }
}
