/*
 * Sizes a loading layout whose animation row fills the height left after fixed caption and retry
 * rows, capped at Size. On the first allocation with a positive width and height, it creates the
 * animation view from AnimationSource and places it in DelayedContentContainer, with layout
 * invalidation for that added child suppressed.
 */
using System;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.Plugin.Lottie;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingView
	{
		public static GridLength TopMargin = new GridLength(16);

		public static GridLength CaptionSpacingHeight = new GridLength(24);
		public static GridLength CaptionLabelHeight = new GridLength(32);

		public static GridLength RetrySpacingHeight = new GridLength(24);
		public static GridLength RetryButtonHeight = new GridLength(50);

		/// <summary>
		/// 16 + 24 + 32 + 24 + 50 = 146 units reserved for the non-animation rows.
		/// </summary>
		static double miscElementsSize = TopMargin.Value + CaptionSpacingHeight.Value + CaptionLabelHeight.Value + RetrySpacingHeight.Value + RetryButtonHeight.Value;

		public static readonly BindableProperty SizeProperty = BindableProperty.Create(
			"Size",
			typeof(double),
			typeof(LoadingView),
			defaultValue: LayoutEx.AnimationsDefaultSize,
			defaultBindingMode: BindingMode.OneTime);

		public double Size
		{
			get => (double)GetValue(SizeProperty);
			set => SetValue(SizeProperty, value);
		}

		/// <summary>
		/// Must name a View type with a public parameterless constructor, and must be set before
		/// the first positive size allocation.
		/// </summary>
		public Type AnimationSource { get; set; }

		bool _preventInvalidate;

		public LoadingView()
		{
			InitializeComponent();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			if (width > 0 && height > 0)
			{
				// Set before the child is added so that ShouldInvalidateOnChildAdded returns false
				// for it; nothing resets it.
				_preventInvalidate = true;

				// change Size in LoadingView to keep aspect ratio
				var availableSpace = height - miscElementsSize;
				var delayedContentContainerRowNumber = GetRow(DelayedContentContainer);
				// Example: height 400 leaves 400 - 146 = 254, so a Size of 300 shrinks to 254. A
				// height under 146 gives a row height of zero.
				var animationSize = Math.Max(0, Math.Min(availableSpace, Size));
				RowDefinitions[delayedContentContainerRowNumber].Height = animationSize;

				// The view is created only once; later allocations only resize the row.
				if (DelayedContentContainer.Content.IsDefault())
				{
					var view = (View)Activator.CreateInstance(AnimationSource);
					if (view is ILottieAnimationSize lottieAnimationSize)
					{
						lottieAnimationSize.Size = animationSize;
					}
					DelayedContentContainer.Content = view;
				}
			}
			base.OnSizeAllocated(width, height);
		}

		protected override bool ShouldInvalidateOnChildAdded(View child)
		{
			return !_preventInvalidate;
		}
	}
}
