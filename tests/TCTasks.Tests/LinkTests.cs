/*
 * Tests TCLink: with AlternateLinker it links objects compiled here by g++ into a program that
 * runs, and without it the task starts the linker from BDS's bin folder, which is absent from the
 * test folder, so its single error names that path. PathHelpers.GetBDSBin must throw when BDS is
 * empty.
 */
using System;
using System.IO;
using Xunit;

namespace TCTasks.Tests
{
    public class LinkTests : TaskTest
    {
        [Fact]
        public void AlternateLinkerLinksTheObjectsWithTheLinkersCommandLine()
        {
            Write("main.cpp", "#include <cstdio>\nint Answer();\nint main() { std::printf(\"%d\\n\", Answer()); }\n");
            Write("answer.cpp", "int Answer() { return 42; }\n");
            Run("g++", $"-c -o {Folder}/main.o {Folder}/main.cpp");
            Run("g++", $"-c -o {Folder}/answer.o {Folder}/answer.cpp");
            var task = new TCLink
            {
                BuildEngine = this,
                AlternateLinker = "/usr/bin/g++",
                ObjFiles = Items(Path.Combine(Folder, "main.o"), Path.Combine(Folder, "answer.o")),
                OutputFile = Path.Combine(Folder, "answer")
            };
            Assert.True(task.Execute());
            Assert.Equal("42\n", Run(Path.Combine(Folder, "answer"), ""));
        }

        [Fact]
        public void WithoutAlternateLinkerTheLinkerInBdsBinIsStarted()
        {
            // BDS points at the test folder, which has no bin folder, so no linker can start
            // there.
            Environment.SetEnvironmentVariable("BDS", Folder);
            var task = new TCLink { BuildEngine = this, ObjFiles = Items("a.o"), OutputFile = "a" };
            Assert.False(task.Execute());
            Assert.Contains(Path.Combine(Folder, "bin"), Assert.Single(Errors).Message);
        }

        [Fact]
        public void GetBDSBinThrowsWhenBdsIsEmpty()
        {
            Environment.SetEnvironmentVariable("BDS", "");
            // Assert.Throws passes only for exactly Exception, not for a subclass of it.
            Assert.Throws<Exception>(() => PathHelpers.GetBDSBin());
        }
    }
}
