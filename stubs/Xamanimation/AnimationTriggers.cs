// Stand-in for Xamanimation's trigger actions AnimationBaseTrigger<T>, AnimateDouble and AnimateColor: used in
// DataTrigger Enter/ExitActions, they move TargetProperty of the trigger's element to To, after Delay ms, over
// Duration ms, through Forms' animation API (so without a ticker the value is set at once).
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBaseTrigger<T> : TriggerAction<VisualElement>
    {
        // The latest run per element and property, so that a run still waiting out its Delay gives way to a
        // later one (an exit action fired before the enter action's delay ended).
        static readonly ConditionalWeakTable<VisualElement, Dictionary<BindableProperty, int>> runs =
            new ConditionalWeakTable<VisualElement, Dictionary<BindableProperty, int>>();

        public BindableProperty TargetProperty { get; set; }

        public T To { get; set; }

        /// <summary>Length in milliseconds.</summary>
        public uint Duration { get; set; } = 1000;

        /// <summary>Wait before starting, in milliseconds.</summary>
        public int Delay { get; set; }

        protected abstract T Interpolate(T from, T to, double t);

        protected override async void Invoke(VisualElement sender)
        {
            var property = TargetProperty;
            var to = To;
            var duration = Duration;
            if (sender == null || property == null) return;

            int run;
            var latest = runs.GetOrCreateValue(sender);
            lock (latest)
            {
                latest.TryGetValue(property, out run);
                latest[property] = ++run;
            }

            if (Delay > 0)
            {
                await Task.Delay(Delay);
                lock (latest)
                    if (latest[property] != run) return;
            }

            void Start()
            {
                var from = (T)sender.GetValue(property);
                // Starting under the same name aborts the element's earlier animation of this property.
                sender.Animate("Xamanimation." + property.PropertyName,
                    t => sender.SetValue(property, Interpolate(from, to, t)),
                    16, duration, Easing.Linear);
            }

            if (Device.IsInvokeRequired) Device.BeginInvokeOnMainThread(Start);
            else Start();
        }
    }

    public class AnimateDouble : AnimationBaseTrigger<double>
    {
        protected override double Interpolate(double from, double to, double t) => from + (to - from) * t;
    }

    public class AnimateColor : AnimationBaseTrigger<Color>
    {
        // A Color.Default start (no colour set yet) has no components to blend from: the target is taken.
        protected override Color Interpolate(Color from, Color to, double t)
            => from.IsDefault || to.IsDefault ? to : new Color(
                from.R + (to.R - from.R) * t,
                from.G + (to.G - from.G) * t,
                from.B + (to.B - from.B) * t,
                from.A + (to.A - from.A) * t);
    }
}
