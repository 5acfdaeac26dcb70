// Stand-in for CSharpMath.Forms.MathView and CSharpMath.Rendering.FrontEnd.TextAlignment: a view that holds a
// LaTeX formula and how it is to be shown (font size, colour, alignment, vertical displacement). Nothing is
// typeset or drawn; a host reads LaTeX.
using Xamarin.Forms;

namespace CSharpMath.Rendering.FrontEnd
{
    /// <summary>Where the formula sits in the view (the app uses BottomLeft and BottomRight).</summary>
    public enum TextAlignment
    {
        BottomLeft,
        BottomRight,
    }
}

namespace CSharpMath.Forms
{
    using CSharpMath.Rendering.FrontEnd;

    public class MathView : View
    {
        public static readonly BindableProperty LaTeXProperty =
            BindableProperty.Create(nameof(LaTeX), typeof(string), typeof(MathView), null,
                propertyChanged: (b, o, n) => ((MathView)b).InvalidateMeasure());

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(float), typeof(MathView), 20f);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MathView), Color.Black);

        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(TextAlignment), typeof(MathView), TextAlignment.BottomLeft);

        public static readonly BindableProperty DisplacementYProperty =
            BindableProperty.Create(nameof(DisplacementY), typeof(float), typeof(MathView), 0f);

        /// <summary>The formula, in LaTeX.</summary>
        public string LaTeX
        {
            get => (string)GetValue(LaTeXProperty);
            set => SetValue(LaTeXProperty, value);
        }

        public float FontSize
        {
            get => (float)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public float DisplacementY
        {
            get => (float)GetValue(DisplacementYProperty);
            set => SetValue(DisplacementYProperty, value);
        }
    }
}
