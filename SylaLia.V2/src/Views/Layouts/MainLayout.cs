/*
 * An absolute layout with a settable IsFaded flag whose AddOrReplace removes a view already
 * present, then re-adds it with new bounds and flags.
 */
using System.Collections.Generic;
using SylaLia.V2.Views.Fabs;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
    public class MainLayout : BaseAbsoluteLayout
    {
        public bool IsFaded { get; set; }
        
        public void AddOrReplace(View view, Rectangle rectangle, AbsoluteLayoutFlags layoutFlags)
        {
            if (Children.Contains(view))
            {
                Children.Remove(view);
            }
            
            Children.Add(view, rectangle, layoutFlags);
        }
    }
}
