/*
 * Runs report generation as a background job. The constructor stores the template path, output
 * name and callback, and registers BackgroundTaskFunctionGenerateReport as the task function,
 * which receives the task object. That function builds a JReport and forwards its progress into
 * this task's Report. It then marks the task finished, or failed on any exception.
 */
using System;

using Siberix.Report;

using Fentevo.Domain;


using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils.DB_Utils;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Jobs;


using Fentevo.Application.Reports;

namespace Fentevo.Application.Managers
{
    public class BackgroundTaskGenerateReport : Fentevo.FentevoLib.Jobs.BackgroundTask
    {
        private string FileName;
        private string TemplatePath;
        private int ReportType;
        private Siberix.Report.ICallback Callback;

        public BackgroundTaskGenerateReport(string sessionId, string fileName, string templatePath, int reportType, Siberix.Report.ICallback callback, OperationProgress.OnProgress onProgress = null)
            : base(sessionId, null)
        {
            this.FileName = fileName;
            this.TemplatePath = templatePath;
            this.TaskFunction = new Fentevo.FentevoLib.Jobs.BackgroundTask.BackgroundTaskFunction(this.BackgroundTaskFunctionGenerateReport);
            this.Callback = callback;
            this.ReportType = reportType;
            this.OnProgress = onProgress;
        }

        public void BackgroundTaskFunctionGenerateReport(Object task)
        {
            try
            {
                // The argument is cast back to this type, so any other object throws and ends up
                // in the catch as a failure.
                BackgroundTaskGenerateReport generateReportTask = (BackgroundTaskGenerateReport)task;
                JReport report = new JReport(ReportTypes.QUALITY_CONTROL_COST);

                // FileName is replaced by whatever Generate returns, so GetFileName gives the
                // requested name only until this assignment runs.
                FileName = report.Generate(generateReportTask.TemplatePath, generateReportTask.Callback, generateReportTask.FileName, null, new OperationProgress.OnProgress(this.progressDelegate));

                this.Finished();
            }
            catch (Exception e)
            {
                // The exception message goes into the current progress object before Failed, so
                // the reason stays with the task's report.
                this.Report.Progress.SystemMessage = e.Message; 
                this.Failed();
            }
        }

        public string GetFileName()
        {
            return FileName;
        }

        private void progressDelegate(OperationProgress progress)
        {
            // Replaces the whole progress object instead of copying fields into the existing one.
            this.Report.Progress = progress;
        }
    }
}
