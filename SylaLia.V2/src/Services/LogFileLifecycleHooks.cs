/*
 * Serilog file-sink hook that passes each newly opened log file's path to a supplied callback,
 * then returns the base class's handling of the stream.
 */
using System;
using System.IO;
using System.Text;
using Serilog.Sinks.File;

namespace SylaLia.V2.Services
{
    public class LogFileLifecycleHooks : FileLifecycleHooks
    {
        private readonly Action<string> fileOpenAction;

        public LogFileLifecycleHooks(Action<string> fileOpenAction)
        {
            this.fileOpenAction = fileOpenAction;
        }

        public override Stream OnFileOpened(string path, Stream underlyingStream, Encoding encoding) {
            fileOpenAction.Invoke(path);
            return base.OnFileOpened(path, underlyingStream, encoding);
        }
    }
}
