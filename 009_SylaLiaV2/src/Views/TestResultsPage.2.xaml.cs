using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Questions;
using SylaLia.V2.Views.Questions.Answers;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    public partial class TestResultsPage : FrontLayerPage<TestResultsPageVm>
    {
        /// <summary>
        /// The templates are static and shared by every page instance. Each use of a template
        /// builds a new view.
        /// </summary>
        internal static readonly DataTemplate TextQuestionResultTemplate =
            new DataTemplate(() => new TextQuestionResultView());

        internal static readonly DataTemplate ImageQuestionResultTemplate =
            new DataTemplate(() => new ImageQuestionResultView());

        internal static readonly DataTemplate AudioQuestionResultTemplate =
            new DataTemplate(() => new AudioQuestionResultView());

        internal static readonly DataTemplate DefaultQuestionResultTemplate =
            new DataTemplate(CreateDefaultQuestionResultView);

        internal static readonly DataTemplate ChoicesAnswerResultTemplate =
            new DataTemplate(() => new ChoicesAnswerResultView());

        internal static readonly DataTemplate TextAnswerResultTemplate =
            new DataTemplate(() => new TextAnswerResultView());

        internal static readonly DataTemplate AttachmentsAnswerResultTemplate =
            new DataTemplate(() => new AttachmentsAnswerResultView());

        public TestResultsPage()
        {
            this.InitializeComponent();
            // This must run after InitializeComponent, because the bindings target the named
            // elements questionsNumbersLayout and EventSummaryView.
            this.SetupLayoutBindings();
        }

        /// <summary>
        /// This is the fallback layout for question kinds without a dedicated view. The bindings
        /// are string paths resolved against the item's BindingContext. A missing property leaves
        /// the label empty rather than throwing.
        /// </summary>
        private static object CreateDefaultQuestionResultView()
        {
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
            // The Where drops emissions until both ViewModel and ResultsVm exist. Questions itself
            // may still be null and is bound as is. DistinctUntilChanged compares by reference, so
            // the same collection instance does not reset ItemsSource.
            this.WhenAnyValue(
                    p => p.ViewModel,
                    p => p.ViewModel.ResultsVm,
                    p => p.ViewModel.ResultsVm!.Questions,
                    (vm, rvm, qi) => (qi, !(vm is null) && !(rvm is null)))
                .Where(p => p.Item2)
                .Select(p => p.qi)
                .DistinctUntilChanged()
                .BindTo(this, p => p.questionsNumbersLayout.ItemsSource)
                .DisposeWith(this.Disposables);
            // This chain has no DistinctUntilChanged, so each emission reassigns the summary
            // view's ViewModel, even when the schedule is unchanged.
            this.WhenAnyValue(
                    p => p.ViewModel,
                    p => p.ViewModel.ResultsVm,
                    p => p.ViewModel.ResultsVm!.Schedule,
                    (vm, rvm, si) => (si, !(vm is null) && !(rvm is null)))
                .Where(p => p.Item2)
                .Select(p => p.si)
                .BindTo(this, p => p.EventSummaryView.ViewModel)
                .DisposeWith(this.Disposables);
        }
    }
}
