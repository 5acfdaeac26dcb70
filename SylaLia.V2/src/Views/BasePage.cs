/*
 * Abstract base for reactive Xamarin.Forms pages: it resolves services from CompositionRoot,
 * exposes whether the page is active through the bindable Activated flag, and routes hardware back
 * presses through the navigation service. Activation sets Activated to true and registers a
 * disposable that resets it on deactivation. A back press closes a pending popup first, or else
 * pops the current view.
 */
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.XamForms;
using Serilog;
using Xamarin.Forms;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;

namespace SylaLia.V2.Views
{
  public abstract class BasePage<TViewModel> 
    : ReactiveContentPage<TViewModel>, IBasePage<TViewModel>
    where TViewModel : class, IBaseVm
  {
    protected readonly IPlatformDisplayHelper displayHelper;
    
    /// <summary>
    /// Resolved again on every access rather than cached in a field.
    /// </summary>
    protected INavigationService NavigationService 
      => ResolveService<INavigationService>();
    
    protected static TService ResolveService<TService>() where TService : class 
      => CompositionRoot.Resolve<TService>();

    /// <summary>
    /// Backing field for Activated property
    /// </summary>
    public static readonly BindableProperty ActivatedProperty = BindableProperty.Create(
      propertyName: nameof(Activated),
      returnType: typeof(bool),
      declaringType: typeof(BasePage<>),
      defaultValue: null,
      defaultBindingMode: BindingMode.OneWayToSource);

    /// <summary>
    /// Flag exposing whether the page is currently navigated to or not
    /// </summary>
    public bool Activated
    {
      get => (bool)GetValue(ActivatedProperty);
      set => SetValue(ActivatedProperty, value);
    }
    
    protected BasePage()
    {
      displayHelper = ResolveService<IPlatformDisplayHelper>();
      this.WhenActivated(d =>
      {
        Activated = true;
        if (GetType().Name == "AuthorizationPage")
        {
          Constants.DebugBenchmark.Dump("Page activation");
        }
        Log.Logger.Debug("{PageName} Activated", GetType().Name);

        // Disposables added to d run when the page deactivates, so the flag and log entry mirror
        // the activation above.
        d.Add(System.Reactive.Disposables.Disposable.Create(() =>
        {
          Activated = false;
          Log.Logger.Debug("{PageName} Deactivated", GetType().Name);
        }));
      });
      // Read once in the constructor; the page does not follow later changes to
      // LayoutEx.FlowDirection.
      FlowDirection = LayoutEx.FlowDirection;
    }

    protected override void OnAppearing()
    {
      if (GetType().Name == "AuthorizationPage")
      {
        Constants.DebugBenchmark.Dump("Page OnAppearing");
      }
      
      base.OnAppearing();
    }
    
    public virtual Task OnPoppedFromStack()
      => Task.CompletedTask;
    
    protected override bool OnBackButtonPressed()
    {
      if (CheckAndClosePendingPopups())
      {
        return true;
      }

      // By default request for an pop the currently visible View from the navigation stack
      NavigationService.Navigate(NavigationRequest.Pop());
      // This implementation returns true on both paths, so the platform's default back handling
      // does not run.
      return true;
    }
    
    protected bool CheckAndClosePendingPopups()
    {
      // A true result tells the caller that one popup was popped and the back press is consumed.
      if (NavigationService.HasPopups)
      {
        NavigationService.Navigate(NavigationRequest.Pop());
        return true;
      }

      return false;
    }
    
    protected void SetStatusBarTone(StatusBarTone? tone)
    {
      // A null tone leaves the status bar as it is.
      if (!tone.HasValue)
      {
        return;
      }

      displayHelper?.SetStatusBarStyle(tone.Value);
    }
  }
}
