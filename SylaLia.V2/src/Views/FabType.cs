/*
 * Floating action button styles, with Undefined as the default value.
 */
namespace SylaLia.V2.Views
{
    public enum FabType
    {
        Undefined, 
        Simple, 
        Extended,
        Destructive
    }
}
