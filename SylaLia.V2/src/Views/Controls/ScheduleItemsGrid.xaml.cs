/*
 * A grid control that takes a bindable one-way collection of day-grouped schedule items and
 * exposes its XAML-defined bottom spacer and sticky-header list to callers.
 */
using System.Collections;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Models.Schedule;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TouchEffect;
using System.Collections.Generic;
using Campus.Common.SharedHelpers.Resources;
using ReactiveUI;

namespace SylaLia.V2.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScheduleItemsGrid : Layouts.BaseGrid
	{
        /// <summary>
        /// Defaults to null, and no change callback is registered here.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<DailyItemsGroup<IScheduleTimeItem>>), typeof(ScheduleItemsGrid), null, BindingMode.OneWay);

        public IEnumerable<DailyItemsGroup<IScheduleTimeItem>> ItemsSource
        {
            get { return (IEnumerable<DailyItemsGroup<IScheduleTimeItem>>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Read-only access to named XAML elements, so the owning page can adjust them directly.
        /// </summary>
        public View BottomCompensation { get { return BottomCompensationGrid; } }
        public StickyHeaderListView List { get { return ItemsList; } }

		

		public ScheduleItemsGrid()
		{
			// Assigns the named elements that BottomCompensation and List return.
			InitializeComponent();
		}
	}
}
