/*
 * A CLANG task that only calls the inherited ResolveObjFilesOutput and reports success. It never
 * launches a compiler, so the tool path is empty.
 */
using Borland.Build.Tasks.Common;
using Borland.Build.Tasks.Cpp;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCResolveObjClang : CLANG
    {
        public override bool Execute()
        {
            ResolveObjFilesOutput();
            return true;
        }

        protected override string GenerateFullPathToTool()
        {
            return string.Empty;
        }
    }
}
