/*
 * An Editor that announces its own focus changes on ReactiveUI's shared MessageBus, so listeners
 * can react without holding a reference to the control.
 */
using System;
using Xamarin.Forms;
using ReactiveUI;

namespace SylaLia.Common.Controls
{
    public class CustomEditor : Editor
    {
        private IDisposable disposable;
        public CustomEditor() : base()
        {
            // Listeners must subscribe for CustomEditor messages with the matching "Focused" or
            // "Unfocused" contract string.
            this.Focused += (sender, args) => MessageBus.Current.SendMessage(this, "Focused");
            this.Unfocused += (sender, args) => MessageBus.Current.SendMessage(this, "Unfocused");
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);
        }
    }
}
