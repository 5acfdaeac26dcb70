/*
 * Wraps one content view in a four-row grid: a top spacer, the content, a bottom spacer and a
 * one-unit divider, with a touch layer laid over the first three rows. Assigning Content clears
 * and rebuilds both the rows and the children. While activated, the whole item copies the touch
 * layer's opacity. Disposing the activation unsubscribes and restores full opacity.
 */
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
	[ContentProperty(nameof(Content))]
	public class QuestionResultItemView : BaseGrid, IChildActivatableView
	{
		public const double TopMargin = 24;
		public const double BottomMargin = 12;
		
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(
				nameof(Content),
				typeof(View),
				typeof(QuestionResultItemView),
				default(View),
				BindingMode.OneWay,
				propertyChanged: OnContentChanged);

		public View Content
		{
			get => GetValue(ContentProperty) as View;
			set => SetValue(ContentProperty, value);
		}

		private readonly Divider divider;
		private readonly QuestionResultItemTouchLayer touchLayer;

		public QuestionResultItemView()
		{
			// The grid itself ignores touches, but because cascading is off, its children,
			// including the touch layer, still receive them.
			InputTransparent = true;
			CascadeInputTransparent = false;
			divider = new Divider();
			touchLayer = new QuestionResultItemTouchLayer();
		}
		
		public IDisposable Activate()
		{
			if (touchLayer != null)
				touchLayer.PropertyChanged += TouchLayerOnPropertyChanged;
			// Disposing resets opacity to 1, so an item faded by the touch layer does not stay
			// faded after deactivation.
			return Disposable.Create(() =>
			{
				touchLayer.PropertyChanged -= TouchLayerOnPropertyChanged;
				Opacity = 1;
			});
		}

		public Task Cleanup()
		{
			return Task.CompletedTask;
		}

		private void TouchLayerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Opacity))
			{
				// Mirrors the touch layer's opacity onto the whole item, so 0.5 dims the content
				// and divider too; falls back to 1 if the sender is not a VisualElement.
				Opacity = (sender as VisualElement)?.Opacity ?? 1;
			}
		}

		private static void OnContentChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			if (bindable is QuestionResultItemView view && newvalue is View content)
			{
				view.SetContent(content);
			}
			else
			{
				// A null or non-View value throws, so Content cannot be cleared once set.
				throw new ArgumentException("QuestionResultItemView Content misconfiguration");
			}
		}

		private void SetContent(View view)
		{
			// Clearing first makes each new Content replace the previous children instead of
			// stacking on them.
			if (Children.NotNullAndAny())
			{
				Children.Clear();
			}

			SetupRows();
			// The divider goes in the one-unit row 3. The touch layer spans rows 0 to 2 and is
			// added before the content, so the content draws above it.
			Children.Add(divider, 0, 1, 3, 4);
			Children.Add(touchLayer, 0, 1, 0, 3);
			Children.Add(view, 0, 1);
		}

		private void SetupRows()
		{
			if (RowDefinitions.NotNullAndAny())
			{
				RowDefinitions.Clear();
			}
			// Row heights are 24, Auto, 12 and 1; content measuring 80 gives an item 117 tall.
			RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(TopMargin)
			});
			RowDefinitions.Add(new RowDefinition
			{
				Height = GridLength.Auto
			});
			RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(BottomMargin)
			});
			RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1)
			});
		}
	}
}
