/*
 * Settings page whose command navigates to a legal page chosen by a string parameter.
 */
using ReactiveUI;
using System.Reactive;

namespace SylaLia.V2.ViewModels
{
    public interface IPrivacyAndSecurityVm : IBaseVm
    {
        ReactiveCommand<string, Unit> NavigateToLegalCommand { get; }
    }
}
