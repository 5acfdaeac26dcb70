/*
 * Builds show, hide and cleanup request objects for overlays, and shows or hides overlay views
 * inside overlay holders that it gets from the navigation service. A show first finds a holder,
 * either the top one or the one for a given holder view model type, and asks it for an existing
 * overlay of the requested view model type. If that returns a non-default value, it is handed back
 * and nothing new is built. Otherwise a view model comes from the caller's factory or from
 * CompositionRoot, a view is resolved for it, the view's hide command is injected into the view
 * model, and the holder shows the view. The hide-aware variants give the factory a callback that
 * hides this overlay type again.
 */
using System;
using SylaLia.V2.ViewModels;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Overlays;

namespace SylaLia.V2.Services.OverlayPresenter
{
	/// <summary>
	/// Both properties have private setters, so outside this class they are set only through the
	/// static methods below.
	/// </summary>
	public class OverlayPresentationRequest<TVm> : IOverlayPresentationRequest<TVm> where TVm : IBaseVm
	{
		public OverlayPresentationType PresentationType { get; private set; }
		/// <summary>
		/// Non-null only when the request comes from Show(vmFactory); every other factory method
		/// leaves it null.
		/// </summary>
		public Func<Task<TVm>>         ViewModelFactory     { get; private set; }

		public static IOverlayPresentationRequest<TVm> Show() =>
			new OverlayPresentationRequest<TVm>() {
				PresentationType = OverlayPresentationType.Show
			};

		public static IOverlayPresentationRequest<TVm> Show(Func<Task<TVm>> vmFactory) =>
			new OverlayPresentationRequest<TVm>() {
				PresentationType = OverlayPresentationType.Show,
				ViewModelFactory = vmFactory,
			};

		public static IOverlayPresentationRequest<TVm> Hide() =>
			new OverlayPresentationRequest<TVm>() {
				PresentationType = OverlayPresentationType.Hide
			};

		public static IOverlayPresentationRequest<TVm> Cleanup() =>
			new OverlayPresentationRequest<TVm>() {
				PresentationType = OverlayPresentationType.Cleanup
			};
	}

	/// <summary>
	/// Same shape as the single-parameter request; THolderVm appears only in the type, where it
	/// names the holder to target, and no member reads it.
	/// </summary>
	public class OverlayPresentationRequest<TVm, THolderVm> : IOverlayPresentationRequest<TVm, THolderVm>
		where TVm       : IBaseVm
		where THolderVm : class, IBaseVm
	{
		public OverlayPresentationType PresentationType { get; private set; }
		public Func<Task<TVm>>         ViewModelFactory     { get; private set; }

		public static IOverlayPresentationRequest<TVm, THolderVm> Show() =>
			new OverlayPresentationRequest<TVm, THolderVm>() {
				PresentationType = OverlayPresentationType.Show
			};

		public static IOverlayPresentationRequest<TVm, THolderVm> Show(Func<Task<TVm>> vmFactory) =>
			new OverlayPresentationRequest<TVm, THolderVm>() {
				PresentationType = OverlayPresentationType.Show,
				ViewModelFactory = vmFactory,
			};

		public static IOverlayPresentationRequest<TVm, THolderVm> Hide() =>
			new OverlayPresentationRequest<TVm, THolderVm>() {
				PresentationType = OverlayPresentationType.Hide
			};

		public static IOverlayPresentationRequest<TVm, THolderVm> Cleanup() =>
			new OverlayPresentationRequest<TVm, THolderVm>() {
				PresentationType = OverlayPresentationType.Cleanup
			};
	}
	public class OverlayPresenter : IOverlayPresenter
	{
		readonly INavigationService navigationService;

		public OverlayPresenter(INavigationService navigationService)
		{
			this.navigationService = navigationService;
		}

		/// <summary>
		/// Targets the holder registered for THolderVm rather than the top one; the cast to
		/// INavigationOverlayWireup throws InvalidCastException if the navigation service does not
		/// implement it.
		/// </summary>
		public async Task<TVm> Show<TVm, THolderVm>(Func<Func<Task>, Task<TVm>> viewModelFactory = null)
			where TVm       : BaseOverlayVm
			where THolderVm : class, IBaseVm
		{
			var holder = ((INavigationOverlayWireup)navigationService).OverlayHolder<THolderVm>();
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
			
			// A non-default result means the holder already has an overlay for TVm, so that view
			// model is returned and no new view model or view is created.
			var exitingOverlayVm = await holder.TryShowExistingOverlay<TVm>();
			if (!exitingOverlayVm.IsDefault())
				return exitingOverlayVm;
			
			// The callback hides TVm through Hide<TVm, THolderVm>, which looks the holder up again
			// at call time instead of reusing this holder reference.
			var vm = await GetViewModel(() => HideFromHolder<TVm, THolderVm>(), viewModelFactory);

			var overlay = CreateOverlay(vm);

			await Show(holder, overlay);

			return vm;
		}

		/// <summary>
		/// Uses whichever holder is on top at call time, and the view model gets no hide callback.
		/// </summary>
		public async Task<TVm> Show<TVm>(Func<Task<TVm>> viewModelFactory = null)
			where TVm : BaseOverlayVm 
		{
			var holder = navigationService.TopOverlayHolder();
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
				
			var exitingOverlayVm = await holder.TryShowExistingOverlay<TVm>();
			if (!exitingOverlayVm.IsDefault())
				return exitingOverlayVm;
			
			var vm = await GetViewModel(viewModelFactory);

			var overlay = CreateOverlay(vm);
			await Show(holder, overlay);

			return vm;
		}

		/// <summary>
		/// The hide callback captures this holder, so it hides from it even if a different holder
		/// is on top by the time the callback runs.
		/// </summary>
		public async Task<TVm> ShowWithHideAction<TVm>(Func<Func<Task>, Task<TVm>> viewModelFactory = null)
			where TVm : HideActionOverlayVm
		{
			var holder = navigationService.TopOverlayHolder();
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
			
			var exitingOverlayVm = await holder.TryShowExistingOverlay<TVm>();
			if (!exitingOverlayVm.IsDefault())
				return exitingOverlayVm;
			
			var vm = await GetViewModel(async () =>
				{
					await Hide<TVm>(holder);
				},
				viewModelFactory);

			var overlay = CreateOverlay(vm);

			await Show(holder, overlay);

			return vm;
		}

		public async Task Hide<TVm, THolderVm>()
			where TVm       : BaseOverlayVm
			where THolderVm : class, IBaseVm
		{
			var holder = ((INavigationOverlayWireup)navigationService).OverlayHolder<THolderVm>();
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on Hide");

			await Hide<TVm>(holder);
		}

		public void HideAll<THolderVm>()
			where THolderVm : class, IBaseVm
		{
			((INavigationOverlayWireup)navigationService).OverlayHolder<THolderVm>().HideOverlays();
		}

		
		async Task Show(IOverlayHolder holder, IBaseOverlay overlay)
		{
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
			
			await holder.ShowOverlay(overlay);
		}

		/// <summary>
		/// Hides the overlay registered as IBaseOverlay&lt;TVm&gt;, so the view model type alone
		/// selects which overlay goes away.
		/// </summary>
		async Task Hide<TVm>(IOverlayHolder holder)
		where TVm : BaseOverlayVm 
		{
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
			
			await holder.HideOverlay<IBaseOverlay<TVm>>();
		}

		/// <summary>
		/// Asks the holder to clear its overlay stack; nothing else in this class calls it.
		/// </summary>
		void Cleanup(IOverlayHolder holder)
		{
			if (holder == null)
				throw new ArgumentException("OverlayPresenter OverlayHolder is null on ShowWithHideAction");
			
			holder.CleanupOverlayStack();
		}

		/// <summary>
		/// A caller-supplied factory wins, and a default result from it becomes an
		/// ArgumentException; without a factory a Func&lt;TVm&gt; is resolved from CompositionRoot
		/// and its result is not checked.
		/// </summary>
		async Task<TVm> GetViewModel<TVm>(Func<Task<TVm>> viewModelFactory = null)
			where TVm : class, IBaseVm
		{
			TVm vm;

			if (!viewModelFactory.IsDefault())
			{
				vm = await viewModelFactory();
				if (vm.IsDefault())
					throw new ArgumentException($"Can't create ViewModel({typeof(TVm).Name}) by provided factory", nameof(viewModelFactory));
			}
			else
			{
				var vmFactory = CompositionRoot.Resolve<Func<TVm>>();
				vm = vmFactory();
			}

			return vm;
		}
		
		/// <summary>
		/// Same selection as the overload above, except that hideFunc is passed to whichever
		/// factory is used, so the view model can close its own overlay.
		/// </summary>
		async Task<TVm> GetViewModel<TVm>(Func<Task> hideFunc,
			Func<Func<Task>, Task<TVm>> viewModelFactory = null)
			where TVm : class, IBaseVm
		{
			TVm vm;

			if (!viewModelFactory.IsDefault())
			{
				vm = await viewModelFactory(hideFunc);
				if (vm.IsDefault())
					throw new ArgumentException($"Can't create ViewModel({typeof(TVm).Name}) by provided factory", nameof(viewModelFactory));
			}
			else
			{
				var vmFactory = CompositionRoot.Resolve<Func<Func<Task>, TVm>>();
				vm = vmFactory(hideFunc);
			}

			return vm;
		}

		/// <summary>
		/// A fresh view is resolved from CompositionRoot on each call; a default result means no
		/// view is registered for TVm.
		/// </summary>
		IBaseOverlay CreateOverlay<TVm>(TVm vm)
			where TVm : BaseOverlayVm
		{
			var view = ResolveView<TVm>();

			if (view.IsDefault())
				throw new NullReferenceException($"OverlayView type not registered for {typeof(TVm).Name}");

			BindViewModel(vm, view);

			return view;
		}

		void BindViewModel<TVm>(TVm vm, IBaseOverlay<TVm> view)
			where TVm : BaseOverlayVm
		{
			// Writes the field that backs BaseOverlayVm.HideCommand, so the view model exposes a
			// hide command made by this specific view; if the field is not found, GetField returns
			// null and the ?. skips the write, leaving HideCommand unchanged.
			var parentViewProp = typeof(BaseOverlayVm).GetField("<HideCommand>k__BackingField",
				System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.NonPublic);
			parentViewProp?.SetValue(vm, view.CreateHideCommand());

			// The hide command is set first, so it is already in place when the view receives its
			// view model.
			view.ViewModel = vm;
		}

		public Boolean HasShownOverlays<THolderVm>()
			where THolderVm : class, IBaseVm 
		{
			return ((INavigationOverlayWireup)navigationService).OverlayHolder<THolderVm>().HasShownOverlays;
		}

		static IBaseOverlay<TVm> ResolveView<TVm>() 
			where TVm : BaseOverlayVm 
		{
			return CompositionRoot.Resolve<IBaseOverlay<TVm>>();
		}

		/// <summary>
		/// Wraps Hide&lt;TVm, THolderVm&gt; as a Func&lt;Task&gt; so it can be handed to view model
		/// factories as the hide callback.
		/// </summary>
		async Task HideFromHolder<TVm, THolderVm>() where TVm : BaseOverlayVm where THolderVm : class, IBaseVm
		{
			await Hide<TVm, THolderVm>();
		}
	}
}
