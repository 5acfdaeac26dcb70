/*
 * Extension methods that turn schedule, test, homework, lesson, filter and widget enums into
 * localized display text, and join the names of a flag set into one comma-separated string. They
 * also hold small helpers: a word counter, a "true" parser and a timestamped logger. Test helpers
 * decide cache readiness and whether a participation state allows starting again, and keep
 * question statuses moving along their numeric order. Before a test opens, the camera and
 * microphone prompts run in a fixed order. The rest map error codes to user messages, users to
 * full names and roles to image file names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;

using SylaLia.V2.ViewModels;

using Localize = Campus.Common.SharedHelpers.Resources.Localize;

namespace SylaLia.V2
{
    public static class StringEx
    {
        /// <summary>
        /// A public, writable array of word and line separators. It lists Environment.NewLine
        /// alongside explicit "\r\n", "\r" and "\n", so one newline form appears twice. The entry
        /// "&amp;#10;" is the XML character reference for a line feed.
        /// </summary>
        public static string[] Delimiters = { " ", ",", ".", ":", ";", "!", "?", "-", Environment.NewLine, "\r\n", "\n\r", "\r", "\n", "&#10;" };

        public static string Localized(this TestType type, bool unknownAsAll = false)
        {
            switch (type)
            {
                // The unknownAsAll flag lets the Unknown value stand for the "All" entry of a
                // filter. Any value not listed below throws ArgumentOutOfRangeException instead of
                // returning text.
                case TestType.Unknown:          return unknownAsAll ? Localize.All : Localize.Unknown;
                case TestType.Mock:             return Localize.MockTest;
                case TestType.Online:           return Localize.OnlineTest;
                case TestType.Offline:          return Localize.OfflineTest;
                case TestType.LiveTest:         return Localize.LiveTest;
                case TestType.OfflineSubmittable: return Localize.OfflineSubmittableTest;
                case TestType.OnlineHomeworklike: return Localize.OnlineHomeworklikeTest;
            }
            throw new ArgumentOutOfRangeException("Unknown test type");
        }
        public static string Localized(this HomeworkType type, bool unknownAsAll = false)
        {
            switch (type)
            {
                case HomeworkType.Unknown:      return unknownAsAll ? Localize.All : Localize.Unknown;
                case HomeworkType.Online:       return Localize.OnlineHomework;
                case HomeworkType.Offline:      return Localize.OfflineHomework;
                case HomeworkType.ExtraOnline:  return Localize.ExtraOnlineHomework;
                case HomeworkType.ExtraOffline: return Localize.ExtraOfflineHomework;
            }
            throw new ArgumentOutOfRangeException("Unknown homework type");
        }
        public static string Localized(this LessonType type, bool unknownAsAll = false)
        {
            switch (type)
            {
                case LessonType.Unknown:    return unknownAsAll ? Localize.All : Localize.Unknown;
                case LessonType.Online:     return Localize.OnlineLesson;
                case LessonType.Offline:    return Localize.OfflineLesson;
            }
            throw new ArgumentOutOfRangeException("Unknown lesson type");
        }
        public static string Localized(this ScheduleEventType eventType, bool unknownAsAll = false, bool plural = false)
        {
            switch (eventType)
            {
                case ScheduleEventType.Unknown:     return unknownAsAll ? Localize.All : Localize.Unknown;
                // Only the three known types switch between singular and plural text; Unknown
                // ignores the plural flag.
                case ScheduleEventType.Test:        return plural ? Localize.Tests : Localize.Test;
                case ScheduleEventType.Homework:    return plural ? Localize.Homeworks : Localize.Homework;
                case ScheduleEventType.Lesson:      return plural ? Localize.Lessons : Localize.Lesson;
            }
            throw new ArgumentOutOfRangeException("Unknown schedule type");
        }
        public static string Localized(this CommonScheduleSubtype eventType, bool unknownAsAll = false)
        {
            // Matching is on exact flag values, so only the listed combinations have text. For
            // example, Online | Homeworklike gives Localize.Online + " " + Localize.Homeworklike.
            // Extra | Submittable has no case and falls to the default, giving All or Unknown
            // rather than throwing.
            switch (eventType)
            {
                case CommonScheduleSubtype.Online:                          return Localize.Online;
                case CommonScheduleSubtype.Offline:                         return Localize.Offline;
                case CommonScheduleSubtype.Live:                            return Localize.Live;
                case CommonScheduleSubtype.Mock:                            return Localize.Mock;
                case CommonScheduleSubtype.Submittable:                     return Localize.Submittable;
                case CommonScheduleSubtype.Offline | CommonScheduleSubtype.Submittable: return Localize.Offline + " " + Localize.Submittable;
                case CommonScheduleSubtype.Homeworklike:                    return Localize.Homeworklike;
                case CommonScheduleSubtype.Online | CommonScheduleSubtype.Homeworklike: return Localize.Online + " " + Localize.Homeworklike;
                case CommonScheduleSubtype.Extra:                           return Localize.Extra;
                case CommonScheduleSubtype.Extra | CommonScheduleSubtype.Online: return Localize.Extra + " " + Localize.Online;
                case CommonScheduleSubtype.Extra | CommonScheduleSubtype.Offline: return Localize.Extra + " " + Localize.Offline;
                default:                                                    return unknownAsAll ? Localize.All : Localize.Unknown;
            }
        }
        public static string Localized(this CommonScheduleEventType eventType, bool unknownAsAll = false)
        {
            switch (eventType)
            {
                case CommonScheduleEventType.Lesson:        return Localize.Lesson;
                case CommonScheduleEventType.Test:          return Localize.Test;
                case CommonScheduleEventType.Homework:      return Localize.Homework;
                default:                                    return unknownAsAll ? Localize.All : Localize.Unknown;
            }
        }
        /// <summary>
        /// Splits the combined type into its subtype and event parts and joins their texts with a
        /// space, e.g. subtype Online with event Test gives Localize.Online + " " + Localize.Test.
        /// unknownAsAll reaches only the subtype part, so an unknown event part always reads as
        /// Unknown.
        /// </summary>
        public static string Localized(this CommonScheduleType type, bool unknownAsAll = false) => type.ToSubType().Localized(unknownAsAll) + " " + type.ToEventType().Localized();
        public static string Localized(this FilterTimeState type)
        {
            switch (type)
            {
                // None means no time filter and so reads as All. Upcoming | Live has its own text,
                // but other combinations such as Past | Live throw.
                case FilterTimeState.None:      return Localize.All;
                case FilterTimeState.Upcoming:  return Localize.Upcoming;
                case FilterTimeState.Live:      return Localize.Live;
                case FilterTimeState.Upcoming | FilterTimeState.Live: return Localize.UpcomingOrLive;
                case FilterTimeState.Past:      return Localize.Past;
            }
            throw new ArgumentOutOfRangeException("Unknown time state");
        }
        public static string Localized(this WidgetType type, bool unknownAsAll = false)
        {
            switch (type)
            {
                // Widget names are always plural. Any other widget value throws.
                case WidgetType.Test:           return Localize.Tests;
                case WidgetType.Lesson:         return Localize.Lessons;
                case WidgetType.Homework:       return Localize.Homeworks;
                case WidgetType.Grade:          return Localize.Grades;
            }
            throw new ArgumentOutOfRangeException("Ignore widget type");
        }
        public static string ListNames(this CommonScheduleSubtype subtype)
        {
            var values = subtype.Values();
            // Names are joined with a bare comma and no space. Passing true makes an unmatched
            // subtype read as All in the list.
            return String.Join(",", values.Select(x => x.Localized(true)));
        }
        public static string ListNames(this CommonScheduleEventType eventType)
        {
            var values = eventType.Values();
            return String.Join(",", values.Select(x => x.Localized(true)));
        }
        public static string ListNames(this FilterTimeState timeState)
        {
            var values = timeState.Values();
            // This overload has no unknownAsAll option. A value returned by Values() that
            // Localized(FilterTimeState) does not handle throws while the string is built.
            return String.Join(",", values.Select(x => x.Localized()));
        }
        public static int WordsCount(this string str)
        {
            // Null, empty and whitespace-only input return 0 before Regex.Matches is reached,
            // which would throw on null.
            if (String.IsNullOrWhiteSpace(str)) return 0;
            // Counts runs of letters, digits and underscores, so punctuation splits words: "don't
            // stop" gives "don", "t" and "stop" for a count of 3, and "e-mail" counts as 2.
            MatchCollection collection = Regex.Matches(str, @"\b\w+\b");
            return collection.Count;
        }
        public static bool IsTrueValue(this string str)
        {
            // Case-insensitive, so "TRUE" and "True" pass. Null gives false, and so does " true",
            // because nothing is trimmed.
            return str?.ToLowerInvariant() == "true";
        }
        public static void DumpToConsolesWithTimestamp(this string str)
        {
            // Uses local time with milliseconds, so lines written close together stay in order.
            // The same line goes to both the console and the debug output.
            var line = $"[{DateTime.Now:HH:mm:ss.fff}] {str}";
            Console.WriteLine(line);
            System.Diagnostics.Debug.WriteLine(line);
        }
    }

    public static class TestsEx
    {
        /// <summary>
        /// Cached, NoFiles and NotNecessary all count as ready; every other cache state means the
        /// test is not ready.
        /// </summary>
        public static bool IsReady(this CacheState state) => state == CacheState.Cached || state == CacheState.NoFiles || state == CacheState.NotNecessary;
        /// <summary>
        /// Written as an exclusion list: any state other than the four active or waiting ones
        /// counts, including CanContinue, LeaveByUser, Error and Completed. A newly added state
        /// therefore counts as completed or error unless it is added here.
        /// </summary>
        public static bool IsCompletedOrError(this ParticipateState state) => state != ParticipateState.InProgress && state != ParticipateState.AllQuestionsAnswered && state != ParticipateState.WaitingJoin && state != ParticipateState.NotStarted;
        public static bool CanParticipate(this ParticipateState state, bool isMock = false)
        {
            switch (state)
            {
                // Мы еще не нажимали старт
                case ParticipateState.NotStarted: return true;
                // У теста был таймаут, но его можно возобновить
                case ParticipateState.CanContinue: return true;
                // Тест был завершен с ошибкой, но в случае ручной ошибки его можно возобновить
                case ParticipateState.Error: return true;
                // "Переход на другой тест"
                case ParticipateState.LeaveByUser: return true;
                // Тест с возможностью пересдачи повторно
                case ParticipateState.Completed: return isMock;
            }
            // Every state not listed above, such as InProgress or WaitingJoin, blocks
            // participation. Completed allows it only for a mock test.
            return false;
        }

        internal static IEnumerable<QuestionStatus> ActiveStatuses()
        {
            yield return QuestionStatus.Active;
        }
        internal static IEnumerable<QuestionStatus> InProgressStatuses()
        {
            yield return QuestionStatus.Visited;
            yield return QuestionStatus.Active;
        }
        /// <summary>
        /// Visited is in progress but not active. Only Active is active.
        /// </summary>
        public static bool IsActive(this QuestionStatus status) => ActiveStatuses().Contains(status);
        public static bool IsInProgress(this QuestionStatus status) => InProgressStatuses().Contains(status);
        /// <summary>
        /// Relies on the enum's numeric order: every status declared at or above Answered counts as
        /// executed, including the checked and not-valid statuses when they are ordered after
        /// Answered.
        /// </summary>
        public static bool IsExecuted(this QuestionStatus status) => status >= QuestionStatus.Answered;
        public static bool IsCheckedByTeacher(this QuestionStatus status) => status == QuestionStatus.NotValidByTeacher || status == QuestionStatus.ValidByTeacher;
        /// <summary>
        /// NotValidByTeacher counts as not valid and also as checked by teacher, so the two checks
        /// overlap.
        /// </summary>
        public static bool IsNotValid(this QuestionStatus status) => status == QuestionStatus.AutoCheckNotValid || status == QuestionStatus.NotValidByTeacher;

        /// <summary>
        /// Together with CheckIfLowerAndDowngrade, this uses the enum's numeric order as a progress
        /// scale. This one only raises a status, so a late or repeated request for a lower status
        /// cannot move a question backwards.
        /// </summary>
        public static void CheckIfHigherAndSet(this ViewModels.Questions.QuestionItemBase question, QuestionStatus requestedStatus)
        {
            if (requestedStatus > question.Status)
            {
                question.Status = requestedStatus;
            }
        }
        /// <summary>
        /// The opposite bound: it only lowers, capping the status at the requested value and
        /// leaving lower statuses as they are.
        /// </summary>
        public static void CheckIfLowerAndDowngrade(this ViewModels.Questions.QuestionItemBase question, QuestionStatus requestedStatus)
        {
            if (question.Status > requestedStatus)
            {
                question.Status = requestedStatus;
            }
        }
        public static async System.Threading.Tasks.Task<bool> RequestMandatoryPermissions(this IClassroomEventInfo eventInfo, Services.Permissions.IPermissionsService permissionsService)
        {
            var test = eventInfo as Campus.API.V2.RestClient.DTOs.Schedule.TestData;
            // Events that are not tests need no device permission and pass straight through.
            if (test == null) return true;
            // Photo and open code answers need the camera. NotNullAndAny lets a test with null
            // Questions pass with no prompt.
            if (test.Questions.NotNullAndAny(q => q.AnswerType == TestAnswerType.Photo || q.AnswerType == TestAnswerType.OpenCodeQuestionTest))
            {
                // The camera is requested before the microphone. If the camera is refused, the
                // method returns false without asking for the microphone.
                if (!await permissionsService.CheckAndRequestCameraAsync(true))
                {
                    Serilog.Log.Logger.Trace("Camera permission not granted");
                    return false;
                }
            }
            if (test.Questions.NotNullAndAny(q => q.AnswerType == TestAnswerType.Voice))
            {
                if (!await permissionsService.CheckAndRequestMicAsync(true))
                {
                    Serilog.Log.Logger.Trace("Microphone permission not granted");
                    return false;
                }
            }
            return true;
        }
    }

    public static class ErrorCodesEx
    {
        /// <summary>
        /// A message for the user, or null when the code has none of its own.
        /// </summary>
        public static string GetUserMessage(this ErrorCodes code)
        {
            // Only these two codes have their own text. Callers get null for every other code and
            // must supply their own fallback.
            switch (code)
            {
                case ErrorCodes.TestAlreadySubmitted: return Localize.TestAlreadySubmitted;
                case ErrorCodes.TestAlreadyOver:      return Localize.TestAlreadyOver;
                default:                              return null;
            }
        }
    }

    public static class UserEx
    {
        public static string GetFullName(this Campus.API.V2.RestClient.DTOs.User user)
        {
            // String concatenation treats null as empty, so a missing first name yields a leading
            // space, e.g. null and "Smith" give " Smith".
            return user.FirstName + " " + user.LastName;
        }
        public static string GetFullName(this Campus.API.V2.RestClient.DTOs.ParticipantData user)
        {
            return user.FirstName + " " + user.LastName;
        }
    }

    public static class UserRoleTypeEx
    {
        public static string GetImageName(this Campus.API.V2.RestClient.DTOs.UserRoleType role)
        {
            // Students get their own image; every other role, including an unset one, shares the
            // default image.
            if (role == UserRoleType.Student)
            {
                return "rollypollystudent.png";
            }
            return "rollypolly.png";
        }
    }
}
