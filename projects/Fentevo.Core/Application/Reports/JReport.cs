/*
 * Renders a report template to a PDF with a Siberix report and tells an optional callback how far
 * it has got. Generate loads the template relative to the current directory and publishes to the
 * given directory or the configured one. One shared OperationProgress is sent after loading at 30
 * and at the end at 100. For Events reports, onProgress rescales the callback's own progress into
 * the first 30.
 */
using System;
using Siberix.Report;

using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Utils;

using Fentevo.FentevoLib.Logger;


namespace Fentevo.Application.Reports
{
	public class JReport
	{

		public static ReportTypes[] TAReports = new ReportTypes[]
		{
			ReportTypes.ActNotServedTA_2004
		};


		#region declarations

		private IMessageLog log = MessageLogFactory.GetMessageLogger();
		private OperationProgress operationProgress;
		private ReportTypes ReportType;
		private OperationProgress.OnProgress callbackOnProgress;

		#endregion
		#region constructor

		public JReport(ReportTypes reportType = ReportTypes.Undefined)
		{
			operationProgress = new OperationProgress();
			this.ReportType = reportType;
		}

		#endregion
		#region main methods

		/// <summary>
		/// The directory reports are published to, the one Generate uses when no path is given.
		/// </summary>
		public static string GetReportPath()
		{
			return CodeksConfigManager.GeneratedReportsDirectory;
		}

		public string Generate(string templatePath,
			Siberix.Report.ICallback callback,
			string filename,
			string pdfPath = null,
			OperationProgress.OnProgress callbackOnReportProgress = null)
		{
			// Kept in a field so that onProgress, called by the Events callback during loading,
			// can forward progress.
			this.callbackOnProgress = callbackOnReportProgress;
			try
			{
				var r = new Siberix.Report.Report();

				switch (ReportType)
				{
					// Only Events reports wire in intermediate progress; other types jump straight
					// to 30.
					case ReportTypes.Events:
						(callback as EventsCallback).OnProgress = onProgress;
						break;
				}

				r.Callback = callback;
				if (callbackOnReportProgress != null)
				{
					callbackOnReportProgress(operationProgress);
				};
				r.Load(Environment.CurrentDirectory + "//" + templatePath);

				operationProgress.Progress = 30;
				if (callbackOnReportProgress != null)
				{
					callbackOnReportProgress(operationProgress);
				};
				if (pdfPath == null)
				{
					pdfPath = CodeksConfigManager.GeneratedReportsDirectory;
				};
				// An empty path is left as is, so the file name is combined without a separator
				// prefix.
				if (pdfPath != string.Empty)
				{
					pdfPath = JDirectory.IncludeTrailingPathSeparator(pdfPath);
				}
				r.Publish(JDirectory.SafePathCombine(pdfPath, filename), FileFormat.PDF);

				operationProgress.Progress = 100;
				if(callbackOnReportProgress!= null)
				{
					callbackOnReportProgress(operationProgress); 
				};

				return filename; 
				
			}
			catch (Exception ex)
			{
				log.LogMessage(Message.SystemError, "Generate", ex);
				Console.WriteLine(ex.ToString());
				// An empty string, not the file name, tells callers the report failed.
				return string.Empty;
			}
		}

		private void onProgress(OperationProgress progress)
		{
			if(this.callbackOnProgress != null)
			{
				// Maps the callback's 0–100 onto 0–30, so 50 becomes 15.
				this.operationProgress.Progress = 30*progress.Progress/100;
				this.callbackOnProgress(this.operationProgress);
			}
		}

		#endregion
	}
}
