// Stand-in for the IDE's MSBuild task library (namespace Borland.Build.Tasks.Common): only the
// members that TCTasks calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace Borland.Build.Tasks.Common
{
    /// <summary>
    /// Handed in by the IDE as a task's host object; gives a project's content as the editor has it.
    /// </summary>
    public interface IBDSHostObject : ITaskHost
    {
        string GetProjectContent(string projectFile);
    }

    /// <summary>
    /// Option metadata of the tools, by tool name: the task properties that are options, in order,
    /// each with the switch it is written with.
    /// </summary>
    public static class MetadataManager
    {
        static readonly Dictionary<string, IList<KeyValuePair<string, string>>> _Tools =
            new Dictionary<string, IList<KeyValuePair<string, string>>>();

        /// <summary>
        /// Null until LoadFromResource has registered the tool.
        /// </summary>
        public static IList<KeyValuePair<string, string>> GetMetadata(string toolName)
        {
            IList<KeyValuePair<string, string>> options;
            _Tools.TryGetValue(toolName, out options);
            return options;
        }

        /// <summary>
        /// Registers the metadata that the assembly's resource holds for the task type under the
        /// task's tool name.
        /// </summary>
        public static void LoadFromResource(Type taskType)
        {
            using (var stream = typeof(MetadataManager).Assembly.GetManifestResourceStream(
                "Borland.Build.Tasks.Metadata.xml"))
            {
                foreach (var tool in XDocument.Load(stream).Root.Elements("Tool")
                    .Where(t => (string)t.Attribute("Task") == taskType.Name))
                {
                    _Tools[(string)tool.Attribute("Name")] = tool.Elements("Option")
                        .Select(o => new KeyValuePair<string, string>(
                            (string)o.Attribute("Property"), (string)o.Attribute("Switch")))
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Writes each option of the task that is set: item lists as file names, other values as
        /// one switch per ';' entry.
        /// </summary>
        internal static void AppendOptions(ToolTask task, IList<KeyValuePair<string, string>> metadata,
            CommandLineBuilder cmd)
        {
            if (metadata == null)
                throw new InvalidOperationException("No option metadata is loaded for " + task.GetType().Name);
            foreach (var option in metadata)
            {
                object value = task.GetType().GetProperty(option.Key).GetValue(task, null);
                if (value is ITaskItem[])
                    cmd.AppendFileNamesIfNotNull((ITaskItem[])value, " ");
                else if (value != null)
                {
                    foreach (string entry in ((string)value).Split(
                        new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        cmd.AppendSwitchIfNotNull(option.Value, entry);
                }
            }
        }
    }
}
