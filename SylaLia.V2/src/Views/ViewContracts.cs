using SylaLia.V2.Services;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// A page or overlay that only its own code closes: background taps and back navigation
    /// leave it open.
    /// </summary>
    public interface IModalPage
    {
    }

    /// <summary>
    /// A popup whose owner removes it, so navigation does not pop it.
    /// </summary>
    public interface IExternallyOwnedPopup
    {
    }

    public interface IToast
    {
        void Show(ToastRequest request);
        void Hide();
    }

    /// <summary>
    /// Takes the focus when a tap lands on its container.
    /// </summary>
    public interface IFocusHelperReceiver
    {
        void OnTapped();
    }

    /// <summary>
    /// Passes taps on to IFocusHelperReceiver children.
    /// </summary>
    public interface IFocusHelperProducer
    {
    }

    /// <summary>
    /// Callbacks of the in-app Safari view.
    /// </summary>
    public interface ISafariWebViewDelegate
    {
    }
}
