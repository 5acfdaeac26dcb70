#pragma warning disable 1591

namespace SylaLia.V2.Views {
    
    
    public partial class WidgetView : global::Xamarin.Forms.Frame {

        public static readonly global::Xamarin.Forms.BindableProperty TitleProperty = global::Xamarin.Forms.BindableProperty.Create("Title", typeof(string), typeof(global::SylaLia.V2.Views.WidgetView), string.Empty, global::Xamarin.Forms.BindingMode.OneWay, null, (bindable, value, newValue) => ((global::SylaLia.V2.Views.WidgetView)bindable).TitleLabel.Text = (string)newValue,null,null,null);
        
        public static readonly global::Xamarin.Forms.BindableProperty WidgetContentProperty = global::Xamarin.Forms.BindableProperty.Create("WidgetContent", typeof(global::Xamarin.Forms.View), typeof(global::SylaLia.V2.Views.WidgetView), null, global::Xamarin.Forms.BindingMode.OneTime, null, (bindable, value, newValue) => ((global::SylaLia.V2.Views.WidgetView)bindable).ItemsContainer.Content = (global::Xamarin.Forms.View)newValue,null,null,null);
        
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SylaLia.V2.Views.WidgetView));
            TitleLabel = this.FindByName<global::Xamarin.Forms.Label>("TitleLabel");
            ItemsContainer = this.FindByName<global::Xamarin.Forms.ContentView>("ItemsContainer");
        }
    }
}

#pragma warning restore 1591
