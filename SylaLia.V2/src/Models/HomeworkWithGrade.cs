/*
 * Pairs a homework with its applied submissions and derives Grades reactively by flattening the
 * TempGrades of every submission into one sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace SylaLia.V2.Models
{
    public class HomeworkWithGrade : ReactiveObject
    {
        public HomeworkWithGrade()
        {
            // WhenAnyValue also emits the initial null, which the filter drops. Grades therefore
            // stays null until a non-empty collection is assigned, and it keeps its last value if
            // the collection is later cleared. A null TempGrades counts as no grades.
            this
                .WhenAnyValue(x => x.AppliedHomeworks)
                .Where(x => !x.IsNullOrEmpty())
                .Select(x => x.SelectMany(ah => ah.TempGrades ?? Array.Empty<GradeData>()))
                .ToPropertyEx(this, x => x.Grades);
        }

        public HomeworkData Homework { get; set; }

        [Reactive] public IEnumerable<AppliedHomework> AppliedHomeworks { get; set; }

        [ObservableAsProperty] public IEnumerable<GradeData> Grades { get; }
    }
}
