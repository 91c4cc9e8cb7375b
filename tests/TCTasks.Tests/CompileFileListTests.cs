/*
 * Tests TCCompileFileList, which hands queue files to mtbcc32 and turns its output into MSBuild
 * events: one case checks the file count and the file, line and column of each diagnostic, the
 * other the command line that the task's properties give.
 */
using System.Linq;
using Xunit;

namespace TCTasks.Tests
{
    public class CompileFileListTests : TaskTest
    {
        [Fact]
        public void CompilerOutputBecomesErrorsWarningsAndTheFileCount()
        {
            Write("good.cpp", "int Good() { return 1; }\n");
            string bad = Write("bad.cpp", "#warning careful\nint Bad() { return nope; }\n");
            // Each queue line is source*options; good.cpp has no options and bad.cpp passes -DX.
            var task = new TCCompileFileList { BuildEngine = this, ResponseFiles = Write("App.@@@", "good.cpp*\nbad.cpp*-DX\n") };

            Assert.False(task.Execute());
            Assert.Equal("2", task.CompiledFileCount);
            var warning = Assert.Single(Warnings);
            Assert.Equal((bad, 1, 2), (warning.File, warning.LineNumber, warning.ColumnNumber));
            Assert.Contains("careful", warning.Message);
            var error = Errors.First();
            // "int Bad() { return " fills columns 1 to 19, so nope is at column 20.
            Assert.Equal((bad, 2, 20), (error.File, error.LineNumber, error.ColumnNumber));
            Assert.Contains("nope", error.Message);
        }

        [Fact]
        public void PropertiesBecomeTheCommandLine()
        {
            string queue = Write("App.@@@", "");
            var task = new TCCompileFileList
            {
                BuildEngine = this,
                Threads = "0",
                StopOnErrors = "false",
                FileAliases = "a.h*b.h;c.h",
                ResponseFiles = ";" + queue + ";"
            };
            Assert.True(task.Execute());
            Assert.Contains(Messages, m => m.TrimEnd().EndsWith($"mtbcc32.exe -ide120 -jb- -alias\"a.h\"=\"b.h\" -files=\"{queue}\""));

            Messages.Clear();
            // With a Threads value that is not a number and no other properties, only -ide120 and
            // -files remain.
            Assert.True(new TCCompileFileList { BuildEngine = this, Threads = "x", ResponseFiles = queue }.Execute());
            Assert.Contains(Messages, m => m.TrimEnd().EndsWith($"mtbcc32.exe -ide120 -files=\"{queue}\""));
        }
    }
}
