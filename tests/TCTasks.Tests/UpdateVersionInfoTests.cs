/*
 * Tests TCUpdateVersionInfo, which rewrites FileVersion and ProductVersion within a project's
 * VerInfo_Keys and fails when the project name is empty or the file is missing.
 */
using System.IO;
using Xunit;

namespace TCTasks.Tests
{
    public class UpdateVersionInfoTests : TaskTest
    {
        /// <summary>
        /// {0} is FileVersion and {1} ProductVersion; the empty keys InternalName and Comments must
        /// come through unchanged.
        /// </summary>
        const string Project = "<Project>\n  <PropertyGroup>\n    <VerInfo_Keys>CompanyName=Acme;FileVersion={0};InternalName=;ProductVersion={1};Comments=</VerInfo_Keys>\n  </PropertyGroup>\n</Project>\n";

        [Fact]
        public void BothVersionsAreWrittenIntoTheProject()
        {
            string project = Write("App.cbproj", string.Format(Project, "1.0.0.0", "1.0"));
            Assert.True(new TCUpdateVersionInfo { BuildEngine = this, Project = project, FileVersion = "2.3.4.5", ProductVersion = "2.3" }.Execute());
            // The whole file is compared, so every other key and all whitespace must stay as they
            // were.
            Assert.Equal(string.Format(Project, "2.3.4.5", "2.3"), File.ReadAllText(project));
        }

        [Fact]
        public void AMissingProjectFails()
        {
            Assert.False(new TCUpdateVersionInfo { BuildEngine = this, Project = "" }.Execute());
            Assert.Equal("Project file name must be provided to task", Assert.Single(Errors).Message);
            // A project file that does not exist fails as well; its errors are not checked.
            Assert.False(new TCUpdateVersionInfo { BuildEngine = this, Project = Path.Combine(Folder, "None.cbproj"), FileVersion = "2" }.Execute());
        }
    }
}
