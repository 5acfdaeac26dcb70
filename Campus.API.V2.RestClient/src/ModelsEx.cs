/*
 * Helpers over DTOs: an id check, the flattening of role lists into one typed sequence, and the
 * sorting of test questions into unknown, unsupported, auto-checked or needing a user attachment.
 */
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.Common.SharedHelpers.Extensions;

namespace Campus.API.V2.RestClient
{
    public static class ModelsEx
    {
        /// <summary>
        /// True when the model itself is default or its Id is a default value.
        /// </summary>
        public static bool IsDefaultIdModel(this IdModel idModel) => idModel.IsDefault() || idModel.Id.IsDefaultStruct();

        /// <summary>
        /// All roles in one sequence, each typed by the list it came in.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<UserOrganizationRole> Convert(this AvailableRoles roles)
        {
            // The iterator is lazy: RoleType is set on the original role objects only as each one
            // is yielded. The order is students, teachers, parents, admins, then super admins, and
            // a null roles object or null list is skipped.
            foreach (var (list, type) in new[] { (roles?.Students, UserRoleType.Student), (roles?.Teachers, UserRoleType.Teacher), (roles?.Parents, UserRoleType.Parent), (roles?.Admins, UserRoleType.Admin), (roles?.SuperAdmins, UserRoleType.SuperAdmin) })
            {
                foreach (var role in list ?? System.Array.Empty<UserOrganizationRole>())
                {
                    role.RoleType = type;
                    yield return role;
                }
            }
        }

        public static bool IsUnknown(this TestQuestion question)
            => question.IsDefault() || question.QuestionType == TestQuestionType.Unknown || question.AnswerType == TestAnswerType.Unknown;

        public static bool IsUnsupported(this TestQuestion question, bool isMock)
        {
            // Video questions and photo answers are always unsupported; in mock mode, Attachment
            // and Voice answers are unsupported too.
            if ((!question.IsDefault() && question.QuestionType == TestQuestionType.Video)
                || question.AnswerType == TestAnswerType.Photo 
                || (isMock && IsUserAttachmentAnswer(question.AnswerType)))
            {
                return true;
            }

            return false;
        }

        public static bool IsUnknown(this AppliedTestQuestion question)
            => question.IsDefault() || ((TestQuestion)question).IsUnknown();

        /// <summary>
        /// A default applied question is never unsupported, while IsUnknown treats it as unknown.
        /// </summary>
        public static bool IsUnsupported(this AppliedTestQuestion question, bool isMock = false)
            => !question.IsDefault() && ((TestQuestion)question).IsUnsupported(isMock);

        public static bool IsAutoCheck(this TestQuestion question) => question.AnswerType.IsAutoCheck();

        /// <summary>
        /// Only the two select types count; every other answer type gives false.
        /// </summary>
        public static bool IsAutoCheck(this TestAnswerType answerType)
             => answerType == TestAnswerType.SingleSelect
             || answerType == TestAnswerType.MultipleSelect;


        public static bool IsUserAttachmentAnswer(this TestAnswerType answerType)
        {
            return answerType switch
            {
                TestAnswerType.Attachment => true,
                TestAnswerType.Photo => true,
                TestAnswerType.Voice => true,
                _ => false
            };
        }
    }
}
