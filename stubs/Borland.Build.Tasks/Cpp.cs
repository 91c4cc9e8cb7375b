// Stand-in for the IDE's MSBuild task library (namespace Borland.Build.Tasks.Cpp): the compiler and
// linker tasks with only the members that TCTasks calls, written from those callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Borland.Build.Tasks.Common;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace Borland.Build.Tasks.Cpp
{
    public class BCC32 : ToolTask
    {
        ITaskItem[] _Compile;
        string _ProjectFileName;
        string _Defines;
        string _IncludePath;

        public ITaskItem[] Compile
        {
            get
            {
                return _Compile;
            }
            set
            {
                _Compile = value;
            }
        }

        public string ProjectFileName
        {
            get
            {
                return _ProjectFileName;
            }
            set
            {
                _ProjectFileName = value;
            }
        }

        public string Defines
        {
            get
            {
                return _Defines;
            }
            set
            {
                _Defines = value;
            }
        }

        public string IncludePath
        {
            get
            {
                return _IncludePath;
            }
            set
            {
                _IncludePath = value;
            }
        }

        public IList<KeyValuePair<string, string>> Metadata
        {
            get
            {
                return MetadataManager.GetMetadata(ToolName);
            }
        }

        protected override string ToolName
        {
            get
            {
                return "bcc32";
            }
        }

        protected void AddOptionString(CommandLineBuilder cmd)
        {
            MetadataManager.AppendOptions(this, Metadata, cmd);
        }

        protected override string GenerateFullPathToTool()
        {
            return Path.Combine(Environment.GetEnvironmentVariable("BDS"), "bin", ToolName + ".exe");
        }
    }

    public class CLANG : BCC32
    {
        string _PlatformTarget;
        ITaskItem[] _ObjFiles;

        public string PlatformTarget
        {
            get
            {
                return _PlatformTarget;
            }
            set
            {
                _PlatformTarget = value;
            }
        }

        [Output]
        public ITaskItem[] ObjFiles
        {
            get
            {
                return _ObjFiles;
            }
        }

        protected override string ToolName
        {
            get
            {
                return "clang";
            }
        }

        /// <summary>
        /// Each source compiles to an object of its name with the extension .o beside it.
        /// </summary>
        protected void ResolveObjFilesOutput()
        {
            _ObjFiles = Compile.Select(source =>
                (ITaskItem)new TaskItem(Path.ChangeExtension(source.ItemSpec, ".o"))).ToArray();
        }
    }

    public class ILINK32 : ToolTask
    {
        ITaskItem[] _ObjFiles;
        string _OutputFile;

        public ITaskItem[] ObjFiles
        {
            get
            {
                return _ObjFiles;
            }
            set
            {
                _ObjFiles = value;
            }
        }

        public string OutputFile
        {
            get
            {
                return _OutputFile;
            }
            set
            {
                _OutputFile = value;
            }
        }

        protected override string ToolName
        {
            get
            {
                return "ilink32";
            }
        }

        protected virtual string GetCommandLine()
        {
            var cmd = new CommandLineBuilder();
            MetadataManager.AppendOptions(this, MetadataManager.GetMetadata(ToolName), cmd);
            return cmd.ToString();
        }

        protected override string GenerateCommandLineCommands()
        {
            return GetCommandLine();
        }

        protected override string GenerateFullPathToTool()
        {
            return Path.Combine(Environment.GetEnvironmentVariable("BDS"), "bin", ToolName + ".exe");
        }
    }
}
