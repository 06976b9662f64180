/*
 * Saves custom report definitions, with optional uploaded spreadsheet templates, through
 * FentevoObjectCollection. UpdateSaveCustomReport cuts the definition to maxSize characters and
 * makes sure it contains an exactly cased "[Report]" marker. It then copies the editable fields
 * onto the stored instance for that Id, or onto a new one. When a template name is given, it reads
 * the file from the temp directory, checks the extension against TemplateTypes and deletes the
 * file before saving.
 */
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Repositories.TA
{
	public class CustomReportsRepository
	{
		/// <summary>
		/// The limit is in characters and is applied before the marker step, so a prepended
		/// "[Report]\n" can make the saved text up to nine characters longer.
		/// </summary>
		static int maxSize = 32000;

		private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CustomReportsRepository), "");

		public static void UpdateSaveCustomReport(CustomReport customReport, string uploadedTemplateName)
		{
			if (customReport != null && customReport.ReportDefinition != null && customReport.ReportDefinition.Length > maxSize)
				customReport.ReportDefinition = customReport.ReportDefinition.Substring(0, maxSize);

			// Traži [Report] prileko da omogući serijske reportove
			if (customReport.ReportDefinition != null && !customReport.ReportDefinition.Contains("[Report]"))
			{
				// If [Report] exists with different letter casing, normalize it in place
				int index = customReport.ReportDefinition.IndexOf("[Report]", StringComparison.OrdinalIgnoreCase);
				// This finds a differently cased marker. For example, "[report]" at index 0 is
				// swapped for "[Report]", and the text from index 8 on is kept. Only the first
				// occurrence is changed.
				if (index >= 0)
				{
					// Replace the existing occurrence with [Report]
					customReport.ReportDefinition = customReport.ReportDefinition.Substring(0, index) + "[Report]" + customReport.ReportDefinition.Substring(index + 8); // +8 for length of "[Report]"
				}
				else
				{
					// Ako ne postoji, Dodajemo [Report] na početak
					customReport.ReportDefinition = "[Report]\n" + customReport.ReportDefinition;
				}
			}
			// Use existing CustomReport if exists
			CustomReport existing = FentevoObjectCollection<CustomReport>.GetIfSet(customReport.Id);

			// Only Name, OwnerId, ReportDefinition and ReportType are copied, so a new instance
			// gets no Id from customReport. A stored instance keeps its template fields unless a
			// new file is uploaded.
			if (existing == null)
				existing = new CustomReport();

			existing.Name = customReport.Name;
			existing.OwnerId = customReport.OwnerId;
			existing.ReportDefinition = customReport.ReportDefinition;
			existing.ReportType = customReport.ReportType;

			if (!string.IsNullOrWhiteSpace(uploadedTemplateName))
			{
				string tempPath = JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, uploadedTemplateName);
				if (!File.Exists(tempPath))
				{
					throw new Exception("Uploaded template file missing");
				}

				// Provera tipa fajla
				string extension = Path.GetExtension(tempPath).Replace(".", "").ToLower();
				// The extension is lowercased without its dot, so "Plan.XLSX" becomes "xlsx" and
				// is then matched against the TemplateTypes names. Both throws in this block leave
				// the temp file in place.
				if (Enum.TryParse<TemplateTypes>(extension, out _))
				{
					existing.TemplateName = uploadedTemplateName;
					existing.TemplateFile = File.ReadAllBytes(tempPath);
				}
				else
				{
					throw new Exception("Unsupported template file type. Supported types: xls, xlsx, ods");
				}

				//Delete file
				if (File.Exists(tempPath))
				{
					// A failed delete is only logged, and the report is still saved.
					try
					{
						File.Delete(tempPath);
					}
					catch (Exception ex)
					{
						log.LogMessage(Message.ERROR, "Error deleting temporary file: " + tempPath, "", nameof(UpdateSaveCustomReport), ex, 10);
					}
				}
			}

			FentevoObjectCollection<CustomReport>.Save(existing);
		}

		public static CustomReport Get(int id)
		{
			return FentevoObjectCollection<CustomReport>.GetIfSet(id);
		}

		public static List<CustomReport> GetAll()
		{
			return FentevoObjectCollection<CustomReport>.GetAll();
		}

		// Brisanje seriskog reporta.
		public static void Delete( int id )
		{
			// An unknown id does nothing.
			CustomReport customReport = FentevoObjectCollection<CustomReport>.GetIfSet( id );
			if ( customReport != null )
			{
				FentevoObjectCollection<CustomReport>.Delete( customReport );
			}
		}

		public static void Delete( CustomReport customReport )
		{
			FentevoObjectCollection<CustomReport>.Delete( customReport );
		}
	}
}
