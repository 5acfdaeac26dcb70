using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SylaLia.V2.Models;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Questions;

// ReSharper disable once CheckNamespace
namespace SylaLia.V2.Views
{
    public partial class TestResultsPage : FrontLayerPage<TestResultsPageVm>
    {
        /// <summary>
        /// Fallback layout that puts a fixed title above the bound item's text, so an answer with
        /// no matching layout still shows something.
        /// </summary>
        private static DataTemplate CreateDefaultAnswerResultTemplate()
        {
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
            return new DataTemplate(() =>
            {
                var questionResultView = new ExpandingQuestionResultView();
                // Each templated item gets its own name scope, so the two registered names can
                // repeat in every row without clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(questionResultView, nameScope);

                var questionTemplatedView = new DataTemplateView();
                nameScope.RegisterName("questionTemplatedView", questionTemplatedView);
                questionTemplatedView.StyleId = "questionTemplatedView";
                questionTemplatedView.ItemTemplate = (DataTemplate)FindStaticResource("QuestionResultTemplateSelector");
                // Binds to the item itself, so the question template selector receives the whole
                // question result.
                questionTemplatedView.SetBinding(DataTemplateView.ItemSourceProperty, new Binding(".", BindingMode.OneWay));
                questionResultView.SetValue(ExpandingQuestionResultView.QuestionContentProperty, questionTemplatedView);

                // The answer takes the star row and the comments take the auto row beneath it,
                // sized to their content.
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
                // Binds only the Answer member, so the answer selector picks its layout from the
                // answer object and not from the question result.
                answerTemplatedView.SetBinding(DataTemplateView.ItemSourceProperty, new Binding("Answer", BindingMode.OneWay));
                answerGrid.Children.Add(answerTemplatedView);

                var commentAttachmentsView = new CommentAttachmentsView();
                Grid.SetRow(commentAttachmentsView, 1);
                commentAttachmentsView.Margin = new Thickness(0, 8, 0, 0);
                commentAttachmentsView.SetValue(CommentAttachmentsView.TypeProperty, CommentAttachmentsType.Comment);
                commentAttachmentsView.SetValue(CommentAttachmentsView.HideIfNoContentProperty, true);
                // Sets the binding context to TeacherCommentAttachments, with hiding turned on
                // when it has no content, so rows without teacher feedback take up no space.
                commentAttachmentsView.SetBinding(BindableObject.BindingContextProperty, new Binding("TeacherCommentAttachments", BindingMode.OneWay));
                answerGrid.Children.Add(commentAttachmentsView);

                questionResultView.SetValue(ExpandingQuestionResultView.AnswerContentProperty, answerGrid);

                return questionResultView;
            });
        }

        /// <summary>
        /// Looks up the key in this page's resources first, then in the application's resources, so
        /// a page-level entry overrides an app-wide one. Returns null if neither has the key, and
        /// the casts at the call sites then pass null on as the template.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
