/*
 * Describes one navigation step as data: a NavigationType plus, depending on the kind, a popup to
 * remove or an async view-model factory. The non-generic request covers pops, while the generic
 * one carries the target view-model type. Each instance owns a TaskCompletionSource whose Task can
 * be awaited. Instances come only from the static factory methods, because the constructors are
 * private.
 */
using System;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers;
using SylaLia.V2.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace SylaLia.V2.Services
{
    public class NavigationRequest : INavigationRequest
    {
        public NavigationService.NavigationType NavigationType { get; private set; }

        public TaskCompletionSource<System.Reactive.Unit> CompletionSource { get; }

        private NavigationRequest()
        {
            // Created here because the property has no setter, so each request gets its own source
            // that cannot be swapped later.
            CompletionSource = new TaskCompletionSource<System.Reactive.Unit>();
        }

        public static NavigationRequest PopToRoot()
        {
            return new NavigationRequest
                   {
                       NavigationType = NavigationService.NavigationType.PopToRoot
                   };
        }

        /// <summary>
        /// Only this overload sets PopupToRemove; the parameterless Pop leaves it null.
        /// </summary>
        public static INavigationRequest Pop(PopupPage popup)
        {
            return new NavigationRequest
                   {
                       NavigationType = NavigationService.NavigationType.Pop,
                       PopupToRemove   = popup
                   };
        }
        
        public static INavigationRequest Pop()
        {
            return new NavigationRequest
                   {
                       NavigationType = NavigationService.NavigationType.Pop
                   };
        }

        public PopupPage PopupToRemove { get; private set; }
    }

    public class NavigationRequest<TVm> : INavigationRequest<TVm>
            where TVm : IBaseVm
    {
        public NavigationService.NavigationType NavigationType   { get; private set; }
        
        public Func<Task<TVm>>                  ViewModelFactory { get; private set; }
        
        /// <summary>
        /// Typed by TVm, so whoever completes it can hand back the view-model instance.
        /// </summary>
        public TaskCompletionSource<TVm>        CompletionSource { get; }

        private NavigationRequest()
        {
            CompletionSource = new TaskCompletionSource<TVm>();
        }

        public static INavigationRequest<TVm> Push()
        {
            // ViewModelFactory stays null here; only the overload taking vmFactory sets it.
            return new NavigationRequest<TVm>
                   {
                       NavigationType = NavigationService.NavigationType.Push
                   };
        }
        
        public static INavigationRequest<TVm> ReplaceRoot()
        {
            return new NavigationRequest<TVm>
                   {
                       NavigationType = NavigationService.NavigationType.ReplaceRoot
                   };
        }

        public static INavigationRequest<TVm> Push(Func<Task<TVm>> vmFactory)
        {
            return new NavigationRequest<TVm>
                   {
                       NavigationType   = NavigationService.NavigationType.Push,
                       ViewModelFactory = vmFactory
                   };
        }
        
        public static INavigationRequest<TVm> Remove()
        {
            return new NavigationRequest<TVm>
                   {
                       NavigationType = NavigationService.NavigationType.Remove
                   };
        }
        
        public static INavigationRequest<TVm> RemoveSkipTop()
        {
            return new NavigationRequest<TVm>
                   {
                       NavigationType = NavigationService.NavigationType.RemoveSkipTop
                   };
        }

        /// <summary>
        /// Only NavigationType is compared, so two Push requests with different view-model
        /// factories count as equal.
        /// </summary>
        protected bool Equals(NavigationRequest<TVm> other)
        {
            return NavigationType == other.NavigationType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so requests for different TVm arguments are never
            // equal, even when they have the same NavigationType.
            if (obj.GetType() != GetType()) return false;
            return Equals((NavigationRequest<TVm>) obj);
        }

        public override int GetHashCode()
        {
            // Uses the enum's numeric value, which agrees with Equals comparing NavigationType
            // alone.
            return (int) NavigationType;
        }
    }
}
