/*
 * Hosts any view inside a ring drawn by the child circleBar, and pushes the progress colour,
 * BlankColor, StrokeWidth and Progress to that child in one call whenever Invalidate runs. Content
 * set on this layout is copied into the inner contentView.
 */
using System;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircleBarLayout: ProgressGrid
    {
        public CircleBarLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bound OneTime, so the value from the first binding is used; OnContentChanged copies each
        /// value set here into contentView.
        /// </summary>
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            propertyName: nameof(Content),
            returnType: typeof(View),
            declaringType: typeof(CircleBarLayout),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnContentChanged);

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(
            propertyName: nameof(StrokeWidth),
            returnType: typeof(float),
            declaringType: typeof(CircleBarView),
            defaultValue: 10f,
            propertyChanged: OnPropertyChanged);

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }

        public static readonly BindableProperty BlankColorProperty = BindableProperty.Create(
            propertyName: nameof(BlankColor),
            returnType: typeof(Color),
            declaringType: typeof(CircleBarView),
            defaultValue: Color.Gray,
            propertyChanged: OnPropertyChanged);

        public Color BlankColor
        {
            get => (Color)GetValue(BlankColorProperty);
            set => SetValue(BlankColorProperty, value);
        }

        /// <summary>
        /// A change to StrokeWidth or BlankColor redraws the ring by calling Invalidate, which
        /// sends the current values to circleBar.
        /// </summary>
        private static void OnPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as CircleBarLayout)?.Invalidate();
        }

        private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = bindable as CircleBarLayout;
            layout.contentView.Content = layout.Content;
        }

        /// <summary>
        /// Sends all four values to circleBar together. CircleBarView does not repaint on each of
        /// its own property changes while its parent is a CircleBarLayout, so the single repaint at
        /// the end of that call is what updates the ring.
        /// </summary>
        protected override void Invalidate()
        {
            circleBar.InvalidateSurface(ProgressCurrentColor, BlankColor, StrokeWidth, Progress);
        }
    }
}
