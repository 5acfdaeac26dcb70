/*
 * Chooses a data template for each bound item by its widget type. Both widgets and widget items
 * map to the matching template property, and any other type value falls back to DefaultTemplate.
 * Items of any other kind throw.
 */
using SylaLia.V2.ViewModels;
using System;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
	public class WidgetsTemplateSelector : DataTemplateSelector
	{
		public DataTemplate DefaultTemplate { get; set; }
		public DataTemplate TestWidgetTemplate { get; set; }
		public DataTemplate LessonWidgetTemplate { get; set; }
		public DataTemplate HomeworkWidgetTemplate { get; set; }
		public DataTemplate GradeWidgetTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			switch (item)
			{
				// An object implementing both IWidget and IWidgetItem matches here first, so its
				// Type property decides.
				case IWidget widget:
					return widget.Type switch
					{
						WidgetType.Test => TestWidgetTemplate,
						WidgetType.Lesson => LessonWidgetTemplate,
						WidgetType.Homework => HomeworkWidgetTemplate,
						WidgetType.Grade => GradeWidgetTemplate,
						_ => DefaultTemplate,
					};
				// Uses the same mapping as widgets, so an item gets the same template as its
				// widget type.
				case IWidgetItem widgetItem:
					return widgetItem.WidgetType switch
					{
						WidgetType.Test => TestWidgetTemplate,
						WidgetType.Lesson => LessonWidgetTemplate,
						WidgetType.Homework => HomeworkWidgetTemplate,
						WidgetType.Grade => GradeWidgetTemplate,
						_ => DefaultTemplate,
					};
				default:
					throw new ArgumentOutOfRangeException(nameof(OnSelectTemplate));
			}
		}
	}
}
