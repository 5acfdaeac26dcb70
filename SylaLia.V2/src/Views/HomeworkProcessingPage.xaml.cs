/*
 * Builds the homework-detail page entirely in code: a back header, three action buttons and a
 * scrolling stack of sections. Each action button is bound to a view-model command and becomes
 * active through that command's CanExecute. Each section binds its visibility to the data it
 * shows, such as HasContent, or a non-default Lesson or Stages, so it collapses when that data is
 * absent. The summary's accent view starts with the live mark as its content, and data triggers
 * replace it with a grade, a clock, or a remake or cancelled label. The grade and stage lists get
 * their item views from small loader classes, and stage rows come from CreateHomeworkTemplate.
 */
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.Plugin.IconFont;
using SylaLia.V2.Models;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using ReactiveUI.XamForms;
using TouchEffect;
using SylaLia.V2.ViewModels.Attachments;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Services;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// This page view represents the processing stage of the <see cref="HomeworkProcessingVm"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeworkProcessingPage : HeaderPage<HomeworkProcessingVm>
    {
        /// <summary>
        /// Named elements of the code-built page, as x:Name would give them.
        /// </summary>
        private HomeworkProcessingPage @this;
        /// <summary>
        /// Holds the scroll layout that becomes the page's main content. It is assigned near the
        /// end of InitializeComponent.
        /// </summary>
        private PanelScrollContentLayout PanelScrollContent;

        /// <summary>
        /// InitializeComponent here is the class's own code builder, so every element exists before
        /// WhenActivated subscribes.
        /// </summary>
        public HomeworkProcessingPage()
        {
            InitializeComponent();

            // Disposed when the page deactivates; each new activation subscribes again, so "first"
            // means first per activation.
            this.WhenActivated(disposable =>
            {
                // Take(1) ends the stream after the first download start. Delay runs on a
                // background scheduler, so ObserveOn brings the callback back to the UI thread.
                ViewModel.DownloadFilesCommand.IsExecuting
                         .Where(b => b)
                         .Take(1)
                         .Delay(TimeSpan.FromMilliseconds(500))
                         .ObserveOn(RxApp.MainThreadScheduler)
                         .Subscribe(_ =>
                         {
                         })
                         .DisposeWith(disposable);
            });
        }

        /// <summary>
        /// Builds the page in code; triggers on the accent view replace its content when true, and
        /// the live mark set last is only the fallback content.
        /// </summary>
        private void InitializeComponent()
        {
            var gradeMarkStyle = new Style(typeof(GradeMarkView));
            gradeMarkStyle.Setters.Add(new Setter
            {
                Property = GradeGrid.GradeTypesProgressColorsProperty,
                Value = new Xamarin.Forms.Internals.DynamicResource("GradesCircleBarColors")
            });
            Resources = new ResourceDictionary { gradeMarkStyle };

            var layoutParameter = new LayoutParameter
            {
                StatusBarTone = StatusBarTone.Light,
                HeaderSpacing = 14d,
                Background = new ContentView { BackgroundColor = StaticResource<Color>("BackgroundColor") }
            };
            var header = new PageHeaderView();
            header.SetValue(PageHeaderView.TypeProperty, HeaderType.Back);
            header.SetValue(PageHeaderView.TitleProperty, Localize.HomeworkInfo);
            layoutParameter.Header = header;
            SetValue(HeaderPage<HomeworkProcessingVm>.LayoutParameterProperty, layoutParameter);

            var submitOfflineFab = new FabControl();
            submitOfflineFab.SetValue(FabControlBase.PositionProperty, FabPosition.Right);
            submitOfflineFab.SetValue(FabControlBase.ActivationTypeProperty, FabActivationType.CommandCanExecute);
            submitOfflineFab.SetBinding(FabControlBase.CommandProperty, new Binding("SubmitOfflineCommand"));
            submitOfflineFab.SetValue(FabControl.IconGlyphProperty, CampusIcon.CheckCircuit);
            submitOfflineFab.Color = StaticResource<Color>("ButtonColor");
            submitOfflineFab.TintColor = StaticResource<Color>("PrimaryTextColor");
            this.Fabs.Add(submitOfflineFab);

            var submitFab = new FabControl();
            submitFab.SetValue(FabControlBase.PositionProperty, FabPosition.Right);
            submitFab.SetValue(FabControlBase.ActivationTypeProperty, FabActivationType.CommandCanExecute);
            submitFab.SetBinding(FabControlBase.CommandProperty, new Binding("ShowSubmitHomeworkOverlayCommand"));
            submitFab.SetValue(FabControl.IconGlyphProperty, CampusIcon.Attach);
            submitFab.Color = StaticResource<Color>("ButtonColor");
            submitFab.TintColor = StaticResource<Color>("PrimaryTextColor");
            this.Fabs.Add(submitFab);

            var resubmitFab = new ExtendedFabControl();
            resubmitFab.SetValue(FabControlBase.PositionProperty, FabPosition.Left);
            resubmitFab.SetValue(FabControlBase.ActivationTypeProperty, FabActivationType.CommandCanExecute);
            resubmitFab.SetBinding(FabControlBase.CommandProperty, new Binding("ShowResubmitHomeworkOverlayCommand"));
            resubmitFab.SetValue(ExtendedFabControl.TitleProperty, Localize.Resubmit);
            resubmitFab.Color = StaticResource<Color>("ButtonColor");
            resubmitFab.TintColor = StaticResource<Color>("PrimaryTextColor");
            this.Fabs.Add(resubmitFab);

            var panelScrollContent = new PanelScrollContentLayout();
            var content = new StackLayout { Margin = new Thickness(12d, 0d) };

            // Summary of the homework with its accent (grade, evaluation, status or live mark)
            var summary = new EventSummaryView { HeightRequest = 92d };
            summary.SetBinding(BindableObject.BindingContextProperty, new Binding("Item", BindingMode.OneTime));

            var accentView = new ContentView();
            accentView.SetBinding(BindableObject.BindingContextProperty, new Binding("ViewModel", BindingMode.OneWay, source: this));

            var gradeMark = new GradeMarkView();
            gradeMark.SetBinding(BindableObject.BindingContextProperty, new Binding("Grade"));
            var singleGradeTrigger = new DataTrigger(typeof(ContentView)) { Binding = new Binding("ShowSingleGrade"), Value = "True" };
            singleGradeTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = gradeMark });
            accentView.Triggers.Add(singleGradeTrigger);

            var evaluatingIcon = new CampusImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            evaluatingIcon.SetValue(CampusImage.SizeProperty, 17d);
            evaluatingIcon.SetValue(CampusImage.IconProperty, CampusIcon.ClockCircuit);
            evaluatingIcon.Color = StaticResource<Color>("SecondaryTextColor");
            var evaluatingTrigger = new DataTrigger(typeof(ContentView)) { Binding = new Binding("IsEvaluating"), Value = "True" };
            evaluatingTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = evaluatingIcon });
            accentView.Triggers.Add(evaluatingTrigger);

            var remakeLabel = new Label
            {
                Margin = new Thickness(0d, 2d, 0d, 0d),
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 14d,
                TextColor = StaticResource<Color>("LiveColor"),
                Text = Localize.Remake
            };
            var mustRedoTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("Item.Status.AppliedState", BindingMode.OneWay),
                Value = AppliedState.MustReDo
            };
            mustRedoTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = remakeLabel });
            accentView.Triggers.Add(mustRedoTrigger);

            var canceledLabel = new Label
            {
                Margin = new Thickness(0d, 2d, 0d, 0d),
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 14d,
                TextColor = StaticResource<Color>("LiveColor"),
                Text = Localize.Canceled
            };
            var discardedTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("Item.Status.IsDiscarded", BindingMode.OneWay),
                Value = "True"
            };
            discardedTrigger.Setters.Add(new Setter { Property = ContentView.ContentProperty, Value = canceledLabel });
            accentView.Triggers.Add(discardedTrigger);

            var liveMark = new LiveMarkView();
            liveMark.SetBinding(VisualElement.IsVisibleProperty, new Binding("Item.TimeInfo.IsLive"));
            accentView.Content = liveMark;
            summary.SetValue(EventSummaryView.AccentViewProperty, accentView);
            content.Children.Add(summary);

            // Grades
            var gradesGrid = new BaseGrid { RowDefinitions = Rows(12, 1, 16, 20, 12, 20) };
            gradesGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowGradesBlock"));
            var gradesDivider = new Divider();
            Grid.SetRow(gradesDivider, 1);
            gradesGrid.Children.Add(gradesDivider);
            var gradesCaption = new Label { Style = StaticResource<Style>("CaptionLabelStyle"), Text = Localize.Grades };
            Grid.SetRow(gradesCaption, 3);
            gradesGrid.Children.Add(gradesCaption);
            var gradesLayout = new LazyBindableStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 16d
            };
            Grid.SetRow(gradesLayout, 5);
            gradesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Grades", BindingMode.OneWay));
            var gradeTemplate = new DataTemplate();
            var gradesTemplateLoader = new GradesTemplateLoader
            {
                parentValues = new object[] { gradeTemplate, gradesLayout, gradesGrid, content, panelScrollContent, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)gradeTemplate).LoadTemplate = gradesTemplateLoader.LoadDataTemplate;
            gradesLayout.SetValue(BindableLayout.ItemTemplateProperty, gradeTemplate);
            gradesGrid.Children.Add(gradesLayout);
            content.Children.Add(gradesGrid);

            // Teacher comment
            var teacherCommentGrid = new BaseGrid { RowDefinitions = Rows(12, 1, 16, 32) };
            teacherCommentGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("TeacherCommentAttachments.HasContent", BindingMode.OneWay) { FallbackValue = false, TargetNullValue = false });
            var teacherCommentDivider = new Divider();
            Grid.SetRow(teacherCommentDivider, 1);
            teacherCommentGrid.Children.Add(teacherCommentDivider);
            var teacherComment = new CommentAttachmentsView();
            Grid.SetRow(teacherComment, 3);
            teacherComment.SetValue(CommentAttachmentsView.TypeProperty, CommentAttachmentsType.Comment);
            teacherComment.SetValue(CommentAttachmentsView.HideIfNoContentProperty, false);
            teacherComment.SetBinding(BindableObject.BindingContextProperty, new Binding("TeacherCommentAttachments", BindingMode.OneWay));
            teacherCommentGrid.Children.Add(teacherComment);
            content.Children.Add(teacherCommentGrid);

            // Submitted attachments
            var submittedGrid = new BaseGrid();
            submittedGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("SubmittedAttachments.HasContent") { FallbackValue = false, TargetNullValue = false });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = 12 });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = 1 });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = 16 });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            submittedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            submittedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var submittedDivider = new Divider();
            Grid.SetRow(submittedDivider, 1);
            submittedGrid.Children.Add(submittedDivider);
            var submittedCaption = new Label { Style = StaticResource<Style>("CaptionLabelStyle"), Text = Localize.YourAttachments };
            Grid.SetRow(submittedCaption, 3);
            submittedGrid.Children.Add(submittedCaption);
            var submittedComment = new Label
            {
                TextColor = StaticResource<Color>("PrimaryTextColor"),
                Margin = new Thickness(0d, 0d, 0d, 12d),
                FontSize = 17d
            };
            Grid.SetRow(submittedComment, 5);
            submittedComment.SetBinding(Label.TextProperty, new Binding("SubmittedAttachments.Comment"));
            submittedComment.SetBinding(VisualElement.IsVisibleProperty, new Binding("SubmittedAttachments.Comment")
            {
                Converter = StaticResource<IValueConverter>("StringHasContentConverter"),
                FallbackValue = false,
                TargetNullValue = false
            });
            submittedGrid.Children.Add(submittedComment);
            var submittedAttachments = new ListAttachmentsView();
            Grid.SetRow(submittedAttachments, 6);
            submittedAttachments.SetValue(ListAttachmentsView.ShowEmptyViewProperty, true);
            submittedAttachments.SetBinding(ListAttachmentsView.ContextProperty, new Binding("SubmittedAttachments"));
            submittedGrid.Children.Add(submittedAttachments);
            content.Children.Add(submittedGrid);

            // Homework attachments
            var homeworkAttachmentsGrid = new BaseGrid();
            homeworkAttachmentsGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HomeworkAttachments.HasContent") { FallbackValue = false, TargetNullValue = false });
            homeworkAttachmentsGrid.RowDefinitions = Rows(12, 1, 16, GridLength.Auto);
            var homeworkAttachmentsDivider = new Divider();
            Grid.SetRow(homeworkAttachmentsDivider, 1);
            homeworkAttachmentsGrid.Children.Add(homeworkAttachmentsDivider);
            var homeworkAttachments = new ListAttachmentsView();
            Grid.SetRow(homeworkAttachments, 3);
            homeworkAttachments.SetValue(ListAttachmentsView.ShowEmptyViewProperty, true);
            homeworkAttachments.SetBinding(ListAttachmentsView.ContextProperty, new Binding("HomeworkAttachments"));
            homeworkAttachmentsGrid.Children.Add(homeworkAttachments);
            content.Children.Add(homeworkAttachmentsGrid);

            // Lesson
            var lessonGrid = new BaseGrid { RowDefinitions = Rows(12, 1, 16, 20, 8, 20) };
            lessonGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Lesson") { Converter = StaticResource<IValueConverter>("IsNotDefaultConverter") });
            var lessonDivider = new Divider();
            Grid.SetRow(lessonDivider, 1);
            lessonGrid.Children.Add(lessonDivider);
            var lessonCaption = new Label { Style = StaticResource<Style>("CaptionLabelStyle"), Text = Localize.Lesson };
            Grid.SetRow(lessonCaption, 3);
            lessonGrid.Children.Add(lessonCaption);
            var lessonLink = new TouchableLabel { Style = StaticResource<Style>("LinkLabel") };
            Grid.SetRow(lessonLink, 5);
            lessonLink.SetBinding(TouchableLabel.TextProperty,
                new Binding("Lesson.Name", BindingMode.OneWay) { FallbackValue = Localize.EmptyTitle });
            lessonLink.SetBinding(TouchEff.CommandProperty, new Binding("Lesson.OpenDetailsCommand", BindingMode.OneWay));
            lessonGrid.Children.Add(lessonLink);
            content.Children.Add(lessonGrid);

            // Stages
            var stagesGrid = new BaseGrid { RowDefinitions = Rows(12, 1, 16, 20, 8, GridLength.Auto) };
            stagesGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Stages") { Converter = StaticResource<IValueConverter>("IsNotDefaultConverter") });
            var stagesDivider = new Divider();
            Grid.SetRow(stagesDivider, 1);
            stagesGrid.Children.Add(stagesDivider);
            var stagesCaption = new Label { Style = StaticResource<Style>("CaptionLabelStyle"), Text = Localize.Stages };
            Grid.SetRow(stagesCaption, 3);
            stagesGrid.Children.Add(stagesCaption);
            var stagesLayout = new LazyBindableStackLayout { Spacing = 12d };
            Grid.SetRow(stagesLayout, 5);
            stagesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Stages"));
            var stageTemplate = new DataTemplate();
            var stagesTemplateLoader = new StagesTemplateLoader
            {
                parentValues = new object[] { stageTemplate, stagesLayout, stagesGrid, content, panelScrollContent, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)stageTemplate).LoadTemplate = stagesTemplateLoader.LoadDataTemplate;
            stagesLayout.SetValue(BindableLayout.ItemTemplateProperty, stageTemplate);
            stagesGrid.Children.Add(stagesLayout);
            content.Children.Add(stagesGrid);

            // Details
            var detailsCaption = new Label
            {
                Style = StaticResource<Style>("CaptionLabelStyle"),
                Text = Localize.Details,
                Margin = new Thickness(0d, 16d, 0d, 0d)
            };
            content.Children.Add(detailsCaption);
            var details = new Label { FontSize = 16d };
            details.SetBinding(Label.TextProperty, new Binding("Item.Details") { TargetNullValue = Localize.EmptyDetails });
            details.TextColor = StaticResource<Color>("SecondaryTextColor");
            content.Children.Add(details);

            this.@this = this;
            PanelScrollContent = panelScrollContent;

            panelScrollContent.SetValue(PanelLayout.ContainerContentProperty, content);
            SetValue(HeaderPage<HomeworkProcessingVm>.MainContentProperty, panelScrollContent);
        }

        /// <summary>
        /// Throws if the key is absent from application resources or has another type.
        /// </summary>
        private static T StaticResource<T>(string key) => Application.Current.Resources.TryGetValue(key, out var value)
            ? (T)value
            : throw new System.Collections.Generic.KeyNotFoundException(key);

        /// <summary>
        /// Heights map to rows in order; ints convert implicitly to absolute GridLength.
        /// </summary>
        private static RowDefinitionCollection Rows(params GridLength[] heights)
        {
            // Builds a fresh collection on each call, so no two grids share row definitions.
            var rows = new RowDefinitionCollection();
            foreach (var height in heights)
                rows.Add(new RowDefinition { Height = height });
            return rows;
        }

        /// <summary>
        /// Builds each row: a link-styled title that fills the first column and the grade marks
        /// sized to their content in the second column.
        /// </summary>
        private static DataTemplate CreateHomeworkTemplate()
        {
            // The factory runs on each CreateContent call, giving every row its own grid and
            // label.
            return new DataTemplate(() =>
            {
                // One 24-high row: a star column for the title and an auto column for the marks.
                var grid = new BaseGrid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(24) }
                    }
                };

                // Uses the resource indexer, which throws if LinkLabel is missing from the
                // application resources.
                var titleLabel = new TouchableLabel
                {
                    Style = (Style) Application.Current.Resources["LinkLabel"],
                };
                // One-time binding reads the name once when the row is bound; if the Homework or
                // Name path cannot be resolved, the localized empty title is shown instead.
                titleLabel.SetBinding(TouchableLabel.TextProperty,
                    new Binding(nameof(HomeworkWithGrade.Homework) + "." + nameof(HomeworkData.Name), BindingMode.OneTime)
                    {
                        FallbackValue = Localize.EmptyTitle
                    });
                // The row's binding context is the homework item, so the command is looked up on
                // the nearest ancestor whose context is a HomeworkProcessingVm.
                titleLabel.SetBinding(TouchEff.CommandProperty,
                    new Binding(nameof(HomeworkProcessingVm.NavigateToStageCommand), BindingMode.OneTime,
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeworkProcessingVm))));
                // The parameter is the row's own binding context, so the command receives the
                // whole HomeworkWithGrade item rather than just the homework.
                titleLabel.SetBinding(TouchEff.CommandParameterProperty, new Binding("."));
                grid.Children.Add(titleLabel);

                // Grade marks for this homework, in a horizontal row with 16 between marks.
                var gradesLayout = new LazyBindableStackLayout();
                gradesLayout.SetValue(Grid.ColumnProperty, 1);
                gradesLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                gradesLayout.SetValue(StackLayout.SpacingProperty, 16d);
                // One-way binding lets the grade marks follow later changes to the Grades
                // collection, unlike the one-time title.
                gradesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(HomeworkWithGrade.Grades), BindingMode.OneWay));
                // Each grade in the row becomes a new GradeMarkView.
                gradesLayout.SetValue(BindableLayout.ItemTemplateProperty, new DataTemplate(() => new GradeMarkView()));
                grid.Children.Add(gradesLayout);

                return grid;
            });
        }

        /// <summary>
        /// XamlC-style loader of the grade template: each grade shows as a GradeMarkView.
        /// </summary>
        private sealed class GradesTemplateLoader
        {
            internal object[] parentValues;
            internal HomeworkProcessingPage root;

            /// <summary>
            /// Called once per grade item, so every grade gets its own view.
            /// </summary>
            internal object LoadDataTemplate() => new GradeMarkView();
        }

        /// <summary>
        /// XamlC-style loader of the stage template: each stage shows as a homework row.
        /// </summary>
        private sealed class StagesTemplateLoader
        {
            internal object[] parentValues;
            internal HomeworkProcessingPage root;

            /// <summary>
            /// Builds a new template and creates its content immediately, so each stage item gets a
            /// fresh homework row.
            /// </summary>
            internal object LoadDataTemplate() => CreateHomeworkTemplate().CreateContent();
        }
    }
}
