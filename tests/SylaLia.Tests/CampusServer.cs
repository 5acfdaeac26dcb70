/*
 * Runs the Campus API server inside the test process and lets tests read the SMS codes it logs.
 * The constructor picks a free loopback port, copies console output into a buffer, and starts the
 * server assembly's entry point on a background thread with that URL. It returns once the port
 * accepts a connection. LastCode then searches the buffered output for SMS lines.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SylaLia.Tests
{
    /// <summary>
    /// The Campus API stand-in started in this process on 127.0.0.1 (a free port), once for all tests;
    /// the SMS codes it prints are read back from its console.
    /// </summary>
    public sealed class CampusServer
    {
        public const string Phone = "380501234567";

        private static readonly Lazy<CampusServer> instance = new Lazy<CampusServer>(() => new CampusServer());
        private readonly StringBuilder console = new StringBuilder();

        public static CampusServer Instance => instance.Value;

        public string Url { get; }

        private CampusServer()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped right away
            // so that the server can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = $"http://127.0.0.1:{port}";

            // The writer is swapped before the server starts, so every SMS line it prints also
            // lands in the buffer that LastCode reads.
            Console.SetOut(new Tee(Console.Out, console));
            var entry = typeof(CampusApi.Store).Assembly.EntryPoint;
            new Thread(() => entry.Invoke(null, new object[] { new[] { "--urls", Url } })) { IsBackground = true }.Start();

            // Polls every 100 ms. After 300 failed tries (about 30 s) the filter turns false and
            // the SocketException escapes the constructor. Lazy then rethrows that same failure to
            // every later caller of Instance.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException) when (tries < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>The last SMS code the server sent to the phone.</summary>
        public string LastCode(string phone = Phone)
        {
            lock (console)
            {
                // With several codes sent to the same number, the last match (codes[^1]) is the
                // newest one. Capture group 1 holds the digits.
                var codes = Regex.Matches(console.ToString(), $@"\[SMS\] to \+{phone}: your SylaLia code is (\d+)");
                Assert.NotEmpty(codes);
                return codes[^1].Groups[1].Value;
            }
        }

        /// <summary>Writes through to the inner writer and keeps a copy.</summary>
        internal class Tee : TextWriter
        {
            private readonly TextWriter inner;
            private readonly StringBuilder copy;

            public Tee(TextWriter inner, StringBuilder copy) => (this.inner, this.copy) = (inner, copy);

            public override Encoding Encoding => inner.Encoding;

            public override void Write(char value)
            {
                // Locks the same StringBuilder that LastCode locks, so a read never sees a
                // half-finished append.
                lock (copy) copy.Append(value);
                inner.Write(value);
            }

            public override void Write(string value)
            {
                lock (copy) copy.Append(value);
                inner.Write(value);
            }

            /// <summary>
            /// Goes through Write(string) so that the newline is copied too. Writes of single
            /// characters or character arrays reach Write(char).
            /// </summary>
            public override void WriteLine(string value) => Write(value + Environment.NewLine);
        }
    }
}
