using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using PhoneHost;
using SkiaSharp;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("SylaLia.Tests.ByNameCollectionOrderer", "SylaLia.Tests")]

namespace SylaLia.Tests
{
    /// <summary>Runs the test collections by name, so "1 Login" meets the app before anyone has signed in.</summary>
    public class ByNameCollectionOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) => collections.OrderBy(x => x.DisplayName, StringComparer.Ordinal);
    }

    /// <summary>
    /// The app as the phone host starts it, against the server stand-in, once for all tests (Forms has one platform
    /// per process); the gallery and file pickers offer a real photo and PDF. Commands go through the host's touch screen.
    /// </summary>
    public static class PhoneSession
    {
        private static readonly Lazy<Phone> phone = new Lazy<Phone>(() =>
        {
            var root = Directory.CreateTempSubdirectory("sylalia-tests-").FullName;
            var files = Directory.CreateDirectory(Path.Combine(root, "picker")).FullName;
            using (var bitmap = new SKBitmap(64, 48))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.SteelBlue);
                File.WriteAllBytes(Path.Combine(files, "a-photo.jpg"), bitmap.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray());
            }

            File.WriteAllText(Path.Combine(files, "b-notes.pdf"), "%PDF-1.4\n1 0 obj<<>>endobj\ntrailer<<>>\n%%EOF\n");
            return Phone.Start(CampusServer.Instance.Url, Path.Combine(root, "data"), files);
        });

        public static Phone Phone => phone.Value;

        /// <summary>The code frame with its empty cells, shown once the code is requested.</summary>
        public const string CodeCells = "HybridCodeFrame\\s*\\n\\s*\\d+\\.\\s+text";

        public static string Show() => Phone.Command("show");

        /// <summary>Waits until the screen shows a line matching the pattern, and returns the screen.</summary>
        public static string WaitFor(string pattern, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            for (var screen = Show(); ; screen = Show())
            {
                if (Regex.IsMatch(screen, pattern, RegexOptions.Multiline)) return screen;
                if (watch.Elapsed.TotalSeconds > seconds) throw new XunitException($"No /{pattern}/ on the screen:\n{screen}");
                Thread.Sleep(200);
            }
        }

        /// <summary>The number of the first line of the screen that matches the pattern.</summary>
        public static int Line(string pattern, int seconds = 30)
        {
            var screen = WaitFor(pattern, seconds);
            var line = screen.Split('\n').First(x => Regex.IsMatch(x, pattern, RegexOptions.Multiline) && Regex.IsMatch(x, @"^\s*\d+\."));
            return int.Parse(line.Trim().Split('.')[0]);
        }

        public static string Tap(string pattern) => Phone.Command($"tap {Line(pattern)}");

        public static string Type(string pattern, string text) => Phone.Command($"type {Line(pattern)} {text}");

        /// <summary>Types a phone number once the page's view model formats it (the page binds it shortly after appearing).</summary>
        public static void TypePhone(string number)
        {
            for (var tries = 0; ; tries++)
            {
                Type("phone \\[", number);
                if (Regex.IsMatch(Show(), "phone \\[.*\\] = \"\\+") || tries == 50) return;
                Thread.Sleep(200);
            }
        }

        public static bool OnPage(string page) => Show().StartsWith($"== {page}");

        /// <summary>Taps a line on Home until the page it opens is on top (Home's lists wait for the account to load).</summary>
        public static void OpenFromHome(string pattern, string page)
        {
            for (var tries = 0; tries < 10 && !OnPage(page); tries++)
            {
                Tap(pattern);
                for (var i = 0; i < 15 && !OnPage(page); i++) Thread.Sleep(200);
            }

            WaitFor("^== " + page);
        }

        /// <summary>Taps a list row (the view whose touch effect opens it) by a line it shows.</summary>
        public static void TapRow(string row, string pattern)
        {
            var lines = WaitFor(pattern).Split('\n');
            var at = Array.FindIndex(lines, x => Regex.IsMatch(x, pattern));
            var holder = lines.Take(at).Last(x => x.Contains("tap " + row));
            Phone.Command($"tap {holder.Trim().Split('.')[0]}");
        }

        /// <summary>What Launcher, Browser and Share print while the action runs, once it matches the pattern.</summary>
        public static string Printed(Action action, string pattern, int seconds = 10)
        {
            var old = Xamarin.Essentials.Host.EssentialsHost.Output;
            var printed = new StringWriter();
            Xamarin.Essentials.Host.EssentialsHost.Output = TextWriter.Synchronized(printed);
            try
            {
                action();
                for (var watch = Stopwatch.StartNew(); !Regex.IsMatch(printed.ToString(), pattern); Thread.Sleep(100))
                {
                    if (watch.Elapsed.TotalSeconds > seconds) throw new XunitException($"Nothing printed like /{pattern}/:\n{printed}");
                }

                return printed.ToString();
            }
            finally
            {
                Xamarin.Essentials.Host.EssentialsHost.Output = old;
            }
        }

        /// <summary>Waits until the condition, checked on the main thread, holds.</summary>
        public static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !Phone.Do(condition); i++) Thread.Sleep(100);
            Assert.True(Phone.Do(condition));
        }

        /// <summary>An interface answered by a function of the called method and its arguments.</summary>
        public class Fake<T> : System.Reflection.DispatchProxy where T : class
        {
            private Func<System.Reflection.MethodInfo, object[], object> answer;

            public static T Of(Func<System.Reflection.MethodInfo, object[], object> answer)
            {
                var fake = Create<T, Fake<T>>();
                ((Fake<T>)(object)fake).answer = answer;
                return fake;
            }

            public static object Default(System.Reflection.MethodInfo method) =>
                method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;

            protected override object Invoke(System.Reflection.MethodInfo targetMethod, object[] args) => answer(targetMethod, args);
        }

        /// <summary>Signs in with the phone (the seeded student's) and the code the server sent, unless already in.</summary>
        public static void SignIn(string phone = CampusServer.Phone)
        {
            if (!OnPage("AuthorizationPage")) return;
            TypePhone(phone);
            Tap("button \"Get code\"$");
            WaitFor(CodeCells);
            Type("HybridCodeFrame", CampusServer.Instance.LastCode(phone));
            WaitFor("^== HomePage");
        }

        /// <summary>Signs in and goes back until Home is on top.</summary>
        public static void Home()
        {
            SignIn();
            for (var i = 0; i < 10 && !OnPage("HomePage"); i++)
            {
                Phone.Command("back");
                Thread.Sleep(300);
            }

            WaitFor("^== HomePage");
        }
    }
}
