/*
 * Runs the app's sign-in from its authorization page: the shared phone helpers type a number, tap
 * Get code and read the screen, first with a number the server refuses, then with the seeded
 * student's phone, whose SMS code is checked against the cells shown, typed wrong once and then
 * right until Home lists events.
 */
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>Login by phone and SMS code, from the app's first page.</summary>
    [Collection("1 Login")]
    public class LoginTests
    {
        [Fact]
        public void UnknownNumberIsRefusedThenTheSmsCodeSignsIn()
        {
            WaitFor("^== AuthorizationPage");
            TypePhone("380990000000");
            Tap("button \"Get code\"$");
            WaitFor("alert Number not found");
            Tap("button \"Ok\"");

            TypePhone(CampusServer.Phone);
            Tap("button \"Get code\"$");
            // One cell a character (the countdown under them is no cell).
            var cells = WaitFor(CodeCells);
            Assert.Equal(CampusServer.Instance.LastCode().Length, System.Text.RegularExpressions.Regex.Matches(cells, @"^\s*\d+\.\s{3}text ""[^""]""$", System.Text.RegularExpressions.RegexOptions.Multiline).Count);

            var code = CampusServer.Instance.LastCode();
            // A wrong code that surely differs from the server's: "1111" when the real code is
            // "0000", otherwise "0000".
            Type("HybridCodeFrame", code == "0000" ? "1111" : "0000");
            WaitFor("alert .*incorrect");
            Tap("button \"Ok\"");
            Type("HybridCodeFrame", code);
            WaitFor("^== HomePage");
            WaitFor("EventsItemView");
        }
    }
}
