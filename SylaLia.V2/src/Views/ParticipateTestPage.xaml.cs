/*
 * Hosts a ParticipateTestView inside MainContentView and forwards the page's lifecycle to it:
 * activation after data loads, a tap to it, and cleanup when popped. The back button either
 * finishes or leaves the classroom, depending on the participation state.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ParticipateTestPage : HeaderPage<ParticipateTestVm>
{
	public override async Task OnPoppedFromStack()
	{
		if (MainContentView.Content is ParticipateTestView participationView)
			await participationView.Cleanup();
	}

	protected override bool CustomBackButtonAction()
	{
		if (HasShownOverlays)
			return false;

		// A null ViewModel makes the lifted comparison null == false, which is false, so this
		// falls through to return true.
		if (ViewModel?.Classroom.IsDefault() == false)
		{
			// A state past InProgress finishes the test for the user; anything up to it
			// leaves the classroom instead.
			if (ViewModel.Item.Status.ParticipateState > ParticipateState.InProgress)
				ViewModel.Classroom.FinishByUserCommand.ExecuteSafe();
			else
				ViewModel.Classroom.LeaveClassroomCommand.ExecuteSafe();
			return true;
		}

		return true;
	}
	public ParticipateTestPage()
	{
		InitializeComponent();

		this.WhenActivated(d =>
		{
			// Take(1) activates the view once per page activation; Delay runs on a timer
			// scheduler, so ObserveOn returns to the main thread before touching the view.
			this.WhenAnyValue(x => x.ViewModel.LoadingDataState)
				.Where(x => x == LoadingDataState.HasData)
				.Take(1)
				.Delay(TimeSpan.FromSeconds(1))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Subscribe(_ =>
				{
					if (MainContentView.Content is ParticipateTestView participateTestView)
					{
						// Tying the view's activation to d disposes it when the page deactivates.
						participateTestView.Activate().DisposeWith(d);
					}
				})
.DisposeWith(d);
		});
	}

	private void FocusHelper_OnTapped(object sender, EventArgs e)
	{
			if (MainContentView.Content is ParticipateTestView participateTestView)
				participateTestView.OnTapped();
	}
}
