using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace SylaLia.V2.Views.Layouts.Logging
{
    public class DebugStackLayout : StackLayout
    {
        #region DebugNameWireup
        /// <summary>
        /// The default binding mode is OneTime, so an outside binding on this property reads its
        /// source once. After that, DebugName changes only through a direct set.
        /// </summary>
        public static readonly Xamarin.Forms.BindableProperty DebugNameWireUpProperty = Xamarin.Forms.BindableProperty.Create("DebugNameWireUp", typeof(string), typeof(DebugStackLayout), default(string), defaultBindingMode: Xamarin.Forms.BindingMode.OneTime, propertyChanged: OnDebugNameWireUpPropertyChanged);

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
            var ctrl = bindable as DebugStackLayout;

            // The new value is cast with as string, so a value that is not a string leaves
            // DebugName null and the log lines carry an empty tag.
            ctrl.DebugName = newvalue as string;
        }
        #endregion

        /// <summary>
        /// This is a plain property with no change notification. Setting it does not update
        /// DebugNameWireUp, and each log line reads it fresh.
        /// </summary>
        public string DebugName { get; set; }

        public DebugStackLayout()
        {
            // The text is interpolated when the event fires, so it reports the DebugName and size
            // current at that moment rather than at construction.
            this.SizeChanged += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - SizeChanged event width {Width}, height {Height}");
            // When a measure is invalidated, the Width and Height logged are still the ones from
            // the previous layout pass.
            this.MeasureInvalidated += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - MeasureInvalidated event width {Width}, height {Height}");
            this.MeasureInvalidated += (sender, args) => LoggerEx.Trace(Serilog.Log.Logger, $"{DebugName} - MeasureInvalidated event width {Width}, height {Height}");
        }

        /// <summary>
        /// This override and the ones after it do nothing beyond calling the StackLayout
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

        protected override void OnChildRemoved(Element child)
        {
            // This calls StackLayout's two-argument overload with -1 as the old logical index,
            // which bypasses the two-argument override in this class.
            base.OnChildRemoved(child, -1);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
        }

        /// <summary>
        /// OnAdded and OnRemoved are the layout hooks for views in Children; like the others, they
        /// only forward to the base.
        /// </summary>
        protected override void OnAdded(View view)
        {
            base.OnAdded(view);
        }

        protected override void OnRemoved(View view)
        {
            base.OnRemoved(view);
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

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }
    }
}
