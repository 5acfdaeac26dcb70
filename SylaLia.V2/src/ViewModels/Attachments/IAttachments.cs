/*
 * Exposes a read-only collection of attachment view models and whether there is any content.
 */
using System.Collections.Generic;

namespace SylaLia.V2.ViewModels.Attachments
{
    public interface IAttachments
    {
        IReadOnlyCollection<AttachmentVm> Attachments { get; }
        bool HasContent { get; }
    }
}
