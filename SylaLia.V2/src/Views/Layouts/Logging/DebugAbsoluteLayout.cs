/*
 * Subclasses AbsoluteLayout and overrides its measure, layout, child and property-change hooks.
 * Each override hands its arguments unchanged to the base implementation, so layout results match
 * a plain AbsoluteLayout. A string bindable property, meant to be set once, copies its value into
 * the plain DebugName property through its change callback.
 */
namespace SylaLia.V2.Views.Layouts.Logging
{
    using Serilog;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

	/// <summary>
	/// debug AbsoluteLayout
	/// </summary>
    public class DebugAbsoluteLayout : AbsoluteLayout
    {
        /// <summary>
        /// OneTime mode reads a bound source value only once. The change callback runs only when
        /// the stored value actually changes, so assigning null while the default is still null
        /// leaves DebugName untouched.
        /// </summary>
        public static readonly BindableProperty DebugNameWireUpProperty = BindableProperty.Create(
            propertyName: "DebugNameWireUp",
            returnType: typeof(string),
            declaringType: typeof(DebugAbsoluteLayout),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: DebugAbsoluteLayout.OnDebugNameWireUpPropertyChanged);

        public string DebugNameWireUp
        {
            get
            {
                // Returns null when nothing has been set, since the default value is null.
                return this.GetValue(DebugNameWireUpProperty) as string;
            }

            set
            {
                this.SetValue(DebugNameWireUpProperty, value);
            }
        }

        /// <summary>
        /// Copies the new value into DebugName. A later change to the bindable value overwrites
        /// DebugName, but writing DebugName directly does not flow back into the bindable property.
        /// </summary>
        private static void OnDebugNameWireUpPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            (bindable as DebugAbsoluteLayout).DebugName = newvalue as string;
        }

        /// <summary>
        /// Plain auto-property with no change notification, so bindings to it do not update when it
        /// changes.
        /// </summary>
        public string DebugName { get; set; }

        public DebugAbsoluteLayout()
        {
        }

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
            // Calls the base two-argument overload directly with -1 as the old logical index, so
            // the two-argument override below is not invoked from this path.
            base.OnChildRemoved(child, -1);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);
        }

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
