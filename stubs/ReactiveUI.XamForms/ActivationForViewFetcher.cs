// Stand-in for the ReactiveUI.XamForms package's view activation (its IActivationForViewFetcher for Xamarin.Forms),
// written from the callers of this.WhenActivated in SylaLia's pages (BasePage) and views (overlays):
//  - a Page is active from its Appearing to its Disappearing (a page that has already appeared starts active);
//  - any other View or Cell follows the nearest Page above it: active while it sits under an appeared page,
//    inactive when that page disappears or the element is taken out of the page.
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        private static readonly FieldInfo HasAppearedField =
            typeof(Page).GetField("_hasAppeared", BindingFlags.Instance | BindingFlags.NonPublic);

        public int GetAffinityForView(Type view) =>
            typeof(Page).IsAssignableFrom(view) || typeof(View).IsAssignableFrom(view) || typeof(Cell).IsAssignableFrom(view)
                ? 10
                : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view) =>
            view switch
            {
                Page page => PageActivation(page),
                Element element => ElementActivation(element),
                _ => Observable.Return(false),
            };

        /// <summary>True from Appearing, false from Disappearing; starts with whether the page is shown now.</summary>
        public static IObservable<bool> PageActivation(Page page) =>
            Observable.Create<bool>(observer =>
            {
                EventHandler appearing = (s, e) => observer.OnNext(true);
                EventHandler disappearing = (s, e) => observer.OnNext(false);
                page.Appearing += appearing;
                page.Disappearing += disappearing;
                observer.OnNext(HasAppeared(page));
                return Disposable.Create(() =>
                {
                    page.Appearing -= appearing;
                    page.Disappearing -= disappearing;
                });
            })
            .DistinctUntilChanged();

        /// <summary>Active while the nearest page above the element is.</summary>
        public static IObservable<bool> ElementActivation(Element element) =>
            ContainingPage(element)
                .DistinctUntilChanged()
                .Select(page => page == null ? Observable.Return(false) : PageActivation(page))
                .Switch()
                .DistinctUntilChanged();

        /// <summary>The nearest Page above the element (null when there is none), again each time a parent on the way changes.</summary>
        private static IObservable<Page> ContainingPage(Element element) =>
            ParentOf(element)
                .Select(parent => parent switch
                {
                    null => Observable.Return<Page>(null),
                    Page page => Observable.Return(page),
                    _ => ContainingPage(parent),
                })
                .Switch();

        private static IObservable<Element> ParentOf(Element element) =>
            Observable.Create<Element>(observer =>
            {
                PropertyChangedEventHandler changed = (s, e) =>
                {
                    if (e.PropertyName == nameof(Element.Parent))
                    {
                        observer.OnNext(element.Parent);
                    }
                };
                element.PropertyChanged += changed;
                observer.OnNext(element.Parent);
                return Disposable.Create(() => element.PropertyChanged -= changed);
            })
            .DistinctUntilChanged();

        private static bool HasAppeared(Page page) =>
            HasAppearedField != null && HasAppearedField.GetValue(page) is bool appeared && appeared;
    }
}
