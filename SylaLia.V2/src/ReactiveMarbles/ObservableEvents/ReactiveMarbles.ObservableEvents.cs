/*
 * Declares an assembly-level attribute that carries a Type, plus a set of `Events` extension
 * methods that wrap a control in an object exposing its events as observables. Each typed overload
 * builds a fresh wrapper around the object it is given. A generic overload accepts any other value
 * and returns `default(NullEvents)`.
 */
using System;
namespace ReactiveMarbles.ObservableEvents
{
    /// <summary>
    /// Only valid on the assembly. The constructor stores its argument in `Type` as-is, with no
    /// null check.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class GenerateStaticEventObservablesAttribute : Attribute
    {
        public GenerateStaticEventObservablesAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    internal static class ObservableGeneratorExtensions
    {
        /// <summary>
        /// C# overload resolution picks this generic overload whenever it matches better. For an
        /// argument whose static type is a subclass, such as a custom page, `T` binds to that exact
        /// type, and identity beats the base-class conversion of the typed overloads. The typed
        /// overloads below win only when the static type is exactly their parameter type, because
        /// the non-generic method is then preferred on a tie.
        /// </summary>
        public static NullEvents Events<T>(this T eventHost) => default(NullEvents);
        /// <summary>
        /// Every call allocates a new wrapper holding the item, so repeated calls on the same
        /// control share no wrapper instance.
        /// </summary>
        public static Xamarin.Forms.RxPageEvents Events(this Xamarin.Forms.Page item) => new Xamarin.Forms.RxPageEvents(item);
        public static System.Windows.Input.RxICommandEvents Events(this System.Windows.Input.ICommand item) => new System.Windows.Input.RxICommandEvents(item);
        public static SylaLia.V2.Views.Fabs.RxFabControlBaseEvents Events(this SylaLia.V2.Views.Fabs.FabControlBase item) => new SylaLia.V2.Views.Fabs.RxFabControlBaseEvents(item);
        public static SylaLia.V2.Views.Fabs.RxFabContainerBaseEvents Events(this SylaLia.V2.Views.Fabs.FabContainerBase item) => new SylaLia.V2.Views.Fabs.RxFabContainerBaseEvents(item);
        public static SylaLia.V2.Views.Fabs.RxFabItemBaseEvents Events(this SylaLia.V2.Views.Fabs.FabItemBase item) => new SylaLia.V2.Views.Fabs.RxFabItemBaseEvents(item);
        public static Xamarin.Forms.RxPanGestureRecognizerEvents Events(this Xamarin.Forms.PanGestureRecognizer item) => new Xamarin.Forms.RxPanGestureRecognizerEvents(item);
        public static Xamarin.Forms.RxScrollViewEvents Events(this Xamarin.Forms.ScrollView item) => new Xamarin.Forms.RxScrollViewEvents(item);
        public static Xamarin.Forms.RxCollectionViewEvents Events(this Xamarin.Forms.CollectionView item) => new Xamarin.Forms.RxCollectionViewEvents(item);
        public static SylaLia.V2.Views.Layouts.RxLazyBindableStackLayoutEvents Events(this SylaLia.V2.Views.Layouts.LazyBindableStackLayout item) => new SylaLia.V2.Views.Layouts.RxLazyBindableStackLayoutEvents(item);
        public static Xamarin.Forms.RxEditorEvents Events(this Xamarin.Forms.Editor item) => new Xamarin.Forms.RxEditorEvents(item);
        public static Xamarin.Forms.RxWebViewEvents Events(this Xamarin.Forms.WebView item) => new Xamarin.Forms.RxWebViewEvents(item);
        public static Xamarin.Forms.RxContentViewEvents Events(this Xamarin.Forms.ContentView item) => new Xamarin.Forms.RxContentViewEvents(item);
        public static Xamarin.Forms.RxTapGestureRecognizerEvents Events(this Xamarin.Forms.TapGestureRecognizer item) => new Xamarin.Forms.RxTapGestureRecognizerEvents(item);
        /// <summary>
        /// The item is passed straight to the wrapper constructor without being checked here, so a
        /// null reaches the wrapper unchanged.
        /// </summary>
        public static SylaLia.V2.Views.Controls.RxCodeEntryEvents Events(this SylaLia.V2.Views.Controls.CodeEntry item) => new SylaLia.V2.Views.Controls.RxCodeEntryEvents(item);
    }
}
