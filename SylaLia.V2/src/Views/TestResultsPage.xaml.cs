/*
 * Code-behind for a test results page shown on a front layer that can be panned. The constructor
 * sets up two lifetimes. The bindings made in SetupLayoutBindings stay in Disposables for the
 * page's whole life; they push the view model's questions into the numbers layout and its schedule
 * into the summary view. The opacity fade is set up again on each activation and dropped on
 * deactivation. The static templates and CreateQuestionResultTemplate build a view for each item,
 * and FindStaticResource supplies the template selectors from page or application resources.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.Common;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using SylaLia.V2.Services;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Questions;
using SylaLia.V2.Views.Questions.Answers;
using Xamarin.Forms.Internals;
using SylaLia.V2.Views.Controls;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestResultsPage : FrontLayerPage<TestResultsPageVm>
    {
        /// <summary>
        /// These templates are static, so every instance of the page shares them, while each
        /// template still creates a new view for every item it renders.
        /// </summary>
        internal static readonly DataTemplate TextQuestionResultTemplate =
            new DataTemplate(() => new TextQuestionResultView());

        internal static readonly DataTemplate ImageQuestionResultTemplate =
            new DataTemplate(() => new ImageQuestionResultView());

        internal static readonly DataTemplate AudioQuestionResultTemplate =
            new DataTemplate(() => new AudioQuestionResultView());

        /// <summary>
        /// Unlike the lambda-based templates around it, this one builds its view through
        /// CreateDefaultQuestionResultView, a bare grid of labels.
        /// </summary>
        internal static readonly DataTemplate DefaultQuestionResultTemplate =
            new DataTemplate(CreateDefaultQuestionResultView);

        internal static readonly DataTemplate ChoicesAnswerResultTemplate =
            new DataTemplate(() => new ChoicesAnswerResultView());

        internal static readonly DataTemplate TextAnswerResultTemplate =
            new DataTemplate(() => new TextAnswerResultView());

        internal static readonly DataTemplate AttachmentsAnswerResultTemplate =
            new DataTemplate(() => new AttachmentsAnswerResultView());

        /// <summary>
        /// Holds the layout bindings, which live as long as the page.
        /// </summary>
        private readonly CompositeDisposable Disposables = new CompositeDisposable();

        public TestResultsPage()
        {
            // InitializeComponent must run first so that named elements such as
            // questionsNumbersLayout and EventSummaryView exist before the bindings below touch
            // them.
            InitializeComponent();
            this.SetupLayoutBindings();

            this.WhenActivated(d =>
            {
                // The anchor gap is read once per activation. If both anchors are equal, the gap
                // is zero and the Where below drops every update, leaving opacity unchanged
                // instead of dividing by zero.
                var fullInfoPanBase = PanAnchors[1] - PanAnchors[0];

                // Converts the layer's vertical offset to a 0 to 1 fraction. With anchors 0 and
                // 400, y = 400 gives 0, y = 200 gives 0.5 and y = 0 gives 1. Offsets beyond either
                // anchor are clamped.
                this.WhenAnyValue(p => p.FrontLayout.TranslationY)
                    .Where(_ => fullInfoPanBase != 0)
                    .Select(y => Math.Max(0, Math.Min(1, (PanAnchors[1] - y) / fullInfoPanBase)))
                    .Select(x => Easing.CubicOut.Ease(x))
                    .Subscribe(opacity =>
                    {
                        // CubicOut front-loads the fade: 0.5 becomes 0.875, so both panels are
                        // mostly opaque after half the travel.
                        EventSummaryView.Opacity = opacity;
                        FullInfoPanRangeContainer.Opacity = opacity;
                    })
                    .DisposeWith(d);
            });
        }

        public override void SetCompensation(double translation)
        {
            // Passes the bottom safe-area height minus the layer's translation, so the value
            // passed at the Main level shrinks as the layer moves down.
            panelScrollContent.SetCompensation(LayoutEx.HeightBottomSafe - translation, Views.Layouts.LayoutLevel.Main);
        }


        private static object CreateDefaultQuestionResultView()
        {
            // Row 0 holds a fixed title. The other labels bind to QuestionType, AnswerType and
            // Description on whatever item the template receives.
            var grid = new BaseGrid();

            var titleLabel = new Label { Text = "DefaultQuestionResultTemplate" };
            Grid.SetRow(titleLabel, 0);
            grid.Children.Add(titleLabel);

            var questionTypeLabel = new Label();
            Grid.SetRow(questionTypeLabel, 1);
            questionTypeLabel.SetBinding(Label.TextProperty, "QuestionType");
            grid.Children.Add(questionTypeLabel);

            var answerTypeLabel = new Label();
            Grid.SetRow(answerTypeLabel, 1);
            answerTypeLabel.SetBinding(Label.TextProperty, "AnswerType");
            grid.Children.Add(answerTypeLabel);

            var descriptionLabel = new Label();
            Grid.SetRow(descriptionLabel, 2);
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            grid.Children.Add(descriptionLabel);

            return grid;
        }

        private void SetupLayoutBindings()
        {
            // Watching all three properties makes the chain fire again when the view model, its
            // ResultsVm or the Questions collection is replaced. The flag drops emissions where
            // either parent is null, because the third value is then only a default.
            // DistinctUntilChanged stops the same collection from resetting the layout's items.
            this.WhenAnyValue(
                    p => p.ViewModel,
                    p => p.ViewModel.ResultsVm,
                    p => p.ViewModel.ResultsVm!.Questions,
                    (vm, rvm, qi) => (qi, !(vm is null) && !(rvm is null)))
                .Where(p => p.Item2)
                .Select(p => p.qi)
                .DistinctUntilChanged()
                .Subscribe(questions => BindableLayout.SetItemsSource(questionsNumbersLayout, questions))
                .DisposeWith(this.Disposables);
            // This chain has no DistinctUntilChanged, so each emission reassigns the summary
            // view's BindingContext, even when the schedule is unchanged.
            this.WhenAnyValue(
                    p => p.ViewModel,
                    p => p.ViewModel.ResultsVm,
                    p => p.ViewModel.ResultsVm!.Schedule,
                    (vm, rvm, si) => (si, !(vm is null) && !(rvm is null)))
                .Where(p => p.Item2)
                .Select(p => p.si)
                .BindTo(this, p => p.EventSummaryView.BindingContext)
                .DisposeWith(this.Disposables);
        }

        private static DataTemplate CreateDefaultAnswerResultTemplate()
        {
            // Builds a grid that shows a fixed title above the bound item itself, which the "."
            // path selects.
            return new DataTemplate(() =>
            {
                var grid = new BaseGrid();

                var titleLabel = new Label();
                Grid.SetRow(titleLabel, 0);
                titleLabel.Text = "DefaultAnswerResultTemplate";
                grid.Children.Add(titleLabel);

                var valueLabel = new Label();
                Grid.SetRow(valueLabel, 1);
                valueLabel.SetBinding(Label.TextProperty, new Binding("."));
                grid.Children.Add(valueLabel);

                return grid;
            });
        }

        private DataTemplate CreateQuestionResultTemplate()
        {
            // Each item becomes an ExpandingQuestionResultView whose question and answer parts are
            // filled by template selectors looked up when the template is built.
            return new DataTemplate(() =>
            {
                var questionResultView = new ExpandingQuestionResultView();
                // A fresh name scope for each created view lets every item register the same child
                // names without clashing.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(questionResultView, nameScope);

                var questionTemplatedView = new DataTemplateView();
                nameScope.RegisterName("questionTemplatedView", questionTemplatedView);
                questionTemplatedView.StyleId = "questionTemplatedView";
                // If neither resource dictionary holds the key, FindStaticResource returns null
                // and the cast leaves ItemTemplate null.
                questionTemplatedView.ItemTemplate = (DataTemplate)FindStaticResource("QuestionResultTemplateSelector");
                // Binding to "." hands the whole question item to the selector, while the answer
                // view below binds only to its Answer property.
                questionTemplatedView.SetBinding(DataTemplateView.ItemSourceProperty, new Binding(".", BindingMode.OneWay));
                questionResultView.SetValue(ExpandingQuestionResultView.QuestionContentProperty, questionTemplatedView);

                // The star row gives the answer view the remaining space, and the Auto row sizes
                // to the teacher comment block.
                var answerGrid = new BaseGrid
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                var answerTemplatedView = new DataTemplateView();
                nameScope.RegisterName("answerTemplatedView", answerTemplatedView);
                answerTemplatedView.StyleId = "answerTemplatedView";
                Grid.SetRow(answerTemplatedView, 0);
                answerTemplatedView.ItemTemplate = (DataTemplate)FindStaticResource("AnswerResultTemplateSelector");
                answerTemplatedView.SetBinding(DataTemplateView.ItemSourceProperty, new Binding("Answer", BindingMode.OneWay));
                answerGrid.Children.Add(answerTemplatedView);

                var commentAttachmentsView = new CommentAttachmentsView();
                Grid.SetRow(commentAttachmentsView, 1);
                commentAttachmentsView.Margin = new Thickness(0, 8, 0, 0);
                commentAttachmentsView.SetValue(CommentAttachmentsView.TypeProperty, CommentAttachmentsType.Comment);
                // With HideIfNoContent set, the comment block is hidden when the bound
                // TeacherCommentAttachments has no content.
                commentAttachmentsView.SetValue(CommentAttachmentsView.HideIfNoContentProperty, true);
                commentAttachmentsView.SetBinding(BindableObject.BindingContextProperty, new Binding("TeacherCommentAttachments", BindingMode.OneWay));
                answerGrid.Children.Add(commentAttachmentsView);

                questionResultView.SetValue(ExpandingQuestionResultView.AnswerContentProperty, answerGrid);

                return questionResultView;
            });
        }

        private object FindStaticResource(string key)
        {
            // Page resources take precedence. Application resources are checked only when the key
            // is missing here, and null is returned when neither dictionary has it.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
