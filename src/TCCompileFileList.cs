/*
 * A ToolTask that runs mtbcc32.exe from the folder of this assembly. It builds the command line
 * from string properties and turns the tool's console output into MSBuild errors and warnings.
 * GenerateCommandLineCommands maps each property that is set to a switch, reading the on/off ones
 * through Flag. LogEventsFromTextOutput matches each output line against ErrorRegex, and a
 * "Compiled N files in" line stores N in CompiledFileCount. Lines that are not logged as an error
 * or warning are echoed as normal messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCCompileFileList : Microsoft.Build.Utilities.ToolTask
    {
        static readonly Regex ErrorRegex = new Regex(
            @"(\| )?(Error|Warning|Fatal): (([A-Za-z]:)?[^:]+) ([0-9]+): (\(Col: ([0-9]+)\))? ?((E|W)[0-9]+)? ?(.+)",
			RegexOptions.Compiled);

		/// <summary>
		/// Group 1 captures the number of files, for example "12" from "Compiled 12 files in 3
		/// seconds".
		/// </summary>
		static readonly Regex FileCountRegex = new Regex(
			@"Compiled ([0-9]+) files in");

        private string _Affinity;
        private string _AsyncFiles;
        private string _AllocateFiles;
        private string _DisableCaching;
        private string _DisableProgress;
        private string _FileAliases;
        private string _Make;
        private string _Priority;
        private string _ProjectDirectory;
        private string _ResponseFiles;
        private string _StopOnErrors;
        private string _Threads;
        private string _InjectHeader;
        private string _MaxCache;
        private string _PermanentCache;
        private string _UseClang;
        /// <summary>
        /// Starts empty, so the output stays "" when the tool never prints a count line.
        /// </summary>
        private string _CompiledFileCount = "";

        public string Affinity
        {
            get
            {
                return _Affinity;
            }
            set
            {
                _Affinity = value;
            }
        }
        public string AsyncFiles
        {
            get
            {
                return _AsyncFiles;
            }
            set
            {
                _AsyncFiles = value;
            }
        }
        public string AllocateFiles
        {
            get
            {
                return _AllocateFiles;
            }
            set
            {
                _AllocateFiles = value;
            }
        }
        public string DisableCaching
        {
            get
            {
                return _DisableCaching;
            }
            set
            {
                _DisableCaching = value;
            }
        }
        public string DisableProgress
        {
            get
            {
                return _DisableProgress;
            }
            set
            {
                _DisableProgress = value;
            }
        }
        public string FileAliases
        {
            get
            {
                return _FileAliases;
            }
            set
            {
                _FileAliases = value;
            }
        }
        public string Make
        {
            get
            {
                return _Make;
            }
            set
            {
                _Make = value;
            }
        }
        public string Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                _Priority = value;
            }
        }
        public string ProjectDirectory
        {
            get
            {
                return _ProjectDirectory;
            }
            set
            {
                _ProjectDirectory = value;
            }
        }
        public string ResponseFiles
        {
            get
            {
                return _ResponseFiles;
            }
            set
            {
                _ResponseFiles = value;
            }
        }
        public string StopOnErrors
        {
            get
            {
                return _StopOnErrors;
            }
            set
            {
                _StopOnErrors = value;
            }
        }
        public string Threads
        {
            get
            {
                return _Threads;
            }
            set
            {
                _Threads = value;
            }
        }
        public string InjectHeader
        {
            get
            {
                return _InjectHeader;
            }
            set
            {
                _InjectHeader = value;
            }
        }
        public string MaxCache
        {
            get
            {
                return _MaxCache;
            }
            set
            {
                _MaxCache = value;
            }
        }
        public string PermanentCache
        {
            get
            {
                return _PermanentCache;
            }
            set
            {
                _PermanentCache = value;
            }
        }
        public string UseClang
        {
            get
            {
                return _UseClang;
            }
            set
            {
                _UseClang = value;
            }
        }

        /// <summary>
        /// A read-only output, set only while the tool's output is parsed.
        /// </summary>
        [Output]
        public string CompiledFileCount
        {
            get {
                return _CompiledFileCount;
            }
        }

        protected override string ToolName
        {
            get
            {
                return "mtbcc32";
            }
        }

        /// <summary>
        /// The tool is always taken from beside this assembly, never looked up on PATH.
        /// </summary>
        protected override string GenerateFullPathToTool()
        {
            return Path.Combine(PathHelpers.GetTCPath(), "mtbcc32.exe");
        }

        protected override string GenerateCommandLineCommands()
        {
            // "-ide120" is always the first switch, and the others follow in the fixed order
            // below.
            var options = new List<string>() { "-ide120" };
            int val;
            if (!String.IsNullOrEmpty(Threads))
            {
                // Text that is not a number, and values of zero or less, are ignored. "4" becomes
                // "-threads4".
                if (int.TryParse(Threads, out val))
                {
                    if (val > 0)
                        options.Add(String.Format("-threads{0}", val));
                }
            }
            if (Flag(DisableCaching, false))
                options.Add("-disablecaching");
            if (Flag(DisableProgress, false))
                options.Add("-prog-");
            // Two switches are added as one entry, which is harmless because the entries are
            // joined with spaces.
            if (Flag(AllocateFiles, false))
                options.Add("-afiles -usepch-");
            // StopOnErrors defaults to true, so "-jb-" is added only when the property is set to
            // something other than "true", such as "false".
            if (!Flag(StopOnErrors, true))
                options.Add("-jb-");
            if (Flag(Make, false))
                options.Add("-dep");
            // Priority and AsyncFiles are appended as given, so "low" becomes "-prioritylow".
            if (!String.IsNullOrEmpty(Priority))
                options.Add("-priority" + Priority);
            if (Flag(Affinity, false))
                options.Add("-affinity");
            if (!String.IsNullOrEmpty(AsyncFiles))
                options.Add("-asyncfiles" + AsyncFiles);
            if (!String.IsNullOrEmpty(FileAliases))
            {
                // "a.h*b.h;c.h*d.h" becomes -alias"a.h"="b.h";"c.h"="d.h". Entries without '*' are
                // dropped, and if every entry is dropped a bare "-alias" is still added.
                string[] sfileAliases = FileAliases.Split(FileAliasDelimiter);
                var aliases = new List<string>();
                foreach (var alias in sfileAliases)
                {
                    string[] tokens = alias.Split(FileAliasPartDelimiter, 2);
                    if (tokens.Length == 2)
                        aliases.Add("\"" + tokens[0] + "\"=\"" + tokens[1] + "\"");
                }
                options.Add("-alias" + String.Join(";", aliases)); 
            }
            if (!String.IsNullOrEmpty(ResponseFiles))
            {
                // "x.rsp;;y.rsp" becomes -files="x.rsp";"y.rsp", with empty entries removed.
                var files = ResponseFiles.Split(
                    FileAliasDelimiter, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => "\"" + s + "\"");
                options.Add("-files=" + String.Join(";", files));
            }
            return String.Join(" ", options);
        }

        static readonly char[] FileAliasDelimiter = new char[] { ';' };
        static readonly char[] FileAliasPartDelimiter = new char[] { '*' };

        protected override void LogEventsFromTextOutput(string singleLine, 
            MessageImportance messageImportance)
        {
            Match match = ErrorRegex.Match(singleLine);
			if (match.Success) {
				int line = 0, column = 0;
				if (match.Groups[5].Length > 0)
					line = Convert.ToInt32(match.Groups[5].Value);
				// The column is read from the inner group 7 only when the "(Col: n)" group 6
				// matched. Otherwise it stays 0.
				if (match.Groups[6].Length > 0)
					column = Convert.ToInt32(match.Groups[7].Value);
				// Lines carrying the "| " prefix keep a "> " marker at the start of the logged
				// text.
				bool buildPrefix = match.Groups[1].Length > 0;
				string type = match.Groups[2].Value,
				    code = match.Groups[8].Value,
				    file = match.Groups[3].Value,
				    message = (buildPrefix ? "> " : "") + match.Groups[10].Value;
				// Fatal lines are logged as errors. Both kinds use subcategory "C++", an empty
				// help keyword and no end position.
				if (type == "Error" || type == "Fatal") {
					this.Log.LogError("C++", code, "", file,
                        line, column, 0, 0, message);
					// Returning here keeps a matched error line from being echoed again as a plain
					// message.
					return;
				} else if (type == "Warning") {
					this.Log.LogWarning("C++", code, "", file,
                        line, column, 0, 0, message);
					return;
				}
            } else if (singleLine.StartsWith("Compiled ")) {
				Match fileCountMatch = FileCountRegex.Match(singleLine);
                if (fileCountMatch.Success) {
                    if (fileCountMatch.Groups[1].Length > 0)
                        _CompiledFileCount = fileCountMatch.Groups[1].Value;
                }
			}
            // Every line that reaches this point is logged at Normal importance, whatever
            // importance was passed in.
            this.Log.LogMessage(MessageImportance.Normal, singleLine);
        }

        /// <summary>
        /// Map the string property to a bool
        /// </summary>
        /// <param name="value">Value to convert. May be null</param>
        /// <param name="defaultValue">Return if value is null</param>
        /// <returns>Bool</returns>
        private bool Flag(string value, bool defaultValue)
        {
            // Null or empty returns the default. Otherwise only "true", in any case, is true, so
            // "yes" or "1" count as false.
            if (String.IsNullOrEmpty(value)) 
                return defaultValue;
            return "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

    }
}
