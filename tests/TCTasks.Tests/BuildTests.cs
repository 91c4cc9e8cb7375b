/*
 * Tests TCBuild end to end: each case writes a small C++ source and a cbproj project into the test
 * folder, runs the task with this fixture as its build engine, and checks the logged errors and
 * warnings, the output of the program the build produces, and that no App.@@@ queue file stays
 * behind. One case feeds the project through a host object instead of a file on disk.
 */
using System.IO;
using Borland.Build.Tasks.Common;
using Xunit;

namespace TCTasks.Tests
{
    public class BuildTests : TaskTest
    {
        /// <summary>
        /// Returns the same Content for whatever project file name it is asked about.
        /// </summary>
        class Host : IBDSHostObject
        {
            public string Content;
            public string GetProjectContent(string projectFile) => Content;
        }

        /// <summary>
        /// Project XML with one CppCompile item, main.cpp, and AlternateLinker set to /usr/bin/g++;
        /// the optional import text goes before the PropertyGroup.
        /// </summary>
        string Cbproj(string import = "") =>
            "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">" + import +
            "<PropertyGroup><AlternateLinker>/usr/bin/g++</AlternateLinker></PropertyGroup>" +
            "<ItemGroup><CppCompile Include=\"main.cpp\" /></ItemGroup></Project>";

        [Fact]
        public void ANestedErrorReachesTheOuterLog()
        {
            string source = Write("main.cpp", "int main()\n{\n    return nope;\n}\n");
            var task = new TCBuild { BuildEngine = this, Project = Write("App.cbproj", Cbproj()), Targets = "Build" };
            Assert.False(task.Execute());
            var error = Assert.Single(Errors);
            Assert.Equal((source, 3, 12), (error.File, error.LineNumber, error.ColumnNumber));
            // The queue file beside the project must not remain after a failed build either.
            Assert.False(File.Exists(Path.Combine(Folder, "App.@@@")));
        }

        [Fact]
        public void AProjectThatImportsTheTargetsIsBuiltWithoutASecondImport()
        {
            Write("main.cpp", "#include <cstdio>\nint main() { std::puts(\"built\"); }\n");
            string project = Write("App.cbproj", Cbproj($"<Import Project=\"{PathHelpers.GetTCTargets()}\" />"));
            Assert.True(new TCBuild { BuildEngine = this, Project = project, Targets = "Build" }.Execute());
            Assert.Empty(Warnings);
            // The built program App is run and must print exactly what puts wrote.
            Assert.Equal("built\n", Run(Path.Combine(Folder, "App"), ""));
            Assert.False(File.Exists(Path.Combine(Folder, "App.@@@")));
        }

        [Fact]
        public void TheHostsContentIsBuiltInsteadOfTheFile()
        {
            Write("main.cpp", "#include <cstdio>\nint main() { std::puts(\"from the host\"); }\n");
            var task = new TCBuild
            {
                BuildEngine = this,
                HostObject = new Host { Content = Cbproj() },
                Project = Path.Combine(Folder, "Unsaved.cbproj"),
                Targets = "Build"
            };
            Assert.True(task.Execute());
            Assert.Equal("from the host\n", Run(Path.Combine(Folder, "Unsaved"), ""));
        }
    }
}
