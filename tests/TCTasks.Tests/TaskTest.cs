/*
 * Base of the task tests: each test instance gets a fresh temporary folder, which Dispose deletes,
 * and the instance serves as the IBuildEngine the tasks log to, keeping errors, warnings and
 * message texts in lists for the tests to assert on. Helpers write files into the folder, make
 * task items, and run a program to collect its output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace TCTasks.Tests
{
    /// <summary>
    /// A folder of the test's own, and the events that the tasks log, as MSBuild's engine takes them.
    /// </summary>
    public abstract class TaskTest : IBuildEngine, IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, and a new GUID for each keeps every test's folder
        /// apart.
        /// </summary>
        protected readonly string Folder = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "tctasks-" + Guid.NewGuid().ToString("N"))).FullName;
        protected readonly List<BuildErrorEventArgs> Errors = new List<BuildErrorEventArgs>();
        protected readonly List<BuildWarningEventArgs> Warnings = new List<BuildWarningEventArgs>();
        protected readonly List<string> Messages = new List<string>();

        /// <summary>
        /// The recursive delete also removes whatever the build wrote into the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(Folder, true);

        protected string Write(string name, string text)
        {
            string path = Path.Combine(Folder, name);
            // Overwrites any file of that name and returns its full path under Folder.
            File.WriteAllText(path, text);
            return path;
        }

        protected static ITaskItem[] Items(params string[] specs) => specs.Select(s => (ITaskItem)new TaskItem(s)).ToArray();

        protected static string Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps a full pipe from blocking the child;
                // standard error is not captured.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public bool ContinueOnError => false;
        public int LineNumberOfTaskNode => 0;
        public int ColumnNumberOfTaskNode => 0;
        public string ProjectFileOfTaskNode => "";
        /// <summary>
        /// Nested builds are not supported here; a task that asks for one gets
        /// NotSupportedException.
        /// </summary>
        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => throw new NotSupportedException();
        public void LogCustomEvent(CustomBuildEventArgs e) { }
        public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e);
        /// <summary>
        /// Only the text is kept, so tests match messages on text alone.
        /// </summary>
        public void LogMessageEvent(BuildMessageEventArgs e) => Messages.Add(e.Message);
        public void LogWarningEvent(BuildWarningEventArgs e) => Warnings.Add(e);
    }
}
