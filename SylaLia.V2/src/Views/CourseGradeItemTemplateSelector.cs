using System;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    /// <summary>
    /// Picks the Xamarin.Forms template for course grade list items; only AverageCourseGradesItemVm
    /// is recognised.
    /// </summary>
    public class CourseGradeItemTemplateSelector : DataTemplateSelector
    {
		public DataTemplate DefaultTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			switch (item)
			{
				case AverageCourseGradesItemVm _:
					return DefaultTemplate;
				default:
					// Any other item, null included since the type pattern never matches null,
					// throws.
					throw new ArgumentOutOfRangeException(nameof(OnSelectTemplate));
			}
		}
	}
}
