/*
 * A picture frame that exposes border thickness and placeholder content as bindable properties.
 * Each property's change callback checks the new value and copies it onto the child element Border
 * or EmptyContentView, which InitializeComponent creates.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPictureView : PancakeView
    {
        /// <summary>
        /// Changes reach Border through OnBorderThicknessPropertyChanged; for example, setting 3
        /// gives Border.Thickness 3.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(UserPictureView), null, propertyChanged: OnBorderThicknessPropertyChanged);

        /// <summary>
        /// OneTime mode means a bound EmptyView is read once from the binding source and not
        /// tracked afterwards.
        /// </summary>
        public static readonly BindableProperty EmptyViewProperty =
            BindableProperty.Create(nameof(EmptyView), typeof(View), typeof(UserPictureView), null, BindingMode.OneTime, propertyChanged: EmptyViewPropertyChanged);

        public int BorderThickness
        {
            get => (int)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
        public View EmptyView
        {
            get => (View)GetValue(EmptyViewProperty);
            set => SetValue(EmptyViewProperty, value);
        }

        public UserPictureView()
        {
            InitializeComponent();
        }

        private static void OnBorderThicknessPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Throws if the target isn't a UserPictureView or the new value isn't a boxed int, so
            // a wrongly typed value fails at once rather than being skipped.
            if (!(bindable is UserPictureView view) || !(newvalue is int val))
            {
                throw new ArgumentException("UserPictureView BorderThickness misconfiguration");
            }
            else
            {
                view.Border.Thickness = val;
            }
        }

        private static void EmptyViewPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // The direct cast throws InvalidCastException on another target type, so the null
            // check below only matches a null bindable; a null EmptyView also fails, since null
            // never matches the View pattern.
            var view = (UserPictureView)bindable;
            if (view == null || !(newvalue is View val))
            {
                throw new ArgumentException("UserPictureView EmptyViewProperty misconfiguration");
            }
            // The placeholder becomes the content of the EmptyContentView container.
            view.EmptyContentView.Content = val;
        }
    }
}
