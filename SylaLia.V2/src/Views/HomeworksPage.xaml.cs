/*
 * Each time the page activates, it scrolls the homework list so that today's group starts at the
 * top.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Fabs;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class HomeworksPage
{
    public HomeworksPage()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Exact equality with DateTime.Today, so a group's Date must have a midnight time to
            // match.
            var currentDay = ViewModel?.Items.FirstOrDefault(static g => g.Date == DateTime.Today);
            if (!currentDay.IsDefault())
            {
                // Passing false turns off animation, so the list opens already in place.
                ItemsGrid.List.ScrollToGroupHeader(currentDay.FirstOrDefault(), currentDay, Xamarin.Forms.ScrollToPosition.Start, false);
            }
        });
    }
}
