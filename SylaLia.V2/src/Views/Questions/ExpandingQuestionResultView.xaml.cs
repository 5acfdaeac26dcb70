/*
 * Shows a question with an answer area that can be expanded and collapsed. Callers supply both
 * parts as View instances through two bindable properties. Each property's change callback places
 * the supplied view into a named content host from the XAML. A completion handler then shows or
 * hides the answer area and rotates the control that raised the event.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpandingQuestionResultView
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so it does not fire while the
        /// value stays at its null default.
        /// </summary>
        public static readonly BindableProperty QuestionContentProperty =
            BindableProperty.Create(nameof(QuestionContent),
                typeof(View), typeof(ExpandingQuestionResultView),
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnQuestionContentPropertyChanged);
        
        public static readonly BindableProperty AnswerContentProperty =
            BindableProperty.Create(nameof(AnswerContent),
                typeof(View), typeof(ExpandingQuestionResultView),
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: OnAnswerContentPropertyChanged);
        
        public View QuestionContent
        {
            get => GetValue(QuestionContentProperty) as View;
            set => SetValue(QuestionContentProperty, value);
        }
        
        public View AnswerContent
        {
            get => GetValue(AnswerContentProperty) as View;
            set => SetValue(AnswerContentProperty, value);
        }

        /// <summary>
        /// InitializeComponent assigns questionView, answerView and expandableView, which the
        /// callbacks and the handler use.
        /// </summary>
        public ExpandingQuestionResultView()
        {
            InitializeComponent();
        }
        
        static void OnQuestionContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var thisRef = bindable as ExpandingQuestionResultView;

            // Setting the property back to null, or to a non-View value, reaches the throw below
            // instead of clearing the host.
            if (thisRef is ExpandingQuestionResultView && newvalue is View questionContent)
            {
                thisRef.questionView.Content = questionContent;
                return;
            }
            
            throw new ArgumentException($"ExpandingQuestionResultView {nameof(QuestionContent)} misconfiguration");
        }
        
        static void OnAnswerContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var thisRef = bindable as ExpandingQuestionResultView;

            if (thisRef is ExpandingQuestionResultView && newvalue is View answerContent)
            {
                thisRef.answerView.Content = answerContent;
                return;
            }
            
            throw new ArgumentException($"ExpandingQuestionResultView {nameof(AnswerContent)} misconfiguration");
        }

        /// <summary>
        /// The handler flips visibility before reading it, so the sender turns to 180 degrees when
        /// the answer opens and to 0 when it closes; a sender that is not a View fails the cast.
        /// </summary>
        void ExpandControl_OnCompleted(object sender, EventArgs e)
        {
            expandableView.IsVisible = !expandableView.IsVisible;
            ((View) sender).RotateTo(expandableView.IsVisible ? 180 : 0);
        }
    }
}
