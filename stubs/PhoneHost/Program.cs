// Stand-in for the phone: the console start of SylaLia V2. Options: --api URL (the Campus API server),
// --data DIR (preferences, databases, files; a fresh temporary folder by default), --files DIR (what the
// pickers and gallery offer). Reads commands as its touch screen: show, tap N, type N [TEXT], swipe N [up|down|left|right], back, push JSON, quit.
using System;
using System.IO;
using PhoneHost;

string Option(string name, string fallback)
{
    var i = Array.IndexOf(args, name);
    return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
}

var data = Option("--data", Path.Combine(Path.GetTempPath(), "sylalia-phone-" + Guid.NewGuid().ToString("N")));
var phone = Phone.Start(Option("--api", "http://127.0.0.1:5080"), data, Option("--files", Path.Combine(data, "picker")));
Console.WriteLine($"SylaLia V2 started (data in {data}). Commands: show | tap N | type N [TEXT] | swipe N [up|down|left|right] | back | push JSON | quit");
Console.WriteLine(phone.Command("show"));
for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
{
    try
    {
        Console.WriteLine(phone.Command(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}
