/*
 * Writes file and product version strings into a project through the native UpdateProjectVersions
 * function in jtresupdate.dll. Execute requires a project path, replaces null versions with empty
 * strings, and passes each string together with its length. A nonzero return means success.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCUpdateVersionInfo : Microsoft.Build.Utilities.Task
    {
        string _FileVersion;
        string _ProductVersion;
        string _Project;

        public string FileVersion
        {
            get
            {
                return _FileVersion;
            }
            set
            {
                _FileVersion = value;
            }
        }

        public string ProductVersion
        {
            get
            {
                return _ProductVersion;
            }
            set
            {
                _ProductVersion = value;
            }
        }

        [Required]
        public string Project
        {
            get
            {
                return _Project;
            }
            set
            {
                _Project = value;
            }
        }

        /// <summary>
        /// The strings are marshalled as ANSI and each length is the .NET character count of the
        /// string passed just before it.
        /// </summary>
        [DllImport("jtresupdate.dll", EntryPoint = "UpdateProjectVersions", CharSet = CharSet.Ansi)]
        public static extern int UpdateProjectVersions(
            [MarshalAs(UnmanagedType.LPStr)] string projectFilePath,
            int projectFilePathLength,
            [MarshalAs(UnmanagedType.LPStr)] string fileVersion,
            int fileVersionLength,
            [MarshalAs(UnmanagedType.LPStr)] string productVersion,
            int productVersionLength);
        
        public override bool Execute()
        {
            // A missing project path fails with a logged error before any native call.
            if (String.IsNullOrEmpty(Project))
            {
                Log.LogError("Project file name must be provided to task");
                return false;
            }
            // A version that is not set reaches the native code as an empty string of length 0.
            string fileVer = FileVersion ?? "";
            string prodVer = ProductVersion ?? "";
            int result = UpdateProjectVersions(Project, Project.Length, 
                fileVer, fileVer.Length, prodVer, prodVer.Length);
            // A zero result returns false without logging an error, so the build fails with no
            // message from this task.
            return (result != 0);
        }
    }
}
