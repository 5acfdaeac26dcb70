/*
 * Adds a top counterpart to the inherited bottom spacing. A Grid assigned to
 * TopCompensationGridWireUp is made input-transparent and given one fixed-height row, sized by
 * LayoutEx.DefaultScrollGradientBrushHeight, that holds an empty ContentView. The XAML element
 * contentContainer becomes the inherited ContentContainer, so a view set through ContainerContent
 * ends up inside this control's markup.
 */
using System;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PanelCompensationLayout : PanelLayout
    {
        #region Metrics and Parameters

        #endregion

        #region Backing Fields

        #endregion

        public PanelCompensationLayout()
        {
            InitializeComponent();
        }

        #region Bindable Properties

        public static readonly BindableProperty TopCompensationGridWireUpProperty = BindableProperty.Create(
            nameof(TopCompensationGridWireUpProperty),
            typeof(View),
            typeof(PanelCompensationLayout),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnTopCompensationGridChanged);

        #endregion

        /// <summary>
        /// The base class writes ContainerContent into this view, so it must name an element that
        /// exists in this control's XAML.
        /// </summary>
        protected override ContentView ContentContainer => contentContainer;

        public Grid TopCompensationGridWireUp
        {
            get => GetValue(TopCompensationGridWireUpProperty) as Grid;
            set => SetValue(TopCompensationGridWireUpProperty, value);
        }

        #region BindableProperties static methods

        /// <summary>
        /// Any value that is not a Grid, including null, throws, so this grid cannot be cleared
        /// once it has been set.
        /// </summary>
        private static void OnTopCompensationGridChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is PanelCompensationLayout layout &&
                newvalue is Grid grid)
            {
                layout.SetAndPrepareHeaderCompensationGrid(grid);
            }
            else
            {
                throw new ArgumentException("PanelCompensationLayout TopCompensationGridWireUp misconfiguration");
            }
        }

        #endregion BindableProperties static methods

        #region Compensation layers management methods

        private void SetAndPrepareHeaderCompensationGrid(Grid compensationGrid)
        {
            // Input transparency cascades to the children, so touches pass through the spacer to
            // whatever lies beneath it.
            compensationGrid.InputTransparent = true;
            compensationGrid.CascadeInputTransparent = true;

            var rowIndex = 0;

            // A single row at index 0, with the empty ContentView placed in column 0, is the whole
            // top spacer.
            compensationGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.DefaultScrollGradientBrushHeight});
            var compensator = new ContentView();
            compensationGrid.Children.Add(compensator, 0, rowIndex++);
        }

        #endregion
    }
}
