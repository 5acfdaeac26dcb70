/*
 * Imitates a classroom tracker connection in memory, pushing every response through the one
 * subject that Start returns. Ping answers with a pong after 200 milliseconds. The first join
 * request reports join pre-granted with three seconds to wait. Later join requests report the
 * remaining wait until that moment passes, then report join granted.
 */
using System;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using SylaLia.V2.Models.Classroom;
using SylaLia.V2.Models.Schedule;

namespace SylaLia.V2.Services.ClassroomTrackerClient
{
    public class ClassroomTrackerClientStub : IClassroomTrackerClient
    {
        Subject<TrackerResponse> subject = new Subject<TrackerResponse>();

        private DateTime? JoinAvailableTime;

        /// <summary>
        /// The schedule and token provider arguments are ignored.
        /// </summary>
        public ClassroomTrackerClientStub(IScheduleItem schedule, ITokenProvider tokenProvider)
        {

        }

        public IObservable<TrackerResponse> Start()
        {
            return subject;
        }

        /// <summary>
        /// The cancelAfter argument is not used, and the pong is emitted from a thread-pool task,
        /// not the caller's thread.
        /// </summary>
        public void Ping(TimeSpan cancelAfter)
        {
            Task.Run(async () =>
            {
                await Task.Delay(200);

                subject?.OnNext(new TrackerPongResponse());
            });
        }

        /// <summary>
        /// Send returns true at once; event types other than RequestJoin produce no response.
        /// </summary>
        public Task<bool> Send(TrackerEventType trackType, ITrackEventMetadata data = default(ITrackEventMetadata), CancellationToken ct = default(CancellationToken))
        {
            if (trackType == TrackerEventType.RequestJoin)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(100);

                    // The first join request sets the deadline three seconds ahead, and later
                    // requests compare against it; a request one second later reports about two
                    // seconds left.
                    if (JoinAvailableTime == null)
                    {
                        JoinAvailableTime = DateTime.Now.AddSeconds(3);

                        subject?.OnNext(new TrackerJoinInfoResponse
                        {
                            EventType = JoinInfoType.JoinPreGranted,
                            JoinAvailableIn = TimeSpan.FromSeconds(3),
                        });
                    }
                    else
                    {
                        if (JoinAvailableTime <= DateTime.Now)
                        {
                            subject?.OnNext(new TrackerJoinInfoResponse
                            {
                                EventType = JoinInfoType.JoinGranted,
                            });
                        }
                        else
                        {
                            subject?.OnNext(new TrackerJoinInfoResponse
                            {
                                EventType = JoinInfoType.JoinPreGranted,
                                JoinAvailableIn = JoinAvailableTime.Value - DateTime.Now,
                            });
                        }
                    }
                });
            }

            return Task.FromResult(true);
        }

        public void Dispose()
        {
            subject.Dispose();
        }
    }
}
