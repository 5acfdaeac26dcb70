/*
 * A Xamarin.Forms grid that shows the view model's current question in its top row and that
 * question's answer in its bottom row, with a divider between them. Setting the binding context
 * subscribes to the current question and to each question's answer. Each time both are set,
 * SetQuestion runs on the main thread scheduler, one call at a time. SetQuestion reuses the
 * existing views when the new contexts have the same runtime type, and otherwise builds views from
 * the templates. It swaps them with layout suspended, fades around the swap, and then signals
 * OnContentChanged. Disabling the container makes it input-transparent and half-transparent.
 */
using System;
using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.ViewModels.Questions.Answers;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using Campus.Common.SharedHelpers.Extensions;
using ImTools;
using ReactiveUI;
using Serilog;
using Xamarin.Forms;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SylaLia.V2.Views.Questions
{
    public class QuestionContainer : BaseGrid, IFocusHelperReceiver
    {
        public static readonly BindableProperty QuestionTemplateProperty = BindableProperty.Create("QuestionTemplate", typeof(DataTemplate), typeof(QuestionContainer), defaultBindingMode: BindingMode.OneTime);
        public static readonly BindableProperty AnswerTemplateProperty = BindableProperty.Create("AnswerTemplate", typeof(DataTemplate), typeof(QuestionContainer), defaultBindingMode: BindingMode.OneTime);

        private readonly ILogger logger;
        /// <summary>
        /// True only while SetQuestion swaps children; the four layout overrides then return early
        /// so intermediate removals and additions don't trigger relayouts, and a single
        /// InvalidateLayout follows once it is cleared.
        /// </summary>
        private bool suspendLayout;
        /// <summary>
        /// Views currently placed in the grid; SetQuestion compares new contexts against their
        /// binding contexts to decide whether to reuse or replace them.
        /// </summary>
        private View currentQuestionView;
        private View currentAnswerView;

        /// <summary>
        /// Emits once after each SetQuestion that applies views; the early returns in SetQuestion
        /// emit nothing.
        /// </summary>
        private readonly Subject<Unit> onContentChanged = new Subject<Unit>();

        public QuestionContainer()
        {
            logger = this.Logger();
            SetGrid();
        }

        /// <summary>
        /// Replaced on every binding context change, after the previous subscription is disposed.
        /// </summary>
        public IDisposable QuestionSubscribe { get; private set; }

        public IObservable<Unit> OnContentChanged => onContentChanged.AsObservable();

        public DataTemplate QuestionTemplate
        {
            get => (DataTemplate)GetValue(QuestionTemplateProperty);
            set => SetValue(QuestionTemplateProperty, value);
        }

        public DataTemplate AnswerTemplate
        {
            get => (DataTemplate)GetValue(AnswerTemplateProperty);
            set => SetValue(AnswerTemplateProperty, value);
        }

        /// <summary>
        /// Forwards the tap only when enabled, and only to an answer view that itself implements
        /// IFocusHelperReceiver.
        /// </summary>
        public void OnTapped()
        {
            if (!IsEnabled)
            {
                return;
            }

            (currentAnswerView as IFocusHelperReceiver)?.OnTapped();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != nameof(IsEnabled))
            {
                return;
            }

            var isEnabled = IsEnabled;
            // Enabled gives opacity 1 and disabled gives 0.5; the change fades over 150 ms on
            // high-performance devices and is set instantly otherwise.
            CascadeInputTransparent = !isEnabled;
            var opacity = isEnabled ? 1 : 0.5;
            if (PerformanceEx.IsHigh)
            {
                this.FadeTo(opacity, 150);
            }
            else
            {
                Opacity = opacity;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Disposing before the null check means clearing the context also stops updates from
            // the previous view model.
            QuestionSubscribe?.Dispose();
            if (BindingContext is null)
            {
                return;
            }

            // Direct cast, so a non-null context that is not IQuestionsProcessing throws
            // InvalidCastException.
            var viewModel = (IQuestionsProcessing)BindingContext;
            // Switch follows only the latest question's Answer, so answer changes on a question
            // that is no longer current are ignored. FromAsync defers each SetQuestion, and Concat
            // starts it only after the previous one completes, so two swaps never interleave their
            // fades and child removals.
            QuestionSubscribe = viewModel
                .WhenAnyValue(a => a.CurrentQuestion)
                .Where(q => !q.IsDefault())
                .Select(q => q
                    .WhenAnyValue(p => p.Answer)
                    .Where(a => !a.IsDefault())
                    .Select(_ => q))
                .Switch()
                .Select(q =>
                {
                    return Observable.FromAsync(
                            () => SetQuestion(q))
                        .SubscribeOn(RxApp.MainThreadScheduler);
                })
                .Concat()
                .Subscribe();
        }

        protected override void InvalidateLayout()
        {
            if (suspendLayout) return;
            base.InvalidateLayout();
        }

        protected override void InvalidateMeasure()
        {
            if (suspendLayout) return;
            base.InvalidateMeasure();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (suspendLayout) return;
            base.LayoutChildren(x, y, width, height);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (suspendLayout) return;
            base.OnSizeAllocated(width, height);
        }

        private async Task SetQuestion(IParticipatingQuestionItem item)
        {
            logger.Debug(@"SetQuestion", item?.Number);
            // Continues only for an answer-strategy question whose Answer is non-null; anything
            // else clears both views and leaves the grid with just the divider.
            if (!(item is IAnswerParticipatingStrategyQuestionItem { Answer: { } answerItem }))
            {
                logger.Information("Question or answer is null in SetQuestion!");
                RemoveTemplatesViews();
                return;
            }

            var newQuestionContext = item;
            var newAnswerContext = answerItem;

            var questionViewToApply = GetViewToApply(
                currentQuestionView,
                newQuestionContext,
                QuestionTemplate);

            var answerViewToApply = GetViewToApply(
                currentAnswerView,
                newAnswerContext,
                AnswerTemplate);

            // A template that is missing or that produces something other than a View leaves the
            // current content unchanged.
            if (questionViewToApply is null || answerViewToApply is null)
            {
                return;
            }

            // && binds tighter than ||: animation runs on high devices, or on general devices
            // unless the question view is an ImageQuestionView; general plus an image view gives
            // false.
            var animate = PerformanceEx.IsHigh
                          || PerformanceEx.IsGeneral
                          && questionViewToApply is not ImageQuestionView;
            suspendLayout = true;
            if (animate)
            {
                // The fade-out is awaited so old content is hidden before the swap; the fade-in
                // below is not awaited, so the answer is applied while it runs.
                await this.FadeTo(0, 100);
            }

            // Only a replaced view is removed; a reused view stays in place and just receives the
            // new context. Clearing its context also matters to ApplyView, which treats a null
            // context as not yet added.
            if (currentQuestionView?.Equals(questionViewToApply) == false)
            {
                currentQuestionView.BindingContext = null;
                Children.Remove(currentQuestionView);
            }

            if (currentAnswerView?.Equals(answerViewToApply) == false)
            {
                currentAnswerView.BindingContext = null;
                Children.Remove(currentAnswerView);
            }

            // Row 0 is the question row and row 4 the answer row, as laid out in SetGrid.
            ApplyView(questionViewToApply, newQuestionContext, 0);
            if (animate)
            {
                this.FadeTo(1, 150);
            }

            ApplyView(answerViewToApply, newAnswerContext, 4);

            suspendLayout = false;
            InvalidateLayout();

            // Stored last so the next call decides reuse against the views now showing.
            currentQuestionView = questionViewToApply;
            currentAnswerView = answerViewToApply;

            onContentChanged.OnNext(default(Unit));
        }

        /// <summary>
        /// Nulling the fields makes CanReuseView return false next time, so fresh views are created
        /// from the templates.
        /// </summary>
        private void RemoveTemplatesViews()
        {
            if (currentQuestionView is not null)
            {
                Children.Remove(currentQuestionView);
                currentQuestionView = null;
            }

            if (currentAnswerView is not null)
            {
                Children.Remove(currentAnswerView);
                currentAnswerView = null;
            }
        }

        private View GetViewToApply(View currentView, object item, DataTemplate template)
        {
            return CanReuseView(currentView, item)
                ? currentView
                : GetView(template, item);
        }

        /// <summary>
        /// Reuse is decided by runtime type alone; for example, two questions of the same class
        /// share one view. A null view or a null current context gives false.
        /// </summary>
        private static bool CanReuseView(BindableObject view, object newContext)
        {
            return view?.BindingContext?.GetType() == newContext.GetType();
        }

        private void ApplyView(View viewToApply, object context, int row)
        {
            if (viewToApply == null)
            {
                return;
            }

            // A view without a binding context is treated as not yet in the grid, so it is added;
            // a reused view only has its context replaced.
            var viewNotLoaded = viewToApply.BindingContext == null;

            viewToApply.BindingContext = context;
            if (viewNotLoaded)
            {
                Children.Add(viewToApply, 0, row);
            }
        }

        private View GetView(DataTemplate dataTemplate, object item)
        {
            // A selector picks the concrete template per item; a plain template, or a selector
            // that returns null, falls back to dataTemplate itself.
            var template = (dataTemplate as DataTemplateSelector)?.SelectTemplate(item, this) ?? dataTemplate;
            return template?.CreateContent() as View;
        }

        private void SetGrid()
        {
            ColumnSpacing = 0;
            RowSpacing = 0;
            // Rows: 0 auto-height question, 1 15-unit spacer, 2 1-unit divider, 3 16-unit spacer,
            // 4 star-sized answer.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }, // question
                new RowDefinition { Height = new GridLength(15, GridUnitType.Absolute) }, // to create indent between top borders
                new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) }, // separator
                new RowDefinition { Height = new GridLength(16, GridUnitType.Absolute) }, // to create indent between top borders
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, // answer
            };
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
            };

            // The divider is added once here and never removed, because RemoveTemplatesViews
            // removes only the two tracked views.
            Children.Add(new Divider(), 0, 2);
        }
    }
}
