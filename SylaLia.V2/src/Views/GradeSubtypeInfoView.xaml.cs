/*
 * Shows a caption and a grade for one schedule event type, taken from an AverageCourseGradesItemVm
 * binding context. The labels are filled from two entry points, a change of ScheduleEventType and
 * a change of binding context, and both lead to HandleScheduleTypeChange. That method needs both a
 * matching view model and a non-Unknown type, so the labels are filled by whichever of the two
 * arrives last. ItemCommand, CommandParameter and SourceIndex are held as bindable properties for
 * bindings to set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Campus.API.V2.RestClient.DTOs.Schedule;
using SylaLia.V2.Views.Layouts;
using Campus.Common.SharedHelpers.Resources;
using SylaLia.V2.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradeSubtypeInfoView : BaseGrid
    {
        /// <summary>
        /// With the default OneTime mode, a binding to this property takes its value when the
        /// binding context is applied, not on later change notifications from the source.
        /// </summary>
        public static readonly BindableProperty ItemCommandProperty = BindableProperty.Create(
            propertyName: "ItemCommand", 
            returnType: typeof(ICommand), 
            declaringType: typeof(GradeSubtypeInfoView), 
            defaultValue: null, 
            defaultBindingMode: BindingMode.OneTime);
        public ICommand ItemCommand 
        {
            get => (ICommand)GetValue(ItemCommandProperty);
            set => SetValue(ItemCommandProperty, value);
        }

        /// <summary>
        /// Uses the same OneTime default as ItemCommand, so both values are set together when the
        /// context is applied.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: "CommandParameter", 
            returnType: typeof(object),
            declaringType: typeof(GradeSubtypeInfoView), 
            defaultValue: null, 
            defaultBindingMode: BindingMode.OneTime);
        public object CommandParameter 
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// The default Unknown leaves both labels empty until a type is set and a matching view model
        /// is bound.
        /// </summary>
        public static readonly BindableProperty ScheduleTypeProperty = BindableProperty.Create(
            propertyName: "ScheduleEventType",
            returnType: typeof(ScheduleEventType),
            declaringType: typeof(GradeSubtypeInfoView),
            defaultValue: ScheduleEventType.Unknown,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnScheduleTypePropertyChanged);

        private ICollection _itemsSource;

        /// <summary>
        /// The default of -1 stays until a binding or setter supplies an index. Its change callback
        /// only checks the value's type and changes nothing else.
        /// </summary>
        public static readonly BindableProperty SourceIndexProperty = BindableProperty.Create(
            propertyName: "SourceIndex", 
            returnType: typeof(int), 
            declaringType: typeof(GradeSubtypeInfoView), 
            defaultValue: -1,
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnSourceIndexPropertyChanged);
        public int SourceIndex
        {
            get => (int) GetValue(SourceIndexProperty);
            set => SetValue(SourceIndexProperty, value);
        }

        public ScheduleEventType ScheduleEventType
        {
            get => (ScheduleEventType) GetValue(ScheduleTypeProperty);
            set => SetValue(ScheduleTypeProperty, value);
        }

        public GradeSubtypeInfoView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base call runs first so that bindings on this view are updated before the labels are
        /// recomputed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // This handles the case where the type was set before the view model arrived, when the
            // property callback had returned without changes. Leaving out the Unknown check would
            // change nothing, because HandleScheduleTypeChange returns on Unknown anyway.
            if (BindingContext is AverageCourseGradesItemVm && ScheduleEventType != ScheduleEventType.Unknown)
            {
                HandleScheduleTypeChange(ScheduleEventType);

            }
        }

        private static void OnSourceIndexPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // This throws if the callback is attached to another type or receives a non-int value.
            // Otherwise it does nothing, since the value is already stored.
            if (!(bindable is GradeSubtypeInfoView) || !(newvalue is int))
            {
                throw new ArgumentException("GradeSubtypeInfoView SourceIndex misconfiguration");
            }
        }

        /// <summary>
        /// Every non-Unknown value, including a repeat of the same type, re-reads the grade from the
        /// current view model.
        /// </summary>
        private static void OnScheduleTypePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is GradeSubtypeInfoView infoView) || !(newvalue is ScheduleEventType value))
            {
                throw new ArgumentException("GradeSubtypeInfoView SourceIndex misconfiguration");
            }

            infoView.HandleScheduleTypeChange(value);
        }

        private void HandleScheduleTypeChange(ScheduleEventType scheduleEventType)
        {
            // Without an AverageCourseGradesItemVm context or with type Unknown, the labels keep
            // whatever text they had before.
            if (!(BindingContext is AverageCourseGradesItemVm gradesItemVm) 
                || scheduleEventType == ScheduleEventType.Unknown)
            {
                return;
            }

            // Only Test, Homework and Lesson have a caption. Any other non-Unknown type throws here,
            // before the grade label is touched.
            LabelName.Text = scheduleEventType switch
            {
                ScheduleEventType.Test => Localize.Tests,
                ScheduleEventType.Homework => Localize.Homework,
                ScheduleEventType.Lesson => Localize.Lessons,
                _ => throw new ArgumentOutOfRangeException("Unknown schedule type")
            };

            // FirstOrDefault takes the first entry of the type, so with Homework "B" and Test "A"
            // in Grades, Test shows "A". If several entries share a type, only the first is shown.
            CourseGradeSubtypeInfo gradeResult =
                    gradesItemVm.Grades.FirstOrDefault(x => x.ScheduleEventType == scheduleEventType);
            // When no entry has this type, gradeResult is null and the label shows "-". A matching
            // entry whose Grade is null also shows "-".
            LabelGrade.Text = gradeResult?.Grade ?? "-";

        }
    }
}
