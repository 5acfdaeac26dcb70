namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// Error codes
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// Unknown error
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Set by the client when it cannot process a response; the server never sends it
        /// </summary>
        ClientProcessingError = -1,

        /// <summary>
        /// Request is not multipart
        /// </summary>
        RequestNotMultipart = -1100,

        /// <summary>
        /// Sms sending failed
        /// </summary>
        SmsSendingFailed = -1102,

        /// <summary>
        /// Requested sms code for provided phone was not found
        /// </summary>
        SmsCodeNotFound = -1103,

        /// <summary>
        /// Provided sms code is incorrect
        /// </summary>
        SmsCodeIncorrect = -1104,

        /// <summary>
        /// Access token generation failed
        /// </summary>
        TokenGenerationFailed = -1105,

        /// <summary>
        /// Requested entity was not found in database/system
        /// </summary>
        EntityNotFound = -1106,

        /// <summary>
        /// Requested data already exists in database/system
        /// </summary>
        AlreadyExists = -1107,

        /// <summary>
        /// Validation failed
        /// </summary>
        ValidationFailed = -1108,

        /// <summary>
        /// Requested data doesn't contain required field
        /// </summary>
        FieldMissing = -1109,

        /// <summary>
        /// Used token has not enough access rights
        /// </summary>
        AccessDenied = -1110,

        /// <summary>
        /// Requested operation is not supported by server
        /// </summary>
        UnsupportedOperation = -1111,

        /// <summary>
        /// Required string is empty
        /// </summary>
        StringIsEmpty = -1112,

        /// <summary>
        /// Old application version
        /// </summary>
        OldApplicationVersion = -1113,

        /// <summary>
        /// Something wrong with request params
        /// </summary>
        InvalidRequestParams = -1114,

        //Access/Account/Organization
        /// <summary>
        /// User account is blocked
        /// </summary>
        UserBlocked = -1201,

        /// <summary>
        /// User account doesn't exist 
        /// </summary>
        UserDoesntExist = -1202,

        /// <summary>
        /// Current user account doesn't have provided role
        /// </summary>
        InvalidRole = -1203,

        /// <summary>
        /// Current user doesn't have permission to view requested data
        /// </summary>
        Unauthorized = -1204,

        /// <summary>
        /// Student was not found in group or none student was present
        /// Thrown only when Student Id is not null or empty and request is made by role Teacher
        /// </summary>
        StudentNotFound = -1205,

        /// <summary>
        /// Student was not chosen by teacher 
        /// </summary>
        StudentNotChosen = -1206,

        /// <summary>
        /// Student was marked as present
        /// </summary>
        StudentWasPresent = -1207,

        /// <summary>
        /// Teacher has subjects - can't delete
        /// </summary>
        TeacherHasSubjects = -1208,

        /// <summary>
        /// Organization doesn't exist
        /// </summary>
        OrganizationDoesntExist = -1301,

        /// <summary>
        /// Selected user is not a member of organization
        /// </summary>
        UserNotInOrganization = -1302,

        /// <summary>
        /// File upload failed
        /// </summary>
        FileUploadFailed = -1401,

        /// <summary>
        /// File is invalid
        /// </summary>
        FileInvalid = -1402,

        /// <summary>
        /// Form doesn't contain file 
        /// </summary>
        FormDoesntContainFile = -1403,

        /// <summary>
        /// File with such ID doesn't exist
        /// </summary>
        FileNotFound = -1404,

        //Timetable
        /// <summary>
        /// Group doesn't have subject
        /// </summary>
        GroupDoesNotHaveSubject = -1501,

        /// <summary>
        /// Group list has duplicate group ids
        /// </summary>
        InvalidGroupList = -1502,

        //Test
        /// <summary>
        /// Test doesn't contains questions
        /// </summary>
        TestDoesntHaveQuestions = -1601,

        /// <summary>
        /// Test missing points
        /// </summary>
        TestMaxPointLowerThanZero = -1602,

        /// <summary>
        /// Test Answer Type Mismatch
        /// </summary>
        TestInvalidAnswerType = -1603,

        /// <summary>
        /// Question type is invalid
        /// </summary>
        TestInvalidQuestionType = -1604,

        /// <summary>
        /// Answer Type should be corresponding to type of test
        /// </summary>
        TestInvalidAnswerTypeForMock = -1605,

        /// <summary>
        /// In test answers contains invalid question id
        /// </summary>
        TestInvalidQuestionId = -1606,

        /// <summary>
        /// In tests questions in answers contains invalid AnswerOption ID
        /// </summary>
        TestInvalidAnswerOptionId = -1607,

        /// <summary>
        /// Test not started yet
        /// </summary>
        TestNotStartedYet = -1608,

        /// <summary>
        /// Test already over (for test with unlimited time)
        /// </summary>
        TestAlreadyOver = -1609,

        /// <summary>
        /// Test already submitted
        /// </summary>
        TestAlreadySubmitted = -1610,

        //Rooms
        /// <summary>
        /// Time is overlapping, incorporating grace time
        /// </summary>
        TimeIsOverlapping = -1611,

        /// <summary>
        /// Test has wrong type
        /// </summary>
        TestHasWrongType = -1612,

        /// <summary>
        /// One of the answers contains wrong amount of points
        /// </summary>
        TestInvalidAnswerPoints = -1613,

        /// <summary>
        /// Question contains no attachments
        /// </summary>
        QuestionAttachmentsAreRequired = -1614,

        /// <summary>
        /// Question has invalid subjects attached to it
        /// </summary>
        QuestionInvalidSubjects = -1615,

        /// <summary>
        /// The question is used in a test template
        /// </summary>
        QuestionIsInTestTemplate = -1616,

        //Homework
        /// <summary>
        /// Homework already checked
        /// </summary>
        HomeworkIsAlreadyChecked = -1701,

        //Attendance
        /// <summary>
        /// Attendance status is incorrect
        /// </summary>
        InvalidAttendanceStatus = -1801,

        /// <summary>
        /// New attendance status is incorrect
        /// </summary>
        InvalidNewAttendanceStatus = -1802,

        //Grades
        /// <summary>
        /// Mark is not allowed to save because it violate group grading settings (allowed marks)
        /// </summary>
        MarkIsNotAllowed = -1901,

    }
}
