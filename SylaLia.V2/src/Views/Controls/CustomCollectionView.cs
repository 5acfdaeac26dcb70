/*
 * Adds an OverscrolledOnTop event to CollectionView. OverScrolled raises it through the main
 * thread, so it can be called from any thread and handlers can touch the UI.
 */
using Xamarin.Forms;
using System;

namespace SylaLia.V2.Views.Controls
{
    public class CustomCollectionView : CollectionView
    {
        public event EventHandler OverscrolledOnTop;
        public CustomCollectionView() : base()
        {            
        }
        public void OverScrolled()
        {
            Device.BeginInvokeOnMainThread(()=>
            {
                OverscrolledOnTop?.Invoke(this, EventArgs.Empty);
            });
        } 
    }
}
