/*
 * A Frame-based control that exposes an AudioPlayer through a bindable property, so XAML can set
 * or bind the player it shows.
 */
using SylaLia.V2.Services.Media;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AudioPlayerView: Frame
    {
        public AudioPlayerView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// OneTime mode reads a bound source value once, when the binding context is applied; later
        /// changes on the source do not reach this control.
        /// </summary>
        public static readonly BindableProperty AudioItemProperty = BindableProperty.Create(
            propertyName: "AudioItem",
            returnType: typeof(AudioPlayer),
            declaringType: typeof(AudioPlayerView),
            defaultBindingMode: BindingMode.OneTime);
            
        public AudioPlayer AudioItem
        {
            // Returns null until a value is set, since no default value is given.
            get { return (AudioPlayer) GetValue(AudioItemProperty); }
            set { SetValue(AudioItemProperty, value); }
        }
    }
}
