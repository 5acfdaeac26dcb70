/*
 * Defers layout work while a bindable ItemsSource fills or clears the stack. An ItemsSource change
 * arms counters from the new item count and suspends layout. Each child add or removal moves a
 * counter, and layout resumes once the expected count is reached. The next invalidation or layout
 * pass that runs then zeroes the counters.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Xamarin.Forms;
using System.Collections.Generic;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Services;
using SylaLia.V2.Views.Layouts.Logging;
using ReactiveMarbles.ObservableEvents;

namespace SylaLia.V2.Views.Layouts
{
    public class LazyBindableStackLayout : DebugStackLayout
    {
        private bool _suspendLayout;

        private int _childrenCountToWait;

        private int _childrenAdded;

        private int _childrenRemains;

        public LazyBindableStackLayout()
        {
            this.Events().PropertyChanged
                .Where(p => p.PropertyName.Equals("ItemsSource"))
                .Select(_ =>
                {
                    // A source that is not an IReadOnlyCollection<object> becomes null here, so it
                    // is counted as zero and handled as a clear.
                    var items = GetValue(BindableLayout.ItemsSourceProperty) as IReadOnlyCollection<object>;
                    return items.NotNullAndAny() ? items.Count : 0;
                })
                .Subscribe(c =>
                {
                    LastSetItemsSourceCount = c;

                    if (c > 0)
                    {
                        PrepareForChildrenAdds(c);
                    }
                    else
                    {
                        PrepareForChildrenClear();
                    }
                });
        }

        public int LastSetItemsSourceCount { get; private set; }

        private void PrepareForChildrenAdds(int countToWait)
        {
            var localeService = CompositionRoot.Resolve<ILocaleService>();
            localeService.VerifyUICulture(Thread.CurrentThread);
            
            _childrenCountToWait = countToWait;
            _childrenAdded = 0;

            _suspendLayout = true;
        }

        private void PrepareForChildrenClear()
        {
            _childrenCountToWait = 0;
            // Clearing a stack that is already empty leaves layout running, since no removal would
            // arrive to lift the suspension.
            _childrenRemains = Children.Count;

            if (_childrenRemains != _childrenCountToWait)
            {
                _suspendLayout = true;
            }
        }

        private void ResetCounters()
        {
            _childrenCountToWait = 0;
            _childrenAdded = 0;
            _childrenRemains = 0;

            _suspendLayout = false;
        }

        protected override void OnChildAdded(Element child)
        {
            _childrenAdded++;

            // For example, with three items expected, the third add lifts suspension before the
            // base handling, so the work for that last child is not skipped.
            if (_childrenAdded == _childrenCountToWait)
                _suspendLayout = false;

            base.OnChildAdded(child);
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            _childrenRemains--;

            // Removals count down from the child count taken at clear time; reaching zero lifts
            // suspension.
            if (_childrenRemains == _childrenCountToWait)
                _suspendLayout = false;

            base.OnChildRemoved(child, oldLogicalIndex);
        }

        protected override void InvalidateLayout()
        {
            // Skipped entirely while a fill or clear is pending; once running, the counters are
            // zeroed before the base call.
            if (_suspendLayout) return;

            ResetCounters();
            base.InvalidateLayout();
        }

        protected override void InvalidateMeasure()
        {
            if (_suspendLayout) return;

            ResetCounters();
            base.InvalidateMeasure();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (_suspendLayout) return;

            ResetCounters();
            base.LayoutChildren(x, y, width, height);
        }
    }
}
