/*
 * Wraps one course's average-grade model for a list row. The constructor copies the model's values
 * in through ValidateWith, and tapping the row pushes the subject-grades page for this course.
 * Percent averages become both a 0–1 progress value and a whole-number text, and each
 * per-event-type grade is wrapped in CourseGradeSubtypeInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

using Campus.API.V2.RestClient.DTOs;
using Campus.Common.SharedHelpers.Extensions;

using SylaLia.V2.Models;
using SylaLia.V2.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Serilog;

namespace SylaLia.V2.ViewModels
{
    public class AverageCourseGradesItemVm : ReactiveObject, IVmFor<AverageGradesItemModel>
    {
        public AverageCourseGradesItemVm(AverageGradesItemModel model, INavigationService navigationService)
        {
            // Runs before the command is built, so a default model throws ArgumentException and no
            // item is constructed.
            ValidateWith(model);

            ItemTappedCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Navigate yields a task whose result is another task, hence the double await;
                // SubjectId is set on the page view model only once navigation has completed.
                var page = await await navigationService.Navigate<SubjectGradesVm>(NavigationRequest<SubjectGradesVm>.Push());
                page.SubjectId = CourseId;
            });

            // With a subscriber on ThrownExceptions, navigation failures are logged instead of
            // reaching ReactiveUI's default exception handler.
            _ = ItemTappedCommand.ThrownExceptions
                                 .Do(ex => LoggerEx.Error(Log.Logger, ex))
                                 .Subscribe();
        }

        public Guid CourseId { get; set; }

        public Int32 Semester { get; set; }

        public string Name { get; set; }

        [Reactive]
        public Double AverageGradeProgress { get; set; }

        [Reactive]
        public string AverageGrade { get; set; }

        public string Comment { get; set; }

        [Reactive]
        public IReadOnlyCollection<CourseGradeSubtypeInfo> Grades { get; set; }

        public ReactiveCommand<Unit, Unit> ItemTappedCommand { get; }

        public void ValidateWith(AverageGradesItemModel model)
        {
            if (model.IsDefault())
                throw new ArgumentException("AverageCourseGradesItemVm AverageGradesItemModel is default");

            CourseId = model.CourseId;
            Semester = model.Semester;
            Name = model.Name;
            Comment = model.Comment;
            // The average is a percentage, so 87.4 gives progress 0.874 and the text "87".
            AverageGradeProgress = model.AverageGrade * 0.01;
            AverageGrade = $"{model.AverageGrade:F0}";
            Grades = model.Grades.Select(i => new CourseGradeSubtypeInfo(i)).VerifyAndCollectToCollection();
        }

    }
}
