/*
 * Queues CLANG compile jobs instead of running the compiler. Execute appends one "source*options"
 * line per Compile item to the project's ".@@@" file in the project folder, with a -platform
 * switch added to the options. It then calls ResolveObjFilesOutput and returns true.
 */
using System.IO;
using Borland.Build.Tasks.Common;
using Borland.Build.Tasks.Cpp;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCQueueFileClang : CLANG
    {
        public override bool Execute()
        {
            if (this.Metadata == null)
                MetadataManager.LoadFromResource(typeof(CLANG));

            var cmd = new CommandLineBuilder();
            this.AddOptionString(cmd);
            // The platform switch goes after the inherited options, so every queued line carries
            // the target platform.
            cmd.AppendSwitch("-platform=" + this.PlatformTarget);
            string optionString = cmd.ToString();
            string queueFile = Path.Combine(
                Path.GetDirectoryName(this.ProjectFileName),
                Path.GetFileNameWithoutExtension(this.ProjectFileName) + ".@@@");
            using (var writer = File.AppendText(queueFile)) {
                foreach (ITaskItem source in this.Compile) {
                    writer.WriteLine("{0}*{1}", source.ItemSpec, optionString);
                }
            }
            // This runs after the queue file is written and closed, even though no object file has
            // been produced yet.
            ResolveObjFilesOutput();
            return true;
        }

        protected override string GenerateFullPathToTool()
        {
            return string.Empty;
        }
    }
}
