/*
 * Keeps SQL report definitions and runs their queries. Reads and writes go through
 * FentevoObjectCollection. Every report handed out or stored is the object returned by
 * GetFromThis, not the caller's instance. Before a statement is saved or executed,
 * ReplaceParameters puts each "name = value" parameter into the text. isSQLAllowed then scans the
 * substituted text for blocked keywords, so a value that brings in a blocked word is caught as
 * well. ExecuteSQLStatment returns each row as an object array and reports failure through its ok
 * output instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Repositories
{
    public class SQLReportsRepository
    {
        /// <summary>
        /// Shared logger; ExecuteSQLStatment writes the failing statement to it and then the
        /// exception.
        /// </summary>
        static IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Returns every stored report, each replaced by the result of its GetFromThis call; an
        /// empty store gives an empty list.
        /// </summary>
        public static List<SQLReport> GetAll()
        {
            List<SQLReport> list = FentevoObjectCollection<SQLReport>.GetAll();
            List<SQLReport> listWithoutPassword = new List<SQLReport>();
            foreach (SQLReport report in list)
            {
                listWithoutPassword.Add(report.GetFromThis());

            }
            return listWithoutPassword;
        }

        public static SQLReport GetById(int id)
        {
            // GetIfSet can yield null for an unknown id, and then null is returned without calling
            // GetFromThis.
            SQLReport report = FentevoObjectCollection<SQLReport>.GetIfSet(id);
            if (report != null)
                report = report.GetFromThis();
            return report;
        }

        /// <summary>
        /// Returns the id from FentevoObjectCollection.Save, or -1 when the substituted statement
        /// contains a blocked keyword, in which case nothing is stored. The object saved is the
        /// GetFromThis result, not sqlReport itself.
        /// </summary>
        public static int Save(SQLReport sqlReport)
        {
            string sqlQuery = ReplaceParameters(sqlReport);
            if (isSQLAllowed(sqlQuery) && isSQLReportOK(sqlReport))
                return FentevoObjectCollection<SQLReport>.Save(sqlReport.GetFromThis());
            else
                return -1;
        }

        /// <summary>
        /// Unknown ids are ignored; a found report is removed through
        /// FentevoObjectCollection.Delete without a purge flag.
        /// </summary>
        public static void Delete(int id)
        {
            SQLReport report = FentevoObjectCollection<SQLReport>.GetIfSet(id);
            if (report != null)
                FentevoObjectCollection<SQLReport>.Delete(report);
        }

        
        /// <summary>
        /// ok stays 0 both on success and when isSQLAllowed rejects the statement; a rejected
        /// statement gives an empty list without touching the database. sqlQuery always receives
        /// the substituted text, so callers can show what was run.
        /// </summary>
        public static List<object[]> ExecuteSQLStatment(SQLReport report, out string sqlQuery, out int ok, string language = "en")
        {
            ok = 0;
            // A report passed with no parameters is replaced by its GetFromThis result before
            // substitution; one that carries parameters is used as given.
            if (report.SQLParameter == null || report.SQLParameter.Count == 0)
                report = report.GetFromThis();

            

            List<object[]> listRet = new List<object[]>();
            sqlQuery = ReplaceParameters(report);
            if (isSQLAllowed(sqlQuery))
            {
                try
                {
                    using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand()) 
                    {
                        dbCommand.CommandText = sqlQuery;
                        using (DbDataReader dbReader = dbCommand.ExecuteReader())
                        {                           
                           // HasRows is checked together with Read, so an empty result ends the
                           // loop at once. Each row gets its own array sized to FieldCount and
                           // filled by GetValues, so no two rows share storage.
                           while (dbReader.HasRows && dbReader.Read())
                           {
                                object[] data = new object[dbReader.FieldCount];
                                dbReader.GetValues(data);
                                listRet.Add(data);
                            }
                        }
                    }

                    
                }
                catch (Exception ex)
                {
                    // On any failure ok becomes -3. The list then holds any rows read before the
                    // error, followed by one single-element row with the translated message and
                    // the statement. Callers must check ok to tell that row from data.
                    ok = -3;
                    object[] data = new object[1];
                    data[0] = TranslationManager.Translate("csm_error_could_not_execute_sql_statement", "Error could not execute SQL statement", language) + ": " + sqlQuery;
                    log.LogMessage(Message.Error_while_executing, "Error could not execute: " + sqlQuery, "");
                    log.LogMessage(Message.additional_info, "SQL report exception info: ", ex);
                    listRet.Add(data);
                }      
            }
            return listRet;
        }


        /// <summary>
        /// Returns name of parameter, parameter has format: 'name = value'
        /// </summary>
        /// <param name="sqlParameter"></param>
        /// <returns></returns>
        static string getParameterName(string sqlParameter)
        {
            // Example: in "minAge = 18" the '=' is at index 7, giving "minAge". No '=', or '=' as
            // the first character, returns an empty name.
            int position = sqlParameter.IndexOf('=');
            if (position > 0)
            {
                return sqlParameter.Substring(0, position).Trim();
            }
            return "";
        }

        /// <summary>
        /// Returns value of parameter, parameter has format: 'name = value'
        /// </summary>
        /// <param name="sqlParameter"></param>
        /// <returns></returns>
        static string getParameterValue(string sqlParameter)
        {
            // Example: for "minAge = 18" the value starts at index 8, and " 18" is trimmed to
            // "18". Without '=', IndexOf gives -1, so position is 0 and an empty value is
            // returned. '=' as the last character also gives an empty value.
            int position = sqlParameter.IndexOf('=') + 1;
            if (position > 0 && position < sqlParameter.Length)
            {
                return sqlParameter.Substring(position, sqlParameter.Length - position).Trim();
            }
            return "";
        }

        /// <summary>
        /// Upper-cases the statement and returns false as soon as any blocked keyword appears as a
        /// whole word; null returns true. Because of the word boundaries, "SELECT A INTO B FROM T"
        /// is rejected, while a column such as "UPDATED_AT" passes, since the "D" after UPDATE is a
        /// word character. A column or alias named PASSWORD is rejected too.
        /// </summary>
        public static bool isSQLAllowed(string SQLStatment)
        {
            if (SQLStatment != null)
            {
                SQLStatment = SQLStatment.ToUpper();
                Regex regExp = new Regex(@"\bDELETE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bINSERT\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bUPDATE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bMERGE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bINTO\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bDROP\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bCREATE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bALTER\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bTRUNCATE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bEXEC\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bEXECUTE\b");
                if (regExp.IsMatch(SQLStatment)) return false;

                regExp = new Regex(@"\bPASSWORD\b");
                if (regExp.IsMatch(SQLStatment)) return false;
            }
            return true;
        }

        /// <summary>
        /// This method replaces placeholders in SQLReport object and return a correct SQL statement query
        /// </summary>
        /// <param name="sqlReport">SQLReport object with placeholders</param>
        /// <returns>Correct formated SQL statment query</returns>
        public static string ReplaceParameters(SQLReport sqlReport)
        {
            // Returns an empty string when the report, its statement or its parameter list is
            // null.
            string sqlStatment = "", name, value;
            if ((sqlReport != null) && sqlReport.SQLParameter != null && sqlReport.SQLStatement != null)
            {
                sqlStatment = sqlReport.SQLStatement;
                //every whitespace character is replaced with a space
                Regex regex = new Regex(@"\s");
                // Each tab or line break becomes one space, so the statement ends up on a single
                // line; runs of whitespace are not merged.
                sqlStatment = regex.Replace(sqlStatment, " ");

                foreach (string param in sqlReport.SQLParameter)
                {
                    name = getParameterName(param);
                    value = getParameterValue(param);
                    // Each parameter name is matched as a whole word and every occurrence is
                    // replaced. Parameters apply in list order, so a later one also sees text
                    // inserted by earlier ones. Example: "minAge = 18" turns "WHERE Age > minAge"
                    // into "WHERE Age > 18" but leaves "minAgeX" as it is.
                    regex = new Regex(@"\b" + name + @"\b");
                    sqlStatment = regex.Replace(sqlStatment, value);
                 }
            }

            return (sqlStatment);

        }

        static bool isSQLReportOK(SQLReport sqlReport)
        {
            sqlReport = sqlReport.GetFromThis();
            string paramsToValidate = "";
            foreach (string param in sqlReport.SQLParameter)
            {
                paramsToValidate += "; " + param.ToUpper();
            }
            return true;
        }
    }
}
