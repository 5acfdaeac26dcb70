using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Token;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Access to the lesson schedule data
    /// </summary>
    [ServicePath("/api/v2/lesson")]
    public interface ILessonService : IRestService
    {
        /// <summary>
        /// List lessons where user is teacher or student
        /// </summary>
        [GetWith("/listLessons")]
        Task<DefaultResponse<IEnumerable<DTOs.Schedule.LessonData>>> ListLessons();

        /// <summary>
        /// Get lesson details for specific lesson
        /// </summary>
        [GetWith("/getLesson")]
        Task<DefaultResponse<DTOs.Schedule.LessonData>> Get(Guid lessonId);


        /// <summary>
        /// Get list of the student grades from the lesson
        /// </summary>
        /// <param name="lessonId">Lesson ID</param>
        [GetWith("/getLessonResults")]
        Task<DefaultResponse<IEnumerable<StudentGradesOfLessonResponse>>> GetLessonResults(Guid lessonId);
    }
}
