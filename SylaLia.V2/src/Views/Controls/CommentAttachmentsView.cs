/*
 * A Xamarin.Forms view shows either a file attachment list or a teacher comment and picks its
 * icons and title text from its Type. Static property-changed callbacks check the new value and
 * pass it to instance code. A Type change sets up the named children IntactIcon, CachedIcon and
 * TitleLabel. Both HideIfNoContent and a new binding context apply the same visibility rule:
 * IsVisible is either bound to the context's HasContent or set to true. A context that is not
 * ICommentAttachments hides the view.
 */
using System;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels.Attachments;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
	[Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class CommentAttachmentsView : ContentView
	{
        /// <summary>
        /// The mode is OneTime, so a bound Type is read once, and each accepted change reconfigures
        /// the icons and title through HandleTypeChange.
        /// </summary>
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(CommentAttachmentsType), typeof(CommentAttachmentsView), CommentAttachmentsType.UserDefined, BindingMode.OneTime, propertyChanged: OnTypePropertyChanged);
        public static readonly BindableProperty HideIfNoContentProperty = BindableProperty.Create(nameof(HideIfNoContent), typeof(bool), typeof(CommentAttachmentsView), null, BindingMode.OneTime, propertyChanged: OnHideIfNoContentPropertyChanged);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CommentAttachmentsView), string.Empty, BindingMode.OneTime);

        public CommentAttachmentsType Type
        {
            get => (CommentAttachmentsType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }
        public bool HideIfNoContent
        {
            get => (bool)GetValue(HideIfNoContentProperty);
            set => SetValue(HideIfNoContentProperty, value);
        }
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public CommentAttachmentsView()
		{
			InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The context must implement ICommentAttachments because the visibility binding reads
            // its HasContent property. Any other context, null included, hides the view.
            if(BindingContext is ICommentAttachments vm)
            {
                // This applies the visibility rule for a new context, keeping IsVisible bound to
                // HasContent when HideIfNoContent is true. With HideIfNoContent
                // false the control stays visible even when there is nothing to show.
                if (HideIfNoContent)
                {
                    SetBinding(IsVisibleProperty, new Binding(nameof(ICommentAttachments.HasContent), BindingMode.OneWay));
                }
                else
                {
                    IsVisible = true;
                }
            }
            else
            {
                IsVisible = false;
            }
        }

        static void OnTypePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A null new value is ignored instead of being treated as a setup error.
            if (newvalue == null)
            {
                return;
            }
            // The callback throws ArgumentException if it runs on anything other than this view or
            // receives anything other than a CommentAttachmentsType.
            if (!(bindable is CommentAttachmentsView cav) || !(newvalue is CommentAttachmentsType type))
            {
                throw new ArgumentException("CommentAttachmentsView Type misconfiguration");
            }
            cav.HandleTypeChange(type);
        }

        void HandleTypeChange(CommentAttachmentsType type)
        {
            switch(type)
            {
                // Attachments and UserDefined use the same pair of icons and differ only in where
                // the title text comes from.
                case CommentAttachmentsType.Attachments:
                    IntactIcon.Icon = CampusIcon.FileLost;
                    CachedIcon.Icon = CampusIcon.Download;
                    TitleLabel.Text = Localize.Attachments;
                    break;
                case CommentAttachmentsType.Comment:
                    // Comment puts the chalkboard icon in both icon slots, so the two states look
                    // the same.
                    IntactIcon.Icon = CampusIcon.Chalkboard;
                    CachedIcon.Icon = CampusIcon.Chalkboard;
                    TitleLabel.Text = Localize.TeacherComment;
                    break;
                default: //UserDefined
                    IntactIcon.Icon = CampusIcon.FileLost;
                    CachedIcon.Icon = CampusIcon.Download;
                    // Because the binding's source is this view, the label follows this view's
                    // Title rather than the binding context, and later Title changes update the
                    // label.
                    TitleLabel.SetBinding(Label.TextProperty, new Binding(nameof(Title), BindingMode.OneWay, source: this));
                    break;
            }
        }

        static void OnHideIfNoContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (newvalue == null)
            {
                return;
            }
            // HideIfNoContent uses the same validation as Type: null returns early, and a wrong
            // target or value type throws.
            if (!(bindable is CommentAttachmentsView cav) || !(newvalue is bool b))
            {
                throw new ArgumentException("CommentAttachmentsView HideIfNoContent misconfiguration");
            }
            if(b)
            {
                // The HasContent path has no source, so it resolves against whatever binding
                // context is current. OnBindingContextChanged sets the same binding again for each
                // new valid context.
                cav.SetBinding(IsVisibleProperty, new Binding(nameof(ICommentAttachments.HasContent), BindingMode.OneWay));
            }
            else
            {
                if(!cav.IsVisible)
                {
                    cav.IsVisible = true;
                }
            }
        }
    }
}
