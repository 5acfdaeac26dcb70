// Stand-in for Rg.Plugins.Popup: the XAML namespace URI the app's XAML uses (xmlns:...="http://rotorgames.com").
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]
