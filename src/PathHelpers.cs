/*
 * Resolves paths: the bin folder under the directory named by the BDS environment variable, and
 * two targets files expected in the same folder as the assembly running this code.
 */
using System;
using System.IO;
using System.Reflection;
namespace TCTasks
{
    public static class PathHelpers
    {
        private const string TCGroupTargets = "TCGroupTargets120.Targets";
        private const string TCTargets = "TCTargets120.Targets";
        public static string GetBDSBin()
        {
            string bds = Environment.GetEnvironmentVariable("BDS");
            // An unset or empty variable throws instead of returning a bare "bin" relative path.
            if (String.IsNullOrEmpty(bds))
            {
                throw new Exception("BDS environment variable is not defined");
            }
            return Path.Combine(bds, "bin");
        }
        public static string GetTCGroupTargets()
        {
            return Path.Combine(GetTCPath(), TCGroupTargets);
        }
        public static string GetTCPath()
        {
            // Takes the directory of the assembly's file, so the targets files and the tools built
            // from this path must be deployed next to it.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        public static string GetTCTargets()
        {
            return Path.Combine(GetTCPath(), TCTargets);
        }
    }
}
