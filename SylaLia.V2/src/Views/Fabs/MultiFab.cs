/*
 * A floating action button that stacks its child items vertically at the left or right edge of an
 * AbsoluteLayout. It animates in with a fade and a vertical slide. The HideOnDeactivation flag
 * decides whether the stack slides back and resets its vertical offset when it hides.
 */
using System.Collections.Generic;
using System.Linq;
using SylaLia.V2.Views.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Fabs {
	/// <inheritdoc />
	[ContentProperty(nameof(Items))]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class MultiFab : FabContainerBase {
		/// <summary>
		/// Read each time SetupLayout builds the stack, so a change affects only stacks laid out
		/// afterwards.
		/// </summary>
		public static double Spacing = 6;
		public static readonly BindableProperty HideOnDeactivationProperty = BindableProperty.Create(nameof(HideOnDeactivation), typeof(bool), typeof(MultiFab), true, BindingMode.OneWay);

		public bool HideOnDeactivation {
			get => (bool)GetValue(HideOnDeactivationProperty);
			set => SetValue(HideOnDeactivationProperty, value);
		}

		private readonly IList<AnimationDefinition> defaultActivateAnimation = new List<AnimationDefinition> {
			new DefaultFabActivateFadeAnimation(),
			new DefaultFabActivateTranslateYAnimation()
		};

		private readonly IList<AnimationDefinition> defaultDeactivateAnimation = new List<AnimationDefinition> {
			new DefaultFabDeactivateFadeAnimation(),
			new DefaultFabDeactivateTranslateYAnimation()
		};

      
		public override IList<AnimationDefinition> DefaultActivateAnimation =>
			 defaultActivateAnimation.Where(x => HideOnDeactivation || TranslationY == 0 || x is not TranslateYAnimation).ToList();
		public override IList<AnimationDefinition> DefaultDeactivateAnimation =>
			defaultDeactivateAnimation.Where(x => HideOnDeactivation || x is not TranslateYAnimation).ToList();

		protected override void SetupReadyForShow()
		{
            if(HideOnDeactivation)
                TranslationY = 0;
			// Buttons rest fully transparent before they are shown again.
			Opacity = 0;
		}

		/// <summary>
		/// Stacks the items Spacing apart and rests the stack just below the screen at the
		/// chosen edge, as single fabs do.
		/// </summary>
		protected override void SetupLayout()
		{
			(Content as StackLayout)?.Children.Clear();
			// Clearing the old stack's children first frees each item before it is added to this
			// new stack.
			var stack = new StackLayout { Spacing = Spacing };
			foreach (var item in Items)
				stack.Children.Add(item);
			Content = stack;
			// Only X is proportional. An X of 0 or 1 pins the stack to the left or right edge,
			// while Y stays absolute.
			AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.XProportional);
			AbsoluteLayout.SetLayoutBounds(this, new Rectangle(Position == FabPosition.Left ? 0 : 1, LayoutEx.Height,
				AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
		}
	}
}
