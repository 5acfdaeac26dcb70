/*
 * Intent handling as a set of strategies, each reporting whether it applies to an intent info and
 * handling it.
 */
using System.Threading.Tasks;
using SylaLia.V2.Models.Notifications;

namespace SylaLia.V2.Services.Notifications
{
    public interface IIntentManager
    {
        Task Perform(IIntentInfo info);
    }

    public interface IIntentStrategy
    {
        bool IsApplicableFor(IIntentInfo info);
        Task Handle(IIntentInfo info);
    }
}
