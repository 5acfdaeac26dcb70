/*
 * Drives the signed-out part of the app through the shared phone session. Most tests first sign
 * out through the token provider's unauthorized handling, then tap and type on the authorization
 * screen and check what it shows or what the host prints. One test starts two separate host
 * processes on the same data folder, so a session left by the first can be seen by the second;
 * HostProcess drives each one over stdin and reads its screens from stdout. Other tests call the
 * view model and the legal-link helper directly, swapping the Essentials host output to capture
 * the links it opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.Token;
using SylaLia.V2;
using SylaLia.V2.Common;
using SylaLia.V2.Services;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using Xamarin.Essentials.Host;
using Xunit;
using Xunit.Sdk;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>The rest of login: resend, legal links, log sharing, a returning user, a 401.</summary>
    [Collection("2 Jobs login")]
    public class JobsLoginTests
    {
        /// <summary>Signs out from Home, as a 401 or a logout does, and waits for the phone stage.</summary>
        private static void SignOut()
        {
            Home();
            // ProcessUnauthorized is the path a 401 takes, so the tests go through the app's own
            // sign-out.
            CompositionRoot.Resolve<ITokenProvider>().ProcessUnauthorized();
            WaitFor("^== AuthorizationPage");
        }

        [Fact]
        public void AfterTheCountdownTheCodeIsRequestedAgainAndSignsIn()
        {
            SignOut();
            TypePhone(CampusServer.Phone);
            Tap("button \"Get code\"$");
            // The countdown shows once a code has been requested, and the resend link stays hidden
            // while it runs.
            WaitFor("text \"\\d+ sec\\.\"");
            Assert.DoesNotMatch("Resend code", Show());
            // Resend code appears once the countdown is over, and tapping it goes back to the
            // phone stage instead of sending a code.
            Tap("text \"Resend code\"");
            // Back at the phone stage: no countdown, no resend link until the next code is requested.
            Assert.DoesNotMatch("sec\\.\"|Resend code", WaitFor("^== AuthorizationPage"));
            Tap("button \"Get code\"$");
            WaitFor("text \"\\d+ sec\\.\"");
            // LastCode is the most recent code the test server issued, so it is the one for the
            // second request, not the first.
            Type("HybridCodeFrame", CampusServer.Instance.LastCode());
            WaitFor("^== HomePage");
        }

        [Fact]
        public void TheLegalLinksOpenTheSchoolSite()
        {
            SignOut();
            // Printed runs the tap and waits for the host to print the open line, so the check is
            // on the link handed out, not on a screen.
            Printed(() => Tap("text \"Terms of use\""), "open https://school-site\\.example/terms");
            // A link opens at most once a second: the next tap waits for the first to finish.
            Thread.Sleep(1500);
            Printed(() => Tap("text \"Privacy policy\""), "open https://school-site\\.example/pp");
            Home();
        }

        [Fact]
        public void ATripleTapOnCampusSharesTheZippedLogs()
        {
            SignOut();
            var printed = Printed(() =>
            {
                // Three taps in a row are the gesture that shares the logs.
                for (var i = 0; i < 3; i++) Tap("text \"Campus\"");
            }, @"\[share\] file .*\.zip");
            // Group 1 is the path before " (", e.g. "[share] file /tmp/a.zip (" gives
            // "/tmp/a.zip".
            var zip = Regex.Match(printed, @"\[share\] file (.*\.zip) \(").Groups[1].Value;
            using (var archive = ZipFile.OpenRead(zip))
            {
                // A non-empty .log entry shows the archive really holds logs.
                Assert.Contains(archive.Entries, x => x.Name.EndsWith(".log") && x.Length > 0);
            }

            Home();
        }

        [Fact]
        public void AReturningUserStartsOnHome()
        {
            // A new temp folder, so the second host sees only what the first one wrote there.
            var data = Directory.CreateTempSubdirectory("sylalia-returning-").FullName;
            using (var first = new HostProcess(data))
            {
                // The phone field takes a number once its view model is bound (the country flag shows).
                first.Screen("tap country");
                // Line finds the number of the matching line on the current screen, and host
                // commands address elements by that number.
                first.Command($"type {first.Line("phone \\[")} {CampusServer.Phone}");
                first.Command($"tap {first.Line("button \"Get code\"$")}");
                first.Screen(CodeCells);
                first.Command($"type {first.Line("HybridCodeFrame")} {CampusServer.Instance.LastCode()}");
                // Seeing the user's name means sign-in finished; disposing then quits this host
                // and waits for it to exit before the second one starts.
                first.Line("text \"Olena Kovalenko\"");
            }

            using (var second = new HostProcess(data))
            {
                // The second host's very first screen must already be Home, with no authorization
                // step.
                Assert.StartsWith("== HomePage", second.FirstScreen);
                second.Line("text \"Olena Kovalenko\"");
            }
        }

        [Fact]
        public void ATokenTheServerRefusesSendsTheUserBackToThePhoneStage()
        {
            Home();
            var tokens = CompositionRoot.Resolve<ITokenProvider>();
            var token = tokens.AuthorizationToken;
            // The same claims with another signature: the server answers 401 to the next poll.
            tokens.AuthorizationToken = new TokenInfo(token.Token[..^4] + (token.Token.EndsWith("AAAA") ? "BBBB" : "AAAA"), token.Type, token.Expiration);
            // Up to 60 s, because the 401 only comes back with the next poll.
            var screen = WaitFor("^== AuthorizationPage", 60);
            Assert.Contains("button \"Get code\" (disabled)", screen);
            Assert.Null(tokens.AuthorizationToken);
            Assert.Null(CompositionRoot.Resolve<IAccountService>().CurrentRole);
            Home();
        }

        [Fact]
        public async Task ALegalLinkTappedWhileAnotherOpensIsIgnored()
        {
            var printed = new StringWriter();
            var old = EssentialsHost.Output;
            // Synchronized wraps the writer so concurrent writes can't interleave.
            EssentialsHost.Output = TextWriter.Synchronized(printed);
            try
            {
                // On Android, "privacy" is the site's "pp" page, opened under the loading dialog.
                var first = LegalHelper.GoToLegal("privacy");
                await LegalHelper.GoToLegal("terms");
                // Terms has returned, yet the dialog still shows, so privacy is still opening.
                Assert.True(CompositionRoot.Resolve<ILoadingDialog>().IsShowing);
                await first;
                Assert.False(CompositionRoot.Resolve<ILoadingDialog>().IsShowing);
                // An empty page name opens the site's root, the second expected link.
                await LegalHelper.GoToLegal("");
            }
            finally
            {
                EssentialsHost.Output = old;
            }

            // Only two opens: the terms request made while privacy was opening printed nothing.
            Assert.Equal(new[] { "https://school-site.example/pp", "https://school-site.example/" },
                Regex.Matches(printed.ToString(), @"open (\S+)").Select(x => x.Groups[1].Value));
        }

        [Fact]
        public void WithNoCodeLengthFromTheServerACodeOfFourOrMoreCanBeVerified()
        {
            using var vm = CompositionRoot.Resolve<AuthorizationVm>();
            foreach (var (code, canVerify) in new[] { ("123", false), ("1234", true), ("12345678", true), ("", false) })
            {
                vm.UserCode = code;
                // CanVerifyCode does not change at once, so it is polled up to 25 times at 100 ms,
                // 2.5 s for each case.
                for (var i = 0; i < 25 && vm.CanVerifyCode != canVerify; i++) Thread.Sleep(100);
                Assert.True(vm.CanVerifyCode == canVerify, $"\"{code}\": CanVerifyCode is {vm.CanVerifyCode}");
            }
        }

        /// <summary>The built phone host as a child process on a data folder: its stdin takes commands, its stdout shows screens.</summary>
        private sealed class HostProcess : IDisposable
        {
            private readonly Process process;
            private readonly StringBuilder output = new StringBuilder();

            public HostProcess(string data)
            {
                var host = typeof(PhoneHost.Phone).Assembly.Location;
                // Redirecting stdin and stdout requires UseShellExecute to be off.
                var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
                foreach (var arg in new[] { host, "--api", CampusServer.Instance.Url, "--data", data }) info.ArgumentList.Add(arg);
                process = Process.Start(info);
                // Lines arrive on another thread; the lock keeps them apart from Screen's
                // read-and-clear.
                process.OutputDataReceived += (_, e) =>
                {
                    lock (output) output.AppendLine(e.Data);
                };
                process.BeginOutputReadLine();
                // Waits up to 60 s for any line starting "== ", a screen header, because the host
                // can be slow to start.
                FirstScreen = Screen("^== ", 60);
            }

            public string FirstScreen { get; }

            public void Command(string line) => process.StandardInput.WriteLine(line);

            /// <summary>The last screen shown, once a "show" brings one where the pattern matches.</summary>
            public string Screen(string pattern, int seconds = 30)
            {
                for (var watch = Stopwatch.StartNew(); ; Thread.Sleep(300))
                {
                    string text;
                    lock (output)
                    {
                        // Reading and clearing under one lock means each pass sees only the output
                        // since the last one.
                        text = output.ToString();
                        output.Clear();
                    }

                    // The last "== " header starts the newest screen, and anything before it
                    // belongs to older screens.
                    var start = text.LastIndexOf("== ", StringComparison.Ordinal);
                    var screen = start < 0 ? "" : text[start..];
                    if (Regex.IsMatch(screen, pattern, RegexOptions.Multiline)) return screen;
                    if (watch.Elapsed.TotalSeconds > seconds) throw new XunitException($"No /{pattern}/ on the host's screen:\n{text}");
                    // Asks for the screen again; the reply is read on the next pass, after the 300
                    // ms sleep.
                    Command("show");
                }
            }

            /// <summary>The number of the first line that matches the pattern, on a screen where it shows.</summary>
            public int Line(string pattern) =>
                int.Parse(Screen(pattern).Split('\n').First(x => Regex.IsMatch(x, pattern) && Regex.IsMatch(x, "^\\s*\\d+\\.")).Trim().Split('.')[0]);

            public void Dispose()
            {
                Command("quit");
                // Gives the host 10 s to exit on quit, then kills the whole process tree.
                if (!process.WaitForExit(10000)) process.Kill(true);
                process.Dispose();
            }
        }
    }
}
