/*
 * A child view that is activated for a disposable scope and cleaned up asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace SylaLia.V2.Views
{
    public interface IChildActivatableView
    {
        IDisposable Activate();
        Task Cleanup();
    }
}
