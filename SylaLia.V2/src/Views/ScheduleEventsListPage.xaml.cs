/*
 * Code-behind that, after activation, scrolls the event list to today's group once the view
 * model's items first appear.
 */
using System;
using SylaLia.V2.Models.Schedule;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Fabs;
using SylaLia.Plugin.IconFont;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using System.Linq;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScheduleEventsListPage : HeaderPage<IScheduleEventsList>
	{
		public ScheduleEventsListPage ()
		{
			InitializeComponent ();

			this.WhenActivated(d =>
			{
				// Acts only once: on the first positive item count, after a 250 ms delay, on the
				// main thread; disposed on deactivation.
				this.ViewModel
					.WhenAnyValue(p => p.Items.Count)
					.Where(c => { return c > 0; })
					.Delay(TimeSpan.FromMilliseconds(250))
					.Take(1)
					.ObserveOn(RxApp.MainThreadScheduler)
					.Subscribe(_ =>
					{
						// Matches dates exactly, so a group Date with a time component won't
						// match.
						var todayGroup = this.ViewModel?.Items.FirstOrDefault(g => g.Date == DateTime.Today);
						if (!todayGroup.IsDefault())
						{
							ItemsGrid.List.ScrollToGroupHeader(todayGroup.FirstOrDefault(), todayGroup, Xamarin.Forms.ScrollToPosition.Start, false);
						}
					})
					.DisposeWith(d);
			});
		}
	}
}
