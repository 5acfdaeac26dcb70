// Stand-in for the namespace Rg.Plugins.Popup.Extensions: the app imports it (HomeworkItemVm.cs) but calls
// nothing in it, so it holds no members.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
    }
}
