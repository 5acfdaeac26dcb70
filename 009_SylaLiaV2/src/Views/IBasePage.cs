using System.Threading.Tasks;
using SylaLia.V2.ViewModels;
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
}
