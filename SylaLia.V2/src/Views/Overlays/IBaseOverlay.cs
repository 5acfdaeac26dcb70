using System;
using System.Reactive;
using System.Threading.Tasks;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Overlays
{
    /// <summary>
    /// An overlay as the holder layout sees it: its options, its state and its optional pan layer.
    /// </summary>
    public interface IBaseOverlay : IDisposable
    {
        /// <summary>
        /// False once the overlay has been removed or disposed.
        /// </summary>
        bool CanShow();

        /// <summary>
        /// True while showing and once shown.
        /// </summary>
        bool IsShown();

        void ChangeState(OverlayState state);

        /// <summary>
        /// Set by the holder, so the overlay can hide itself through the holder's animation.
        /// </summary>
        Func<Task> HideRequest { get; set; }

        OverlayOptions Options { get; }

        /// <summary>
        /// Null when the options have no Pan.
        /// </summary>
        PanLayer PanLayer { get; }

        bool RemoveOnHide { get; }

        /// <summary>
        /// TranslationY of a Top overlay once shown.
        /// </summary>
        double ShowTranslation { get; }

        View View { get; }

        object ViewModel { get; }
    }

    public interface IBaseOverlay<TVm> : IBaseOverlay
    {
        new TVm ViewModel { get; set; }

        /// <summary>
        /// A command that hides this overlay through HideRequest.
        /// </summary>
        ReactiveCommand<Unit, Unit> CreateHideCommand();
    }
}
