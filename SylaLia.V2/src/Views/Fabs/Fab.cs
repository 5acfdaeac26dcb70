/*
 * An abstract base for floating action buttons. It holds the shared size and margin constants, the
 * vertical offset that the show and hide animations use, an Active flag that subclasses set, and
 * an ActivatedStateChanged event they raise through OnActivatedStateChanged. Subclasses supply
 * Activate and Deactivate. ActiveFabsChangedEventHandler does nothing unless it is overridden.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using SylaLia.V2.Views.Animations;
using SylaLia.V2.Views.Controls;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Fabs
{
    public abstract class Fab : ContentView
    {
        public const double DefaultFabHeight = 56;
        public static readonly Thickness FabMargin = new Thickness(16, 0, 16, 16);
        /// <summary>
        /// 56 + 16 = 72.
        /// </summary>
        public static readonly double FabZoneHeight = DefaultFabHeight + FabMargin.Bottom;
        public const double EdgeHideSafeMargin = 4;

        protected readonly string FabAnimationToken = "FabAnimation";

        /// <summary>
        /// This is worked out on every read. For example, with a BottomSafeArea of 0 the range is 0
        /// + 72 + 4 = 76, and DefaultActivateTranslationY is -76.
        /// </summary>
        public static double DefaultActivateTranslationRange => LayoutEx.BottomSafeArea + FabZoneHeight + EdgeHideSafeMargin;
        public static double DefaultActivateTranslationY => -DefaultActivateTranslationRange;
        public static uint DefaultAnimationDuration = 1000;

        public event EventHandler<bool> ActivatedStateChanged;
        protected Serilog.ILogger logger;

        public bool ForDebug { get; set; }
        public bool Active { get; protected set; }

        protected Fab()
        {
            logger = LoggerEx.Logger(this);
        }

        public abstract void Activate();
        public abstract void Deactivate();

        public virtual void ActiveFabsChangedEventHandler(object sender, IEnumerable<Fab> activeFabs)
        {
        }

        /// <summary>
        /// This passes the current value of Active, so call it after Active has been updated.
        /// </summary>
        protected void OnActivatedStateChanged()
        {
            ActivatedStateChanged?.Invoke(this, Active);
        }
    }
}
