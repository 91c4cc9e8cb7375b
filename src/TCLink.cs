/*
 * A link task built on ILINK32 that can launch a different linker executable. The constructor
 * loads ILINK32's metadata from resources if none is registered under ToolName yet, so repeated
 * construction does not load it again.
 */
using System;
using Borland.Build.Tasks.Common;
using Borland.Build.Tasks.Cpp;
namespace TCTasks
{
    public class TCLink : ILINK32
    {
        string _AlternateLinker;

        public TCLink()
        {
            if (MetadataManager.GetMetadata(ToolName) == null)
                MetadataManager.LoadFromResource(typeof(ILINK32));
        }

        protected override string GetCommandLine()
        {
            return base.GetCommandLine();
        }

        protected override string GenerateFullPathToTool()
        {
            // An empty AlternateLinker keeps the inherited tool path. Any other value is used as
            // the full path to the executable.
            if (String.IsNullOrEmpty(AlternateLinker))
                return base.GenerateFullPathToTool();
            return AlternateLinker;
        }

        public string AlternateLinker
        {
            get
            {
                return _AlternateLinker;
            }
            set
            {
                _AlternateLinker = value;
            }
        }
    }
}
