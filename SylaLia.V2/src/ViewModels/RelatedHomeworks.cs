/*
 * Two kinds of related homework: extra and past.
 */
namespace SylaLia.V2.ViewModels
{
    public enum RelatedHomeworks
    {
        Extra,
        Past
    }
}
