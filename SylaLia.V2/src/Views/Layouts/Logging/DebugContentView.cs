/*
 * A ContentView that writes its size changes and measure invalidations to the global Serilog
 * logger, tagged with DebugName. DebugName can be set directly or through the bindable
 * DebugNameWireUp, whose change callback copies the string across. The layout and child overrides
 * only call the base class, so layout behaves as in a plain ContentView.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace SylaLia.V2.Views.Layouts.Logging
{
    public class DebugContentView : ContentView
    {
        #region DebugNameWireup
        /// <summary>
        /// The default binding mode is OneTime, so a binding on this property reads its source
        /// once. Later changes to the source do not reach DebugName.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty DebugNameWireUpProperty = Xamarin.Forms.BindableProperty.Create("DebugNameWireUp", typeof(string), typeof(DebugContentView), default(string), defaultBindingMode: Xamarin.Forms.BindingMode.OneTime, propertyChanged: OnDebugNameWireUpPropertyChanged);

        public string DebugNameWireUp
        {
            get
            {
                return GetValue(DebugNameWireUpProperty) as string;
            }
            set
            {
                SetValue(DebugNameWireUpProperty, value);
            }
        }

        private static void OnDebugNameWireUpPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var ctrl = bindable as DebugContentView;

            // A value that is not a string becomes null here, and the log lines then show an empty
            // tag.
            ctrl.DebugName = newvalue as string;
        }
        #endregion

        /// <summary>
        /// This is a plain property. Setting it directly does not write back to DebugNameWireUp.
        /// </summary>
        public string DebugName { get; set; }

        public DebugContentView()
        {
            // The message is built when the event fires, so it shows the DebugName and size
            // current at that moment.
            this.SizeChanged += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - SizeChanged event width {Width}, height {Height}");
            // Width and Height are read when the invalidation fires, which is before any new
            // layout pass, so they show the size from the last layout.
            this.MeasureInvalidated += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - MeasureInvalidated event width {Width}, height {Height}");
            this.MeasureInvalidated += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - MeasureInvalidated event width {Width}, height {Height}");
        }

        /// <summary>
        /// This override and the ones after it add no behaviour; each one only calls the base
        /// implementation.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            return base.OnSizeRequest(widthConstraint, heightConstraint);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
        }

        protected override void InvalidateMeasure()
        {
            base.InvalidateMeasure();
        }

        protected override void InvalidateLayout()
        {
            base.InvalidateLayout();
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
        }

        /// <summary>
        /// This calls the base class's two-argument overload with -1 as the old logical index, so
        /// this class's own two-argument override is not run.
        /// </summary>
        protected override void OnChildRemoved(Element child)
        {
            base.OnChildRemoved(child, -1);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
        }

        protected override void OnChildMeasureInvalidated()
        {
            base.OnChildMeasureInvalidated();
        }

        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return base.ShouldInvalidateOnChildAdded(child);
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return base.ShouldInvalidateOnChildRemoved(child);
        }

        /// <summary>
        /// [CallerMemberName] fills in the calling member's name when a caller in this class leaves
        /// out propertyName.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
