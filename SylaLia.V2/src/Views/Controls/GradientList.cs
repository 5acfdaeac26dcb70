/*
 * Lowers the opacity of each child added to the stack by a fixed step per position, starting from
 * the layout's own opacity, so that later items fade out.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    /// <summary>
    /// Задает элементам StackLayout последовательно убывающую непрозрачность.
    /// </summary>
    public class GradientList : StackLayout
    {
        /// <summary>
        /// Copy of the layout's Opacity, kept current whenever Opacity changes, and used as the
        /// opacity of the child at index 0.
        /// </summary>
        private double initialOpacity;
        private double gradientStep;

        public static readonly BindableProperty GradientStepProperty =
            BindableProperty.Create(
                nameof(GradientStep),
                typeof(double),
                typeof(GradientList),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneTime,
                propertyChanged: (bindable, value, newValue) => ((GradientList)bindable).gradientStep = (double)newValue);

        public double GradientStep
        {
            get => (double)GetValue(GradientStepProperty);
            set => SetValue(GradientStepProperty, value);
        }
        
        public GradientList()
        {
            initialOpacity = Opacity;
        }
        
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Opacity))
                initialOpacity = Opacity;
        }

        protected override void OnChildAdded(Element child)
        {   
            //Если параметр равен 0, то не корректируем непрозрачность.
            if (gradientStep != 0 
                && child is View view)
            {
                // Example: a starting opacity of 1 and a step of 0.25 give the child at index 2 an
                // opacity of 0.5, and index 5 would give -0.25, which is clamped to 0. Each value
                // is set once, when the child is added. Children already present keep their values
                // when Opacity or GradientStep change later.
                var index = this.Children.IndexOf(view);
                view.Opacity = Math.Max(0, Math.Min(1, initialOpacity - (gradientStep * index)));
            }
            base.OnChildAdded(child);
        }
    }
}
