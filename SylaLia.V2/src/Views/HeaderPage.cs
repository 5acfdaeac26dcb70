/*
 * Abstract page that builds its screen from a LayoutParameter. An absolute RootLayout holds an
 * optional full-screen background, an optional header and a container for MainContent, all placed
 * from LayoutEx safe-area and header metrics. Setting LayoutParameter creates that container and
 * makes the root layout the page Content, so it must come before MainContent, whose callback
 * writes into the container. On activation it applies the status bar tone, reveals Fabs one at a
 * time and toasts connectivity changes. The back button closes popups, then overlays, then a
 * custom action, and only then pops the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using ReactiveUI;
using Xamarin.Forms;
using Campus.Common.SharedHelpers.Extensions;
using System.Linq;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.IconFont;
using ImTools;

namespace SylaLia.V2.Views
{
    [ContentProperty(nameof(MainContent))]
    public abstract partial class HeaderPage<TViewModel> : BasePage<TViewModel>, Services.OverlayPresenter.IOverlayHolder, IToastHolder
        where TViewModel : class, IBaseVm, INotifyPropertyChanged
    {
        #region Bindable-Properties

        /// <summary>
        /// Its callback throws ArgumentException for any new value that isn't a LayoutParameter.
        /// </summary>
        public static readonly BindableProperty LayoutParameterProperty = BindableProperty.Create(
            nameof(LayoutParameter),
            typeof(LayoutParameter),
            typeof(HeaderPage<>),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnLayoutParameterPropertyChanged);

        /// <summary>
        /// Its callback throws ArgumentException for any new value that isn't a View.
        /// </summary>
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(
            nameof(MainContent),
            typeof(View),
            typeof(HeaderPage<>),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnMainContentPropertyChanged);

        #endregion

        #region Properties

        protected readonly RootLayout rootLayout;

        public LayoutParameter LayoutParameter
        {
            get => GetValue(LayoutParameterProperty) as LayoutParameter;
            set => SetValue(LayoutParameterProperty, value);
        }

        public View MainContent
        {
            get => GetValue(MainContentProperty) as View;
            set => SetValue(MainContentProperty, value);
        }

        private View backgroundView;
        private View headerView;

        /// <summary>
        /// ActivateFabs adds these to the root layout, and ShowToast may append a toast to the
        /// list.
        /// </summary>
        public IList<Fab> Fabs { get; } = new List<Fab>();
        /// <summary>
        /// Milliseconds awaited after each Fab activates, so three Fabs take about 750 ms.
        /// </summary>
        private const int fabActivationDelay = 250;

        private ContentView mainContainerView;

        #endregion

        public HeaderPage()
        {
            rootLayout = new RootLayout();

            // The callback awaits ActivateFabs, so the toast subscription below starts only after
            // the staggered Fab activation ends.
            this.WhenActivated(async d =>
            {

                SetStatusBarTone(LayoutParameter?.StatusBarTone);
                await ActivateFabs();

                // With Fabs present, a PanelLayout in the container is given Fab.FabZoneHeight of
                // compensation at the Fabs level.
                if (Fabs.NotNullAndAny())
                {
                    if (mainContainerView.Content is PanelLayout container)
                    {
                        container.SetCompensation(Fab.FabZoneHeight, LayoutLevel.Fabs);
                    }
                }

                if (ViewModel == null)
                    return;

                // Show toast, when connectivity goes offline
                ViewModel.Connection
                 .SkipWhile(x => x)

                 // No action if we're start connected
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Subscribe(connectivity =>
                 {
                     // Once the leading true values are skipped, false shows a NoInternet toast
                     // with no duration and true a one-second Connected toast; a stream that
                     // starts false toasts at once.
                     var toast = connectivity ? new ToastRequest(Localize.Connected, ToastType.Positive, TimeSpan.FromSeconds(1)) : new ToastRequest(Localize.NoInternet, ToastType.Negative);
                     ShowToast(toast);
                 }).DisposeWith(d);

                // Hide toast, when we're leave page
                d.Add(Disposable.Create(() => HideToast()));
            });
        }

        #region Navigation

        /// <summary>
        /// Override and return true to consume the back press before the default pop.
        /// </summary>
        protected virtual bool CustomBackButtonAction() => false;

        #endregion

        #region Hardware

        /// <summary>
        /// Always returns true; the checks run in order and stop at the first that acted.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (CheckAndClosePendingPopups())
            {
                return true;
            }

            if (CheckAndHidePendingOverlays())
            {
                return true;
            }

            if (CustomBackButtonAction())
            {
                return true;
            }

            NavigationService.Navigate(NavigationRequest.Pop());
            return true;
        }

        protected bool CheckAndHidePendingOverlays()
        {
            if (HasShownOverlays)
            {
                HideOverlays();
                return true;
            }

            return false;
        }

        #endregion

        #region Events

        private static void OnLayoutParameterPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Rejects a misconfigured binding instead of leaving the page without layout.
            if (!(bindable is HeaderPage<TViewModel> page) || !(newvalue is LayoutParameter layoutParameter))
                throw new ArgumentException("HeaderPage LayoutParameter misconfiguration");

            page.SetupMainLayout(layoutParameter);
        }

        private void SetupMainLayout(LayoutParameter layoutParameter)
        {
            // The background spans the full LayoutEx width and height from the origin.
            if (layoutParameter.Background.IsNotDefault())
            {
                backgroundView = layoutParameter.Background;
                rootLayout.AddOrReplaceInMain(backgroundView, new Rectangle(0, 0, LayoutEx.Width, LayoutEx.Height));
            }

            // A new container is made on each call; it is input transparent but its children are
            // not, so touches on empty areas reach views beneath while MainContent stays
            // interactive.
            mainContainerView = new ContentView()
            {
                InputTransparent = true,
                CascadeInputTransparent = false,
            };

            if (layoutParameter.Header.IsNotDefault())
            {
                headerView = layoutParameter.Header;
                rootLayout.AddOrReplaceInMain(headerView, new Rectangle(0,
                        LayoutEx.TopSafeArea + LayoutEx.DefaultContentTopMargin.Value,
                        LayoutEx.Width,
                        LayoutEx.HeaderHeight.Value),
                        AbsoluteLayoutFlags.None);

                // Content starts below the header plus HeaderSpacing, and its height loses that
                // spacing; with TopSafeArea 20, margin 10, header 60 and spacing 8 it starts at y
                // = 98.
                rootLayout.AddOrReplaceInMain(mainContainerView,
                        new Rectangle(0,
                            LayoutEx.TopSafeArea +
                            LayoutEx.DefaultContentTopMargin.Value +
                            LayoutEx.HeaderHeight.Value +
                            layoutParameter.HeaderSpacing,
                        LayoutEx.Width,
                        layoutParameter.ExcludeBottomSafeArea
                            ? LayoutEx.HeightHeaderAndBottomSafe - layoutParameter.HeaderSpacing
                            : LayoutEx.HeightHeaderSafe - layoutParameter.HeaderSpacing),
                        AbsoluteLayoutFlags.None);
            }
            else
            {
                // Without a header the container starts right below the top safe area.
                rootLayout.AddOrReplaceInMain(mainContainerView,
                    new Rectangle(0,
                        LayoutEx.TopSafeArea,
                        LayoutEx.Width,
                        layoutParameter.ExcludeBottomSafeArea
                            ? LayoutEx.HeightTopAndBottomSafe
                            : LayoutEx.HeightTopSafe),
                    AbsoluteLayoutFlags.None);
            }

            SetStatusBarTone(layoutParameter?.StatusBarTone);
            // Content is assigned only here, so the page is empty until LayoutParameter is set.
            SetContent();
        }

        protected async Task ActivateFabs()
        {
            if (!Fabs.NotNullAndAny())
                return;

            // Remove debug-only Fabs
            if (Fabs.Any(a => a.ForDebug))
                Fabs.Where(a => a.ForDebug).ToArray().ForEach(t => Fabs.Remove(t));

            // Show all Fabs
            foreach (var fab in Fabs)
            {
                // Fabs already in the layout from an earlier activation are not added twice but
                // are activated again.
                if(!rootLayout.ContainsFab(fab))
                    rootLayout.AddFab(fab);

                fab.Activate();
                await Task.Delay(fabActivationDelay);
            }
        }

        /// <summary>
        /// Deactivates each Fab and leaves it in the root layout.
        /// </summary>
        protected void DeactivateFabs()
        {
            if (Fabs.NotNullAndAny())
            {
                foreach (var fab in Fabs)
                {
                    fab.Deactivate();
                }
            }
        }

        private void SetContent() => Content = rootLayout;

        private static void OnMainContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is HeaderPage<TViewModel> page) || !(newvalue is View view))
                throw new ArgumentException("HeaderPage MainContent misconfiguration");

            page.SetMainContent(view);
        }

        /// <summary>
        /// Needs the container made by SetupMainLayout; before that this throws
        /// NullReferenceException.
        /// </summary>
        private void SetMainContent(View view) => mainContainerView.Content = view;

        #endregion

        #region IOverlayHolder

        /// <summary>
        /// Overlay members forward to the root layout, which holds the overlay stack.
        /// </summary>
        public Task ShowOverlay(IBaseOverlay overlay) => rootLayout.ShowOverlay(overlay);

        public Task HideOverlay<TOverlay>() where TOverlay : IBaseOverlay => rootLayout.HideOverlay<TOverlay>();

        public void HideOverlays() => rootLayout.HideOverlays();

        public void CleanupOverlayStack() => rootLayout.CleanupOverlayStack();

        public Task<TVm> TryShowExistingOverlay<TVm>() where TVm : ViewModels.BaseOverlayVm => rootLayout.TryShowExistingOverlay<TVm>();

        public bool HasShownOverlays => rootLayout.HasShownOverlays;

        #endregion

        #region LogInToast

        public void ShowToast(ToastRequest request)
        {
            // Get existing toast
            var toast = Fabs.FirstOrDefault(x => x is IToast) as IToast;

            // Create when no found
            if (toast.IsDefault())
            {
                var fabToast = new FabToast();
                Fabs.Add(fabToast);
                rootLayout.AddFab(fabToast);
                toast = fabToast;
            }

            toast?.Show(request);
        }

        /// <summary>
        /// Does nothing if no toast was ever created; on leaving the page the toast is hidden but
        /// kept.
        /// </summary>
        public void HideToast() => (Fabs.FirstOrDefault(x => x is IToast) as IToast)?.Hide();


        #endregion
    }
}
