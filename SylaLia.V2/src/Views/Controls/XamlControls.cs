/*
 * Holds three XAML helpers. The first is a view that zooms its content by pinch and lets the user
 * drag it while zoomed. The second is a pair of attached ItemsSource and ItemTemplate properties
 * that pass their values on to BindableLayout. The third is a set of icon constants under SF
 * Symbols names. The zoom view keeps scale and translation on its Content itself and stores only
 * the values taken at the start of each gesture.
 */
using System;
using System.Collections;
using SylaLia.Plugin.IconFont;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    /// <summary>
    /// Content that the user can pinch to zoom in, up to MaxScale, and drag while zoomed.
    /// </summary>
    public class PinchZoomView : ContentView
    {
        /// <summary>
        /// The field is static, so changing it changes the limit for every PinchZoomView at once.
        /// </summary>
        public static double MaxScale = 4;

        double startScale = 1;
        double panStartX;
        double panStartY;

        public PinchZoomView()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null)
                return;

            switch (e.Status)
            {
                case GestureStatus.Started:
                    startScale = Content.Scale;
                    break;
                case GestureStatus.Running:
                    // e.Scale is the change since the last update, so the stored scale moves on
                    // with each update. For example, from 2 with e.Scale 1.1 the content goes to
                    // 2.2. The result is always held between 1 and MaxScale.
                    Content.Scale = Math.Max(1, Math.Min(MaxScale, startScale * e.Scale));
                    startScale = Content.Scale;
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    // Back at full size the content also returns to its place.
                    if (Content.Scale <= 1)
                    {
                        Content.TranslationX = 0;
                        Content.TranslationY = 0;
                    }
                    break;
            }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // At scale 1 or below the content cannot be dragged at all.
            if (Content == null || Content.Scale <= 1)
                return;

            if (e.StatusType == GestureStatus.Started)
            {
                panStartX = Content.TranslationX;
                panStartY = Content.TranslationY;
            }
            if (e.StatusType != GestureStatus.Running)
                return;

            // The content may move until its edges reach the view's edges.
            var maxX = Width * (Content.Scale - 1) / 2;
            var maxY = Height * (Content.Scale - 1) / 2;
            // Translation is the start position plus the total drag, clamped to the room the zoom
            // leaves. With Width 300 and Scale 2, maxX is 150, so a start of 100 dragged 80
            // further stops at 150.
            Content.TranslationX = Math.Max(-maxX, Math.Min(maxX, panStartX + e.TotalX));
            Content.TranslationY = Math.Max(-maxY, Math.Min(maxY, panStartY + e.TotalY));
        }
    }

    /// <summary>
    /// Attached ItemsSource and ItemTemplate that fill a layout as BindableLayout does.
    /// </summary>
    public static class SmoothBindableLayoutController
    {
        /// <summary>
        /// Each change of these attached values is passed straight on to BindableLayout on the same
        /// object.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.CreateAttached(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(SmoothBindableLayoutController),
            null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.CreateAttached(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(SmoothBindableLayoutController),
            null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));

        public static IEnumerable GetItemsSource(BindableObject b) => (IEnumerable)b.GetValue(ItemsSourceProperty);

        public static void SetItemsSource(BindableObject b, IEnumerable value) => b.SetValue(ItemsSourceProperty, value);

        public static DataTemplate GetItemTemplate(BindableObject b) => (DataTemplate)b.GetValue(ItemTemplateProperty);

        public static void SetItemTemplate(BindableObject b, DataTemplate value) => b.SetValue(ItemTemplateProperty, value);
    }

    /// <summary>
    /// SF Symbols names the samples use, mapped onto the app's icon font.
    /// </summary>
    public static class SFSymbols_V1_5
    {
        /// <summary>
        /// Each constant maps one symbol name onto a CampusIcon value.
        /// </summary>
        public const CampusIcon textformat = CampusIcon.TextFormatCircuit;
        public const CampusIcon person = CampusIcon.PersonCircuit;
        public const CampusIcon multiply_circle = CampusIcon.CloseCircleCircuit;
    }
}
