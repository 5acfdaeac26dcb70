// Stand-in for TouchEffect.EventArgs.TouchCompletedEventArgs and TouchEffect.Delegates.TEffectCompletedHandler:
// what TouchEff.Completed hands its handlers (the app passes the args on as plain EventArgs).
using Xamarin.Forms;

namespace TouchEffect.EventArgs
{
    public class TouchCompletedEventArgs : System.EventArgs
    {
        public TouchCompletedEventArgs(object parameter) => Parameter = parameter;

        /// <summary>The CommandParameter of the touched element.</summary>
        public object Parameter { get; }
    }
}

namespace TouchEffect.Delegates
{
    public delegate void TEffectCompletedHandler(VisualElement sender, TouchEffect.EventArgs.TouchCompletedEventArgs args);
}
