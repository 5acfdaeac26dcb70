/*
 * Stacks three full-screen layers and routes overlay, fab and main-content calls to them. The main
 * content comes first, fabs next and the overlay holder last, so AbsoluteLayout draws overlays
 * above the others. Overlay show and hide calls are marshalled to the main thread. The awaitable
 * methods wait for completion, while CleanupOverlayStack and HideOverlays only queue their work.
 * The scale and fade animations describe pushing the main content back behind a modal and
 * restoring it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using static SylaLia.V2.Constants;
using SylaLia.V2.Services.OverlayPresenter;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Fabs;
using SylaLia.V2.Views.Layouts;
using SylaLia.V2.Views.Overlays;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Layouts
{
   public class RootLayout : BaseAbsoluteLayout, IOverlayHolder
   {
      readonly MainLayout mainLayout;
      readonly FabLayout fabLayout;
      readonly OverlayHolderLayout overlayHolderLayout;

      /// <summary>
      /// Scale and opacity the main layout animates to while a modal is in front; the out
      /// animations run from these values back to 1.
      /// </summary>
      double mainLayoutScale = 0.92;
      double mainFadeOpacity = 0.9;

      public RootLayout()
      {
          mainLayout = new MainLayout();
          // Every layer gets the same absolute rectangle, sized from LayoutEx.Width and
          // LayoutEx.Height.
          Children.Add(mainLayout, new Rectangle(0, 0, LayoutEx.Width, LayoutEx.Height));

          fabLayout = new FabLayout();
          Children.Add(fabLayout, new Rectangle(0, 0, LayoutEx.Width, LayoutEx.Height));

          overlayHolderLayout = new OverlayHolderLayout();
          Children.Add(overlayHolderLayout, new Rectangle(0, 0, LayoutEx.Width, LayoutEx.Height));
      }

       public void AddOrReplaceInMain(View view, Rectangle rectangle, AbsoluteLayoutFlags layoutFlags = AbsoluteLayoutFlags.None)
       {
           mainLayout.AddOrReplace(view, rectangle, layoutFlags);
       }

      public async Task ShowOverlay(IBaseOverlay overlay)
      {
         await Device.InvokeOnMainThreadAsync(async () =>
         {
            await overlayHolderLayout.Show(overlay);
         });
      }

      public async Task HideOverlay<TOverlay>() where TOverlay : IBaseOverlay
      {
         await Device.InvokeOnMainThreadAsync(() => OnHideOverlay<TOverlay>());
      }
      
      public void CleanupOverlayStack()
      {
         Device.BeginInvokeOnMainThread(() => overlayHolderLayout?.Cleanup());
      }

      public async Task<TVm> TryShowExistingOverlay<TVm>() where TVm : BaseOverlayVm
      {
         // Matches on the exact runtime type of the view model, so a subclass of TVm is not found.
         // A null stack or no match yields default.
         var existingOverlay = overlayHolderLayout.OverlayStack?.FirstOrDefault(o => o.ViewModel?.GetType() == typeof(TVm));
         if (existingOverlay.IsDefault())
            return default;

         // The existing overlay is shown again rather than a new one created, and its view model
         // is handed back.
         await ShowOverlay(existingOverlay);
         return (TVm)existingOverlay.ViewModel;
      }

      public bool HasShownOverlays => overlayHolderLayout?.HasShownOverlays ?? false;

      public void HideOverlays()
      {
         if (overlayHolderLayout.IsDefault())
            return;

         // Fire-and-forget: the caller returns before the overlays have finished hiding.
         Device.BeginInvokeOnMainThread(async () =>
         {
            await overlayHolderLayout.HideOverlays();
         });
      }

      Animation mainModalScaleInAnimation => new Animation(v => mainLayout.Scale = v, 1, mainLayoutScale, Easing.CubicInOut);
      Animation mainModalFadeInAnimation => new Animation(v => mainLayout.Opacity = v, 1, mainFadeOpacity, Easing.CubicInOut);
      /// <summary>
      /// Each access builds a fresh animation; both children are inserted over the full 0-to-1
      /// span, so scale and fade run together.
      /// </summary>
      Animation mainModalScaleAndFadeInAnimation => new Animation().Insert(0, 1, mainModalScaleInAnimation).Insert(0, 1, mainModalFadeInAnimation);

      Animation mainModalScaleOutAnimation => new Animation(v => mainLayout.Scale = v, mainLayoutScale, 1, Easing.CubicInOut);
      Animation mainModalFadeOutAnimation => new Animation(v => mainLayout.Opacity = v, mainFadeOpacity, 1, Easing.CubicInOut);
      /// <summary>
      /// Reverses the pair above, bringing scale and opacity from the modal values back to 1.
      /// </summary>
      Animation mainModalScaleAndFadeOutAnimation => new Animation().Insert(0, 1, mainModalScaleOutAnimation).Insert(0, 1, mainModalFadeOutAnimation);

      public bool ContainsFab(Fab fab)
      {
         return fabLayout.Contains(fab);
      }

      public void AddFab(Fab fab)
      {
         fabLayout.Add(fab);
      }

      async Task OnHideOverlay<TOverlay>() where TOverlay : IBaseOverlay
      {
         // Hiding is skipped when the overlay holder is missing.
         if (overlayHolderLayout.IsDefault())
            return;

         await overlayHolderLayout.Hide<TOverlay>();
      }
   }
}
