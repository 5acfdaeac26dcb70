/*
 * Grid-based carousel, compiled from XAML, that shows image attachments supplied through the
 * bindable Images property.
 */
using System;
using System.Collections.Generic;
using SylaLia.V2.ViewModels.Attachments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.ItemTemplates.Attachments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagesCarouselView : Grid
    {
        public static Thickness IndicatorMargin { get; } = new Thickness(0, 12, 0, 0);
        public static double IndicatorSelectedSize { get; } = 8;

        /// <summary>
        /// The default is an empty array, so Images is non-null until set otherwise. OneTime mode
        /// applies the bound value once, so later changes to the source property do not reach this
        /// view.
        /// </summary>
        public static readonly BindableProperty ImagesProperty = 
            BindableProperty.Create(
                nameof(Images), 
                typeof(ICollection<AttachmentVm>), 
                typeof(ImagesCarouselView), 
                Array.Empty<AttachmentVm>(), 
                BindingMode.OneTime);

        public ICollection<AttachmentVm> Images 
        {
            get => (ICollection<AttachmentVm>) GetValue(ImagesProperty);
            set => SetValue(ImagesProperty, value);
        }

        /// <summary>
        /// InitializeComponent builds the XAML-defined children.
        /// </summary>
        public ImagesCarouselView()
        {
            InitializeComponent();
        }
    }
}
