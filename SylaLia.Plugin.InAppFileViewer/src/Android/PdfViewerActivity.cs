/*
 * Displays a local PDF in a portrait-locked activity. LaunchPdfFromPath validates the path and
 * packs it into an intent under the "pdf_file_url" extra, which OnCreate reads back and hands to
 * the PDF view; the static instance field points at the live activity between OnCreate and
 * OnDestroy.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using PDFViewAndroid = Com.Joanzapata.Pdfview.PDFView;

namespace SylaLia.Plugin.InAppFileViewer.Android;

[Activity(
    MainLauncher = false,
    ConfigurationChanges =
        ConfigChanges.ScreenSize | ConfigChanges.Orientation,
    ScreenOrientation = ScreenOrientation.Portrait,
    Theme = "@style/PdfTheme"
)]
internal class PdfViewerActivity : AppCompatActivity
{
    private string _filePath;
    internal static PdfViewerActivity instance;

    public static Intent LaunchPdfFromPath(string filePath)
    {
        // Empty, whitespace-only or nonexistent paths are rejected before any intent is built.
        if (string.IsNullOrWhiteSpace(filePath)
            || !File.Exists(filePath))
        {
            throw new ArgumentException(nameof(filePath));
        }

        Intent intent = new(Application.Context, typeof(PdfViewerActivity));
        intent.PutExtra("pdf_file_url", filePath);
        // ReorderToFront brings a running viewer forward instead of starting another copy.
        intent.SetFlags(ActivityFlags.PreviousIsTop | ActivityFlags.ReorderToFront);
        return intent;
    }

    protected override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Without the extra, _filePath stays null and is still passed to FromFile.
        if (this.Intent?.Extras?.ContainsKey("pdf_file_url") ?? false)
        {
            _filePath =
                this.Intent.Extras?.GetString("pdf_file_url");
        }

        this.SetContentView(Resource.Layout.pdf_activity);

        PDFViewAndroid pdfView =
            this.FindViewById<PDFViewAndroid>(Resource.Id.activityMainPdfView);
        pdfView?.FromFile(_filePath)
                 .Show();

        instance = this;
    }

    protected override void OnDestroy()
    {
        instance = null;
        base.OnDestroy();
    }
}
