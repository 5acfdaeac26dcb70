/*
 * Shows and hides the loading dialog with AndHUD on the current activity after the base Refresh
 * has updated its state. While showing, it displays currentText over a black mask. Otherwise it
 * dismisses the HUD, logging any exception instead of letting it propagate.
 */
using System;
using AndroidHUD;
using SylaLia.V2;
using SylaLia.V2.Services.PlatformServices;
using Serilog;

namespace SylaLia.Android.Services
{
    public class PlatformLoadingDialog : LoadingDialog
    {
        protected override void Refresh()
        {
            base.Refresh();
            // IsShowing is read after base.Refresh, so the HUD follows the state that call
            // produced.
            if (IsShowing)
            {
                AndHUD.Shared.Show(MainActivity.CurrentActivity, currentText, -1, MaskType.Black);
            }
            else
            {
                // A failed dismissal is logged and swallowed, so Refresh never throws from this
                // branch.
                try
                {
                    AndHUD.Shared.Dismiss(MainActivity.CurrentActivity);
                }
                catch (Exception e)
                {
                    Log.Logger.Error(e);
                }
            }
        }
    }
}
