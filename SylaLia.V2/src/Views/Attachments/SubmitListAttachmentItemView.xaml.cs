/*
 * Keeps the item's root element at the same opacity as its touch layer, so any fade applied to the
 * layer shows on the whole item.
 */
using System;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.Layouts;
using ReactiveMarbles.ObservableEvents;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitListAttachmentItemView : BaseGrid
    {
        public SubmitListAttachmentItemView()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates ItemTouchLayer and root; only Opacity
            // changes reach the subscription, and each one copies the layer's current value, so a
            // layer at 0.5 sets root to 0.5.
            ItemTouchLayer.Events().PropertyChanged.Where(p=>p.PropertyName == nameof(Opacity))
                .Subscribe(_=> { root.Opacity = ItemTouchLayer.Opacity; });
        }
    }
}
