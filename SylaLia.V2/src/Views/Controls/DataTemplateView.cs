/*
 * Shows a single item as content, built from a data template, with an optional fade between the
 * old and new views. Everything is driven by ItemSource: its change callback builds a view for the
 * new value and swaps Content on the main thread. When ItemTemplate is a DataTemplateSelector,
 * that selector picks the template. A null item shows the configured empty view, which the
 * EmptyView callback copies into a private field. ItemTemplate and EmptyView use one-time binding,
 * so a bound value is read once.
 */
using System;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class DataTemplateView : ContentView
    {
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(DataTemplateView), default(DataTemplate), BindingMode.OneTime, propertyChanged: OnItemTemplatePropertyChanged);

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(object), typeof(DataTemplateView), default(object), BindingMode.OneWay, propertyChanged: OnItemSourceChanged);        

        public object ItemSource
        {
            get => GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public bool AnimateContentChanges { get; set; } = true;

        public bool IgnoreBindingContextChange { get; set; } = true;

        public static readonly BindableProperty EmptyViewProperty =
            BindableProperty.Create(nameof(EmptyView), typeof(View), typeof(DataTemplateView), default(View), BindingMode.OneTime, propertyChanged: OnEmptyViewPropertyChanged);

        public View EmptyView
        {
            get => (View)GetValue(EmptyViewProperty);
            set => SetValue(EmptyViewProperty, value);
        }

        private View _emptyView;

        /// <summary>
        /// When IgnoreBindingContextChange is true, any context given to this view is reset to
        /// null. The base handler is never called, whichever way the flag is set.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (IgnoreBindingContextChange)
            {
                BindingContext = null;
            }
        }

        /// <summary>
        /// Runs on every ItemSource change, including a change to null, and the new value becomes
        /// the item that is shown.
        /// </summary>
        private static void OnItemSourceChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if(bindable is DataTemplateView view)
            {
                view.CreateItemView(newvalue);
            }
            else
            {
                throw new ArgumentException("DataTemplateView ItemSource misconfiguration");
            }
        }        

        private static void OnItemTemplatePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if(!(bindable is DataTemplateView))
            {
                throw new ArgumentException("DataTemplateView ItemTemplate misconfiguration");
            }
        }

        private static void OnEmptyViewPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Rejects any value that is not a View. Setting null passes this check but leaves the
            // earlier empty view in _emptyView.
            if(!(bindable is DataTemplateView dataTemplateView) || (newvalue!=null && !(newvalue is View)))
            {
                throw new ArgumentException("DataTemplateView EmptyView misconfiguration");
            }

            if(newvalue is View emptyView)
            {
                dataTemplateView._emptyView = emptyView;
            }
        }

        private void CreateItemView(object item)
        {
            var selector = ItemTemplate as DataTemplateSelector;
            // A DataTemplateSelector chooses a template for this item. Otherwise, or when the
            // selector returns null, ItemTemplate itself is used.
            var view = CreateItemView(item, selector?.SelectTemplate(item, this) ?? ItemTemplate);

            // With AnimateContentChanges false, or when PerformanceEx.Performance ranks below
            // General, the new view replaces Content with no fade.
            if (!AnimateContentChanges || PerformanceEx.Performance < Services.PlatformServices.DevicePerformance.General)
            {
                Device.BeginInvokeOnMainThread(() => Content = view);
                return;
            }

            // The view starts hidden so that it appears only through the fade-in below.
            view.Opacity = 0;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Existing content fades to 0.1 opacity over 100 ms, then the new view fades from
                // 0 to 1 over 250 ms.
                if (Content != null)
                {
                    await Content?.FadeTo(0.1, 100);
                }

                Content = view;

                await view.FadeTo(1, 250);
            });
        }

        private View CreateItemView(object item, DataTemplate dataTemplate)
        {
            // A null item sets the empty view here and returns it when one is configured, so it
            // stays as Content on the main thread.
            if(item is null)
            {
                UpdateEmptyView();
                if (_emptyView != null)
                {
                    return _emptyView;
                }
            }

            // Each call creates fresh content from the template and binds it to the item. The item
            // may be null here when no empty view is set.
            if (dataTemplate is DataTemplate template)
            {
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                return view;
            }

            // When there is no template, the item's ToString text is shown centred, and a null
            // item gives a label with null text.
            return new Label
            {
                Text = item?.ToString(),
                HorizontalTextAlignment = TextAlignment.Center,
            };
        }

        /// <summary>
        /// Sets Content directly, not through the main-thread dispatch that CreateItemView uses.
        /// </summary>
        private void UpdateEmptyView()
        {
            if(_emptyView!=null)
            {
                Content = _emptyView;
                return;
            }

            // Reached only when no empty view is set, so this label's text is null.
            Content = new Label()
            {
                Text = _emptyView?.ToString(),
                HorizontalTextAlignment = TextAlignment.Center,
            };
        }
    }
}
