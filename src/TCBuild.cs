/*
 * Runs a nested build through the legacy BuildEngine API. Execute loads the project from content
 * supplied by the host object if there is any, and from disk otherwise. It then imports the
 * matching targets file for .groupproj or .cbproj projects unless that file is already imported,
 * and hands the host object to every task. Finally it applies Properties, builds the listed
 * Targets and returns the build result. Engine output reaches this task's log through
 * PassThruLogger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Build.BuildEngine;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class TCBuild : Microsoft.Build.Utilities.Task
    {
        string _Project;
        string _Properties;
        string _Targets;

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

        public string Properties
        {
            get
            {
                return _Properties;
            }
            set
            {
                _Properties = value;
            }
        }

        [Required]
        public string Targets
        {
            get
            {
                return _Targets;
            }
            set
            {
                _Targets = value;
            }
        }

        public override bool Execute()
        {
            Engine engine = new Engine();
            // Log events
            engine.RegisterLogger(new PassThruLogger(this.Log));
            // Load the MSBuild project
            Microsoft.Build.BuildEngine.Project project = new Microsoft.Build.BuildEngine.Project(engine);
            string projContent = "";
            // Content supplied by the host takes priority. If there is no host object, if it does
            // not implement the interface, or if it returns empty content, the project is read
            // from disk.
            if (this.HostObject != null)
            {
                Borland.Build.Tasks.Common.IBDSHostObject hostObj = 
                    this.HostObject as Borland.Build.Tasks.Common.IBDSHostObject;
                if (hostObj != null)
                {
                    projContent = hostObj.GetProjectContent(this.Project);
                }
            }
            if (!String.IsNullOrEmpty(projContent))
            {
                // The project is loaded from a string here, so setting FullFileName first gives it
                // the project's path.
                project.FullFileName = this.Project;
                project.LoadXml(projContent);
            }
            else
            {
                project.Load(Project);
            }
            string tcTargetsFile = null;
            // The extension is compared without regard to case. Any extension other than these two
            // gets no extra import.
            if (Path.GetExtension(Project).Equals(".groupproj", 
                StringComparison.OrdinalIgnoreCase))
			    tcTargetsFile = PathHelpers.GetTCGroupTargets();
		    else if (Path.GetExtension(Project).Equals(".cbproj", 
                StringComparison.OrdinalIgnoreCase))
			    tcTargetsFile = PathHelpers.GetTCTargets();
            if (tcTargetsFile != null) {
                // Use cast because Import supports IEnumerable
                var imports = project.Imports.Cast<Import>();
                // The check compares path strings without regard to case, so the same file written
                // with a different spelling of its path counts as absent and is imported again.
                bool present = imports.Any(i => 
                    i.EvaluatedProjectPath.Equals(tcTargetsFile, 
                        StringComparison.OrdinalIgnoreCase));
                if (!present)
                    project.AddNewImport(tcTargetsFile, "");
            }
            // Set the Host Object for all tasks
            foreach (Target t in project.Targets)
            {
                // Every task in every target gets this task's host object, which may be null.
                foreach (BuildTask task in t)
                {
                    task.HostObject = this.HostObject;
                }
            }
            // Set the properties collection
            if (Properties != null)
            {
                // Properties is read as "A=1;B=x=y". The split stops at the first '=', so this
                // sets A to "1" and B to "x=y". Entries without '=' are skipped.
                foreach (string prop in Properties.Split(';'))
                {
                    string[] tokens = prop.Split(new char[]{'='}, 2);
                    if (tokens.Length == 2)
                        project.SetProperty(tokens[0], tokens[1]);
                }
            }
            
            // Targets is required, and "Clean;Build" builds both targets in the order given.
            return project.Build(Targets.Split(';'));
        }
    }
}
