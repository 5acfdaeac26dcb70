/*
 * Drives the app through its settings screens and checks what the screen shows, what the server
 * stores, and what the preferences and secure storage hold afterwards. Each test reaches its page
 * from Home through the helpers at the top. It acts by tapping and typing into controls matched by
 * regular expressions against the screen's text dump, and it steps out with "back" commands.
 * Profile edits are put back to the seeded values within the same test. Server-side results are
 * polled through the app's own resolved REST services, because a save reaches the server some time
 * after the tap. The logout test leaves the session signed out.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Campus.API.V2.RestClient.DTOs;
using Campus.API.V2.RestClient.Services;
using Campus.Common.SharedHelpers.Resources;
using SkiaSharp;
using SylaLia.V2;
using SylaLia.V2.Services;
using SylaLia.V2.Services.DialogService;
using SylaLia.V2.Services.PlatformServices;
using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Profile;
using SylaLia.V2.Views;
using Xamarin.Essentials;
using Xamarin.Essentials.Host;
using Xunit;
using static SylaLia.Tests.PhoneSession;

namespace SylaLia.Tests
{
    /// <summary>
    /// Profile, settings, privacy, data and storage, logout. The class runs last ("Z Logout"): its logout
    /// leaves the phone stage, and Home() signs in again for the next test.
    /// </summary>
    [Collection("Z Logout")]
    public class JobsProfileTests
    {
        /// <summary>Home's header menu, then Settings.</summary>
        private static void OpenSettings()
        {
            Home();
            // The trailing $ anchors the pattern to the end of a dump line, so the menu icon
            // matches only as the whole end of its row.
            Tap("tap TouchableIconControlLight Menu$");
            Tap("text \"Settings\"$");
            // Waiting for the page header before returning lets callers tap the page's own
            // controls at once.
            WaitFor("^== SettingsPage");
        }

        private static void OpenEditProfile()
        {
            OpenSettings();
            // The arrow beside the user's header on Settings opens the profile editor; the first
            // test taps the same pattern again to reopen it.
            Tap("tap TouchableIconControl RightArrowCircuit$");
            WaitFor("^== EditProfilePage");
            // Waiting also for the first-name entry means the form's fields are on screen before
            // callers type into them.
            WaitFor("entry \\[First name\\]");
        }

        /// <summary>The numbers of the screen's lines that match the pattern.</summary>
        private static int[] Lines(string screen, string pattern) =>
            screen.Split('\n').Where(x => Regex.IsMatch(x, pattern) && Regex.IsMatch(x, @"^\s*\d+\."))
                  .Select(x => int.Parse(x.Trim().Split('.')[0])).ToArray();

        /// <summary>Save, confirmed on the overlay.</summary>
        private static void SaveAndConfirm()
        {
            // Save only asks; nothing is sent until Confirm is tapped on the overlay that WaitFor
            // has seen.
            Tap("button \"Save\"$");
            WaitFor("text \"Save all changes\\?\"");
            Tap("button \"Confirm\"");
        }

        /// <summary>The app's own REST client, with the token the app holds: what the server has stored.</summary>
        private static T Server<T>() where T : class => Phone.Do(() => CompositionRoot.Resolve<T>());

        /// <summary>The user as the server has stored it, once it meets the condition (or after 10 s).</summary>
        private static async Task<User> StoredUser(Func<User, bool> until)
        {
            // Polls at most 101 times, 100 ms apart, for about 10 s. It returns as soon as the
            // condition holds; on the read with i == 100 it returns the user anyway, so the
            // caller's assertion fails on the stale value.
            for (var i = 0; ; i++)
            {
                // Each pass asks the server afresh, so the result is what was actually stored.
                var user = (await Server<IUsersService>().GetUser()).Data;
                if (until(user) || i == 100) return user;
                await Task.Delay(100);
            }
        }

        [Fact]
        public async Task EditProfileRefusesAnEmptyNameSavesTheNewOneAndTheSettingsHeaderFollows()
        {
            OpenEditProfile();
            // Waiting for the last-name entry with its seeded value makes sure the form is filled
            // before the phone number and the Save state are read from the same screen.
            var screen = WaitFor("entry \\[Last name\\] = \"Kovalenko\"");
            Assert.Matches("text \"\\+380 \\(50\\) 123-45-67\"", screen);
            // With no edits Save starts disabled. It is checked again after each successful save,
            // which shows the form took the stored values as its new baseline.
            Assert.Matches("button \"Save\" \\(disabled\\)", screen);

            // An empty first name can still be saved; the refusal comes only after Confirm, as an
            // alert.
            Type("entry \\[First name\\]", "");
            SaveAndConfirm();
            WaitFor("alert First and/or last name can not be empty");
            Tap("button \"Ok\"");
            // The refused save must leave the server untouched, so the name is read once, without
            // polling, and must still be the seeded one.
            Assert.Equal("Olena", (await Server<IUsersService>().GetUser()).Data.FirstName);

            Type("entry \\[First name\\]", "Olenka");
            SaveAndConfirm();
            // If the server never holds the new name, StoredUser returns the old user after about
            // 10 s and this assertion fails.
            Assert.Equal("Olenka", (await StoredUser(x => x.FirstName == "Olenka")).FirstName);
            WaitFor("button \"Save\" \\(disabled\\)");
            Phone.Command("back");
            WaitFor("^== SettingsPage");
            // Back on Settings, the header's full name must show the new first name.
            WaitFor("text \"Olenka Kovalenko\"");

            // The seeded name back, the same way.
            Tap("tap TouchableIconControl RightArrowCircuit$");
            // The reopened editor must be filled from the saved profile.
            WaitFor("entry \\[First name\\] = \"Olenka\"");
            Type("entry \\[First name\\]", "Olena");
            SaveAndConfirm();
            // Restoring the seeded name matters because the logout test expects the seeded full
            // name on Settings.
            await StoredUser(x => x.FirstName == "Olena");
            WaitFor("button \"Save\" \\(disabled\\)");
            Phone.Command("back");
            WaitFor("text \"Olena Kovalenko\"");
            Phone.Command("back");
        }

        [Fact]
        public async Task APictureFromTheGalleryIsCroppedUploadedAndSetAsTheAvatar()
        {
            OpenEditProfile();
            // Tapping the avatar frame opens the action sheet for changing the picture.
            Tap("tap Frame$");
            WaitFor("action sheet Change user picture");
            Tap("button \"Pick from gallery\"");
            // Picking a picture makes the form changed, so Save is enabled; the anchored pattern
            // does not match the "(disabled)" row.
            WaitFor("button \"Save\"$");
            SaveAndConfirm();

            // The gallery's 64x48 photo, cropped to its middle square.
            var avatar = (await StoredUser(x => x.Avatar != null)).Avatar;
            Assert.NotNull(avatar);
            WaitFor("button \"Save\" \\(disabled\\)");
            // The stored file is downloaded through the app's file service, so the crop is checked
            // on the server's copy.
            using var file = await Server<IFileService>().Get(avatar.Id, default);
            using var bitmap = SKBitmap.Decode(await file.Content.ReadAsByteArrayAsync());
            // The square keeps the shorter side: min(64, 48) = 48 on both sides.
            Assert.Equal((48, 48), (bitmap.Width, bitmap.Height));
            // The profile view model must now point at the same uploaded file.
            Assert.Equal(avatar.Id, Phone.Do(() => CompositionRoot.Resolve<ProfileVm>().Avatar?.Id));
            Phone.Command("back");
            Phone.Command("back");
        }

        [Fact]
        public void PrivacyAndSecurityOpenTheLegalPages()
        {
            OpenSettings();
            Tap("text \"Privacy and security\"");
            WaitFor("^== PrivacyAndSecurityPage");
            var screen = WaitFor("text \"Terms of use\"");
            // The rows carrying the arrow are found by their numbers, in screen order; the two
            // launcher patterns below tell which page each one opens.
            var links = Lines(screen, "tap TouchableIconControl RightArrowCircuit$");
            // The tap is handed to Printed together with the launcher line that the first link
            // must produce.
            Printed(() => Phone.Command($"tap {links[0]}"), "\\[launcher\\] open https://school-site.example/pp");
            // A second link opens only after the first one's navigation (250 ms, then a 1 s hold).
            Thread.Sleep(1300);
            Printed(() => Phone.Command($"tap {links[1]}"), "\\[launcher\\] open https://school-site.example/terms");
            // Two backs: from the legal page to Settings, then on to Home.
            Phone.Command("back");
            Phone.Command("back");
        }

        [Fact]
        public void DataAndStorageKeepTheLogsSwitchShareTheLogsAndClearTheCache()
        {
            OpenSettings();
            Tap("text \"Data and storage\"");
            WaitFor("^== DataAndStoragePage");
            // The switch state is read from the stored preference, so the test works whichever
            // state an earlier run left.
            var logs = Preferences.Get("LogsEnabled", false);
            Tap($"switch {(logs ? "on" : "off")}");
            WaitFor($"switch {(logs ? "off" : "on")}");
            // The default passed here is the old value, so a missing key cannot pass the check;
            // the preference itself must hold the flipped value.
            Assert.Equal(!logs, Preferences.Get("LogsEnabled", logs));

            // Sharing must produce a zip that is not empty; [1-9]\d* in the pattern rules out a
            // size of 0 bytes.
            Printed(() => Tap("text \"Share logs\""), "\\[share\\] file .*\\.logs\\.zip \\([1-9]\\d* bytes\\)");

            Tap("text \"Clear cache\"");
            WaitFor("text \"App cache will be cleared. Continue\\?\"");
            Tap("button \"Confirm\"");
            // Every clearable resource is wiped (the schedule, teachers and subjects at least), then synced again.
            var dropped = int.Parse(Regex.Match(WaitFor("alert Clear cache Every item was successfully dropped!: \\d+"), ": (\\d+)").Groups[1].Value);
            Assert.True(dropped > 0);
            Tap("button \"Ok\"");

            // Then the language, as the locale service offers it; cancelled, the language stays.
            var screen = WaitFor("action sheet Choose localization:");
            // The three entries must sit on consecutive dump lines in this order, which is also
            // the order of AvailableCultures checked in the last test.
            Assert.Matches("button \"English\"\\s*\\n.*button \"العربية \\(الإمارات العربية المتحدة\\)\"\\s*\\n.*button \"русский \\(Россия\\)\"", screen);
            Tap("button \"Cancel\"");
            Phone.Command("back");
            WaitFor("^== SettingsPage");
            // After Cancel, the language row on Settings still reads English.
            WaitFor("text \"English\"");
            Phone.Command("back");
        }

        [Fact]
        public void TheLogsSwitchStopsAndStartsTheLog()
        {
            OpenSettings();
            Tap("text \"Data and storage\"");
            // Whatever state it starts in, the switch is first brought to off; Multiline lets $
            // match at each line end of the dump.
            if (Regex.IsMatch(WaitFor("switch (on|off)$"), "switch on$", RegexOptions.Multiline)) Tap("switch on$");
            WaitFor("switch off$");
            // A fresh Guid in each message keeps a line from an earlier run from passing or
            // failing the checks.
            var off = $"Written with the logs off {Guid.NewGuid()}";
            // This line, written through the static Serilog logger while logging is off, must
            // never reach the log files.
            Serilog.Log.Information(off);
            Tap("switch off$");
            WaitFor("switch on$");
            var on = $"Written with the logs on {Guid.NewGuid()}";
            Serilog.Log.Information(on);
            // The log is written in order: once the second line is in, the first one would be before it.
            string Log() => string.Concat(Directory.GetFiles(Constants.Paths.LogsFolder, "*.log").Select(File.ReadAllText));
            Until(() => Log().Contains(on));
            Assert.DoesNotContain(off, Log());
            Phone.Command("back");
            Phone.Command("back");
        }

        [Fact]
        public async Task LogoutAfterConfirmationDropsTheTokenWipesTheUserAndReturnsToThePhoneStage()
        {
            OpenSettings();
            // The name and language rows are then read from the same screen that showed the school
            // name.
            var screen = WaitFor("text \"Lyceum No. 1\"");
            Assert.Matches("text \"Olena Kovalenko\"", screen);
            // The Language title and its value sit on consecutive lines.
            Assert.Matches("text \"Language\"\\s*\\n.*text \"English\"", screen);

            Tap("text \"Logout\"");
            // The prompt is the app's localized resource, escaped so its characters are matched
            // literally.
            WaitFor($"text \"{Regex.Escape(Localize.WantToLogout)}\"");
            Tap("button \"Confirm\"");
            screen = WaitFor("^== AuthorizationPage");
            // After logout the app is back on the phone stage with an empty number entry.
            Assert.Matches("phone \\[PhoneNumber\\] = \"\"", screen);
            // The token must already be gone from secure storage by the time the authorization
            // page shows.
            Assert.Null(await SecureStorage.GetAsync("AuthorizationToken"));
            // The stored user is polled for up to 5 s (50 × 100 ms) before both keys are checked.
            for (var i = 0; i < 50 && Preferences.Get("CurrentUser", null) != null; i++) Thread.Sleep(100);
            Assert.Null(Preferences.Get("CurrentUser", null));
            Assert.Null(Preferences.Get("CurrentRole", null));
        }

        [Fact]
        public void BirthDatesAreDaysBetween1920AndYesterdayAndChangesAreSeenByDay()
        {
            Home();
            // A freshly resolved edit-profile view model starts from the signed-in user, so it has
            // no changes.
            var vm = Phone.Do(() => CompositionRoot.Resolve<EditProfileVm>());
            Assert.False(vm.HasChanges);
            // The seeded student's birth day, at another hour: the day at midnight UTC, no change.
            var day = vm.BirthDate.Value;
            Phone.Do(() => vm.BirthDateStr = $"{day:yyyy-MM-dd}T18:30:00");
            // Compared as a DateTimeOffset with zero offset, so only midnight UTC of that day
            // passes.
            Assert.Equal(new DateTimeOffset(day.Year, day.Month, day.Day, 0, 0, 0, TimeSpan.Zero), vm.BirthDate);
            Assert.True(vm.BirthDateIsCorrect);
            Assert.False(vm.HasChanges);

            // Both bounds are outside: 1 January 1920 and tomorrow are refused, as is what does not parse.
            foreach (var refused in new[] { "1920-01-01T00:00:00", DateTimeOffset.Now.AddDays(1).ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture), "12.04.2011" })
            {
                Phone.Do(() => vm.BirthDateStr = refused);
                // The input is passed as the assertion's message, so a failure names the string
                // that was wrongly accepted.
                Assert.False(vm.BirthDateIsCorrect, refused);
            }

            // A refused string leaves no birth date at all; the previous one is not kept.
            Assert.Null(vm.BirthDate);
            // The day after the lower bound is the earliest accepted date.
            Phone.Do(() => vm.BirthDateStr = "1920-01-02T00:00:00");
            Assert.True(vm.BirthDateIsCorrect);

            // An empty field removes the birth date, and is allowed.
            Phone.Do(() => vm.BirthDateStr = " ");
            Assert.Null(vm.BirthDate);
            Assert.True(vm.BirthDateIsCorrect);
            // Clearing a date that was set counts as a change.
            Assert.True(vm.HasChanges);

            Phone.Do(() => vm.BirthDateStr = $"{day:yyyy-MM-dd}T00:00:00");
            // Setting the original day back removes the change again.
            Assert.False(vm.HasChanges);
            // Flipping the gender either way shows that changes other than the date also count.
            Phone.Do(() => vm.CurrentGender = vm.CurrentGender == Gender.Female ? Gender.Male : Gender.Female);
            Assert.True(vm.HasChanges);
        }

        [Fact]
        public void TheLanguageIsOneOfTheAppsCulturesByNameOrLanguageElseEnglish()
        {
            Home();
            // A new LocaleService built from the app's resolved services lets the test switch
            // locales without the settings UI.
            var locale = Phone.Do(() => new LocaleService(CompositionRoot.Resolve<IPlatformLocaleService>(), CompositionRoot.Resolve<IPreferencesService>(),
                                                          CompositionRoot.Resolve<ISystemNavigationService>(), CompositionRoot.Resolve<IDialogService>()));
            var preferences = CompositionRoot.Resolve<IPreferencesService>();
            // The app offers exactly these three cultures, in this order.
            Assert.Equal(new[] { "en", "ar-AE", "ru-RU" }, locale.AvailableCultures.Select(x => x.Name));
            try
            {
                // ru-BY is not offered, but its language is, so it maps to ru-RU, which is also
                // written to the preferences; true means the locale changed.
                Assert.True(locale.SetLocale("ru-BY"));
                Assert.Equal(("ru-RU", "ru-RU"), (locale.AppCulture.Name, preferences.AppCultureName));
                // Setting the culture already in use returns false.
                Assert.False(locale.SetLocale("ru-RU"));
                Assert.True(locale.SetLocale("ar-AE"));
                // The Arabic culture turns the layout right to left.
                Assert.True(LayoutEx.IsRightToLeft);
            }
            finally
            {
                // An unknown language falls back to English, as the app runs.
                Assert.True(locale.SetLocale("uk-UA"));
                // Being in finally, English is restored even when an assertion above fails, so
                // later tests see the app in English and left to right.
                Assert.Equal(("en", "en"), (locale.AppCulture.Name, preferences.AppCultureName));
                Assert.False(LayoutEx.IsRightToLeft);
            }
        }
    }
}
