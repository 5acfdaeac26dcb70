// Stand-in for TouchEffect.TouchEff: a RoutingEffect with the attached properties the app sets (Command,
// CommandParameter, IsAvailable, pressed/regular opacity, scale and animation duration) and its Completed event.
// There is no renderer: a host performs a touch with TouchEff.SimulateTouch(element).
using System.Linq;
using System.Windows.Input;
using TouchEffect.Delegates;
using TouchEffect.EventArgs;
using Xamarin.Forms;

namespace TouchEffect
{
    public class TouchEff : RoutingEffect
    {
        public TouchEff() : base("TouchEffect.TouchEff")
        {
        }

        /// <summary>Raised on the touched element's TouchEff effects when a touch completes.</summary>
        public event TEffectCompletedHandler Completed;

        public static readonly BindableProperty CommandProperty = Attached("Command", typeof(ICommand), null);
        public static readonly BindableProperty CommandParameterProperty = Attached("CommandParameter", typeof(object), null);
        public static readonly BindableProperty IsAvailableProperty = Attached("IsAvailable", typeof(bool), true);
        public static readonly BindableProperty PressedOpacityProperty = Attached("PressedOpacity", typeof(double), 1.0);
        public static readonly BindableProperty RegularOpacityProperty = Attached("RegularOpacity", typeof(double), 1.0);
        public static readonly BindableProperty PressedScaleProperty = Attached("PressedScale", typeof(double), 1.0);
        public static readonly BindableProperty RegularScaleProperty = Attached("RegularScale", typeof(double), 1.0);
        public static readonly BindableProperty PressedAnimationDurationProperty = Attached("PressedAnimationDuration", typeof(int), 0);
        public static readonly BindableProperty RegularAnimationDurationProperty = Attached("RegularAnimationDuration", typeof(int), 0);

        static BindableProperty Attached(string name, System.Type type, object defaultValue)
            => BindableProperty.CreateAttached(name, type, typeof(TouchEff), defaultValue, propertyChanged: (b, o, n) => EnsureAttached(b));

        /// <summary>Setting any of the properties on an element puts a TouchEff into its Effects.</summary>
        static void EnsureAttached(BindableObject bindable)
        {
            if (bindable is VisualElement element && !element.Effects.OfType<TouchEff>().Any())
                element.Effects.Add(new TouchEff());
        }

        public static ICommand GetCommand(BindableObject b) => (ICommand)b.GetValue(CommandProperty);
        public static void SetCommand(BindableObject b, ICommand value) => b.SetValue(CommandProperty, value);
        public static object GetCommandParameter(BindableObject b) => b.GetValue(CommandParameterProperty);
        public static void SetCommandParameter(BindableObject b, object value) => b.SetValue(CommandParameterProperty, value);
        public static bool GetIsAvailable(BindableObject b) => (bool)b.GetValue(IsAvailableProperty);
        public static void SetIsAvailable(BindableObject b, bool value) => b.SetValue(IsAvailableProperty, value);
        public static double GetPressedOpacity(BindableObject b) => (double)b.GetValue(PressedOpacityProperty);
        public static void SetPressedOpacity(BindableObject b, double value) => b.SetValue(PressedOpacityProperty, value);
        public static double GetRegularOpacity(BindableObject b) => (double)b.GetValue(RegularOpacityProperty);
        public static void SetRegularOpacity(BindableObject b, double value) => b.SetValue(RegularOpacityProperty, value);
        public static double GetPressedScale(BindableObject b) => (double)b.GetValue(PressedScaleProperty);
        public static void SetPressedScale(BindableObject b, double value) => b.SetValue(PressedScaleProperty, value);
        public static double GetRegularScale(BindableObject b) => (double)b.GetValue(RegularScaleProperty);
        public static void SetRegularScale(BindableObject b, double value) => b.SetValue(RegularScaleProperty, value);
        public static int GetPressedAnimationDuration(BindableObject b) => (int)b.GetValue(PressedAnimationDurationProperty);
        public static void SetPressedAnimationDuration(BindableObject b, int value) => b.SetValue(PressedAnimationDurationProperty, value);
        public static int GetRegularAnimationDuration(BindableObject b) => (int)b.GetValue(RegularAnimationDurationProperty);
        public static void SetRegularAnimationDuration(BindableObject b, int value) => b.SetValue(RegularAnimationDurationProperty, value);

        /// <summary>
        /// For a host without a touch screen: a completed touch on the element. It needs a TouchEff in the
        /// element's Effects, IsAvailable and, when a Command is set, Command.CanExecute(CommandParameter).
        /// It then runs the Command with its CommandParameter and raises Completed on the element's TouchEff
        /// effects. Returns whether the touch happened.
        /// </summary>
        public static bool SimulateTouch(VisualElement element)
        {
            if (element == null) throw new System.ArgumentNullException(nameof(element));
            var effects = element.Effects.OfType<TouchEff>().ToArray();
            if (effects.Length == 0 || !GetIsAvailable(element)) return false;

            var command = GetCommand(element);
            var parameter = GetCommandParameter(element);
            if (command != null && !command.CanExecute(parameter)) return false;

            command?.Execute(parameter);
            var args = new TouchCompletedEventArgs(parameter);
            foreach (var effect in effects) effect.Completed?.Invoke(element, args);
            return true;
        }
    }
}
