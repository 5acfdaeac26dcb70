/*
 * Holds app-wide layout metrics in device-independent units, computed from the main display. Init
 * converts the display's pixel size to dp by dividing by density, resolves IPlatformDisplayHelper,
 * then calls UpdateSafeArea. UpdateSafeArea stores the top and bottom insets and recomputes every
 * derived height, width, rectangle and overlay size from them. Later calls with an explicit
 * Thickness recompute everything again. The Grid extensions turn a start index and span into the
 * exclusive left/right/top/bottom bounds that IGridList.Add expects.
 */
using System;
using SylaLia.V2.Services.PlatformServices;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public static class LayoutEx
    {
        public static double AnimationsDefaultScreenToSizeRatio = 0.75;
        /// <summary>
        /// Computed once when the type is first used. At density 3 this gives 30.
        /// </summary>
        public static uint SwipeThreshold = (uint)Math.Round(10 * DeviceDisplay.MainDisplayInfo.Density, MidpointRounding.AwayFromZero);

        public static double HeightHeaderSafe { get; set; }
        public static double HeightHeaderAndBottomSafe { get; set; }

        // Device safe area
        public static double TopSafeArea { get; private set; }
        // In iOS out of layout area by system
        public static double BottomOutOfLayoutArea { get; private set; }
        public static double BottomSafeArea { get; private set; }

        private const double DefaultContentSideMargin = 4;
        private const double DefaultFullScreenPhotoAspectRatio = 0.75; // 3:4

        public static double Width { get; private set; }

        public static double Height { get; private set; }
        public static double HalfHeight { get; private set; }
        public static double HeightTopSafe { get; private set; }
        public static double HeightBottomSafe { get; private set; }
        public static double HeightTopAndBottomSafe { get; private set; }
        public static Rectangle HeightHeaderSafeRect { get; set; }

        public static double FullScreenImageWidth { get; private set; }
        public static double QuestionImageWidth { get; private set; }
        public static double FullScreenImageHeight { get; private set; }
        // create animation file that width and height not greeter AnimationsDefaultSize
        public static double AnimationsDefaultSize { get; private set; }

        public static GridLength DefaultContentHorizontalMarginGridLenght = new GridLength(16);
        public static double DefaultContentHorizontalMargin = DefaultContentHorizontalMarginGridLenght.Value;
        public static GridLength HeaderHeight = new GridLength(44);
        public static GridLength DefaultContentTopMargin = new GridLength(22);
        public static GridLength DefaultContentBottomMargin = new GridLength(24);
        /// <summary>
        /// Starts as 24. SetSafeArea resets it to 24 plus the bottom inset.
        /// </summary>
        public static double BottomSafeAndDefaultContentMargin = DefaultContentBottomMargin.Value;
        public static GridLength DefaultScrollGradientBrushHeight = new GridLength(16);
        
        public static double KeyboardHeight { get; private set; }
        public static double PushDisappearingTranslationX { get; private set; }
        public static double PopDisappearingTranslationX { get; private set; }
        public static double TranslationTolerance = 10;
        public static int SwipeOnScrollThreshold { get; private set; }
        private static double _swipeOnScrollThresholdK;

        private static IPlatformDisplayHelper displayHelper;
        private static double _displayHeightDp;
        private static double _displayWidthDp;
        public static double WidthWithoutDefaultHorizontalMargins { get; private set; }

        public static Rectangle HeightRect { get; set; }
        public static Rectangle HeightTopSafeRect { get; set; }
        public static Rectangle HeightBottomSafeTransparentRect { get; set; }

        // Default fullscreen content height
        public static double DefaultOverlayContentHeight { get; private set; }
        public static GridLength DefaultOverlayContentGridLenght { get; private set; }

        public static double HalfScreenPopupContentHeight { get; private set; }
        public static GridLength HalfScreenPopupContentGridLenght { get; private set; }

        public static double NotificationOverlayContentHeight { get; private set; }
        public static double CommentAttachmentsOverlayHeight { get; private set; }

        public static void Init()
        {
            // Example: 1080 px at density 2.75 is 392.7, which rounds to 393 dp.
            _displayWidthDp = Math.Round(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density, MidpointRounding.AwayFromZero);
            _displayHeightDp = Math.Round(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density, MidpointRounding.AwayFromZero);

            displayHelper = CompositionRoot.Resolve<IPlatformDisplayHelper>();
            
            // Must run before the swipe threshold below, because that threshold reads
            // HeightTopSafe, which this call sets.
            UpdateSafeArea();
            // With width 393, a popped page moves to 397 and a pushed page to −397: one full width
            // plus the 4 dp side margin past the edge.
            PopDisappearingTranslationX = _displayWidthDp + DefaultContentSideMargin;
            PushDisappearingTranslationX = -_displayWidthDp - DefaultContentSideMargin;
            _swipeOnScrollThresholdK = DeviceInfo.Platform == DevicePlatform.Android ? 0.09 : 0.06;
            // Example: HeightTopSafe 756 gives 68 on Android (0.09) and 45 on iOS (0.06).
            SwipeOnScrollThreshold = (int)Math.Round(HeightTopSafe * _swipeOnScrollThresholdK, 0);
        }

        /// <summary>
        /// Places the view at column 0, row 0, spanning hSpan columns and vSpan rows.
        /// </summary>
        public static void Full(this Grid.IGridList<View> list, View view, int hSpan = 1, int vSpan = 1)
        {
            list.Add(view, 0, hSpan, 0, vSpan);
        }

        /// <summary>
        /// Places the view in row y, spanning columns 0 to hSpan−1.
        /// </summary>
        public static void Row(this Grid.IGridList<View> list, View view, int y, int hSpan)
        {
            list.Add(view, 0, hSpan, y, y + 1);
        }

        public static void Column(this Grid.IGridList<View> list, View view, int x, int vSpan)
        {
            list.Add(view, x, x + 1, 0, vSpan);
        }

        /// <summary>
        /// Example: x=1, y=2, hSpan=2 covers columns 1–2 of row 2.
        /// </summary>
        public static void AddFixed(this Grid.IGridList<View> list, View view, int x, int y, int hSpan = 1, int vSpan = 1)
        {
            list.Add(view, x, x + hSpan, y, y + vSpan);
        }

        public static void UpdateSafeArea(Thickness? val = default)
        {
            // An explicit thickness skips the platform query. Without one, this needs
            // displayHelper, which Init assigns.
            SetSafeArea(val ?? displayHelper.GetSafeArea());
            UpdateRootLayoutProperties();
        }

        private static void UpdateRootLayoutProperties()
        {
            Height = _displayHeightDp - BottomOutOfLayoutArea;
            HalfHeight = Height / 2;

            // Example: Height 800, top inset 44, bottom 34 gives 756, 766 and 722. The header
            // values below are then 756−44−22=690 and 722−66=656.
            HeightTopSafe = Height - TopSafeArea;
            HeightBottomSafe = Height - BottomSafeArea;
            HeightTopAndBottomSafe = HeightTopSafe - BottomSafeArea;

            HeightHeaderSafe = HeightTopSafe - HeaderHeight.Value - DefaultContentTopMargin.Value;
            HeightHeaderAndBottomSafe = HeightTopAndBottomSafe - HeaderHeight.Value - DefaultContentTopMargin.Value;
            
            Width = _displayWidthDp;
            WidthWithoutDefaultHorizontalMargins = Width - DefaultContentHorizontalMargin * 2;

            HeightRect = new Rectangle(0, 0, Width, Height);
            HeightTopSafeRect = new Rectangle(0, 0, Width, HeightTopSafe);
            HeightBottomSafeTransparentRect = new Rectangle(0, 0, Width, HeightTopAndBottomSafe);
            // This rectangle is sized with the header-and-bottom-safe height, not with
            // HeightHeaderSafe.
            HeightHeaderSafeRect = new Rectangle(0, 0, Width, HeightHeaderAndBottomSafe);

            // Example: 756 × 0.75 = 567.
            DefaultOverlayContentHeight = Math.Ceiling(HeightTopSafe * DefaultFullScreenPhotoAspectRatio);
            DefaultOverlayContentGridLenght = new GridLength(DefaultOverlayContentHeight);

            HalfScreenPopupContentHeight = Math.Ceiling(HeightTopSafe * 0.5d);
            HalfScreenPopupContentGridLenght = new GridLength(HalfScreenPopupContentHeight);

            // Above 700 dp three 92-dp rows fit, joined by 8-dp gaps (7 on iOS). That gives
            // 3×92+2×8 = 292 (290 on iOS); otherwise 2×92+8 = 192 (191 on iOS).
            var num = Height > 700 ? 3 : 2;
            NotificationOverlayContentHeight = 92 * num + (8d + (DeviceInfo.Platform == DevicePlatform.iOS ? -1 : 0)) * (num - 1);
            CommentAttachmentsOverlayHeight = Math.Ceiling(HeightTopSafe / 3);

            // With width 393: 385, 361, 393/0.75 = 524, and 393×0.75 = 294.75, which rounds up to
            // 295.
            FullScreenImageWidth = Math.Ceiling(Width - 8);
            QuestionImageWidth = Width - 32;
            FullScreenImageHeight = Math.Ceiling(Width / DefaultFullScreenPhotoAspectRatio);
            AnimationsDefaultSize = Math.Ceiling(Width * AnimationsDefaultScreenToSizeRatio);
        }

        public static bool IsFinished(this GestureStatus status)
        {
            return status == GestureStatus.Completed || status == GestureStatus.Canceled;
        }

        public static bool IsRightToLeft { get; set; }

        public static FlowDirection FlowDirection => IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

        /// <summary>
        /// Tolerance scales with the larger magnitude (1e-15 of it). When both values are 0 the
        /// tolerance is 0, so only exact equality matches.
        /// </summary>
        public static bool IsAboutEquals(this double first, double second)
        {
            var tolerance = Math.Max(Math.Abs(first), Math.Abs(second)) * 1E-15;
            return Math.Abs(first - second) <= tolerance;
        }

        private static void SetSafeArea(Thickness safeArea)
        {
            TopSafeArea = safeArea.Top;
            BottomSafeArea = safeArea.Bottom;
            BottomSafeAndDefaultContentMargin = DefaultContentBottomMargin.Value + BottomSafeArea;
            // All four insets are logged, though only top and bottom are stored.
            Log.Logger.WithTag("SafeArea").Information("Left:{0} Top:{1} Right:{2} Bottom:{3}", safeArea.Left, safeArea.Top, safeArea.Right, safeArea.Bottom);
        }

        /// <summary>
        /// Example: 10 dp at density 3 is 30 px.
        /// </summary>
        public static float DpToPixels(this float dp)
        {
            return dp * (float)DeviceDisplay.MainDisplayInfo.Density;
        }
    }
}
