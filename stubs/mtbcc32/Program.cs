// Stand-in for the parallel compiler mtbcc32.exe: compiles the sources of the queue files that
// -files= names one after another with g++, and prints g++'s diagnostics in the form that
// TCCompileFileList reads. Its other switches are accepted and change nothing.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace Mtbcc32
{
    class Program
    {
        static readonly Regex DiagnosticRegex = new Regex(
            @"^(.+?):([0-9]+):([0-9]+): (error|warning|fatal error): (.*)$");

        /// <summary>
        /// One option of a queue line; a quoted part stays within it, as in -I"a b".
        /// </summary>
        static readonly Regex OptionRegex = new Regex(@"(""[^""]*""|\S)+");

        static int Main(string[] args)
        {
            var watch = Stopwatch.StartNew();
            int compiled = 0;
            bool failed = false;
            foreach (string arg in args.Where(a => a.StartsWith("-files=")))
            {
                foreach (string queueFile in arg.Substring(7).Split(';')
                    .Select(f => f.Trim('"')).Where(f => f.Length > 0))
                {
                    string folder = Path.GetDirectoryName(Path.GetFullPath(queueFile));
                    foreach (string line in File.ReadAllLines(queueFile).Where(l => l.Length > 0))
                    {
                        // Each line is "source*options".
                        string[] parts = line.Split(new char[] { '*' }, 2);
                        var options = OptionRegex.Matches(parts.Length > 1 ? parts[1] : "")
                            .Cast<Match>().Select(m => m.Value)
                            .Where(o => o.StartsWith("-D") || o.StartsWith("-I"));
                        compiled++;
                        if (!Compile(Path.Combine(folder, parts[0]), String.Join(" ", options), folder))
                            failed = true;
                    }
                }
            }
            Console.WriteLine("Compiled {0} files in {1:0.00} seconds", compiled,
                watch.Elapsed.TotalSeconds);
            return failed ? 1 : 0;
        }

        /// <summary>
        /// The object is written beside the source with the extension .o.
        /// </summary>
        static bool Compile(string source, string options, string folder)
        {
            var info = new ProcessStartInfo("g++", String.Format("-c {0} \"{1}\" -o \"{2}\"",
                options, source, Path.ChangeExtension(source, ".o")));
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            info.WorkingDirectory = folder;
            using (var gcc = Process.Start(info))
            {
                string line;
                while ((line = gcc.StandardError.ReadLine()) != null)
                {
                    Match m = DiagnosticRegex.Match(line);
                    if (m.Success)
                    {
                        string severity = m.Groups[4].Value == "error" ? "Error"
                            : m.Groups[4].Value == "warning" ? "Warning" : "Fatal";
                        Console.WriteLine("{0}: {1} {2}: (Col: {3}) {4}", severity,
                            m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[5].Value);
                    }
                }
                gcc.WaitForExit();
                return gcc.ExitCode == 0;
            }
        }
    }
}
