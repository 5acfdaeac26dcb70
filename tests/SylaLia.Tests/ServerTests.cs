/*
 * Runs the REST client over HTTP against CampusServer.Instance, in the configuration the app uses.
 * The first test signs in with an SMS code, exchanges the sign-in token for a student role token
 * and reads the schedule. The second test checks that a wrong code and an unknown number are
 * refused. The handler reads the token field through a callback, so each assignment to token
 * changes the token offered with later requests.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Campus.API.V2.RestClient;
using Campus.API.V2.RestClient.Custom;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.API.V2.RestClient.Token;
using Xunit;

namespace SylaLia.Tests
{
    /// <summary>The REST client, as the app builds it, against the server stand-in.</summary>
    public class ServerTests
    {
        /// <summary>
        /// Starts as null in each test, because xUnit builds a new instance of the class for every
        /// test.
        /// </summary>
        private TokenInfo token;
        private readonly HttpClient client;

        public ServerTests()
        {
            client = new HttpClient(new RestClientHandler(_ => Task.FromResult(token))) { BaseAddress = new Uri(CampusServer.Instance.Url) };
        }

        private T Api<T>() where T : IRestService => new BaseServiceBuilder().Get<T>(client);

        [Fact]
        public async Task LogsInBySmsCodeAndReadsTheSchedule()
        {
            var auth = Api<IAuthService>();
            var requested = await auth.RequestCode(CampusServer.Phone);
            // Reads the code the server last issued instead of receiving an SMS; its length must
            // match what RequestCode announced.
            var code = CampusServer.Instance.LastCode();
            Assert.Equal(requested.Data.CodeLength, code.Length);

            var validated = await auth.ValidateCode(CampusServer.Phone, code);
            token = TokenInfo.Create(validated.Data.Token);
            Assert.Equal(TokenType.PreAuth, token.Type);
            // A route that needs a role token is not sent with the sign-in token; one that takes no token still is.
            Assert.IsType<TokenException>((await Assert.ThrowsAnyAsync<Exception>(() => Api<IUsersService>().GetStudent())).InnerException);
            await auth.RequestCode(CampusServer.Phone);

            var roles = await Api<IUsersService>().GetUserRoles();
            // Picks the first student role. First throws if the server returns no student role.
            var student = roles.Data.Convert().First(x => x.RoleType == UserRoleType.Student);
            token = TokenInfo.Create((await auth.GetRoleToken(student.Id, student.RoleType, default)).Data.Token);
            Assert.Equal(TokenType.Role, token.Type);

            var now = DateTime.UtcNow;
            // Requests a window of seven days either side of now, with the reply flattened into a
            // single array.
            var schedule = (await Api<IScheduleService>().GetSchedule(now.AddDays(-7), now.AddDays(7), default)).Data.AsSingleArray();
            Assert.NotEmpty(schedule);
            // Each item must overlap the window: it ends no earlier than the window's start and
            // begins no later than its end.
            Assert.All(schedule, x => Assert.True(x.EndTime >= now.AddDays(-7) && x.ScheduledAt <= now.AddDays(7)));
        }

        [Fact]
        public async Task RefusesAWrongCodeAndAnUnknownNumber()
        {
            var auth = Api<IAuthService>();
            // A number the server does not know is refused when a code is requested.
            var unknown = await Assert.ThrowsAsync<RestException>(() => auth.RequestCode("380990000000"));
            Assert.Equal(ErrorCodes.UserDoesntExist, unknown.Error.Code);

            await auth.RequestCode(CampusServer.Phone);
            // Chooses a code that is sure to differ from the one just issued.
            var wrong = CampusServer.Instance.LastCode() == "0000" ? "1111" : "0000";
            var refused = await Assert.ThrowsAsync<RestException>(() => auth.ValidateCode(CampusServer.Phone, wrong));
            Assert.Equal(ErrorCodes.SmsCodeIncorrect, refused.Error.Code);
        }
    }
}
