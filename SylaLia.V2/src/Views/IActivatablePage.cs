/*
 * Marks a page with a settable activated flag.
 */
namespace SylaLia.V2.Views
{
    public interface IActivatablePage
    {
        bool Activated { get; set; }
    }
}
