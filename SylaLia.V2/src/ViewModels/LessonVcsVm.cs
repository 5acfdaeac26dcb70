/*
 * Runs an in-app video conference page for one lesson. The constructor builds the page Url from
 * the conference link and the current user's name. Each web navigation reported through WebState
 * is then mapped to a VcsState. The first Closed state pops the page, whether it comes from
 * navigation, the leave confirmation or the lesson leaving its joinable period. While the view is
 * active, the lesson is fetched again every polling period so that Item keeps its timing current.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Helpers.PeriodicContainer;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models.Notifications;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.Services;
using SylaLia.V2.Services.Notifications;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.ViewModels
{
    public class LessonVcsVm : FactoryVm, INotificationHandler
    {
        private const string BaseUrl = "https://conference.example/";
        private const string DisplayNameParameter = "#userInfo.displayName=";
        /// <summary>
        /// Throws ArgumentException for a link with no path segment after the root, but only after
        /// the suspend request and the notification handler have already been added to Lifetime.
        /// </summary>
        public LessonVcsVm(
            Uri vcsUri, LessonItemVm lessonItemVm,
            Func<ConfirmOverlayVm> confirmOverlayVmFactory,
            Func<IOverlayPresenter> overlayPresenterFactory,
            IAccountService accountService,
            ILessonService lessonService,
            AppStateMaintainer appStateMaintainer,
            NotificationCenter notificationCenter,
            IPeriodicContainer periodicContainer)
        {
            Item = lessonItemVm;
            Lifetime.Add(appStateMaintainer.AddExternalSuspendRequest());
            notificationCenter
                .AddHandlerEx(this)
                .DisposeWith(Lifetime);

            if (vcsUri.Segments.Length < 2)
            {
                throw new ArgumentException("VCS link is not well-formed!");
            }

            // The first path segment is the conference id; a deeper path such as /room1/x yields
            // "room1/" with its trailing slash.
            string conferenceId = vcsUri.Segments.Skip(1).FirstOrDefault();
            string authority = vcsUri.Scheme + Uri.SchemeDelimiter + vcsUri.Host +
                               (vcsUri.Port != 0 ? $":{vcsUri.Port}" : "");
            string displayName = null;
            string usrName = accountService.CurrentUser?.Name;
            if (!string.IsNullOrEmpty(usrName))
            {
                // The name is quoted and then URL-encoded, so Ann Lee becomes %22Ann+Lee%22; the
                // replace below turns this into %22Ann%20Lee%22.
                string usrNameCleaned = System.Web.HttpUtility.UrlEncode($"\"{usrName}\"");
                usrNameCleaned = !string.IsNullOrWhiteSpace(usrNameCleaned)
                    ? usrNameCleaned.Replace("+", "%20")
                    : string.Empty;
                // displayName stays null for a missing or empty name, and the Url then ends at the
                // conference id.
                if (!string.IsNullOrWhiteSpace(usrNameCleaned))
                {
                    displayName = DisplayNameParameter + usrNameCleaned;
                }
            }

            Conference = new ConferenceParameter
            {
                Authority = authority,
                Id = conferenceId,
                DisplayName = displayName
            };

            Url = Conference.ToString();

            this.WhenAnyValue(p => p.WebState)
                .Where(ws => ws != null)
                .Subscribe(ws =>
                {
                    // A navigation counts as finishing when its URL contains "close" or "done"
                    // anywhere.
                    var success = !string.IsNullOrEmpty(ws.Url) && finishSegments.Any(t => ws.Url.Contains(t));
                    // The arms are tried top to bottom and the first match wins. Navigating to
                    // .../room1/done gives Connecting because the id is checked first. Navigated
                    // to .../done gives Closed. Navigated to any other URL without the id gives
                    // Faulted.
                    State = ws.Type switch
                    {
                        WebNavigationType.Navigating when ws.Url.Contains(Conference.Id) => VcsState.Connecting,
                        WebNavigationType.Navigated when ws.Url.Contains(Conference.Id) => VcsState.Connected,
                        WebNavigationType.Navigating when success => VcsState.Closed,
                        WebNavigationType.Navigated when !ws.Url.Contains(Conference.Id) && success => VcsState.Closed,
                        WebNavigationType.UserDismiss => VcsState.Closed,
                        _ => VcsState.Faulted
                    };
                })
                .DisposeWith(Lifetime);

            // Only the first Closed pops the page; Take(1) keeps later Closed values from popping
            // again.
            this.WhenAnyValue(p => p.State)
                .Where(s => s == VcsState.Closed)
                .Take(1)
                .Subscribe(a => { NavigationService.Navigate(NavigationRequest.Pop()); });

            // Shows a yes/no overlay; only confirming sets Closed, which triggers the pop above,
            // and cancelling leaves the state unchanged.
            LeaveCommand = ReactiveCommand.CreateFromObservable(() => Observable.FromAsync(async () =>
                {
                    var presenter = overlayPresenterFactory();
                    await presenter.Show(() =>
                    {
                        var overlayVm = confirmOverlayVmFactory();
                        overlayVm.Title = Localize.WantToLeaveClassroom;
                        overlayVm.Description = string.Empty;
                        overlayVm.ConfirmButtonTitle = Localize.Yes;
                        overlayVm.CancelButtonTitle = Localize.No;
                        overlayVm.ConfirmCommand.Take(1).Subscribe(async _ => { State = VcsState.Closed; });
                        return Task.FromResult(overlayVm);
                    });
                }))
                .DisposeWith(Lifetime);

            // Closes the page once the lesson's TimeState is no longer in its can-join period.
            this.WhenAnyValue(p => p.Item.TimeState)
                .Where(s => !s.IsInCanJoinPeriod())
                .Take(1)
                .Subscribe(a => { State = VcsState.Closed; })
                .DisposeWith(Lifetime);
            this.WhenActivated(d =>
            {
                // Each timer tick produces a request observable. Concat runs these one at a time,
                // so a new fetch starts only after the previous one ends. The subscription is
                // disposed when the view deactivates.
                Observable.Concat(
                        Observable.Interval(DataPollingPeriod)
                            .ObserveOn(RxApp.TaskpoolScheduler).Select(a =>
                            {
                                return Observable.FromAsync(async ct =>
                                {
                                    // Allows up to 10 attempts; Item is updated only from a
                                    // successful, non-default result.
                                    var response = await ApiHandler.TryRequestAsync(_ => lessonService.Get(Item.Id),
                                        true, maxAttempts: 10, cancellationToken: ct).ConfigureAwait(false);
                                    if (response.IsSuccessful && !response.Result.IsDefault())
                                    {
                                        Item.ValidateWith(response.Result);
                                    }
                                });
                            })
                    )
                    .Subscribe()
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// The interval between lesson refreshes while the page is active, 10 seconds.
        /// </summary>
        private TimeSpan DataPollingPeriod = TimeSpan.FromMilliseconds(10000);

        [Reactive] public VcsState State { get; set; }

        public LessonItemVm Item { get; }

        public ConferenceParameter Conference { get; set; }

        [Reactive] public string Url { get; set; }

        [Reactive] public WebNavigationState WebState { get; set; }

        public ReactiveCommand<Unit, Unit> LeaveCommand { get; }

        /// <summary>
        /// Returns true for every notification while this page is registered.
        /// </summary>
        public bool ShouldDismissNotification(PushNotificationData notification)
        {
            return true;
        }

        /// <summary>
        /// Substrings that mark a navigation as the end of the conference.
        /// </summary>
        protected static readonly string[] finishSegments = { "close", "done" };
    }

    /// <summary>
    /// Holds the pieces of the conference Url. ToString joins them as authority/id followed by the
    /// display-name fragment, which adds nothing when it is null.
    /// </summary>
    public struct ConferenceParameter
    {
        public string Authority { get; set; }

        public string Id { get; set; }
        public string DisplayName { get; set; }

        public override string ToString()
        {
            return $"{Authority}/{Id}{DisplayName}";
        }
    }
}
