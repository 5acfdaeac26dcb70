/*
 * Checks the REST client's wire conventions without any network traffic. It covers dates sent as
 * Unix milliseconds, schedule types written as numbers, error envelopes turned into RestException,
 * query strings built from arguments, and token type and state read from JWT claims. ReplyHandler
 * fakes each exchange with one fixed status and JSON body and records the request. Client builds a
 * service over an HttpClient that uses this handler, so a test can check both the parsed reply and
 * the URI that was sent.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.DTOs.Schedule;
using Campus.API.V2.RestClient.Services;
using Campus.API.V2.RestClient.Token;
using Xunit;

namespace SylaLia.Tests
{
    public class RestConventionsTests
    {
        /// <summary>Answers every request with one status and body, and keeps the request.</summary>
        private class ReplyHandler : HttpMessageHandler
        {
            private readonly HttpStatusCode status;
            private readonly string body;
            /// <summary>
            /// Holds the most recent request and is overwritten on each send, so a test reads it
            /// only after awaiting the call.
            /// </summary>
            public HttpRequestMessage Request;

            public ReplyHandler(HttpStatusCode status, string body) => (this.status, this.body) = (status, body);

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                Request = request;
                // Every status, including an error status, gets the same body labelled as UTF-8
                // JSON, so a failed call still hands the client an envelope to parse.
                return Task.FromResult(new HttpResponseMessage(status) { RequestMessage = request, Content = new StringContent(body, Encoding.UTF8, "application/json") });
            }
        }

        /// <summary>
        /// The base address lets relative routes resolve to absolute URIs; the handler answers
        /// without connecting to it.
        /// </summary>
        private static T Client<T>(ReplyHandler handler) where T : IRestService
            => new BaseServiceBuilder().Get<T>(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1:5080") });

        [Fact]
        public void LessonReadsUnixMsDatesAndItsSubtype()
        {
            // startTime is milliseconds since the Unix epoch, and duration is a time-span string
            // of one and a half hours.
            var lesson = JsonSerializer.Deserialize<LessonData>(
                "{\"id\":\"6f9619ff-8b86-d011-b42d-00cf4fc964ff\",\"type\":2,\"startTime\":1700000000000,\"duration\":\"01:30:00\"}",
                BaseServiceBuilder.JsonOptions);

            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(1700000000000), lesson.StartTime);
            // The end time is derived as the start time plus the 01:30:00 duration, which is 90
            // minutes later.
            Assert.Equal(lesson.StartTime.AddMinutes(90), lesson.EndTime);
            // Type 2 counts as a lesson in the common type, casts to LessonType.Offline, and
            // refuses a cast to TestType, so the stored subtype decides which cast succeeds.
            Assert.True(lesson.Type.Is(CommonScheduleType.Lesson));
            Assert.Equal(LessonType.Offline, (LessonType)lesson.Type);
            Assert.Throws<InvalidCastException>(() => (TestType)lesson.Type);
            // Serializing again writes the type back as the bare number 2.
            Assert.Contains("\"type\":2", JsonSerializer.Serialize(lesson, BaseServiceBuilder.JsonOptions));
        }

        [Fact]
        public async Task ErrorEnvelopeBecomesRestExceptionWithItsCode()
        {
            // A 400 reply whose envelope has ok set to false and an error object holding a message
            // and a numeric code.
            var handler = new ReplyHandler(HttpStatusCode.BadRequest, "{\"ok\":false,\"error\":{\"message\":\"wrong\",\"code\":-1104}}");

            // The handler ignores the request, so the phone number and code passed here play no
            // part in the outcome.
            var error = await Assert.ThrowsAsync<RestException>(() => Client<IAuthService>(handler).ValidateCode("380501234567", "1111"));

            Assert.Equal(ErrorCodes.SmsCodeIncorrect, error.Error.Code);
            Assert.Equal("wrong", error.Error.Message);
        }

        [Fact]
        public async Task QueryCarriesUnixMsDatesAndNumericFormattedEnums()
        {
            // This is the smallest success envelope that still gives the reply a token to read.
            var handler = new ReplyHandler(HttpStatusCode.OK, "{\"ok\":true,\"data\":{\"token\":\"t\"}}");
            var roleId = Guid.NewGuid();

            var reply = await Client<IAuthService>(handler).GetRoleToken(roleId, UserRoleType.Student, default);
            Assert.Equal("t", reply.Data.Token);
            Assert.Contains($"roleId={roleId}", handler.Request.RequestUri.Query);
            // The role goes into the query as its integer value, not as the enum name.
            Assert.Contains($"role={(int)UserRoleType.Student}", handler.Request.RequestUri.Query);

            // A fresh handler makes Request reflect only the schedule call.
            handler = new ReplyHandler(HttpStatusCode.OK, "{\"ok\":true,\"data\":{}}");
            var start = new DateTimeOffset(2026, 12, 14, 0, 0, 0, TimeSpan.Zero);
            await Client<IScheduleService>(handler).GetSchedule(start.UtcDateTime, start.AddDays(1).UtcDateTime, default);
            // Only the start bound is checked, and its value is the instant's Unix milliseconds.
            Assert.Contains($"startLong={start.ToUnixTimeMilliseconds()}", handler.Request.RequestUri.Query);
        }

        [Fact]
        public void TokenTypeAndStateFollowTheJwtClaims()
        {
            // Builds an unsigned JWT from a fixed header, a base64url payload and an empty
            // signature segment. The payload is made base64url by trimming the padding and mapping
            // + to - and / to _.
            static string Jwt(string type, long exp) =>
                "eyJhbGciOiJub25lIn0." + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"tokenType\":\"{type}\",\"exp\":{exp}}}")).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".";
            // Seconds, because the exp claim is compared in seconds.
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            // Thirty days of remaining life reads as Valid.
            var role = TokenInfo.Create(Jwt("role", now + 30 * 86400));
            Assert.Equal(TokenType.Role, role.Type);
            Assert.Equal(TokenState.Valid, role.State());
            // IsOfType is true when the token's type is among the flags in the mask, so PreAuth
            // alone fails for a role token.
            Assert.True(role.IsOfType(TokenType.PreAuth | TokenType.Role));
            Assert.False(role.IsOfType(TokenType.PreAuth));
            // One hour left counts as ReachingExpiration.
            Assert.Equal(TokenState.ReachingExpiration, TokenInfo.Create(Jwt("pre-auth", now + 3600)).State());
            // Ten seconds past exp is Expired.
            Assert.Equal(TokenState.Expired, TokenInfo.Create(Jwt("role", now - 10)).State());
            // An unrecognised tokenType makes Create return null instead of throwing.
            Assert.Null(TokenInfo.Create(Jwt("admin", now + 3600)));
        }
    }
}
