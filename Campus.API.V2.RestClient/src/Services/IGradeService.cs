using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;


namespace Campus.API.V2.RestClient.Services
{
    /// <summary>
    /// Service for managing grading functionality
    /// </summary>
    [ServicePath("/api/v2/grade")]
    public interface IGradeService : IRestService
    {
        /// <summary>
        /// Get grade of specific entity for student
        /// </summary>
        /// <param name="entityId">Test, Homework or Lesson Id</param>
        /// <param name="subjectId">Subject Id</param>
        /// <param name="studentId">Student Id</param>
        [GetWith("/getGrade")]
        Task<DefaultResponse<GradeData>> GetGrade(Guid entityId, Guid subjectId, Guid studentId);

        /// <summary>
        /// List all test entities for a given student and subject
        /// </summary>
        /// <param name="studentId">Student Id</param>
        /// <param name="subjectId">Subject Id</param>
        [GetWith("/getStudentTestGrades")]
        Task<DefaultResponse<IEnumerable<GradeAndTest>>> GetStudentTestGrades(Guid studentId, Guid subjectId, CancellationToken ct = default);

        /// <summary>
        /// List all homework entities for a given student and subject
        /// </summary>
        /// <param name="studentId">Student Id</param>
        /// <param name="subjectId">Subject Id</param>
        [GetWith("/getStudentHomeworkGrades")]
        Task<DefaultResponse<IEnumerable<GradeAndHomework>>> GetStudentHomeworkGrades(Guid studentId, Guid subjectId, CancellationToken ct = default);

        /// <summary>
        /// /// List all lesson entities for a given student and subject
        /// </summary>
        /// <param name="studentId">Student Id</param>
        /// <param name="subjectId">Subject Id</param>
        [GetWith("/getStudentLessonGrades")]
        Task<DefaultResponse<IEnumerable<GradeAndLesson>>> GetStudentLessonGrades(Guid studentId, Guid subjectId, CancellationToken ct = default);

        /// <summary>
        /// List grades for student
        /// </summary>
        /// <param name="request">Request parameters model</param>
        [PostWith("/getStudentGrades")]
        Task<DefaultResponse<IEnumerable<StudentGradesResponse>>> GetStudentGrades(GetStudentGradesRequest request = default, CancellationToken ct = default);

        /// <summary>
        /// Returns student's average grades for current and all archived timeframes
        /// </summary>
        [GetWith("/listStudentAvgGrades")]
        Task<DefaultResponse<IEnumerable<AverageGradesInfo>>> ListStudentAvgGrades(CancellationToken cancellationToken);
    }
}
