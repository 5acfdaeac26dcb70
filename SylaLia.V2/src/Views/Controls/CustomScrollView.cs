/*
 * Extends ScrollView with a bindable ScrollEnabled flag, bound one-way and true unless set
 * otherwise, and declares an OverscrolledOnTop event.
 */
using System;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty ScrollEnabledProperty =
            BindableProperty.Create(nameof(ScrollEnabled), typeof(bool), typeof(CustomScrollView), true, BindingMode.OneWay);

        public bool ScrollEnabled
        {
            get => (bool)GetValue(ScrollEnabledProperty);
            set => SetValue(ScrollEnabledProperty, value);
        }

        public event EventHandler OverscrolledOnTop;
    }
}
