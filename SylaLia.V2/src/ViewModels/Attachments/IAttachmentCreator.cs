/*
 * Disposable attachment producer that is activated for a scope, emits stored-file streams and can
 * clean up afterwards.
 */
using System;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;

namespace SylaLia.V2.ViewModels.Attachments
{
    public interface IAttachmentCreator : IDisposable
    {
        IDisposable Activate();
        IObservable<StoredFileInfoStream> ResultObservable { get; }
        Task PerformCleanup();
    }
}
