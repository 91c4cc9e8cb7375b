/*
 * Forwards the events of an MSBuild engine into a task's logging helper, so that output from a
 * nested build shows up in the calling task's own log. Initialize subscribes four handlers to the
 * event source. Errors, messages and warnings are copied field by field into the matching call on
 * the helper, and the start of a target becomes a low-importance message. If the helper given to
 * the constructor is null, every handler drops its event.
 */
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
namespace TCTasks
{
    public class PassThruLogger : Microsoft.Build.Utilities.Logger
    {
        /// <summary>
        /// The helper that receives all forwarded output. Each handler checks it for null, so a
        /// logger built with null is silently inert.
        /// </summary>
        TaskLoggingHelper _Log;

        public PassThruLogger(TaskLoggingHelper log)
        {
            _Log = log;
        }
        
        public override void Initialize(IEventSource eventSource)
        {
            // Only these four events are subscribed, so other engine events, such as project start
            // and finish, are not forwarded.
            eventSource.ErrorRaised +=
                new BuildErrorEventHandler(eventSource_ErrorRaised);
            eventSource.MessageRaised +=
                new BuildMessageEventHandler(eventSource_MessageRaised);
            eventSource.TargetStarted +=
                new TargetStartedEventHandler(eventSource_TargetStarted);
            eventSource.WarningRaised +=
                new BuildWarningEventHandler(eventSource_WarningRaised);
        }

        private void eventSource_ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            if (_Log != null)
                _Log.LogError(e.Subcategory, e.Code, e.HelpKeyword, e.File, 
                    e.LineNumber, e.ColumnNumber, e.EndLineNumber, 
                    e.EndColumnNumber, e.Message);
        }

        private void eventSource_MessageRaised(object sender, 
            BuildMessageEventArgs e)
        {
            if (_Log != null)
                _Log.LogMessage(e.Subcategory, e.Code, e.HelpKeyword, e.File,
                    e.LineNumber, e.ColumnNumber, e.EndLineNumber, 
                    e.EndColumnNumber, e.Importance, e.Message);
        }

        private void eventSource_TargetStarted(object sender, TargetStartedEventArgs e)
        {
            // Produces a line such as "Target Build in App.cbproj:", taking the target name and
            // project file from the event.
            if (_Log != null)
                _Log.LogMessage(MessageImportance.Low, "Target {0} in {1}:", 
                    e.TargetName, e.ProjectFile);
        }

        private void eventSource_WarningRaised(object sender, 
            BuildWarningEventArgs e)
        {
            if (_Log != null)
                _Log.LogWarning(e.Subcategory, e.Code, e.HelpKeyword, e.File,
                    e.LineNumber, e.ColumnNumber, e.EndLineNumber, 
                    e.EndColumnNumber, e.Message);
        }
    }
}
