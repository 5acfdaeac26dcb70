/*
 * Exposes a bindable ScrollToItem property on a Xamarin.Forms view; assigning a question item
 * makes QuestionsCollection scroll so that item sits near the top. The property-changed callback
 * waits 100 ms, then scrolls on the main thread, aiming one row before the item.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Questions;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectableQuestionsCollectionView
    {
        public static readonly BindableProperty ScrollToItemProperty = BindableProperty.Create(nameof(ScrollToItem), typeof(object), typeof(SelectableQuestionsCollectionView), default, propertyChanged: OnScrollToItemPropertyChanged);
        private static void OnScrollToItemPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Null assignments are ignored, so clearing the binding never scrolls.
            if (bindable is not SelectableQuestionsCollectionView root || newvalue == null)
                return;

            // ScrollTo touches the UI, so the timer callback is marshalled onto the main thread
            // scheduler.
            Observable.Timer(System.TimeSpan.FromMilliseconds(100))
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Subscribe(_ =>
                 {
                     if (root.QuestionsCollection is null)
                         return;
                     // Nothing happens unless ItemsSource is a non-empty IList of question items.
                     if (root.QuestionsCollection?.ItemsSource is not System.Collections.Generic.IList<IParticipatingQuestionItem> questions || questions.Count <= 0)
                         return;
                     if (newvalue is not IParticipatingQuestionItem item)
                         return;

                     int index = questions.IndexOf(item);
                     // Index 5 scrolls to 4, keeping the previous question visible. Indices 0 and
                     // 1 map to 0, and an unfound item (-1) also maps to 0.
                     index = index > 1 ? index - 1 : 0;
                     root.QuestionsCollection.ScrollTo(index, position: ScrollToPosition.Start, animate: true);
                 });
        }
        public object ScrollToItem
        {
            get => GetValue(ScrollToItemProperty);
            set => SetValue(ScrollToItemProperty, value);
        }

        public SelectableQuestionsCollectionView()
        {
            this.InitializeComponent();
        }
    }
}
