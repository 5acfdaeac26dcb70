/*
 * Hosts Fab views above other content and keeps each Fab told which Fabs are active. Adding a Fab
 * child wires its activation event to this layout and its handler to ActiveFabsChanged. Any
 * activation change recomputes the active set and broadcasts it to every Fab still attached.
 * Unlike its base, only Fab children trigger relayout here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SylaLia.V2.Views.Fabs;
using DynamicData.Kernel;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class FabLayout : BaseAbsoluteLayout
    {
        public FabLayout()
        {
            // The layout itself ignores touches while its children still receive input, so content
            // underneath stays reachable.
            InputTransparent = true;
            CascadeInputTransparent = false;
        }

        private event EventHandler<IEnumerable<Fab>> ActiveFabsChanged; 
        
        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);

            if(child is Fab fab)
            {
                fab.ActivatedStateChanged += OnFabActivatedStateChanged;
                ActiveFabsChanged += fab.ActiveFabsChangedEventHandler;
            }
        }

        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            base.OnChildRemoved(child, oldLogicalIndex);

            if (child is Fab fab)
            {
                fab.ActivatedStateChanged -= OnFabActivatedStateChanged;
                ActiveFabsChanged -= fab.ActiveFabsChangedEventHandler;

                // The removed Fab is already unhooked and gets no broadcast, but the remaining
                // Fabs learn the new active set.
                OnFabActivatedStateChanged(fab, false);
            }
        }

        private void OnFabActivatedStateChanged(object sender, bool b)
        {
            var active = Children.OfType<Fab>().Where(x => x.Active).AsArray();
            ActiveFabsChanged?.Invoke(this, active);
        }

        public bool Contains(Fab fab)
        {
            return Children?.Contains(fab) ?? false;
        }

        public void Add(Fab fab)
        {
            Children.Add(fab);
        }

        public void Remove(Fab fab)
        {
            Children.Remove(fab);
        }

        protected override bool ShouldInvalidateOnChildAdded(View child)
        {
            return child is Fab;
        }

        protected override bool ShouldInvalidateOnChildRemoved(View child)
        {
            return child is Fab;
        }
    }
}
