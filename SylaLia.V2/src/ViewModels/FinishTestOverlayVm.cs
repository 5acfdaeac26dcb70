/*
 * Closes the overlay: its one command pops the top page from the navigation stack through the
 * navigation service taken from the base class.
 */
using System;
using System.Net.Sockets;
using System.Reactive;
using SylaLia.V2.Services;
using ReactiveUI;

namespace SylaLia.V2.ViewModels
{
    public class FinishTestOverlayVm :  BaseOverlayVm, IFinishTestOverlayVm
    {
        public FinishTestOverlayVm()
        {
            // CreateFromTask keeps the command unable to execute again until the pop has
            // completed.
            FinishByUserCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await NavigationService.Navigate(NavigationRequest.Pop());
            });
        }

        public ReactiveCommand<Unit, Unit> FinishByUserCommand { get; }
    }
}
