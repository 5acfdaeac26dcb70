using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.Models;
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;
using SylaLia.V2.Views.Layouts;
using TouchEffect;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// This page view represents the processing stage of the <see cref="HomeworkProcessingVm"/>.
    /// </summary>
    public partial class HomeworkProcessingPage : HeaderPage<HomeworkProcessingVm>
    {
        /// <summary>
        /// Builds each row: a link-styled title that fills the first column and the grade marks
        /// sized to their content in the second column.
        /// </summary>
        private static DataTemplate CreateHomeworkTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new BaseGrid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(24) }
                    }
                };

                var titleLabel = new TouchableLabel
                {
                    Style = (Style) Application.Current.Resources["LinkLabel"],
                };
                // One-time binding reads the name once when the row is bound; if the Homework or
                // Name path cannot be resolved, the localized empty title is shown instead.
                titleLabel.SetBinding(TouchableLabel.TextProperty,
                    new Binding(nameof(HomeworkWithGrade.Homework) + "." + nameof(HomeworkData.Name), BindingMode.OneTime)
                    {
                        FallbackValue = Localize.EmptyTitle
                    });
                // The row's binding context is the homework item, so the command is looked up on
                // the nearest ancestor whose context is a HomeworkProcessingVm.
                titleLabel.SetBinding(TouchEff.CommandProperty,
                    new Binding(nameof(HomeworkProcessingVm.NavigateToStageCommand), BindingMode.OneTime,
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(HomeworkProcessingVm))));
                // The parameter is the row's own binding context, so the command receives the
                // whole HomeworkWithGrade item rather than just the homework.
                titleLabel.SetBinding(TouchEff.CommandParameterProperty, new Binding("."));
                grid.Children.Add(titleLabel);

                var gradesLayout = new LazyBindableStackLayout();
                gradesLayout.SetValue(Grid.ColumnProperty, 1);
                gradesLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
                gradesLayout.SetValue(StackLayout.SpacingProperty, 16d);
                // One-way binding lets the grade marks follow later changes to the Grades
                // collection, unlike the one-time title.
                gradesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding(nameof(HomeworkWithGrade.Grades), BindingMode.OneWay));
                gradesLayout.SetValue(BindableLayout.ItemTemplateProperty, new DataTemplate(() => new GradeMarkView()));
                grid.Children.Add(gradesLayout);

                return grid;
            });
        }
    }
}
