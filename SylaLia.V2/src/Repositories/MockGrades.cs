/*
 * Builds throwaway grade data for display screens. GetScheduleGrades pairs four generated grades
 * with events of one schedule type through CreateGradeAndSchedule, and GetMock builds six course
 * summaries through CreateItem. Both draw every random value from the one shared static Random
 * field, so each call moves the same sequence forward and later results depend on earlier calls.
 */
using System;
using System.Collections.Generic;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;
using SylaLia.V2.Models;

namespace SylaLia.V2.Repositories
{
    /// <summary>
    /// Sample grade data for display; values are random and ids are new on every call.
    /// </summary>
    public static class MockGrades
    {
        public static List<GradeAndPastEvent> GetScheduleGrades(ScheduleEventType eventType)
        {
            // If the event type is not Test, Homework or Lesson, the list still has four entries,
            // but each one is null.
            return new List<GradeAndPastEvent>
            {
                CreateGradeAndSchedule(eventType, "Grade name 1"),
                CreateGradeAndSchedule(eventType, "Grade name 2"),
                CreateGradeAndSchedule(eventType, "Grade name 3"),
                CreateGradeAndSchedule(eventType, "Grade name 4"),
            };
        }

        public static List<AverageGradesItemModel> GetMock()
        {
            return new List<AverageGradesItemModel> {
                CreateItem("Course name 1"),
                CreateItem("Course name 2"),
                CreateItem("Course name 3"),
                CreateItem("Course name 4"),
                CreateItem("Course name 5"),
                CreateItem("Course name 6")
            };
        }

        /// <summary>
        /// Returns null for any event type other than Test, Homework or Lesson.
        /// </summary>
        private static GradeAndPastEvent CreateGradeAndSchedule(ScheduleEventType eventType, string name)
        {
            switch (eventType)
            {
                case ScheduleEventType.Test:
                    // The name argument goes unused here, and each test pair gets AppliedTest.Mock
                    // instead of a named event.
                    return new GradeAndTest
                    {
                        Grade = CreateGrade(),
                        Test = AppliedTest.Mock,
                    };
                case ScheduleEventType.Homework:
                    return new GradeAndHomework
                    {
                        Grade = CreateGrade(),
                        Homework = new AppliedHomework { Name = name },
                    };
                case ScheduleEventType.Lesson:
                    return new GradeAndLesson
                    {
                        Grade = CreateGrade(),
                        Lesson = new LessonData { Name = name },
                    };
            }

            return null;
        }

        /// <summary>
        /// Mark is random in the range 0 to 1, while the averages in CreateItem use 0 to 100.
        /// </summary>
        public static GradeData CreateGrade(Guid pastEventId = default)
        {
            // EntityId stays Guid.Empty unless an id is passed, and the calls in
            // CreateGradeAndSchedule pass none.
            return new GradeData
            {
                Id = Guid.NewGuid(),
                EntityId = pastEventId,
                Comment = "Mock grade comment",
                IsPublished = true,
                Grade = "M+",
                Name = "Mock grade name",
                StudentId = Guid.Empty,
                Type = GradeType.Percent,
                Mark = random.NextDouble(),
            };
        }

        private static AverageGradesItemModel CreateItem(string name)
        {
            // Four values are drawn on every call in this order, even when fewer grades are kept.
            var g1 = random.NextDouble() * 100;
            var g2 = random.NextDouble() * 100;
            var g3 = random.NextDouble() * 100;
            var n = random.NextDouble();

            // Picks 1, 2 or 3 grades with about equal chance, e.g. n = 0.5 gives 2.
            var gradesCount = n > 0.66 ? 3 : n > 0.33 ? 2 : 1;

            // The array length equals gradesCount, so the checks below fill every slot and leave
            // none null.
            EventTypeGrade[] grades = new EventTypeGrade[gradesCount];

            // The Test grade always takes g3, so every course has at least one grade.
            grades[0] = new EventTypeGrade { Grade = g3, Type = ScheduleEventType.Test };

            if (gradesCount > 1)
            {
                grades[1] = new EventTypeGrade { Grade = g1, Type = ScheduleEventType.Homework };
            }

            if (gradesCount > 2)
            {
                grades[2] = new EventTypeGrade { Grade = g2, Type = ScheduleEventType.Lesson };
            }

            // AverageGrade averages all three draws, not only the stored grades. For example, with
            // gradesCount 1, g3 = 90, g1 = 30 and g2 = 0, Grades holds only 90 but AverageGrade is
            // 40.
            return new AverageGradesItemModel
            {
                CourseId = Guid.NewGuid(),
                Name = name,
                AverageGrade = (g1 + g2 + g3) / 3,
                Grades = grades
            };
        }

        /// <summary>
        /// Seeded with the current millisecond, 0 to 999, so separate runs can repeat the same
        /// sequence.
        /// </summary>
        private static Random random = new Random(DateTime.Now.Millisecond);
    }
}
