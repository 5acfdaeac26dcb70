/*
 * An empty abstract base that adds nothing to BaseVm.
 */
namespace SylaLia.V2.ViewModels
{
    public abstract class SingletonVm : BaseVm
    {
    }
}
