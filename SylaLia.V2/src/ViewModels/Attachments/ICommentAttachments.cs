/*
 * A comment with attachments: its state, its text, whether attachments still need downloading, and
 * commands to show the popup or start the download.
 */
using SylaLia.V2.Models;
using ReactiveUI;
using System;
using System.Reactive;

namespace SylaLia.V2.ViewModels.Attachments
{
    public interface ICommentAttachments : IAttachments, IDisposable
    {
        AttachmentState State { get; }
        string Comment { get; }
        bool NeedDownloadAttachments { get; }

        ReactiveCommand<CommentAttachmentsType, Unit> ShowCommentAttachmentsPopupCommand { get; }
        ReactiveCommand<Unit, Unit> DownloadAttachmentsCommand { get; }
    }
}
