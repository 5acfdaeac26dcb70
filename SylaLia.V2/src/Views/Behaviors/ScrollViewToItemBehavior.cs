/*
 * Scrolls a ScrollView, animated and centred, to the child view whose BindingContext equals the
 * bound ScrollToItem. The behavior copies the ScrollView's BindingContext onto itself so that its
 * own bindings resolve.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Behaviors
{
    /// <summary>
    /// Scrolls its ScrollView to the element of ElementsContainer whose BindingContext is
    /// ScrollToItem, each time ScrollToItem changes.
    /// </summary>
    public class ScrollViewToItemBehavior : Behavior<ScrollView>
    {
        public static readonly BindableProperty ElementsContainerProperty = BindableProperty.Create(
            nameof(ElementsContainer),
            typeof(IEnumerable<View>),
            typeof(ScrollViewToItemBehavior));

        /// <summary>
        /// Only a change of ScrollToItem scrolls. Setting or refilling ElementsContainer later does
        /// not, so the matching view must already be in the container when the item changes.
        /// </summary>
        public static readonly BindableProperty ScrollToItemProperty = BindableProperty.Create(
            nameof(ScrollToItem),
            typeof(object),
            typeof(ScrollViewToItemBehavior),
            propertyChanged: (b, o, n) => ((ScrollViewToItemBehavior)b).Scroll());

        ScrollView scrollView;

        public IEnumerable<View> ElementsContainer
        {
            get => (IEnumerable<View>)GetValue(ElementsContainerProperty);
            set => SetValue(ElementsContainerProperty, value);
        }

        public object ScrollToItem
        {
            get => GetValue(ScrollToItemProperty);
            set => SetValue(ScrollToItemProperty, value);
        }

        protected override void OnAttachedTo(ScrollView bindable)
        {
            base.OnAttachedTo(bindable);
            scrollView = bindable;
            // Bindings of a behavior resolve against the view it is attached to.
            BindingContext = bindable.BindingContext;
            // Keeps the copied BindingContext current whenever the ScrollView gets a new one; the
            // handler is removed again on detach.
            bindable.BindingContextChanged += OnScrollViewBindingContextChanged;
        }

        protected override void OnDetachingFrom(ScrollView bindable)
        {
            bindable.BindingContextChanged -= OnScrollViewBindingContextChanged;
            scrollView = null;
            base.OnDetachingFrom(bindable);
        }

        void OnScrollViewBindingContextChanged(object sender, System.EventArgs e) =>
            BindingContext = scrollView?.BindingContext;

        void Scroll()
        {
            // Matching uses object.Equals, and the first view whose context equals the item wins.
            // A null container or no match makes Scroll do nothing.
            var element = ElementsContainer?.FirstOrDefault(v => Equals(v.BindingContext, ScrollToItem));
            if (scrollView == null || element == null)
                return;

            // The returned task is not awaited, so Scroll returns before the animation ends.
            scrollView.ScrollToAsync(element, ScrollToPosition.Center, true);
        }
    }
}
