/*
 * Tests the queue tasks, which write source*options lines into a file named like the project with
 * the extension .@@@; the clang tasks also report one object per source.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace TCTasks.Tests
{
    public class QueueTests : TaskTest
    {
        [Fact]
        public void QueueFileBccAppendsSourceAndOptionLinesBesideTheProject()
        {
            var task = new TCQueueFileBcc
            {
                BuildEngine = this,
                ProjectFileName = Path.Combine(Folder, "App.cbproj"),
                Compile = Items("a.cpp", "sub/b.cpp"),
                Defines = "ONE;TWO=2",
                IncludePath = "inc;other dir"
            };
            Assert.True(task.Execute());
            // Running the task twice shows that it appends to the queue file instead of replacing
            // it, which is why four lines result.
            Assert.True(task.Execute());

            // Each ';' entry of Defines becomes -D and each of IncludePath becomes -I; the entry
            // with a space is quoted.
            string line = "*-DONE -DTWO=2 -Iinc -I\"other dir\"";
            Assert.Equal(new[] { "a.cpp" + line, "sub/b.cpp" + line, "a.cpp" + line, "sub/b.cpp" + line },
                File.ReadAllLines(Path.Combine(Folder, "App.@@@")));
        }

        [Fact]
        public void ClangTasksReportObjectFilesAndOnlyQueueFileClangQueues()
        {
            var queue = new TCQueueFileClang
            {
                BuildEngine = this,
                ProjectFileName = Path.Combine(Folder, "App.cbproj"),
                Compile = Items("a.cpp"),
                Defines = "ONE",
                PlatformTarget = "Win64"
            };
            Assert.True(queue.Execute());
            // PlatformTarget adds -platform=Win64 after the defines.
            Assert.Equal(new[] { "a.cpp*-DONE -platform=Win64" }, File.ReadAllLines(Path.Combine(Folder, "App.@@@")));
            Assert.Equal(new[] { "a.o" }, queue.ObjFiles.Select(i => i.ItemSpec));

            var resolve = new TCResolveObjClang
            {
                BuildEngine = this,
                ProjectFileName = Path.Combine(Folder, "Other.cbproj"),
                Compile = Items("src/c.cpp", "d.cpp")
            };
            // TCResolveObjClang only works out the objects, src/c.cpp giving src/c.o, and writes
            // no Other.@@@.
            Assert.True(resolve.Execute());
            Assert.Equal(new[] { "src/c.o", "d.o" }, resolve.ObjFiles.Select(i => i.ItemSpec));
            Assert.False(File.Exists(Path.Combine(Folder, "Other.@@@")));
        }
    }
}
