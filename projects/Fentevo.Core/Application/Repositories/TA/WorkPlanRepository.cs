/*
 * Manages work plan spreadsheet templates and the data rows of the plans built on them. Templates
 * are stored as file bytes and reopened with GemBox.Spreadsheet, with load options and output
 * format chosen from the file extension; the static constructor seeds built-in templates from the
 * template directory. RecalculateWorkplansWithTemplate scans the template's first sheet for
 * statistic-list and custom-value commands, parsed by ParseTemplateFunctionCall, then rebuilds
 * every plan using that template so it holds one row per found statistic and custom key, reusing
 * existing rows. Everything else reads, saves or deletes directly through FentevoObjectCollection.
 */
using System.Text;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Reports.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Definitions;
using System.Linq.Expressions;

namespace Fentevo.Application.Repositories.TA;

public static class WorkPlanRepository
{
    private static readonly string[] internalTemplates;

    static WorkPlanRepository()
    {
        internalTemplates = new string[]
        {
            "LDN_2025-2026.xlsx"
        };

        // A built-in template is added only when no stored template has its file name and the file
        // exists in the template directory, so repeated starts do not add it again.
        var existingFileNames = GetAllTemplates().Select(t => t.FileName);

        foreach (var templateFileName in internalTemplates)
        {
            if (!existingFileNames.Contains(templateFileName))
            {
                string fullPathTemplateFile = JDirectory.SafePathCombine(CodeksConfigManager.WorkplanTemplateFilesDirectory, templateFileName);
                if(File.Exists(fullPathTemplateFile))
                {
                    //inserisco nuovo template default
                    WorkPlanTemplate template = new()
                    {
                        Name = Path.GetFileNameWithoutExtension(fullPathTemplateFile),
                        FileName = Path.GetFileName(templateFileName),
                        PeriodMode = PeriodModes.PerMinutes,
                        TemplateFile = File.ReadAllBytes(fullPathTemplateFile)
                    };

                    SaveWorkPlanTemplate(template);
                }
            }
        }
    }
    public static List<WorkPlanTemplate> GetAllTemplates()
    {
        return FentevoObjectCollection<WorkPlanTemplate>.GetAll();
    }

    public static bool TemplateWithNameExists(string name)
    {
        return FentevoObjectCollection<WorkPlanTemplate>.GetAll().Count(t => t.Name == name) > 0;
    }
    public static bool TemplateWithNameExistsExceptExisting(string name, int templateId)
    {
        // Excludes the template with templateId so it does not count against itself: with Id 1 "A"
        // and Id 2 "B", ("A", 1) gives false and ("A", 2) gives true.
        var otherTemplatesWithSameName = FentevoObjectCollection<WorkPlanTemplate>.GetAll().Count(t => t.Name == name && t.Id != templateId);
        return otherTemplatesWithSameName > 0;
    }

    public static WorkPlanTemplate GetWorkPlanTemplate(int id)
    {
        return FentevoObjectCollection<WorkPlanTemplate>.Get(id);
    }

    public static WorkPlanTemplate? GetWorkPlanTemplateIfSet(int id)
    {
        // Returns null when no template has this Id; GetExcelFileFromTemplete then returns no
        // workbook.
        return FentevoObjectCollection<WorkPlanTemplate>.GetOneByPropertyIfSet(nameof(WorkPlanTemplate.Id), id);
    }

    public static string GetWorkPlanTemplateHTML(int templateId)
    {
        string ret = null;

        ExcelFile excelFile = GetExcelFileFromTemplete(templateId);

        var sb = new StringBuilder();
        var html = new HtmlSaveOptions
        {
            HtmlType = HtmlType.Simple,
            WriteCellAddress = true
        };

        using var ms = new MemoryStream();
        // The workbook is written as simple HTML with cell addresses into memory, then decoded
        // with the same encoding the HTML options used.
        excelFile.Save(ms, html);
        sb.Append(html.Encoding.GetString(ms.ToArray()));

        ret = sb.ToString();

        return ret;
    }

    public static ExcelFile GetExcelFileFromTemplete(int templateId)
    {
        FileFormat format = FileFormat.Xlsx;
        return GetExcelFileFromTemplete(templateId, ref format);
    }
    public static ExcelFile GetExcelFileFromTemplete(int templateId, ref FileFormat outputFormat)
    {
        WorkPlanTemplate? template = GetWorkPlanTemplateIfSet(templateId);

        return GetExcelFileFromTemplete(template, ref outputFormat);
    }

    public static ExcelFile GetExcelFileFromTemplete(WorkPlanTemplate? template, ref FileFormat outputFormat)
    {
        // A null template returns null and leaves outputFormat as the caller passed it.
        if (template != null)
        {
            LoadOptions loadOpt;
            // Matches the lowercased extension: .ods and .xls get their own load options and
            // format, while .xlsx and any other or missing extension are treated as Xlsx.
            switch (Path.GetExtension(template.FileName).ToLower())
            {
                case ".ods":
                    loadOpt = new OdsLoadOptions { PreserveUnsupportedFeatures = true };
                    outputFormat = FileFormat.Ods;
                    break;
                case ".xls":
                    outputFormat = FileFormat.Xls;
                    loadOpt = new XlsLoadOptions { PreserveUnsupportedFeatures = true };
                    break;
                case ".xlsx":
                default:
                    outputFormat = FileFormat.Xlsx;
                    loadOpt = new XlsxLoadOptions { PreserveUnsupportedFeatures = true };
                    break;

            }

            using (var ms = new MemoryStream(template.TemplateFile))
            {
                ExcelFile workbook = ExcelFile.Load(ms, loadOpt);
                return workbook;
            }
        }
        else return null;
    }

    public static void SaveWorkPlanTemplate(WorkPlanTemplate template)
    {
        FentevoObjectCollection<WorkPlanTemplate>.Save(template);
    }

    public static void DeleteWorkPlanTemplate(WorkPlanTemplate template)
    {
        FentevoObjectCollection<WorkPlanTemplate>.Delete(template);
    }

    public static List<WorkPlan>? GetWorkPlansForTemplate(int workPlanTemplateId)
    {
        return FentevoObjectCollection<WorkPlan>.GetByPropertyIfSet(nameof(WorkPlan.WorkPlanTemplateId), workPlanTemplateId);
    }

    public static List<WorkPlan>? GetUsersWorkPlans(int userId)
    {
        return FentevoObjectCollection<WorkPlan>.GetAllByProperty(nameof(WorkPlan.UserId), userId);
    }
    public static bool WorkPlanExists(int workPlanId)
    {
        return FentevoObjectCollection<WorkPlan>.GetOneByPropertyIfSet(nameof(WorkPlan.Id), workPlanId) != null;
    }
    public static WorkPlan? GetWorkPlan(int workPlanId)
    {
        return FentevoObjectCollection<WorkPlan>.GetOneByPropertyIfSet(nameof(WorkPlan.Id), workPlanId);
    }

    public static void SaveWorkPlan(WorkPlan workPlan)
    {
        FentevoObjectCollection<WorkPlan>.Save(workPlan);
    }

    public static void DeleteWorkPlan(WorkPlan plan)
    {
        FentevoObjectCollection<WorkPlan>.Delete(plan);
    }

    public static List<WorkPlanData> GetUsersWorkPlanData(int workPlanId)
    {
        var workPlanData = FentevoObjectCollection<WorkPlanData>.GetAllByProperty(nameof(WorkPlanData.WorkPlanId), workPlanId);
        return workPlanData;
    }

    public static void SaveWorkPlanData(WorkPlanData data)
    {
        FentevoObjectCollection<WorkPlanData>.Save(data);
    }

    public static void SaveWorkPlanData(List<WorkPlanData> allData)
    {
        foreach (var data in allData)
        {
            SaveWorkPlanData(data);
        }
    }

    public static void DeleteWorkPlanData(int workPlanId)
    {
        var workPlanData = FentevoObjectCollection<WorkPlanData>.GetAllByProperty(nameof(WorkPlanData.WorkPlanId), workPlanId);
        // Removes every data row of the plan.
        FentevoObjectCollection<WorkPlanData>.Delete(workPlanData);
    }

    public static void UpdateWorkPlanData(int workPlanId, List<WorkPlanData> data)
    {
        var existingData = FentevoObjectCollection<WorkPlanData>.GetAllByProperty(nameof(WorkPlanData.WorkPlanId), workPlanId);
        var newDataIds = data.Select(d => d.Id).ToList();
        // Stored rows whose Id is absent from data are deleted, then every row in data is saved.
        // Example: stored Ids 1, 2, 3 and data with Ids 2 and 3 delete row 1 and save rows 2 and
        // 3.
        var data2Delete = existingData.Where(d => !newDataIds.Contains(d.Id)).ToList();

        FentevoObjectCollection<WorkPlanData>.Delete(data2Delete);
        SaveWorkPlanData(data);
    }

    public static void RecalculateWorkplansWithTemplate(int templateId)
    {
        Dictionary<int, WorkPlanData> allWorkplanData = new Dictionary<int, WorkPlanData>();

        ExcelFile excelWorkbook = GetExcelFileFromTemplete(templateId);
        // Only the first worksheet is scanned; the loaded workbook is changed in memory only.
        ExcelWorksheet myWorksheet = excelWorkbook.Worksheets[0];

        List<Statistic> allStats = StatisticsRepository.GetAll();

        var cmdPrefix = CustomReportGenerator.cmdPrefix + "LIST_STATISTICS";
        List<int> statIds = new ();

        // Each found command cell is cleared at the end of the loop, so the next FindText moves to
        // the next command instead of finding the same cell again.
        while (myWorksheet.GetUsedCellRange(true).FindText(cmdPrefix, out int cmdRow, out int cmdCol))
        {
            string cmdLine = myWorksheet.Cells[cmdRow, cmdCol].StringValue;
            var templateFunction = ParseTemplateFunctionCall(cmdLine);

            if (templateFunction.Parameters != null && templateFunction.Parameters.ContainsKey("StatGroupIdentifier"))
            {
                // All statistics of the named group are collected; a name giving an id of 0 or
                // less adds nothing.
                int idGroup = StatisticsRepository.GetStatisticsGroupIdByName(templateFunction.Parameters["StatGroupIdentifier"]);

                if (idGroup > 0)
                    statIds.AddRange(allStats.FindAll(stat => stat.StatGroupId == idGroup).Select(s => s.Id));
            }

            myWorksheet.Cells[cmdRow, cmdCol].Clear();
        }

        // Several commands may list overlapping groups, so duplicate statistic ids are removed.
        statIds = statIds.Distinct().ToList();

        List<Tuple<string, string>> customKeys = new ();

        while (myWorksheet.GetUsedCellRange(true).FindText(CustomReportGenerator.cmdPrefix + "{", out int cmdRow, out int cmdCol))
        {
            string cmdLine = myWorksheet.Cells[cmdRow, cmdCol].Value.ToString();
            // Drops the first two characters and splits the rest on braces, so one cell can hold
            // several commands: a remainder "{F(valueId=a, default=5)}{F(valueId=b)}" yields
            // F(valueId=a, default=5) and F(valueId=b).
            cmdLine = cmdLine.Remove(0, 2);
            var commands = cmdLine.Split(new string[]{ "{", "}" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var command in commands)
            {
                var functionCall = ParseTemplateFunctionCall(command);
                if (functionCall.Parameters != null && functionCall.Parameters.ContainsKey("valueId"))
                {
                    var value = "";
                    if (functionCall.Parameters.ContainsKey("default"))
                        value = functionCall.Parameters["default"];

                    // Only the first occurrence of a valueId is kept, with its default (empty when
                    // none was given).
                    if (!customKeys.Any(k => k.Item1 == functionCall.Parameters["valueId"]))
                        customKeys.Add(new Tuple<string, string>(functionCall.Parameters["valueId"], value));
                }
            }
            myWorksheet.Cells[cmdRow, cmdCol].Clear();
        }

        List<WorkPlan> workPlans = GetWorkPlansForTemplate(templateId);

        // Each plan's new row list holds one row per statistic, then one per custom key.
        foreach (WorkPlan workPlan in workPlans)
        {
            var allData = GetUsersWorkPlanData(workPlan.Id);
            var newData = new List<WorkPlanData>();

            foreach (var statId in statIds) 
            {
                // An existing row for the statistic is reused with its stored values; otherwise a
                // new row for this plan is created.
                var dataToInsert = allData.FirstOrDefault(d => d.StatId == statId);
                if(dataToInsert == null)
                {
                    dataToInsert = new WorkPlanData
                    {
                        WorkPlanId = workPlan.Id,
                        StatId = statId,
                    };
                }
                newData.Add(dataToInsert);
            }

            foreach (var keyValuePair in customKeys)
            {
                string customValueId = keyValuePair.Item1;
                string defaultValue = keyValuePair.Item2;

                var dataToInsert = allData.FirstOrDefault(d => d.CustomValueId == customValueId);

                // New custom rows start with the template's default; existing rows keep their
                // current value.
                if (dataToInsert == null)
                {
                    dataToInsert = new WorkPlanData
                    {
                        WorkPlanId = workPlan.Id,
                        CustomValueId = customValueId,
                        CustomValue = defaultValue
                    };
                }
                newData.Add(dataToInsert);
            }

            // Rows for statistics or keys no longer in the template are deleted here, because
            // their Ids are missing from newData.
            UpdateWorkPlanData(workPlan.Id, newData);
        }
    }

    /// <summary>
    /// Parsed form of a command such as Name(params)format; Parameters and Format stay null when
    /// absent.
    /// </summary>
    internal struct TemplateFunctionCall
    {
        public string FunctionName { get; set; }
        public Dictionary<string, string> Parameters { get; set; }
        public string Format { get; set; }
    }

    /// <summary>
    /// Ok, per ora non sono sicuro che funzioni molto bene, ma era l'unica cosa al momento che potesse permettere di prendere più
    /// parametri in un comando
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    internal static TemplateFunctionCall ParseTemplateFunctionCall(string line)
    {
        TemplateFunctionCall toReturn = new ();
        // Splits on both parentheses: "F(a=1, b)x" gives "F", "a=1, b" and "x", so FunctionName is
        // F and Format is x. Without any parenthesis there is one part and nothing is set.
        var splitLine = line.Split(new char[] { '(', ')' });
        if(splitLine.Length > 1)
        {
            if (!string.IsNullOrWhiteSpace(splitLine[0]))
            {
                //Function Name
                toReturn.FunctionName = splitLine[0];
            }

            if (!string.IsNullOrWhiteSpace(splitLine[1]))
            {
                int i = 0;
                // Each comma item becomes a pair: with "=" its trimmed parts are key and value,
                // without it a counting key is used, so "a=1, b" gives a→1 and 0→b. A repeated key
                // makes ToDictionary throw an ArgumentException.
                toReturn.Parameters = splitLine[1]
                    .Split(',')
                    .Select(item => item.Split('='))
                    .ToDictionary(s => s.Length > 1 ? s[0].Trim() : (i++).ToString(), 
                                    s => s.Length > 1 ? s[1].Trim() : s[0].Trim());
            }

            if (splitLine.Length > 2 && !string.IsNullOrWhiteSpace(splitLine[2]))
            {
                //format
                toReturn.Format = splitLine[2];
            }
        }

        return toReturn;
    }
}
