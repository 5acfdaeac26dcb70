/*
 * Fetches the details of one schedule event, by event type and id, from the lesson, test or
 * homework service, going through the shared API handler. A failed request is logged and yields
 * null instead of an exception, and no error view is triggered.
 */
using System;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Helpers;

namespace SylaLia.V2.Services.Schedule
{
	public class ScheduleEventDataAdaptor : IScheduleEventDataAdaptor
	{
		readonly ILessonService    lessonService;
		readonly ITestService      testService;
		readonly IHomeworkService  homeworkService;
		readonly IApiHandlerService apiHandler;

		public ScheduleEventDataAdaptor(
			ILessonService    lessonService,
			ITestService      testService,
			IHomeworkService  homeworkService,
			IApiHandlerService apiHandler
		) {
			this.lessonService    = lessonService;
			this.testService      = testService;
			this.homeworkService  = homeworkService;
			this.apiHandler       = apiHandler;
		}

		public async Task<ScheduleEventData> Get(ScheduleEventType type, Guid scheduleId)
		{
			// Any type other than the three handled cases throws ArgumentOutOfRangeException; the
			// cancellation token the handler supplies is ignored by each request lambda.
			switch (type) {
				case ScheduleEventType.Lesson:
					return await TryRequestAsync(_ => lessonService.Get(scheduleId));
				case ScheduleEventType.Test:
					return await TryRequestAsync(_ => testService.Get(scheduleId));
				case ScheduleEventType.Homework:
					return await TryRequestAsync(_ => homeworkService.Get(scheduleId));
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}

		async Task<TResult> TryRequestAsync<TResult>(
			Func<System.Threading.CancellationToken, Task<DefaultResponse<TResult>>> unsafeRequest
		) where TResult : class {
			ResponseInfo<TResult> responseInfo = await apiHandler.TryRequestAsync(unsafeRequest);
			if (!responseInfo.IsSuccessful) // Note: we do not want to show WebErrorView
				RestExtensions.LogErrors(responseInfo);

			// Because TResult is constrained to class, the default returned on failure is null.
			return responseInfo.IsSuccessful ? responseInfo.Result : default(TResult);
		}
	}
}
