/*
 * Base for panel controls that host one content view and keep a bottom spacer grid in step with
 * layers that overlap the content. A subclass supplies ContentContainer, and ContainerContent is
 * forwarded into it. Assigning BottomCompensationGridWireUp builds the grid: a fixed margin row,
 * then an Auto row where one lazily created ContentView per LayoutLevel is stacked, then an
 * optional safe-area row. SetCompensation resizes the view for one level, and because all three
 * share the Auto row, the row takes the height of the tallest. The grid must be assigned before
 * SetCompensation is called, because that method reads it without a null check.
 */
using System;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Campus.Common.SharedHelpers.Extensions;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public abstract partial class PanelLayout
    {
        #region Metrics and Parameters

        #endregion

        #region Backing Fields

        /// <summary>
        /// Grid row that holds the level compensators; it is 0 until the bottom grid is prepared
        /// and 1 afterwards.
        /// </summary>
        private int     compensationRowIndex;
        /// <summary>
        /// Each one is created on the first SetCompensation call for its level and reused
        /// afterwards, so each level owns one view in the grid.
        /// </summary>
        private ContentView overlayCompensator;
        private ContentView fabCompensator;
        private ContentView mainCompensator;

        #endregion

        public PanelLayout()
        {
            InitializeComponent();
        }

        #region Bindable Properties

        public static readonly BindableProperty ContainerContentProperty = BindableProperty.Create(
            nameof(ContainerContent),
            typeof(View),
            typeof(PanelLayout),
            propertyChanged: OnContainerContentPropertyChanged);

        public static readonly BindableProperty BottomCompensationGridWireUpProperty = BindableProperty.Create(
            nameof(BottomCompensationGridWireUp),
            typeof(Grid),
            typeof(PanelLayout),
            defaultBindingMode: BindingMode.OneTime,
            propertyChanged: OnBottomCompensationGridChanged);

        #endregion

        #region Properties

        protected abstract ContentView ContentContainer { get; }

        public View ContainerContent
        {
            get => GetValue(ContainerContentProperty) as View;
            set => SetValue(ContainerContentProperty, value);
        }

        public Grid BottomCompensationGridWireUp
        {
            get => GetValue(BottomCompensationGridWireUpProperty) as Grid;
            set => SetValue(BottomCompensationGridWireUpProperty, value);
        }

        #endregion

        #region BindableProperties static methods

        private static void OnContainerContentPropertyChanged(BindableObject bindable, object oldvalue,
            object newvalue)
        {
            // Setting null is ignored, which leaves the previous view in the container.
            if (newvalue is null) return;

            if (bindable is PanelLayout layout && newvalue is View view)
            {
                layout.SetMainContent(view);
            }
            else
            {
                throw new ArgumentException("PanelLayout ContainerContent misconfiguration");
            }
        }

        /// <summary>
        /// Null or non-Grid values throw, so the grid cannot be cleared through this property.
        /// </summary>
        private static void OnBottomCompensationGridChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is PanelLayout layout &&
                newvalue is Grid grid)
            {
                layout.SetAndPrepareBottomCompensationGrid(grid);
            }
            else
            {
                throw new ArgumentException("PanelLayout BottomCompensationGridWireUp misconfiguration");
            }
        }

        #endregion BindableProperties static methods

        #region Methods for main content control

        private void SetMainContent(View view) { this.ContentContainer.Content = view; }

        #endregion

        #region Compensation layers management methods

        protected void SetAndPrepareBottomCompensationGrid(Grid compensationGrid)
        {
            compensationGrid.InputTransparent = true;
            compensationGrid.CascadeInputTransparent = true;

            var rowIndex = 0;

            compensationGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.DefaultContentBottomMargin});
            var compensator = new ContentView();
            compensationGrid.Children.Add(compensator, 0, rowIndex);

            // The pre-increment puts the compensators in row 1, directly under the margin row at
            // row 0.
            compensationRowIndex = ++rowIndex;

            // Auto height lets this row grow to the tallest of the three compensators stacked in
            // it.
            compensationGrid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            // These zero-height calls create all three compensators and place them in the Auto
            // row. The public overload can reach the grid here because Xamarin.Forms stores the
            // new value before invoking the propertyChanged callback.
            SetCompensation(0, LayoutLevel.Main);
            SetCompensation(0, LayoutLevel.Fabs);
            SetCompensation(0, LayoutLevel.Overlays);

            // Without a bottom safe area no third row is added, so the grid keeps two rows.
            if (LayoutEx.BottomSafeArea != 0)
            {
                compensationGrid.RowDefinitions.Add(new RowDefinition {Height = LayoutEx.BottomSafeArea});
                var bottomCompensator = new ContentView();
                compensationGrid.Children.Add(bottomCompensator, 0, ++rowIndex);
            }
        }

        public void SetCompensation(double compensation, LayoutLevel level)
        {
            ContentView compensator;
            switch (level)
            {
                case LayoutLevel.Main:
                    compensator = mainCompensator ?? (mainCompensator = new ContentView());
                    break;
                case LayoutLevel.Overlays:
                    compensator = overlayCompensator ?? (overlayCompensator = new ContentView());
                    break;
                case LayoutLevel.Fabs:
                    compensator = fabCompensator ?? (fabCompensator = new ContentView());
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(level), level, "Unknown layout level");
            }

            SetCompensation(compensation, compensator);

            // The Contains check stops repeated calls from adding the same view twice.
            if (!BottomCompensationGridWireUp.Children.Contains(compensator))
                BottomCompensationGridWireUp.Children.Add(compensator, 0, compensationRowIndex);
        }

        private static void SetCompensation(double compensation, View compensator)
        {
            // Rounds to whole units and clamps at zero: -5 becomes 0, 40.6 becomes 41, and 2.5
            // becomes 2 under the default round-half-to-even rule.
            var newHeightValue = Math.Max(0, Math.Round(compensation,0));
            // Height is -1 before the first layout pass, so the first request applies. Later
            // requests apply only when the rounded value differs from the measured Height by more
            // than 1: with Height 50, a value of 51 is skipped, while 53 sets HeightRequest to 53.
            if (compensator.Height.Equal(-1) || Math.Abs(compensator.Height - newHeightValue)>1)
            {
                compensator.HeightRequest = newHeightValue;
            }
        }

        #endregion
    }
}
