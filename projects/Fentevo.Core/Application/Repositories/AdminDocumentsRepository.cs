/*
 * Static wrappers over AdminDocumentMap for reading, inserting, updating and deleting admin
 * documents, plus one filtered list query. Results are passed straight through from the map.
 */
using Fentevo.Domain;
using Fentevo.DomainMaps;
using System.Data;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories
{
    public class AdminDocumentsRepository
    {
        public static AdminDocument Get(int id)
        {
            return AdminDocumentMap.Select(id);
        }

        public static int AddAdminDocument(AdminDocument document)
        {
            return AdminDocumentMap.Insert(document);
        }

        public static int UpdateAdminDocument(AdminDocument document)
        {
            return AdminDocumentMap.Update(document);
        }

        public static int DeleteAdminDocument(AdminDocument document)
        {
            return AdminDocumentMap.Delete(document);
        }

        /// <summary>
        /// Returns one admin's documents of one type, with the latest valid-from date first. Ties
        /// are ordered by later valid-to date, then by higher Id.
        /// </summary>
        public static List<AdminDocument> GetDocumentsForAdmin(int adminId, UserDocumentTitle documentType)
        {
            string qry = string.Join("\n", new string[]
                    {
                        "WHERE AdminId = " + DBManager.DbParamChar + "adminId",
                        "AND DocumentTypePlain = " + DBManager.DbParamChar + "documentType",
                        "ORDER BY DocumentValidFrom DESC, DocumentValidTo DESC, Id DESC"
                    });


            // Both values are declared as Int32 parameters; documentType is an enum compared
            // against the DocumentTypePlain column.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter
                {
                    Name = "adminId",
                    ParamType = DbType.Int32,
                    Value = adminId
                },
                new DbMapParameter
                {
                    Name = "documentType",
                    ParamType = DbType.Int32,
                    Value = documentType
                }
            };

            var documents = AdminDocumentMap.SelectAllWhere(qry, parameters);
            return documents;
        }
    }
}
