/*
 * Writes compile jobs to a queue file instead of compiling. Execute builds the option string BCC32
 * would use and appends one "source*options" line per Compile item. The file sits in the project's
 * folder under the project's name with a ".@@@" extension, so C:\p\App.cbproj queues into
 * C:\p\App.@@@. It always returns true.
 */
using System.IO;
using Borland.Build.Tasks.Common;
using Borland.Build.Tasks.Cpp;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCQueueFileBcc : BCC32
    {
        public override bool Execute()
        {
            if (this.Metadata == null)
                MetadataManager.LoadFromResource(typeof(BCC32));

            var cmd = new CommandLineBuilder();
            AddOptionString(cmd);
            string optionString = cmd.ToString();
            string queueFile = Path.Combine(
                Path.GetDirectoryName(this.ProjectFileName),
                Path.GetFileNameWithoutExtension(this.ProjectFileName) + ".@@@");
            // AppendText creates the file if it is missing and otherwise appends, so lines build
            // up across runs until something removes the file.
            using (var writer = File.AppendText(queueFile)) {
                foreach (ITaskItem source in this.Compile) {
                    writer.WriteLine("{0}*{1}", source.ItemSpec, optionString);
                }
            }
            return true;
        }

        /// <summary>
        /// There is no tool path because Execute never launches an executable.
        /// </summary>
        protected override string GenerateFullPathToTool()
        {
            return string.Empty;
        }
    }
}
