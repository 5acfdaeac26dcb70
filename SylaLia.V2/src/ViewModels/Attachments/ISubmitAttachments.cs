/*
 * Contract for the attachments a user submits: a read-only observable list, a state with its
 * change stream, an attachment creator, removal notifications, a restore from a cached answered
 * question, and cleanup. Results are read by projecting each item through a selector.
 */
using ReactiveUI;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Models;
using SylaLia.V2.Models.Test;

namespace SylaLia.V2.ViewModels.Attachments
{
    public interface ISubmitAttachmentsResults
    {
        /// <summary>
        /// Selector results are restricted to reference types.
        /// </summary>
        IReadOnlyCollection<TProperty> SelectFromItems<TProperty>(Func<SubmitAttachmentVm, TProperty> selector)
            where TProperty : class;
    }

    public interface ISubmitAttachments : IReactiveObject, IEnableLogger, ISubmitAttachmentsResults
    {
        ReadOnlyObservableCollection<SubmitAttachmentVm> Attachments { get; }

        bool HasItems { get; }

        SubmitAttachmentState State { get; set; }
        IObservable<SubmitAttachmentState> StateCnx { get; }

        IDisposable Activate();

        IAttachmentCreator AttachmentCreator { get; }
        IObservable<SubmitAttachmentVm> OnItemRemoved { get; }
        void UpdateFromCache(AnsweredQuestionPlain cacheItem);
        Task PerformCleanup();
    }
}
