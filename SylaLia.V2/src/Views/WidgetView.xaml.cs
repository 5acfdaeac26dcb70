/*
 * Builds a framed card with a title and a content slot, and supplies the item templates a template
 * selector uses to draw each widget entry. Title and WidgetContent are bindable properties. Their
 * change callbacks push each new value straight into the TitleLabel and ItemsContainer elements
 * from the XAML. The constructor runs InitializeComponent first, then fetches the selector from
 * the XAML resources and fills its test, lesson, homework, grade and default templates from
 * code-built layouts. Every item layout is a small grid: an empty 8-unit spacer row above a
 * 16-unit row holding a thin coloured bar and one or more text cells.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Util;
using SylaLia.V2.ViewModels;
using System.Collections.Generic;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetView : Frame
    {
        /// <summary>
        /// The lambda's middle argument is the old value and goes unused; the callback copies the
        /// new string into TitleLabel. Change callbacks fire only when the stored value actually
        /// changes, so assigning the empty default to a fresh view leaves TitleLabel untouched.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(WidgetView), string.Empty, BindingMode.OneWay, null, (bindable, value, newValue) => ((WidgetView)bindable).TitleLabel.Text = (string)newValue,null,null,null);
        /// <summary>
        /// The assigned view becomes ItemsContainer's Content and replaces any earlier one. The
        /// default binding mode is OneTime, so a binding without an explicit mode reads its source
        /// once, when the binding context is applied, and ignores later source changes.
        /// </summary>
        public static readonly BindableProperty WidgetContentProperty = BindableProperty.Create("WidgetContent", typeof(View), typeof(WidgetView), null, BindingMode.OneTime, null, (bindable, value, newValue) => ((WidgetView)bindable).ItemsContainer.Content = (View)newValue,null,null,null);


        public string Title
        {
            get => GetValue(TitleProperty) as string;
            set => SetValue(TitleProperty, value);
        }

        public View WidgetContent
        {
            get => GetValue(WidgetContentProperty) as View;
            set => SetValue(WidgetContentProperty, value);
        }

        public WidgetView()
        {
            // Must come before the lookup below, because the selector resource is created by the
            // XAML. The indexer and cast fail if that key is missing or holds another type.
            InitializeComponent();

            // The item templates declared empty in the XAML are the ones the builders below make.
            var selector = (WidgetsTemplateSelector)Resources["WidgetItemTemplateSelector"];
            // Each WidgetView gets its own loader instance and template here. The DataTemplate
            // keeps the delegate and calls it once for every item view it creates.
            selector.TestWidgetTemplate = new DataTemplate(new lf().LoadDataTemplate);
            selector.LessonWidgetTemplate = new DataTemplate(new LessonTemplateLoader().LoadDataTemplate);
            // Unlike the others, the homework template is a static field, so every WidgetView
            // hands the same DataTemplate object to its selector.
            selector.HomeworkWidgetTemplate = HomeworkItemTemplate;
            selector.GradeWidgetTemplate = new DataTemplate(CreateEventGradeItemView);
            // Built per instance because its factory lambda resolves colours through this view's
            // FindResource.
            selector.DefaultTemplate = CreateWidgetTypeTemplate();
        }

        private sealed partial class lf
        {
            /// <summary>
            /// Returns a brand-new tree on each call, so no two list items share elements. Columns
            /// are 2 (bar), 4 (gap), Auto (date), 8 (bullet) and Auto (subject). Row 0 stays empty
            /// as an 8-unit spacer, and every child sits in the 16-unit row 1.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var __rootView = new BaseGrid();
                __rootView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
                __rootView.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
                __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
                __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
                __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
                __rootView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // In a 2-unit column and a 16-unit row the bar is a thin vertical stripe, and a
                // corner radius of 1 rounds its ends completely.
                var accentBar = new BoxView
                {
                    Color        = GetResourceColor("AccentTextColor"),
                    CornerRadius = new CornerRadius(1),
                };
                Grid.SetRow(accentBar, 1);
                Grid.SetColumn(accentBar, 0);
                __rootView.Children.Add(accentBar);

                var dateLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize              = 12,
                    TextColor             = GetResourceColor("PrimaryTextColor"),
                };
                Grid.SetRow(dateLabel, 1);
                Grid.SetColumn(dateLabel, 2);
                // Shows the local form of StartTime as a two-digit day, a space and the
                // abbreviated month name, with no year or time.
                dateLabel.SetBinding(Label.TextProperty, new Binding("StartTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
                __rootView.Children.Add(dateLabel);

                var separatorLabel = new Label
                {
                    VerticalTextAlignment   = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize                = 12,
                    TextColor               = GetResourceColor("PrimaryTextColor"),
                    Text                    = "•",
                };
                Grid.SetRow(separatorLabel, 1);
                Grid.SetColumn(separatorLabel, 3);
                __rootView.Children.Add(separatorLabel);

                // Limited to one line and cut at the end when the text does not fit the width it
                // gets.
                var subjectLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize              = 12,
                    TextColor             = GetResourceColor("PrimaryTextColor"),
                    MaxLines              = 1,
                    LineBreakMode         = LineBreakMode.TailTruncation,
                };
                Grid.SetRow(subjectLabel, 1);
                Grid.SetColumn(subjectLabel, 4);
                subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
                __rootView.Children.Add(subjectLabel);

                // The grid carries no binding context of its own. StartTime and SubjectName
                // resolve against whatever item the container assigns when it realises the
                // template.
                return __rootView;
            }

            /// <summary>
            /// Reads only the application-level dictionary, not WidgetView's own resources. A
            /// missing key or a non-Color value makes item creation fail. Color is a struct, so the
            /// value is copied into the element at build time, and later changes to that resource
            /// do not reach views already built.
            /// </summary>
            private static Color GetResourceColor(string key)
            {
                return (Color)Application.Current.Resources[key];
            }
        }

        private sealed partial class LessonTemplateLoader
        {
            /// <summary>
            /// Builds the same bar, StartTime date, bullet and subject layout as the loader above,
            /// with a new grid on every call.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new BaseGrid();

                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var accentBar = new BoxView
                {
                    Color = GetResourceColor("AccentTextColor"),
                    CornerRadius = new CornerRadius(1)
                };
                Grid.SetRow(accentBar, 1);
                Grid.SetColumn(accentBar, 0);
                grid.Children.Add(accentBar);

                var dateLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = GetResourceColor("PrimaryTextColor")
                };
                Grid.SetRow(dateLabel, 1);
                Grid.SetColumn(dateLabel, 2);
                dateLabel.SetBinding(Label.TextProperty, new Binding("StartTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
                grid.Children.Add(dateLabel);

                var bulletLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = GetResourceColor("PrimaryTextColor"),
                    Text = "•"
                };
                Grid.SetRow(bulletLabel, 1);
                Grid.SetColumn(bulletLabel, 3);
                grid.Children.Add(bulletLabel);

                var subjectLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = GetResourceColor("PrimaryTextColor"),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetRow(subjectLabel, 1);
                Grid.SetColumn(subjectLabel, 4);
                subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
                grid.Children.Add(subjectLabel);

                return grid;
            }

            /// <summary>
            /// Same application-only lookup as the other colour helpers, with the same failure when
            /// the key is absent.
            /// </summary>
            private static Color GetResourceColor(string key)
            {
                return (Color)Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// As a static readonly field it is initialised before any WidgetView constructor runs and
        /// is shared by all instances. Its factory still builds a fresh view tree for each item.
        /// </summary>
        private static readonly DataTemplate HomeworkItemTemplate = new DataTemplate(CreateHomeworkItemView);


        /// <summary>
        /// Same five-column layout as the lesson items, but the date cell binds
        /// EndTime.LocalDateTime instead of StartTime. Being static, it can only reach application
        /// resources, not any view's own dictionary.
        /// </summary>
        private static View CreateHomeworkItemView()
        {
            var grid = new BaseGrid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var marker = new BoxView
            {
                Color = GetResourceColor("AccentTextColor"),
                CornerRadius = 1
            };
            Grid.SetRow(marker, 1);
            Grid.SetColumn(marker, 0);
            grid.Children.Add(marker);

            var dateLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor")
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("EndTime.LocalDateTime", BindingMode.OneWay, stringFormat: "{0:dd MMM}"));
            Grid.SetRow(dateLabel, 1);
            Grid.SetColumn(dateLabel, 2);
            grid.Children.Add(dateLabel);

            var bulletLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor"),
                Text = "•"
            };
            Grid.SetRow(bulletLabel, 1);
            Grid.SetColumn(bulletLabel, 3);
            grid.Children.Add(bulletLabel);

            var subjectLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetResourceColor("PrimaryTextColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            subjectLabel.SetBinding(Label.TextProperty, new Binding("SubjectName", BindingMode.OneWay));
            Grid.SetRow(subjectLabel, 1);
            Grid.SetColumn(subjectLabel, 4);
            grid.Children.Add(subjectLabel);

            return grid;
        }

        /// <summary>
        /// Application.Current must exist when an item view is built. That happens when the
        /// template is realised, not when the DataTemplate is created.
        /// </summary>
        private static Color GetResourceColor(string key)
        {
            return (Color)Application.Current.Resources[key];
        }


        /// <summary>
        /// Same lookup as GetResourceColor; only the grade builder calls it.
        /// </summary>
        private static Color GetColorResource(string key)
        {
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Grade items keep the five-column layout but put FinalGradeRating where the date would
        /// be. The bare numbers given to Height and Width convert implicitly to absolute GridLength
        /// values, so 8, 16, 2, 4 and 8 match the explicit GridLength calls in the other builders.
        /// </summary>
        private static View CreateEventGradeItemView()
        {
            var grid = new BaseGrid();
            grid.RowDefinitions.Add(new RowDefinition { Height = 8 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 2 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 4 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 8 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var accentBar = new BoxView
            {
                Color = GetColorResource("AccentTextColor"),
                CornerRadius = new CornerRadius(1)
            };
            Grid.SetRow(accentBar, 1);
            Grid.SetColumn(accentBar, 0);
            grid.Children.Add(accentBar);

            var ratingLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor")
            };
            Grid.SetRow(ratingLabel, 1);
            Grid.SetColumn(ratingLabel, 2);
            // nameof ties the path to the EventGradeItemVm member, so a rename is caught at
            // compile time instead of leaving a dead binding path. With no format string, the
            // rating shows as its plain text form.
            ratingLabel.SetBinding(Label.TextProperty, new Binding(nameof(EventGradeItemVm.FinalGradeRating), BindingMode.OneWay));
            grid.Children.Add(ratingLabel);

            var bulletLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor"),
                Text = "•"
            };
            Grid.SetRow(bulletLabel, 1);
            Grid.SetColumn(bulletLabel, 3);
            grid.Children.Add(bulletLabel);

            var subjectLabel = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextColor = GetColorResource("PrimaryTextColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Grid.SetRow(subjectLabel, 1);
            Grid.SetColumn(subjectLabel, 4);
            subjectLabel.SetBinding(Label.TextProperty, new Binding(nameof(EventGradeItemVm.SubjectName), BindingMode.OneWay));
            grid.Children.Add(subjectLabel);

            return grid;
        }


        /// <summary>
        /// Layout for the selector's DefaultTemplate: a marker in AttentionColor and the item's
        /// WidgetType. It has only three columns, and the third is a star column, so the label
        /// takes all remaining width.
        /// </summary>
        private DataTemplate CreateWidgetTypeTemplate()
        {
            // The lambda captures this WidgetView, so every item view it builds resolves colours
            // against this instance's Resources first.
            return new DataTemplate(() =>
            {
                var grid = new BaseGrid();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(16) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var marker = new BoxView
                {
                    Color = (Color)FindResource("AttentionColor"),
                    CornerRadius = new CornerRadius(1)
                };
                Grid.SetRow(marker, 1);
                Grid.SetColumn(marker, 0);
                grid.Children.Add(marker);

                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    FontSize = 12,
                    TextColor = (Color)FindResource("PrimaryTextColor")
                };
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, 2);
                // The "{0}" format turns whatever WidgetType holds into its string form for the
                // label.
                label.SetBinding(Label.TextProperty, new Binding(nameof(IWidgetItem.WidgetType), stringFormat: "{0}"));
                grid.Children.Add(label);

                return grid;
            });
        }

        /// <summary>
        /// Checks this view's own dictionary before the application's, so a key defined locally in
        /// the XAML overrides an app-wide one. If neither dictionary has the key it throws
        /// KeyNotFoundException naming the key, and that surfaces when an item view is built.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional check lets a missing application or dictionary fall through to
            // the descriptive exception instead of a null reference failure.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
