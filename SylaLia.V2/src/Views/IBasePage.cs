using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Called after the page has been taken off the stack.
    /// </summary>
    public interface IBasePage
    {
        Task OnPoppedFromStack();
    }

    /// <summary>
    /// A page bound to its view model; pages are registered as IViewFor of it.
    /// </summary>
    public interface IBasePage<TVm> : IBasePage, IViewFor<TVm>
        where TVm : class
    {
    }
}
