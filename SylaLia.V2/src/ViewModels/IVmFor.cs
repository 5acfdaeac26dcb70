/*
 * Contravariant contract for checking a view model against an item.
 */
namespace SylaLia.V2.ViewModels
{
    public interface IVmFor<in TItem>
    {
        void ValidateWith(TItem item);
    }
}
