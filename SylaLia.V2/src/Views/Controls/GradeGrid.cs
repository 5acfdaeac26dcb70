/*
 * A ProgressGrid whose ProgressColors come from a colour table keyed by grade type. Setting either
 * the table or GradeType looks up the Colors of the entry matching the current type, and falls
 * back to the Unknown entry when there is no match. A newly set table that yields no usable
 * colours throws.
 */
using Campus.API.V2.RestClient.DTOs;
using System;
using System.Linq;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
	public class GradeGrid : ProgressGrid
	{
		/// <summary>
		/// With an empty override, calls to Invalidate on a GradeGrid do nothing.
		/// </summary>
		protected override void Invalidate() { }

		public static readonly BindableProperty GradeTypesProgressColorsProperty =
	   BindableProperty.Create
	   (
		   propertyName: nameof(GradeTypesProgressColors),
		   returnType: typeof(GradeTypesColors[]),
		   declaringType: typeof(GradeGrid),
		   propertyChanged: OnGradeTypesProgressColorsChanged
	   );

		public GradeTypesColors[] GradeTypesProgressColors
		{
			get => (GradeTypesColors[])GetValue(GradeTypesProgressColorsProperty);
			set => SetValue(GradeTypesProgressColorsProperty, value);
		}

		private static void OnGradeTypesProgressColorsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (GradeGrid)bindable;
			// Setting the table to null also ends in the exception, because the lookup then falls
			// back to the property, which already holds null.
			var colors = (GradeTypesColors[])newValue;

			// Colours come from the entry for the current GradeType, falling back to Unknown; a
			// table without either throws.
			if (!control.SetProgressColors(colors, control.GradeType))
			{
				throw new ArgumentException($"{nameof(GradeGrid)} {nameof(GradeTypesProgressColors)} not contains {nameof(GradeType.Unknown)} value");
			}

		}


		public static readonly BindableProperty GradeTypeProperty =
			BindableProperty.Create
			(
				propertyName: nameof(GradeType),
				returnType: typeof(GradeType),
				declaringType: typeof(GradeGrid),
				defaultValue: GradeType.Unknown,
				propertyChanged: OnGradeTypeChanged
			);

		public GradeType GradeType
		{
			get => (GradeType)GetValue(GradeTypeProperty);
			set => SetValue(GradeTypeProperty, value);
		}

		private static void OnGradeTypeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (GradeGrid)bindable;
			var type = (GradeType)newValue;
			// This uses the stored table and ignores the false result, so a type with no usable
			// colours leaves ProgressColors unchanged.
			control.SetProgressColors(type: type);
		}

		private bool SetProgressColors(GradeTypesColors[] colors = null, GradeType type = GradeType.Unknown)
		{
			// If only an Unknown entry exists, every type resolves to its Colors. An entry whose
			// Colors is an empty array stops the fallback, since ?? skips only null, and it then
			// fails the check below.
			var typeProgressColors = GetCircleItemColor(colors, type) ?? GetCircleItemColor(colors, GradeType.Unknown);

			if (typeProgressColors is null || typeProgressColors.Length <= 0)
			{
				return false;
			}

			ProgressColors = typeProgressColors;
			return true;
		}

		private GradeItemColor[] GetCircleItemColor(GradeTypesColors[] colors = null, GradeType type = GradeType.Unknown)
		{
			// A null or empty argument falls back to the stored property.
			var gradeTypesProgressColors = colors?.Length > 0 ? colors : GradeTypesProgressColors;

			if (gradeTypesProgressColors is null)
			{
				return null;
			}

			// Among duplicate types, the first entry wins, and the result is null when no entry
			// matches.
			return gradeTypesProgressColors.FirstOrDefault(a => a.Type == type)?.Colors;
		}

	}

}
