// Stand-in for MSBuild, the host that loads TCTasks: builds the project file named on its command
// line with Mono's Microsoft.Build.BuildEngine Engine and its ConsoleLogger.
using Microsoft.Build.BuildEngine;
namespace MSBuildStandIn
{
    class Program
    {
        static int Main(string[] args)
        {
            var engine = new Engine();
            engine.RegisterLogger(new ConsoleLogger());
            return engine.BuildProjectFile(args[0]) ? 0 : 1;
        }
    }
}
