using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Overlays
{
    /// <summary>
    /// Where an overlay slides in from; only Bottom and Top can be added to the holder.
    /// </summary>
    public enum OverlayPosition
    {
        Top,
        Bottom,
        Center,
        Modal
    }

    public enum OverlayState
    {
        Init,
        Added,
        Showing,
        Shown,
        Hiding,
        Hidden,
        Removed
    }

    public enum PanIntention
    {
        None,
        Up,
        Down,
        Hide
    }

    /// <summary>
    /// Every action other than None hides the overlay; Command also runs PanLayerOptions.Command
    /// after the hide.
    /// </summary>
    public enum PanAction
    {
        None,
        Hide,
        Command
    }

    /// <summary>
    /// Set once in XAML (as a resource or a property element) and read when the overlay is added.
    /// </summary>
    public class OverlayOptions : BindableObject
    {
        public OverlayPosition Position { get; set; } = OverlayPosition.Bottom;

        /// <summary>
        /// Keeps the default horizontal content margin on both sides.
        /// </summary>
        public bool DefaultEdgeMargin { get; set; }

        /// <summary>
        /// When false, the safe area on the overlay's screen edge is added to its padding.
        /// </summary>
        public bool IgnoreSafeArea { get; set; }

        public bool HasGrip { get; set; }

        /// <summary>
        /// Without a grip, the room for it is still kept unless this is set.
        /// </summary>
        public bool WithoutGripMargin { get; set; }

        /// <summary>
        /// Null means the overlay cannot be dragged.
        /// </summary>
        public PanLayerOptions Pan { get; set; }
    }

    [ContentProperty(nameof(Intentions))]
    public class PanLayerOptions : BindableObject
    {
        /// <summary>
        /// A strip 72 high across the whole width, used when no zones are given.
        /// </summary>
        public static IList<Rectangle> DefaultPanLayerZones => new List<Rectangle> { new Rectangle(0, 0, 1, 72) };

        /// <summary>
        /// Offset of the pan layer from the overlay's top edge; negative values reach above it.
        /// </summary>
        public double YCorrection { get; set; }

        public IList<PanIntentionOption> Intentions { get; } = new List<PanIntentionOption>();

        /// <summary>
        /// X and width are proportional, Y and height absolute.
        /// </summary>
        public IList<Rectangle> Zones { get; } = new List<Rectangle>();

        /// <summary>
        /// Run after the hide for an intention whose action is Command.
        /// </summary>
        public ICommand Command { get; set; }
    }

    public class PanIntentionOption : BindableObject
    {
        public PanIntention Intention { get; set; }

        /// <summary>
        /// How far the overlay must be dragged before the action fires.
        /// </summary>
        public double Threshold { get; set; }

        public PanAction Action { get; set; }
    }
}
