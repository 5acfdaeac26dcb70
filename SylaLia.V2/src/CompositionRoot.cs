/*
 * Builds the one DryIoc container that supplies the app's services, view models, pages and
 * overlays, and exposes it through static helpers. InitPlatform and Init each create the container
 * if it is still null, so either may run first. InitPlatform raises RegisterPlatform for platform
 * registrations. Init adds the shared, REST and test-taking registrations, then hands the
 * container to Splat so ReactiveUI resolves through it. Delegate registrations act as type
 * switches that turn a model into its view model or strategy, opening child scopes to carry
 * per-item context. Every helper reads the container field, so it must follow an init call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Helpers;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using Campus.Common.SharedHelpers.Models;
using SylaLia.Plugin.AudioManager;
using SylaLia.Plugin.PhoneNumber;
using SylaLia.Services.Media;
using SylaLia.V2.Cache;
using SylaLia.V2.ItemsSources;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Models.Test;
using SylaLia.V2.Repositories;
using SylaLia.V2.Services;
using SylaLia.V2.Services.ClassroomTrackerClient;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.ExpiredUploader;
using SylaLia.V2.Services.FileCache;
using SylaLia.V2.Services.FileUpload;
using SylaLia.V2.Services.ItemsCache;
using SylaLia.V2.Services.Media;
using SylaLia.V2.Services.Media.Camera;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Services.Permissions;
using SylaLia.V2.Services.Schedule;
using SylaLia.V2.Services.Time;
using SylaLia.V2.Services.Token;
using SylaLia.V2.Util;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.ViewModels.Classroom;
using SylaLia.V2.ViewModels.Notifications;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.ViewModels.Questions.Results;
using SylaLia.V2.Views;
using SylaLia.V2.Views.ItemTemplates.Attachments;
using SylaLia.V2.Views.Notifications;
using SylaLia.V2.Views.Obsolete;
using SylaLia.V2.Views.Overlays;
using SylaLia.V2.Views.Sample;
using SylaLia.Views.Classroom;
using DryIoc;
using ReactiveUI;
using Serilog;
using Splat;
using Xamarin.Forms;
using ILogger = Serilog.ILogger;

namespace SylaLia.V2
{
	public static class CompositionRoot
	{
		/// <summary>
		/// Shared by the delegate factories below to log which DryIoc scope a resolution ran in;
		/// the tag prefixes every message from this class.
		/// </summary>
		static readonly ILogger logger = LoggerEx.WithTag(Log.Logger, "CompositionRoot:");

		/// <summary>
		/// Kept in one static field so every registration that passes trackedByScope gets the same
		/// reuse object, read once when the class initialises.
		/// </summary>
		static readonly IReuse trackedByScope = IoC.TrackedTransient.Reuse;

		/// <summary>
		/// Null until InitPlatform or Init runs. Every Resolve and Register helper dereferences it,
		/// so calling one earlier throws a NullReferenceException.
		/// </summary>
		private static IContainer container;

		#region Registrations
		/// <summary>
		/// Registers the HTTP stack and the REST API interfaces, all as singletons sharing one
		/// HttpClient; Init calls it after its own registrations.
		/// </summary>
		private static void RegisterRest()
		{
			// One HttpClient is shared by every API service registered below; its handler attaches
			// the current token, and its address is the API host setting.
			container.RegisterDelegate(context => new HttpClient(new RestClientHandler(_ => Task.FromResult(context.Resolve<ITokenProvider>().AuthorizationToken)))
			{
				// The ??= writes the API host constant into BaseServiceBuilder.MainBaseUrl only
				// when nothing set it earlier, so a base URL assigned before the client is first
				// resolved wins; as a singleton factory this runs once.
				BaseAddress = new Uri(BaseServiceBuilder.MainBaseUrl ??= Constants.Url.ApiHost)
			}, Reuse.Singleton);
			// One builder instance is shared by every factory created through RegisterApiService.
			container.Register<BaseServiceBuilder>(Reuse.Singleton);
			container.RegisterApiService<IAuthService>();
			container.RegisterApiService<IGroupService>();
			container.RegisterApiService<IUsersService>();
			container.RegisterApiService<ILessonService>();
			container.RegisterApiService<ITestService>();
			container.RegisterApiService<IHomeworkService>();
			container.RegisterApiService<IScheduleService>();
			container.RegisterApiService<IOrganizationService>();
			container.RegisterApiService<IFileService>();
			container.RegisterApiService<ISubjectService>();
			container.RegisterApiService<IGradeService>();

			container.Register<IScheduleEventDataAdaptor, ScheduleEventDataAdaptor>(Reuse.Singleton);
		}

		/// <summary>
		/// Registers TApi as a singleton that BaseServiceBuilder.Get builds on first resolve from
		/// the shared HttpClient. The parameter named container shadows the static field, so the
		/// registration goes to whichever registrator is passed in.
		/// </summary>
		private static void RegisterApiService<TApi>(this IRegistrator container) where TApi : IRestService
		{
			container.RegisterDelegate(context =>
			{
				var client = context.Resolve<HttpClient>();
				var baseServiceBuilder = context.Resolve<BaseServiceBuilder>();

				// Both dependencies come from the request context, so the HttpClient factory and
				// its token lookup first run when an API service is first resolved, not at
				// registration.
				return baseServiceBuilder.Get<TApi>(client);
			}, Reuse.Singleton);
		}
		#endregion

		#region CreateContainer
		/// <summary>
		/// Raised by InitPlatform once the container exists; handlers must be attached before that
		/// call and can add platform services through the public Register helpers.
		/// </summary>
		public static event Action RegisterPlatform;

		/// <summary>
		/// Keeps a Rules chain fluent while applying option only when condition is true; otherwise
		/// rules comes back unchanged. On Android, for example, the iOS check is false and the
		/// interpretation option is skipped.
		/// </summary>
		public static Rules WithConditional(
			this Rules rules,
			bool condition,
			Func<Rules, Rules> option)
		{
			return condition ? option(rules) : rules;
		}

		/// <summary>
		/// Creates a container that tracks disposable transients so they are disposed with the
		/// scope or container that resolved them. On iOS it also switches DryIoc to interpretation
		/// instead of compiled delegates, because iOS does not allow code generation at runtime.
		/// </summary>
		static Container CreateContainer()
		{
			return new Container(rules => rules
				.WithConditional(Device.RuntimePlatform == "iOS", r => r.WithUseInterpretation())
				.WithTrackingDisposableTransients());
		}

		/// <summary>
		/// Resolve all Dependencies known of things which are needed to start the App
		/// </summary>
		public static void InitPlatform()
		{
			// Only the first init call creates the container, so InitPlatform and Init share it
			// whichever runs first.
			if (container == null)
			{
				container = CreateContainer();
			}

			RegisterPlatform?.Invoke();
		}

		/// <summary>
		/// Resolve all Dependencies known for this instance
		/// </summary>
		public static void Init()
		{
			if (container == null)
			{
				container = CreateContainer();
			}

			// These scoped delegates give a service an object built from the resolver's current
			// scope. The sixth Setup.With flag (preventDisposal in DryIoc's signature) stops the
			// scope from disposing these objects itself.
			container.RegisterDelegate<IScopeLifetime>(resolver => ScopeLifetime.CreateFrom(resolver.CurrentScope), Reuse.Scoped, Setup.With(null, (Func<Request, bool>)null, false, false, false, true, false, false, false, false, 0, false));
			container.RegisterDelegate<IScopeDisposer>(resolver => ScopeDisposer.CreateFrom(resolver.CurrentScope), Reuse.Scoped, Setup.With(null, (Func<Request, bool>)null, false, false, false, true, false, false, false, false, 0, false));
			container.Register<ITimeService, TimeService>(Reuse.Singleton);
			// One JsonSerializerOptions instance is built on first resolve and shared by every
			// consumer, with camel-cased property names.
			container.RegisterDelegate(() =>
			{
				var options = new JsonSerializerOptions();
				options.AddDefaultConverters();
				// The two custom converters go after whatever AddDefaultConverters adds.
				// System.Text.Json uses the first converter in the list that can handle a type, so
				// an earlier converter for the same type would take precedence.
				options.Converters.Add( new RoleConverter());
				options.Converters.Add( new ScheduleEventConverter());
				options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;

				return options;
			}, Reuse.Singleton);
			container.Register<PhoneNumberUtil>(Reuse.Singleton);

			container.Register<IApiHandlerService, ApiHandlerService>(Reuse.Singleton);
			container.Register<PreferencesProvider>(Reuse.Singleton);
			container.Register<SecureStorageProvider>(Reuse.Singleton);
			container.Register<IPreferencesService, PreferencesService>(Reuse.Singleton);
			container.Register<IPermissionsService, PermissionsService>(Reuse.Singleton);
			container.Register<IAccountService, AccountService>(Reuse.Singleton);
			container.Register<ITokenProvider, TokenProvider>(Reuse.Singleton);
			container.Register<ILocaleService, LocaleService>(Reuse.Singleton);
			container.Register<IDialogService, DialogService>(Reuse.Singleton);
			container.Register<Services.NavigationService.INavigationExtraActions, Services.NavigationService.DefaultNavigationExtraActions>(Reuse.Singleton);
			container.Register<INavigationService, Services.NavigationService.NavigationService>(Reuse.Singleton);
			container.Register<IOverlayPresenter, OverlayPresenter>(Reuse.Singleton);
			container.Register<IToastPresenter, Services.AlertPresenter.ToastPresenter>(Reuse.Singleton);

			container.Register<IFileUploadService, FileUploadService>(Reuse.Singleton);
			container.Register<IFileCacheService, FileCacheService>(Reuse.Singleton);
			container.Register<ILocalFileService, LocalFileService>(Reuse.Singleton);

			container.Register<StartupSyncService>(Reuse.Singleton);
			// AppStateMaintainer sets an extra Setup.With flag and is exposed as
			// IAppStartupService further down through a mapping onto this singleton.
			container.Register<AppStateMaintainer>(
				Reuse.Singleton,
				setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, false, false, false, 0, true)
				);
			container.Register<NotificationCenter>(Reuse.Singleton);
			// Transient, so each consumer gets its own uploader.
			container.Register<IExpiredUploader, ExpiredUploader>(Reuse.Transient);
			// Default transient reuse with the eighth Setup.With flag set
			// (allowDisposableTransient in DryIoc's signature), so the container accepts it as a
			// disposable transient. The same setup is used for PeriodicContainer, InitHelper, the
			// schedule item view models and ScheduleTimeManager.
			container.Register<CameraOverlayVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true, false, false, 0, false));
			container.Register<IMediaService, MediaService>(Reuse.Singleton);
			container.Register<IAudioManager, AudioManager>(Reuse.Singleton);

			container.Register<GradesWidgetVm>();

			// Transient, and also appended to the ISuspendable list below. Each resolve of it,
			// including one made through that list, therefore yields a new instance.
			container.Register<IPeriodicContainer, PeriodicContainer>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true, false, false, 0, false));
			container.Register<PeriodicTask>(Reuse.Transient);
			container.Register<PeriodicAction>(Reuse.Transient);

			container.Register<InitHelper>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true, false, false, 0, false));

			// ProfileVm is a singleton and IProfileVm is mapped onto that registration, so both
			// service types resolve to the same instance.
			container.Register<SylaLia.V2.ViewModels.Profile.ProfileVm>(Reuse.Singleton);
			container.RegisterMapping<IProfileVm, V2.ViewModels.Profile.ProfileVm>();

			// Database-backed caches keyed by Guid. Each generic handler is closed over the key,
			// the model and a per-model cache item type. All are singletons, so repositories and
			// sources share one cache per model.
			container.Register<ITemporalDbCache<Guid, AverageGradesItemModel>, TemporalDbCacheHandler<Guid, AverageGradesItemModel, CourseGradesCacheItem>>(Reuse.Singleton);
			container.Register<ITemporalDbCache<Guid, EventGradeData>, TemporalDbCacheHandler<Guid, EventGradeData, EventGradeCacheItem>>(Reuse.Singleton);
			container.Register<IDbCache<Guid, CachedFileInfo>, DbCacheHandler<Guid, CachedFileInfo, CachedFileInfoCacheItem>>(Reuse.Singleton);
			container.Register<ScheduleCacheHandler>(Reuse.Singleton);
			container.Register<IDbCache<Guid, Organization>, DbCacheHandler<Guid, Organization, OrganizationCacheItem>>(Reuse.Singleton);
			container.Register<IDbCache<Guid, SubjectData>, DbCacheHandler<Guid, SubjectData, SubjectCacheItem>>(Reuse.Singleton);
			container.Register<IDbCache<Guid, GroupData>, DbCacheHandler<Guid, GroupData, GroupCacheItem>>(Reuse.Singleton);
			// The test status and test participation caches use their own handler classes instead
			// of the generic DbCacheHandler.
			container.Register<IDbCache<Guid, TestStatusPlain>, TestStatusCacheHandler>(Reuse.Singleton);
			container.Register<IDbCache<Guid, ParticipateTestPlain>, ParticipateTestCacheHandler>(Reuse.Singleton);
			container.Register<IDbCache<Guid, TeacherParticipantData>, DbCacheHandler<Guid, TeacherParticipantData, TeacherParticipantCacheItem>>(Reuse.Singleton);
			container.Register<ITemporalDbCache<Guid, PushNotificationData>, TemporalDbCacheHandler<Guid, PushNotificationData, PushNotificationCacheItem>>(Reuse.Singleton);
			container.Register<IDbCache<Guid, VisitedItem>, DbCacheHandler<Guid, VisitedItem, VisitedItemCache>>(Reuse.Singleton);

			// Registering ScheduleRepository by its own type and then mapping the interface onto
			// it makes both resolve to one singleton. That same instance also joins the
			// ISuspendable and IRoleResource lists below.
			container.Register<ScheduleRepository>(Reuse.Singleton);
			container.RegisterMapping<IItemsRepository<Guid, ScheduleEventData>, ScheduleRepository>();

			container.Register<IItemsRepository<Guid, AverageGradesItemModel>, AverageGradesRepository>(Reuse.Singleton);
			container.Register<IItemsRepository<Guid, EventGradeData>, EventsGradesRepository>(Reuse.Singleton);
			container.Register<IItemsRepository<Guid, PushNotificationData>, PushNotificationRepository>(Reuse.Singleton);

			container.Register<ICachedItemsProvider<Guid, Organization>, OrganizationsCache>(Reuse.Singleton);
			container.Register<ICachedItemsProvider<Guid, SubjectData>, SubjectsCache>(Reuse.Singleton);
			container.Register<ICachedItemsProvider<Guid, TeacherParticipantData>, TeachersCache>(Reuse.Singleton);

			// AppendNewImplementation keeps all three strategies, so resolving
			// IEnumerable<IIntentStrategy> returns lesson, test and homework strategies rather
			// than only the last one registered.
			container.Register<IIntentStrategy, OpenLessonStrategy>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation);
			container.Register<IIntentStrategy, OpenTestStrategy>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation);
			container.Register<IIntentStrategy, OpenHomeworkStrategy>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation);

			// Sources are registered under their generic interface and then mapped to the short
			// named interfaces, so both names give the same singleton.
			container.Register<IItemsSource<Guid, ScheduleEventData, IScheduleTimeItem>, ScheduleItemsSource>(Reuse.Singleton);
			container.Register<IItemsSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>, AverageGradesSource>(Reuse.Singleton);
			container.Register<IItemsSource<Guid, EventGradeData, EventGradeItemVm>, EventsGradesSource>(Reuse.Singleton);
			container.Register<IItemsSource<Guid, PushNotificationData, PushNotificationItemVm>, PushNotificationsSource>(Reuse.Singleton);

			container.RegisterMapping<IUserScheduleSource, IItemsSource<Guid, ScheduleEventData, IScheduleTimeItem>>();
			container.RegisterMapping<IAverageGradesSource, IItemsSource<Guid, AverageGradesItemModel, AverageCourseGradesItemVm>>();
			container.RegisterMapping<IEventsGradesSource, IItemsSource<Guid, EventGradeData, EventGradeItemVm>>();
			container.RegisterMapping<IPushNotificationsSource, IItemsSource<Guid, PushNotificationData, PushNotificationItemVm>>();

			// Interval sources keep the default transient reuse, so each consumer gets a fresh
			// instance.
			container.Register<IScheduleIntervalSource, ScheduleIntervalSource>();
			container.Register<IAverageGradesIntervalSource, AverageGradesIntervalSource>();
			container.Register<IGradesIntervalSource, GradesIntervalSource>();
			container.Register<IPushNotificationsIntervalSource, PushNotificationsIntervalSource>();

			// The mappings below build composite lists. Resolving IEnumerable of ISuspendable,
			// IAvailableRoleResource, IUserResource, IRoleResource, IAppStartupService or
			// IGlobalService returns every mapped registration. A mapping reuses its target's
			// registration, so the singletons in these lists are the same instances other
			// consumers receive.
			container.RegisterMapping<ISuspendable, IPeriodicContainer>(IfAlreadyRegistered.AppendNewImplementation);

			container.RegisterMapping<ISuspendable, IItemsRepository<Guid, AverageGradesItemModel>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<ISuspendable, IItemsRepository<Guid, EventGradeData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<ISuspendable, IItemsRepository<Guid, ScheduleEventData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<ISuspendable, IItemsRepository<Guid, PushNotificationData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<ISuspendable, NotificationCenter>(IfAlreadyRegistered.AppendNewImplementation);

			container.RegisterMapping<IAvailableRoleResource, ICachedItemsProvider<Guid, Organization>>(IfAlreadyRegistered.AppendNewImplementation);

			container.RegisterMapping<IUserResource, IDbCache<Guid, TestStatusPlain>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IUserResource, IDbCache<Guid, ParticipateTestPlain>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IUserResource, IFileCacheService>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IUserResource, IItemsRepository<Guid, PushNotificationData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IUserResource, NotificationCenter>(IfAlreadyRegistered.AppendNewImplementation);

			container.RegisterMapping<IRoleResource, ICachedItemsProvider<Guid, TeacherParticipantData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IRoleResource, ICachedItemsProvider<Guid, SubjectData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IRoleResource, IItemsRepository<Guid, ScheduleEventData>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IRoleResource, IItemsRepository<Guid, AverageGradesItemModel>>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IRoleResource, IItemsRepository<Guid, EventGradeData>>(IfAlreadyRegistered.AppendNewImplementation);

			container.RegisterMapping<IAppStartupService, AppStateMaintainer>(IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IGlobalService, StartupSyncService>(IfAlreadyRegistered.AppendNewImplementation);
			// RootNavigationHandler joins the IGlobalService list as its own singleton
			// registration rather than through a mapping.
			container.Register<IGlobalService, Services.NavigationService.RootNavigationHandler>(Reuse.Singleton, ifAlreadyRegistered: IfAlreadyRegistered.AppendNewImplementation);
			container.RegisterMapping<IGlobalService, ILocaleService>(IfAlreadyRegistered.AppendNewImplementation);

			//Register intent managers
			container.Register<IIntentManager, IntentManager>(Reuse.Singleton);

			// Transient, so each resolve builds a new updater.
			container.Register<IVisitUpdater, VisitUpdater>(Reuse.Transient);

			container.Register<PushNotificationItemVm>(trackedByScope);

			container.Register<AudioPlayer>(trackedByScope);
			container.Register<AudioRecorder>(reuse: trackedByScope);
			// Runs on every AudioPlayer resolve and logs the scope name, or null when the player
			// is resolved outside any scope.
			container.RegisterInitializer<AudioPlayer>((item, context) =>
				logger.Debug("AudioItem scope: {Scope}", context.CurrentScope?.Name));

			// The third Setup.With flag (openResolutionScope in DryIoc's signature) makes this
			// transient open its own resolution scope. The page and overlay view models below set
			// the same flag, so each one's dependencies resolve inside a scope of its own.
			container.Register<AudioPlayerVm>(Reuse.Transient, setup: Setup.With(null, null, true, false, false, false, false, false));

			container.Register<AttachmentVm>(trackedByScope);
			// Opens a resolution scope and also sets the ninth flag (trackDisposableTransient in
			// DryIoc's signature). Its overlay is registered under the concrete CommentAttachments
			// type, not this interface.
			container.Register<ICommentAttachments, CommentAttachments>(setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false, false, true));

			container.Register<AverageCourseGradesItemVm>(trackedByScope);
			container.Register<EventGradeItemVm>(trackedByScope);

			container.Register<IHeaderVm, HeaderVm>(Reuse.Singleton);

			container.Register<AuthorizationVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<CodeSelectionVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<RoleSelectionVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<HomeVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<WidgetsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<AverageGradesListVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<HomeworksVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<ExtraHomeworksVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<PastHomeworksVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<LessonsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<TestsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<SampleVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<TestDetailsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<ScheduleVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<SettingsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			// Both settings sub-interfaces map onto the transient SettingsVm, so each resolve
			// through either interface builds a new SettingsVm. The privacy and data pages below
			// are keyed by these interfaces.
			container.RegisterMapping<IDataAndStorageVm, SettingsVm>();
			container.RegisterMapping<IPrivacyAndSecurityVm, SettingsVm>();

			// Schedule item view models are created per schedule event by the factory delegate
			// below, which hands the event model to them through DryIoc Func wrappers.
			container.Register<TestItemVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));
			container.Register<HomeworklikeTestItemVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));
			container.Register<MockTestItemVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));
			container.Register<LessonItemVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));
			container.Register<HomeworkItemVm>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));

			container.Register<EditProfileVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));
			container.Register<SubjectGradesVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));

			// ParticipateTestVm is also what IClassroomEvent<TestItemVm> resolves to, through the
			// mapping in RegisterTests.
			container.Register<ParticipateTestVm>(Reuse.Transient);
			container.Register<ParticipateHomeworklikeTestVm>(Reuse.Transient);
			container.Register<LessonVcsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<LessonDetailsVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<HomeworkProcessingVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));

			container.Register<CalendarOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));
			container.Register<HomeMenuOverlayVm>(Reuse.Transient);

			container.Register<NotificationsOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));
			container.Register<NotificationLastOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false));

			container.Register<SampleOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<SampleTopOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<ConfirmOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));

			container.Register<ApplyModalOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>) null, true));
			container.Register<FinishTestOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));

			container.Register<ScheduleFilterOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));

			container.Register<SingleSelectOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));

			container.Register<SubmitHomeworkOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));
			container.Register<QuestionResultOverlayVm>(Reuse.Transient);

			container.Register<SampleTransientOverlayVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true));

			// Singleton factory that turns a schedule model into its list item view model. Each
			// branch resolves a Func wrapper whose argument DryIoc passes into the view model's
			// constructor. For example, TestData with a Mock type gives MockTestItemVm and
			// LessonData gives LessonItemVm, while any other model type throws
			// ArgumentOutOfRangeException.
			container.RegisterDelegate<Func<ScheduleEventData, IScheduleTimeItem>>(x => data =>
			{
				switch (data)
				{
					// The Mock and Homeworklike guards must stay ahead of the unguarded TestData
					// case, which would otherwise catch every test.
					case TestData test when test.Type.Is(CommonScheduleType.Mock):
						return x.Resolve<Func<TestData, MockTestItemVm>>().Invoke(test);

					case TestData test when test.Type.Is(CommonScheduleType.Homeworklike):
						return x.Resolve<Func<TestData, HomeworklikeTestItemVm>>().Invoke(test);

					case TestData test:
						return x.Resolve<Func<TestData, TestItemVm>>().Invoke(test);

					case LessonData lesson:
						return x.Resolve<Func<LessonData, LessonItemVm>>().Invoke(lesson);

					case HomeworkData homework:
						return x.Resolve<Func<HomeworkData, HomeworkItemVm>>().Invoke(homework);

					default:
						throw new ArgumentOutOfRangeException("Unknown Schedule item model");
				}
			}, Reuse.Singleton);

			// Same setup as the schedule item view models: transient, and accepted as a disposable
			// transient.
			container.Register<ScheduleTimeManager>(setup: Setup.With(null, (Func<Request, bool>)null, false, false, false, false, false, true));

			//screens
			container.RegisterPage<AuthorizationVm, AuthorizationPage>();
			// Pages are registered as IViewFor of their view model with default transient reuse,
			// so ResolvePage<TVm> builds a new page on each call.
			container.RegisterPage<CodeSelectionVm, CodeSelectionModalPage>();
			container.RegisterPage<HomeVm, HomePage>();
			container.RegisterPage<WidgetsVm, WidgetsPage>();

			//overlays
			container.RegisterPage<SampleVm, SampleHeaderPage>();
			container.RegisterPage<TestDetailsVm, TestDetailsPage>();
			container.RegisterPage<ParticipateTestVm, ParticipateTestPage>();
			container.RegisterPage<ParticipateHomeworklikeTestVm, ParticipateSubmittableTestPage>();
			container.RegisterPage<TestResultsPageVm, TestResultsLightPage>();
			// Keyed by the IScheduleEventsList interface, so callers must ask ResolvePage for that
			// interface rather than for a concrete list view model.
			container.RegisterPage<IScheduleEventsList, ScheduleEventsListPage>();
			container.RegisterPage<HomeworksVm, HomeworksPage>();

			container.RegisterPage<SettingsVm, SettingsPage>();

			container.RegisterPage<EditProfileVm, EditProfilePage>();
			container.RegisterPage<LessonDetailsVm, LessonDetailsPage>();
			container.RegisterPage<LessonVcsVm, LessonVcsPage>();

			container.RegisterPage<HomeworkProcessingVm, HomeworkProcessingPage>();

			container.RegisterPage<IPrivacyAndSecurityVm, PrivacyAndSecurityPage>();
			container.RegisterPage<IDataAndStorageVm, DataAndStoragePage>();

			container.RegisterPage<AverageGradesListVm, AverageGradesPage>();
			container.RegisterPage<SubjectGradesVm, SubjectGradesPage>();

			// Overlays are registered as IBaseOverlay of their view model through RegisterOverlay,
			// which lets disposable overlays be transients.
			container.RegisterOverlay<SampleOverlayVm, NotImplementedOverlay>();
			container.RegisterOverlay<SampleTopOverlayVm, SampleTopOverlay>();

			container.RegisterOverlay<CalendarOverlayVm, CalendarOverlay>();
			container.RegisterOverlay<HomeMenuOverlayVm, HomeMenuOverlay>();
			container.RegisterOverlay<NotificationsOverlayVm, NotificationsOverlay>();
			container.RegisterOverlay<NotificationLastOverlayVm, NotificationLastOverlay>();
			container.RegisterOverlay<ConfirmOverlayVm, ConfirmOverlay>();

			container.RegisterOverlay<ApplyModalOverlayVm, ApplyModalOverlay>();
			container.RegisterOverlay<FinishTestOverlayVm, FinishTestOverlay>();

			container.RegisterOverlay<CameraOverlayVm, CameraOverlay>();

			container.RegisterOverlay<SampleTransientOverlayVm, SampleTransientOverlay>();

			container.RegisterOverlay<RoleSelectionVm, RoleSelectionOverlay>();
			container.RegisterOverlay<ScheduleFilterOverlayVm, ScheduleFilterOverlay>();
			container.RegisterOverlay<SingleSelectOverlayVm, SingleSelectOverlay>();

			container.RegisterOverlay<CommentAttachments, CommentAttachmentsOverlay>();
			container.RegisterOverlay<SubmitHomeworkOverlayVm, SubmitHomeworkOverlay>();

			container.RegisterOverlay<QuestionResultOverlayVm, QuestionResultOverlay>();

			RegisterRest();
			RegisterTests();

			// Splat's locator is pointed at the container first, so the Splat and ReactiveUI
			// initialisers that follow write their default registrations into this same container
			// through CurrentMutable.
			Locator.SetLocator(new Splat.DryIoc.DryIocDependencyResolver(container));
			Splat.ServiceLocationInitialization.InitializeSplat(Locator.CurrentMutable);
			ReactiveUI.DependencyResolverMixins.InitializeReactiveUI(Locator.CurrentMutable);
		}

		/// <summary>
		/// Resolves from the shared container. It throws if no init call has created the container,
		/// and DryIoc throws when T has no registration.
		/// </summary>
		public static T Resolve<T>() where T : class
		{
			return container.Resolve<T>();
		}

		/// <summary>
		/// Returns the page registered for TVm through RegisterPage; with transient reuse, each
		/// call gives a new page.
		/// </summary>
		public static IViewFor<TVm> ResolvePage<TVm>() where TVm : class, IBaseVm
		{
			return container.Resolve<IViewFor<TVm>>();
		}

		/// <summary>
		/// Public helpers for RegisterPlatform handlers. This one uses DryIoc's default transient
		/// reuse, so each resolve creates a new T.
		/// </summary>
		public static void RegisterTransientAsInterface<T, TInterface>()
			where T : class, TInterface
			where TInterface : class
		{
			container.Register<TInterface, T>();
		}

		/// <summary>
		/// Singleton variant: the first resolve creates T and later resolves return that same
		/// object for the container's life.
		/// </summary>
		public static void RegisterSingleInstanceAsInterface<T, TInterface>()
			where T : class, TInterface
			where TInterface : class
		{
			container.Register<TInterface, T>(Reuse.Singleton);
		}

		/// <summary>
		/// Registers the given object under TInterface only. T just constrains the argument's type
		/// and is not registered itself.
		/// </summary>
		public static void RegisterInstance<T, TInterface>(T instance)
			where T : class, TInterface
			where TInterface : class
		{
			container.RegisterInstance<TInterface>(instance);
		}

		/// <summary>
		/// The IBasePage&lt;TVm&gt; constraint makes a page paired with the wrong view model fail
		/// at compile time.
		/// </summary>
		private static void RegisterPage<TVm, TPage>(this IRegistrator registrator)
			where TVm : class, IBaseVm
			where TPage : IBasePage<TVm>
		{
			registrator.Register<IViewFor<TVm>, TPage>();
		}

		/// <summary>
		/// allowDisposableTransient lets a disposable overlay be registered as a transient without
		/// DryIoc rejecting it.
		/// </summary>
		private static void RegisterOverlay<TVm, TOverlay>(this IRegistrator registrator)
			where TVm : BaseVm
			where TOverlay : Views.Overlays.IBaseOverlay<TVm>
		{
			registrator.Register<Views.Overlays.IBaseOverlay<TVm>, TOverlay>(setup: Setup.With(allowDisposableTransient: true));
		}
		#endregion

		/// <summary>
		/// Returns the implementation type of the first service factory registered for TService, or
		/// null when there is none. For example, ICachedItemsProvider&lt;Guid, Organization&gt;
		/// gives OrganizationsCache.
		/// </summary>
		public static Type GetImplementationTypeFor<TService>()
		{
			return container.GetRegisteredFactories(typeof(TService), null, FactoryType.Service).FirstOrDefault()?.ImplementationType;
		}

		/// <summary>
		/// Lists the implementation types of all registrations whose service type has TVm as a
		/// direct generic argument; nested arguments are not searched. For example, RoleSelectionVm
		/// matches IBaseOverlay&lt;RoleSelectionVm&gt; and yields RoleSelectionOverlay. ToList runs
		/// the query once, at call time.
		/// </summary>
		public static IEnumerable<Type> GetServiceTypeFor<TVm>() =>
			container.GetServiceRegistrations()
				.Where(x => x.ServiceType.GenericTypeArguments.Contains(typeof(TVm)))
				.Select(x => x.ImplementationType)
				.ToList();

		/// <summary>
		/// Logs three composite lists. Each call resolves every member, so it also creates any
		/// singleton in those lists that did not exist yet.
		/// </summary>
		public static void LogComposites()
		{
			LogComposite<IRoleResource>();
			LogComposite<IUserResource>();
			LogComposite<ISuspendable>();
		}

		/// <summary>
		/// Debug aid that logs where a few registrations resolve. The TeacherParticipantData query
		/// finds the DbCacheHandler and TeachersCache registrations, because both service types
		/// take that type as a direct argument.
		/// </summary>
		static void LogTypeResolving()
		{
			var implOrganizationProvider = CompositionRoot.GetImplementationTypeFor<ICachedItemsProvider<Guid, Organization>>();
			logger.Debug("GetImplementationTypeFor {CompositeType}: \n{Service}", "ICachedItemsProvider<Guid, Organization>", implOrganizationProvider.FullName);
			var roleSelectionResources = CompositionRoot.GetServiceTypeFor<RoleSelectionVm>();
			foreach (var roleSelectionResource in roleSelectionResources)
			{
				logger.Debug("GetServiceTypeFor {CompositeType}: \n{Service}", "RoleSelectionVm", roleSelectionResource.FullName);
			}

			var teacherParticipantDataResource = CompositionRoot.GetServiceTypeFor<TeacherParticipantData>();
			foreach (var teacherParticipantData in teacherParticipantDataResource)
			{
				logger.Debug("GetServiceTypeFor {CompositeType}: \n{Service}", "TeacherParticipantData", teacherParticipantData.FullName);
			}
		}

		private static void LogComposite<T>()
		{
			// Resolving IEnumerable<T> instantiates every registration of T. Only the runtime type
			// names are logged, one per line.
			var resolvedServices = container.Resolve<IEnumerable<T>>();
			logger.Debug(
				"Registered {CompositeType}: \n{Items}",
				typeof(T).Name,
				string.Join(",\n", resolvedServices.Select(x => x.GetType().Name)));
		}

		/// <summary>
		/// Registers the objects used while taking and reviewing tests. Most delegate factories
		/// here are scoped, so they must be resolved inside an open scope, and the objects they
		/// build belong to that scope.
		/// </summary>
		private static void RegisterTests()
		{
			// ConstructorWithResolvableArguments makes DryIoc pick a constructor whose arguments
			// it can all resolve, instead of requiring a single constructor.
			container.Register<SubmitAttachmentVm>(trackedByScope, made: FactoryMethod.ConstructorWithResolvableArguments);
			container.Register<ISubmitAttachments, SubmitAttachmentsVm>(trackedByScope);

			container.Register<TextQuestion>(trackedByScope);
			container.Register<ImageQuestion>(trackedByScope);
			container.Register<AudioQuestion>(trackedByScope);

			container.Register<SingleSelectionAnswerParticipatingStrategy>(trackedByScope);
			container.Register<MultiSelectionAnswerParticipatingStrategy>(trackedByScope);
			container.Register<TextAnswerParticipatingStrategy>(trackedByScope);
			container.Register<AttachmentsAnswerParticipatingStrategy>(trackedByScope);
			container.Register<FileAttachmentCreator>(trackedByScope);
			container.Register<VoiceAttachmentCreator>(trackedByScope);

			// Maps a question to its answering strategy by answer type. x is the resolver of the
			// scope that created this scoped Func, so strategies are built in that scope. For
			// example, a Text answer resolves TextAnswerParticipatingStrategy with the question
			// alone.
			container.RegisterDelegate<Func<IQuestionItem, ICacheItemInfo, IAnswerParticipatingStrategy>>(
				x =>
					(question, cacheItemInfo) =>
					{
						logger.Debug("IAnswerParticipatingStrategy resolve context: {Context}", x.CurrentScope?.Name);
						// Image, file attachment and Voice answers use the attachments strategy and are the
						// only ones that also receive cacheItemInfo. Unknown answer types fall
						// back to single selection instead of failing.
						return question.AnswerType switch
						{
							TestAnswerType.SingleSelect =>
								x.Resolve<Func<IQuestionItem, SingleSelectionAnswerParticipatingStrategy>>().Invoke(question),
							TestAnswerType.MultipleSelect =>
								x.Resolve<Func<IQuestionItem, MultiSelectionAnswerParticipatingStrategy>>().Invoke(question),
							TestAnswerType.Text =>
								x.Resolve<Func<IQuestionItem, TextAnswerParticipatingStrategy>>().Invoke(question),
							TestAnswerType.Photo or TestAnswerType.Attachment =>
								x.Resolve<Func<IQuestionItem, ICacheItemInfo, AttachmentsAnswerParticipatingStrategy>>()
									.Invoke(question, cacheItemInfo),
							TestAnswerType.Voice =>
								x.Resolve<Func<IQuestionItem, ICacheItemInfo, AttachmentsAnswerParticipatingStrategy>>()
									.Invoke(question, cacheItemInfo),
							_ =>
								x.Resolve<Func<IQuestionItem, SingleSelectionAnswerParticipatingStrategy>>().Invoke(question),
						};
					},
				Reuse.Scoped);

			// Image and Attachment units share FileAttachmentCreator and Voice uses
			// VoiceAttachmentCreator. Any other SubmitType throws ArgumentOutOfRangeException
			// rather than falling back to a default creator.
			container.RegisterDelegate<Func<ISubmitUnitInfo, IAttachmentCreator>>(
				x =>
					submitUnit =>
						submitUnit.SubmitType switch
						{
							SubmitType.Image => x.Resolve<Func<ISubmitUnitInfo, FileAttachmentCreator>>().Invoke(submitUnit),
							SubmitType.Attachment => x.Resolve<Func<ISubmitUnitInfo, FileAttachmentCreator>>().Invoke(submitUnit),
							SubmitType.Voice => x.Resolve<Func<ISubmitUnitInfo, VoiceAttachmentCreator>>().Invoke(submitUnit),
							_ => throw new ArgumentOutOfRangeException(
								$"Implement special attachment creator for type {submitUnit.SubmitType}!"),
						},
				Reuse.Scoped);

			//Key - questionType
			container.RegisterDelegate<Func<int, TestQuestion, ICacheItemInfo, IParticipatingQuestionItem>>(
				x =>
					(number, question, cacheItemInfo) =>
					{
						logger.Debug("IParticipatingQuestionItem resolve context: {Context}", x.CurrentScope?.Name);
						// Text, Audio and Image questions each get their own item type, and any
						// other question type is shown as a TextQuestion. The number and
						// cacheItemInfo arguments pass unchanged through the Func wrapper to the
						// item's constructor.
						return question.QuestionType switch
						{
							TestQuestionType.Text => x.Resolve<Func<int, TestQuestion, ICacheItemInfo, TextQuestion>>()
								.Invoke(number, question, cacheItemInfo),
							TestQuestionType.Audio => x.Resolve<Func<int, TestQuestion, ICacheItemInfo, AudioQuestion>>()
								.Invoke(number, question, cacheItemInfo),
							TestQuestionType.Image => x.Resolve<Func<int, TestQuestion, ICacheItemInfo, ImageQuestion>>()
								.Invoke(number, question, cacheItemInfo),
							_ => x.Resolve<Func<int, TestQuestion, ICacheItemInfo, TextQuestion>>().Invoke(number, question,
								cacheItemInfo),
						};
					},
				Reuse.Scoped);

			// Makes IClassroomEvent<TestItemVm> resolve to a ParticipateTestVm.
			container.RegisterMapping<IClassroomEvent<TestItemVm>, ParticipateTestVm>();
			// Scoped, so each maintainer scope opened below gets its own cache sync and tracker
			// client.
			container.Register<ParticipateTestCacheSync>(Reuse.Scoped);
			container.Register<IClassroomTrackerClient, ClassroomTrackerClient>(Reuse.Scoped);
			// preventDisposal means that ending the scope does not dispose these maintainers.
			container.Register<SimpleProcessingMaintainer>(
				Reuse.Scoped,
				setup: Setup.With(preventDisposal: true));
			container.Register<TrackingClassroomMaintainer<TestItemVm>>(
				Reuse.Scoped,
				setup: Setup.With(preventDisposal: true));
			// Builds the maintainer for a schedule item inside a new scope named by the item's Id,
			// so each call gets its own scoped cache sync, tracker client and maintainer. The item
			// is registered into that scope under several types, and as TestItemVm when it is one,
			// so constructors there can ask for any of them.
			container.RegisterDelegate<Func<IScheduleStatusItem, IClassroomMaintainer>>(
				context => schedule =>
				{
					logger.Debug("IClassroomMaintainer delegate scope: {Context}", context.CurrentScope?.Name);

					// Opened without trackInParent, unlike the results scope below, so this scope
					// is not tied to its parent's disposal.
					var resolverContext = context.OpenScope(schedule.Id);
					logger.Debug("IClassroomMaintainer resolve scope: {Context}", resolverContext.CurrentScope?.Name);
					// The generic type is inferred from the parameter, so this call registers the
					// item as IScheduleStatusItem.
					resolverContext.Use(schedule);
					resolverContext.Use<IScheduleItem>(schedule);
					resolverContext.Use<ICacheItemInfo>(schedule);
					if (schedule is TestItemVm testItemVm)
					{
						resolverContext.Use(testItemVm);
					}

					// The mock and homeworklike cases must come before the TestItemVm case,
					// because both are passed where a TestItemVm is expected. A mock test gets a
					// SimpleProcessingMaintainer alone. A homeworklike test gets one plus a
					// factory that creates its ParticipateHomeworklikeTestVm. Any other TestItemVm
					// gets a TrackingClassroomMaintainer, and non-test items throw.
					return schedule switch
					{
						MockTestItemVm mockTestVm => resolverContext.Resolve<Func<TestItemVm, SimpleProcessingMaintainer>>().Invoke(mockTestVm),
						HomeworklikeTestItemVm homeworklikeTestVm => resolverContext.Resolve<Func<TestItemVm, Func<TestItemVm, IClassroomMaintainer, IClassroomEvent<TestItemVm>>, SimpleProcessingMaintainer>>()
							.Invoke(homeworklikeTestVm, resolverContext.Resolve<Func<TestItemVm, IClassroomMaintainer, ParticipateHomeworklikeTestVm>>()),
						TestItemVm testVm => resolverContext.Resolve<Func<TestItemVm, TrackingClassroomMaintainer<TestItemVm>>>()
							.Invoke(testVm),
						_ => throw new ArgumentOutOfRangeException(
							$"Implement special participating Vm for type {schedule.Type}!"),
					};
				});

			// Result items and answer result strategies take the scope-tracked reuse, so each
			// review scope owns its own instances.
			container.Register<TextQuestionResult>(trackedByScope);
			container.Register<ImageQuestionResult>(trackedByScope);
			container.Register<AudioQuestionResult>(trackedByScope);

			container.Register<ChoicesAnswerResultStrategyBase>(trackedByScope);
			container.Register<TextAnswerResultStrategy>(trackedByScope);
			container.Register<AttachmentsAnswerResultStrategy>(trackedByScope);

			// Single and multiple choice share one result strategy, and so do image, file attachment and voice.
			// Unknown answer types also use the choices strategy.
			container.RegisterDelegate<Func<IQuestionResultItem, IAnswerStrategy>>(
				x =>
					questionResult =>
						questionResult.AnswerType switch
						{
							TestAnswerType.SingleSelect =>
								x.Resolve<Func<IQuestionResultItem, ChoicesAnswerResultStrategyBase>>().Invoke(questionResult),
							TestAnswerType.MultipleSelect =>
								x.Resolve<Func<IQuestionResultItem, ChoicesAnswerResultStrategyBase>>().Invoke(questionResult),
							TestAnswerType.Text =>
								x.Resolve<Func<IQuestionResultItem, TextAnswerResultStrategy>>().Invoke(questionResult),
							TestAnswerType.Photo or TestAnswerType.Attachment =>
								x.Resolve<Func<IQuestionResultItem, AttachmentsAnswerResultStrategy>>().Invoke(questionResult),
							TestAnswerType.Voice =>
								x.Resolve<Func<IQuestionResultItem, AttachmentsAnswerResultStrategy>>().Invoke(questionResult),
							_ =>
								x.Resolve<Func<IQuestionResultItem, ChoicesAnswerResultStrategyBase>>().Invoke(questionResult),
						},
				Reuse.Scoped);

			container.RegisterDelegate<Func<int, AppliedTestQuestion, IQuestionResultItem>>(
				context =>
					(number, questionResult) =>
					{
						logger.Debug("IQuestionResultItem resolve context: {Context}", context.CurrentScope?.Name);
						// The switch reads QuestionType from the applied question's Question.
						// Text, Audio and Image map to their own result type, and any other type
						// falls back to TextQuestionResult.
						return questionResult.Question.QuestionType switch
						{
							TestQuestionType.Text => context.Resolve<Func<int, AppliedTestQuestion, TextQuestionResult>>()
								.Invoke(number, questionResult),
							TestQuestionType.Audio => context.Resolve<Func<int, AppliedTestQuestion, AudioQuestionResult>>()
								.Invoke(number, questionResult),
							TestQuestionType.Image => context.Resolve<Func<int, AppliedTestQuestion, ImageQuestionResult>>()
								.Invoke(number, questionResult),
							_ => context.Resolve<Func<int, AppliedTestQuestion, TextQuestionResult>>().Invoke(number, questionResult),
						};
					},
				Reuse.Scoped);

			// The results page view model is transient. Both it and TestResultsVm open a
			// resolution scope and are accepted as disposable transients (third and eighth
			// Setup.With flags).
			container.Register<TestResultsPageVm>(Reuse.Transient, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false, true));
			container.Register<TestResultsVm>(trackedByScope, setup: Setup.With(null, (Func<Request, bool>)null, true, false, false, false, false, true));
			// Builds a results view model in a child scope opened with trackInParent set, so the
			// child scope is disposed along with the scope this delegate was resolved from. The
			// applied test and the schedule item are registered there under several types before
			// TestResultsVm is resolved in that scope.
			container.RegisterDelegate<Func<IScheduleTimeItem, AppliedTest, TestResultsVm>>(
				context => (schedule, appliedTest) =>
				{
					logger.Debug("TestResultsVm context scope: {Scope}", context.CurrentScope?.Name);
					var childContext = context.OpenScope(nameof(TestResultsVm), true);
					logger.Debug("TestResultsVm child scope: {Scope}", childContext.CurrentScope?.Name);
					childContext.Use(appliedTest);
					childContext.Use(schedule);
					// For a schedule item that is not an IScheduleStatusItem, the as cast yields
					// null, and that null is what this call registers.
					childContext.Use(schedule as IScheduleStatusItem);
					childContext.Use<IScheduleItem>(schedule);
					childContext.Use<ICacheItemInfo>(schedule);
					return childContext.Resolve<TestResultsVm>();
				});
		}
	}
}
