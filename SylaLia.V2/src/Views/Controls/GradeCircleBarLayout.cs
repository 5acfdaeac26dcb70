/*
 * Colours a CircleBarLayout by grade. From a list of GradeTypesColors it takes the GradeItemColor
 * array whose Type matches GradeType, falls back to the Unknown entry, and assigns that array to
 * ProgressColors. Setting the list throws if neither entry is found. Setting GradeType only
 * updates when a match or fallback exists and otherwise keeps the previous colours. Either
 * property may be set first, because the other callback reads the stored value.
 */
using System;
using System.Linq;
using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class GradeCircleBarLayout : CircleBarLayout
    {
        public static readonly BindableProperty GradeTypesProgressColorsProperty = BindableProperty.Create(
            propertyName: nameof(GradeTypesProgressColors),
            returnType: typeof(GradeTypesColors[]),
            declaringType: typeof(GradeCircleBarLayout),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnGradeTypesProgressColorsChanged
        );

        public GradeTypesColors[] GradeTypesProgressColors
        {
            get => (GradeTypesColors[])GetValue(GradeTypesProgressColorsProperty);
            set => SetValue(GradeTypesProgressColorsProperty, value);
        }

        /// <summary>
        /// Colours come from the entry for the current GradeType, with the Unknown entry as the
        /// fallback; setting an array with neither throws.
        /// </summary>
        private static void OnGradeTypesProgressColorsChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (GradeCircleBarLayout)bindable;
            var colors = (GradeTypesColors[])newValue;
            // Resolves colours for the current GradeType, using the newly set array.
            var success = layout.SetProgressColors(colors, layout.GradeType);
            if (!success)
                throw new ArgumentException("GradeCircleBarLayout GradeTypesProgressColors not contains Unknown value");
        }

        public static readonly BindableProperty GradeTypeProperty = BindableProperty.Create(
            propertyName: nameof(GradeType),
            returnType: typeof(GradeType),
            declaringType: typeof(GradeCircleBarLayout),
            defaultValue: GradeType.Unknown,
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnGradeTypeChanged
        );

        public GradeType GradeType
        {
            get => (GradeType)GetValue(GradeTypeProperty);
            set => SetValue(GradeTypeProperty, value);
        }

        private static void OnGradeTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (GradeCircleBarLayout)bindable;
            var grade = (GradeType)newValue;
            // Passes no array, so the lookup reads the stored GradeTypesProgressColors. The result
            // is ignored, which means that before any list is set, or with no match,
            // ProgressColors stays as it was.
            layout.SetProgressColors(type: grade);
        }

        private bool SetProgressColors(
            GradeTypesColors[] colors = null,
            GradeType type = GradeType.Unknown)
        {
            // For example, a GradeType with no entry resolves to the Unknown entry's Colors.
            var progressColors = GetCircleItemColor(colors, type) ?? GetCircleItemColor(colors, GradeType.Unknown);

            // An empty Colors array counts as a failure, the same as a missing entry.
            if (progressColors == null || progressColors.Length == 0)
                return false;

            ProgressColors = progressColors;
            return true;
        }

        private GradeItemColor[] GetCircleItemColor(
            GradeTypesColors[] colors = null,
            GradeType type = GradeType.Unknown)
        {
            // A null or empty argument falls back to the stored property value.
            var gradeColors = colors != null && colors.Length > 0
                ? colors
                : GradeTypesProgressColors;

            if (gradeColors == null)
                return null;

            // When several entries share a Type, the first one wins.
            return gradeColors.FirstOrDefault(item => item.Type == type)?.Colors;
        }
    }

    public class GradeItemColor : BindableObject
    {
        /// <summary>
        /// A single instance shared by every user of Default.
        /// </summary>
        public static readonly GradeItemColor Default = new GradeItemColor();

        private double progress;

        public double Progress
        {
            get => progress;
            // Clamps the value into 0..1, so 1.3 is stored as 1 and -0.4 as 0.
            set => progress = value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public Color Color { get; set; } = Color.Black;
    }

    /// <summary>
    /// The lookups here read only the Colors and Type properties and never the dictionary entries.
    /// </summary>
    public class GradeTypesColors : System.Collections.Generic.Dictionary<GradeType, GradeItemColor[]>
    {
        public GradeItemColor[] Colors { get; set; }

        public GradeType Type { get; set; }
    }
}
