using System.Threading.Tasks;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Triggers
{
    /// <summary>
    /// Trigger action that sets Property to Value on its element, Delay milliseconds after the
    /// trigger fires.
    /// </summary>
    public class PropertySetter : TriggerAction<BindableObject>
    {
        public BindableProperty Property { get; set; }

        public object Value { get; set; }

        public int Delay { get; set; }

        protected override async void Invoke(BindableObject sender)
        {
            if (Delay > 0)
                await Task.Delay(Delay);

            Device.BeginInvokeOnMainThread(() => sender.SetValue(Property, Value));
        }
    }
}
