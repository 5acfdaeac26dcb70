/*
 * Shows or hides this layout based on whether the bound attachments source has content and on the
 * ShowEmptyView flag. When the binding context becomes an IAttachments, a subscription to its
 * HasContent value sets IsVisible. The subscription is held in a SerialDisposable, so a new
 * context replaces and disposes the previous one, and a null context disposes it.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAttachmentsView : LazyBindableStackLayout {
        public static readonly BindableProperty ShowEmptyViewProperty =
            BindableProperty.Create(nameof(ShowEmptyView),
                typeof(bool),
                typeof(CommentAttachmentsView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: OnShowEmptyViewPropertyChanged);

        public static readonly BindableProperty ContextProperty =
            BindableProperty.Create(nameof(Context),
                typeof(IAttachments), typeof(CommentAttachmentsView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay);

        public bool ShowEmptyView {
            get => (bool) GetValue(ShowEmptyViewProperty);
            set => SetValue(ShowEmptyViewProperty, value);
        }

        public IAttachments Context {
            get => (IAttachments)GetValue(ContextProperty);
            set => SetValue(ContextProperty, value);
        }

        /// <summary>
        /// Holds the current HasContent subscription; assigning a new Disposable disposes the
        /// previous one, so only one source drives IsVisible at a time.
        /// </summary>
        SerialDisposable contextDisposable = new SerialDisposable();

        public ListAttachmentsView() {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged() {

            if (BindingContext is IAttachments context) {
                // WhenAnyValue emits the current HasContent at once and then on each change, so
                // visibility is set as soon as the context arrives.
                contextDisposable.Disposable = context.WhenAnyValue(p => p.HasContent)?.Subscribe((hasContent) => {
                    // ShowEmptyView is read at emission time: HasContent false with ShowEmptyView
                    // true stays visible, and both false hides the layout.
                    if (hasContent || ShowEmptyView) {
                        IsVisible = true;
                    } else {
                        // If no items and dont show empty view, hide 
                        if (!ShowEmptyView) {
                            IsVisible = false;
                        }
                    }
                });
            }

            if (BindingContext == null) {
                // Ends the subscription so a detached source no longer changes IsVisible.
                contextDisposable?.Disposable?.Dispose();
            }

        }

        private static void OnShowEmptyViewPropertyChanged(BindableObject bindable, object oldvalue, object newvalue) {
            var layout = bindable as ListAttachmentsView;
            // A null value is ignored, while a non-bool value or a bindable that is not a
            // ListAttachmentsView throws.
            if (newvalue == null) return;

            if (!(layout != null && newvalue is bool))
                throw new ArgumentException("ListAttachmentsView ShowEmptyViewProperty misconfiguration");
        }
    }
    
}
