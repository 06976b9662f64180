/*
 * Stores, finds and deletes user documents through UserDocumentMap, and turns the XML certificates
 * they carry into typed objects, table rows and HTML. Uploaded XML is classified by
 * DetecteBolDocumentType from its root element, deserialized with the matching type, and wrapped
 * in a new UserDocument that is returned to the caller unsaved. The UserId comes from the
 * certificate's ZZZSStevilka, or for storno documents from the earlier document found through
 * GetByDocumentId's hashed lookup. Query methods build WHERE text for
 * UserDocumentMap.SelectAllWhere and filter eBol types with the id list that the static
 * constructor prepares. Stored documents are read back with TryDeserializeEBolDocument or rendered
 * to HTML with one of three XSLT transformers that the static constructor loads once and every
 * call then shares.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.eVem;
using Fentevo.eVem.DTO;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Every member is static, so the only state is the logger, the three transformers and the type
    /// id string set up once by the static constructor.
    /// </summary>
    public class UserDocumentsRepository
    {
        /// <summary>
        /// One logger shared by all methods; the deserialization paths and the static constructor
        /// log failures and return null, false or an empty value instead of rethrowing.
        /// </summary>
        private static Fentevo.FentevoLib.Logger.IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Compiled stylesheets for the three document types that can be rendered; each stays null
        /// when the license check fails or its file cannot be opened, and ConvertContentToHTML
        /// tests for null before it transforms.
        /// </summary>
        static XslCompiledTransform eBolToHtmlTransformer = null;
        static XslCompiledTransform eModriBolToHtmlTransformer = null;
        static XslCompiledTransform ePodkToHtmlTransformer = null;

        /// <summary>
        /// Comma-separated integer values of EBolConstants.RednieBolDocumentTypeIds, pasted
        /// directly into "DocumentTypePlain IN (...)" clauses; a list whose values are 3 and 5
        /// gives "3, 5".
        /// </summary>
        static string eBolDcumentTypeIdsString;

        static UserDocumentsRepository()
        {
            // Built before the license check, so the eBol query methods still work when no
            // transformer is loaded.
            eBolDcumentTypeIdsString = String.Join(", ", EBolConstants.RednieBolDocumentTypeIds.ConvertAll(e => ((int)e).ToString()));

            // The stylesheets are loaded only when this check passes; if it fails all three fields
            // stay null and HTML conversion of those types returns null.
            if (CodeksConfigManager.haveLicense(7, 13))
            {
                // Each stylesheet has its own try block, so a missing or broken file disables only
                // its own document type and leaves the other two usable.
                try
                {
                    string file = JDirectory.SafePathCombine(CodeksConfigManager.XsltTransformationFilesDirectory, "E-BOL_SPOT_HTML_ver9.xslt");

                    using (var stream = File.OpenRead(file))
                    using (var reader = XmlReader.Create(stream))
                    {
                        eBolToHtmlTransformer = new XslCompiledTransform();
                        eBolToHtmlTransformer.Load(reader);
                    }

                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed so the static constructor can finish; an
                    // exception that escaped it would make the whole type unusable for the rest of
                    // the process.
                    log.LogMessage(FentevoLib.Logger.Message.ErrorBolToHTML, "EBol to HTML transform file missing", ex);
                }

                try
                {
                    // Second stylesheet, used only for the Modro sick-leave type, read from the
                    // same configured XSLT directory.
                    string modriFile = JDirectory.SafePathCombine(CodeksConfigManager.XsltTransformationFilesDirectory, "E-BOLmodCasPodpisaHTML.xslt");


                    using (var stream = File.OpenRead(modriFile))
                    using (var reader = XmlReader.Create(stream))
                    {
                        eModriBolToHtmlTransformer = new XslCompiledTransform();
                        eModriBolToHtmlTransformer.Load(reader);
                    }

                }
                catch (Exception ex)
                {
                    log.LogMessage(FentevoLib.Logger.Message.ErrorBolToHTML, "Modri EBol to HTML transform file missing", ex);
                }

                try
                {
                    // Third stylesheet, used for PotrdiloODarovanjuKrvi documents.
                    string file = JDirectory.SafePathCombine(CodeksConfigManager.XsltTransformationFilesDirectory, "ePODK_HTML.xslt");
                    using (var stream = File.OpenRead(file))
                    using (var reader = XmlReader.Create(stream))
                    {
                        ePodkToHtmlTransformer = new XslCompiledTransform();
                        ePodkToHtmlTransformer.Load(reader);
                    }
                }
                catch (Exception ex)
                {
                    log.LogMessage(FentevoLib.Logger.Message.ErrorBolToHTML, "ePODK to HTML transform file missing", ex);
                }
            }
        }

        /// <summary>
        /// Primary-key lookup passed to UserDocumentMap; GetEBolHTML and DeleteDocument both go
        /// through this method.
        /// </summary>
        public static UserDocument Get(int id)
        {
            return UserDocumentMap.Select(id);
        }

        /// <summary>
        /// Insert, update and delete each pass the entity straight to UserDocumentMap and return
        /// its int result unchanged; no validation happens here.
        /// </summary>
        public static int AddUserDocument(UserDocument document)
        {
            return UserDocumentMap.Insert(document);
        }

        public static int UpdateUserDocument(UserDocument document)
        {
            return UserDocumentMap.Update(document);
        }

        public static int DeleteUserDocument(UserDocument document)
        {
            return UserDocumentMap.Delete(document);
        }

        /// <summary>
        /// Returns one user's documents of one type, newest validity first: rows are sorted by
        /// DocumentValidFrom, then DocumentValidTo, then Id, all descending, so Id breaks ties
        /// between identical periods.
        /// </summary>
        public static List<UserDocument> GetDocumentsForUser(int userId, UserDocumentTitle documentType)
        {
            // The placeholders use DBManager.DbParamChar, and their names must match the Name
            // values of the DbMapParameter entries below.
            string sqlWhere =
            $@"WHERE UserId = {DBManager.DbParamChar}userId" + "\n" +
            $@"AND DocumentTypePlain = {DBManager.DbParamChar}documentType" + "\n" +
            "ORDER BY DocumentValidFrom DESC, DocumentValidTo DESC, Id DESC";

            // The enum value is sent as DbType.Int32 and compared with DocumentTypePlain, the same
            // column the other queries filter with integer lists.
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = userId },
                new DbMapParameter() { Name = "documentType", ParamType = DbType.Int32, Value = documentType }
            };

            List<UserDocument> docs = UserDocumentMap.SelectAllWhere(sqlWhere, parameters);
            return docs;
        }

        // tudi deserializira dokument
        public static async Task<UserDocument> TryDeserializeUserDocumentEBol(Stream stream)
        {
            // Stays null on every failure path: unreadable or malformed XML, an unknown type, a
            // deserialization error, or a storno whose original is not found. The built document
            // is not saved here; the caller must store it, for example with AddUserDocument.
            UserDocument deserializedDocument = null;
            try
            {
                // The whole stream is read into one string, because the same text is both parsed
                // and later stored as UTF-8 bytes in Document.
                StreamReader strReader = new StreamReader(stream);
                string text = await strReader.ReadToEndAsync();

                XmlDocument doc = new XmlDocument();
                // LoadXml throws on malformed XML; that exception reaches the outer catch, which
                // logs it and returns null.
                doc.LoadXml(text);

                // Guards against a document with no root element, for which DetecteBolDocumentType
                // would throw.
                if (doc.DocumentElement == null || doc.DocumentElement == null)
                {
                    log.LogMessage(FentevoLib.Logger.Message.ErrorDocumentDeserialization, "Loaded XML document is null", "", "TryDeserializeUserDocumentEBol");
                    return deserializedDocument;
                }

                // Classification uses only the root element's local name and, for the two
                // sick-leave types, whether an Izvajalec element exists.
                UserDocumentTitle docType = DetecteBolDocumentType(doc);

                switch (docType)
                {
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno:
                        // XmlNodeReader replays the already parsed document to XmlSerializer, so
                        // the text is not parsed a second time.
                        using (var reader = new XmlNodeReader(doc))
                        {
                            try
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(PotrdiloOZadrzanostiOdDelaZeleno));
                                var potrdilo = (PotrdiloOZadrzanostiOdDelaZeleno)serializer.Deserialize(reader);

                                // Passes an empty string and the certificate's ZZZSStevilka; the
                                // returned int is stored as UserId as it is, with no check here
                                // for an unmatched person.
                                int UserId = UserDetailsRepository.GetUserByEmsoOrSocialSecurity(string.Empty, potrdilo.ZZZSStevilka);

                                // New documents start with Status Added, Version "1", Input
                                // storage and XML file type. Document holds the original text as
                                // UTF-8, not a re-serialized object, and DocumentId holds the
                                // certificate number that a later storno looks up.
                                deserializedDocument = new Fentevo.Domain.UserDocument
                                {
                                    DateAdded = DateTime.Now,
                                    UserId = UserId,
                                    Document = System.Text.Encoding.UTF8.GetBytes(text),
                                    Version = "1",
                                    DocumentType = UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno,
                                    DocumentId = potrdilo.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                    Status = UserDocumentStatus.Added,
                                    FileStorageType = FileStorageType.Input,
                                    FileType = DocumentFileType.XML,
                                    DocumentDateIssued = potrdilo.DateIssued,
                                    DocumentValidFrom = potrdilo.DateStart,
                                    DocumentValidTo = potrdilo.DateEnd
                                };
                            }
                            catch (Exception ex)
                            {
                                // A deserialization error in this case is logged and leaves the
                                // result null; the break then leads to the final return.
                                log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing GreenSickLeaveDocument", ex);
                            }
                        }
                        break;

                    // Same flow as the case above, using the Modro class and its own serializer,
                    // with the Modro type stored on the new document.
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                        using (var reader = new XmlNodeReader(doc))
                        {
                            try
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(PotrdiloOZadrzanostiOdDelaModro));
                                var potrdilo = (PotrdiloOZadrzanostiOdDelaModro)serializer.Deserialize(reader);

                                int UserId = UserDetailsRepository.GetUserByEmsoOrSocialSecurity(string.Empty, potrdilo.ZZZSStevilka);

                                deserializedDocument = new Fentevo.Domain.UserDocument
                                {
                                    DateAdded = DateTime.Now,
                                    UserId = UserId,
                                    Document = System.Text.Encoding.UTF8.GetBytes(text),
                                    Version = "1",
                                    DocumentType = UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro,
                                    DocumentId = potrdilo.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                    Status = UserDocumentStatus.Added,
                                    FileStorageType = FileStorageType.Input,
                                    FileType = DocumentFileType.XML,
                                    DocumentDateIssued = potrdilo.DateIssued,
                                    DocumentValidFrom = potrdilo.DateStart,
                                    DocumentValidTo = potrdilo.DateEnd
                                };

                            }
                            catch (Exception ex)
                            {
                                log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing BlueSickLeaveDocument", ex);
                            }
                        }
                        break;

                    // A storno carries the number of the certificate it cancels. The user is taken
                    // from that stored original, not from a ZZZSStevilka, so if the original has
                    // not been imported yet no document is built and null is returned.
                    case UserDocumentTitle.StornoPotrdilaOZadrzanostiOdDela:
                        using (var reader = new XmlNodeReader(doc))
                        {
                            try
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(StornoPotrdilaOZadrzanostiOdDela));
                                var storno = (StornoPotrdilaOZadrzanostiOdDela)serializer.Deserialize(reader);

                                // The storno is stored with the same DocumentId as the document it
                                // cancels, so both rows get the same blind index in
                                // GetByDocumentId. The storno is given no validity dates, so those
                                // fields keep their default values.
                                string StPreklicanegaDokumenta = storno.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
                                UserDocument orgDoc = UserDocumentsRepository.GetByDocumentId(StPreklicanegaDokumenta);

                                if (orgDoc != null)
                                    deserializedDocument = new Fentevo.Domain.UserDocument
                                    {
                                        DateAdded = DateTime.Now,
                                        UserId = orgDoc.UserId,
                                        Document = System.Text.Encoding.UTF8.GetBytes(text),
                                        Version = "1",
                                        DocumentType = UserDocumentTitle.StornoPotrdilaOZadrzanostiOdDela,
                                        DocumentId = storno.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                        Status = UserDocumentStatus.Added,
                                        FileStorageType = FileStorageType.Input,
                                        FileType = DocumentFileType.XML,
                                    };
                            }
                            catch (Exception ex)
                            {
                                log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing EndOfSicknessDocument", ex);
                            }
                        }
                        break;

                    // This type is parsed by the class's own TryDeserialize on a stream instead of
                    // XmlSerializer on the node, so the text is written back into a MemoryStream
                    // as UTF-8.
                    case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                        var encoding = System.Text.Encoding.UTF8;
                        using (var docStream = new MemoryStream())
                        using (var writer = new StreamWriter(docStream, encoding))
                        {
                            writer.Write(text);
                            writer.Flush();
                            // The stream is rewound after writing; otherwise TryDeserialize would
                            // start at the end and find nothing to read.
                            docStream.Seek(0, SeekOrigin.Begin);

                            try
                            {
                                // A false result is logged and null is returned at once; the
                                // enclosing using blocks still dispose the writer and the stream.
                                if (!PotrdiloODarovanjuKrvi.TryDeserialize(docStream, out var potrdilo))
                                {
                                    log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing BloodDonationCertificate", "", "TryDeserializeUserDocumentEBol");
                                    return deserializedDocument;
                                }

                                // The user is looked up the same way as for the sick-leave types,
                                // through the certificate's ZZZSStevilka.
                                int UserId = UserDetailsRepository.GetUserByEmsoOrSocialSecurity(string.Empty, potrdilo.ZZZSStevilka);

                                deserializedDocument = new Fentevo.Domain.UserDocument
                                {
                                    DateAdded = DateTime.Now,
                                    UserId = UserId,
                                    Document = encoding.GetBytes(text),
                                    Version = "1",
                                    DocumentType = UserDocumentTitle.PotrdiloODarovanjuKrvi,
                                    DocumentId = potrdilo.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                    Status = UserDocumentStatus.Added,
                                    FileStorageType = FileStorageType.Input,
                                    FileType = DocumentFileType.XML,
                                    DocumentDateIssued = potrdilo.DateIssued,
                                    DocumentValidFrom = potrdilo.DateStart,
                                    DocumentValidTo = potrdilo.DateEnd
                                };

                            }
                            catch (Exception ex)
                            {
                                // Returns here instead of breaking; either way the result is null,
                                // because the assignment above was never reached.
                                log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing BloodDonationCertificate", ex);
                                return deserializedDocument;
                            }
                        }
                        break;

                    // Same flow as the sick-leave storno: the user comes from the original
                    // document, and nothing is built if that document is missing.
                    case UserDocumentTitle.StornoPotrdilaODarovanjuKrvi:
                        using (var reader = new XmlNodeReader(doc))
                        {
                            try
                            {
                                XmlSerializer serializer = new XmlSerializer(typeof(StornoPotrdilaODarovanjuKrvi));
                                var storno = (StornoPotrdilaODarovanjuKrvi)serializer.Deserialize(reader);

                                string StPreklicanegaDokumenta = storno.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
                                UserDocument orgDoc = UserDocumentsRepository.GetByDocumentId(StPreklicanegaDokumenta);

                                if (orgDoc != null)
                                    deserializedDocument = new Fentevo.Domain.UserDocument
                                    {
                                        DateAdded = DateTime.Now,
                                        UserId = orgDoc.UserId,
                                        Document = System.Text.Encoding.UTF8.GetBytes(text),
                                        Version = "1",
                                        DocumentType = UserDocumentTitle.StornoPotrdilaODarovanjuKrvi,
                                        DocumentId = storno.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                        Status = UserDocumentStatus.Added,
                                        FileStorageType = FileStorageType.Input,
                                        FileType = DocumentFileType.XML,
                                    };
                            }
                            catch (Exception ex)
                            {
                                log.LogMessage(Message.ErrorDocumentDeserialization, "Error while deserializing EndOfSicknessDocument", ex);
                            }
                        }
                        break;

                    // Undefined from the detector ends up here; the type is logged and the result
                    // stays null.
                    default:
                        log.LogMessage(Message.ErrorDocumentDeserialization, "Unrecognised eBol document type: " + docType.ToString(), "", "TryDeserializeUserDocumentEBol");
                        break;
                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the per-case try blocks, such as reading the stream,
                // parsing the XML or detecting the type.
                log.LogMessage(Message.ErrorTryDeserialize, $"Problem with deserializing EBol {nameof(UserDocument)}", exception);
            }

            return deserializedDocument;
        }

        /// <summary>
        /// Checks the root element's local name in a fixed order. The first two checks also use
        /// GetElementsByTagName, which searches every descendant, to test whether any Izvajalec
        /// element exists. A Zeleno root with no Izvajalec moves on to the later tests, and a
        /// document matching none of them gives Undefined.
        /// </summary>
        public static UserDocumentTitle DetecteBolDocumentType(XmlDocument doc)
        {
            // Null input throws instead of returning Undefined, so callers have to check before
            // calling, as TryDeserializeUserDocumentEBol does for the root element.
            if (doc == null)
                throw new ArgumentNullException("Unable to detect eBol document type, passed parameter is null");

            if (doc.DocumentElement == null)
                throw new ArgumentNullException("Unable to detect eBol document type, document element is null");

            // e-bol zeleno
            if (doc.DocumentElement.LocalName == PotrdiloOZadrzanostiOdDelaZeleno.RootElementName && doc.GetElementsByTagName("Izvajalec").Count > 0)
                return UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno;

            // e-bol modro
            else if (doc.DocumentElement.LocalName == PotrdiloOZadrzanostiOdDelaModro.RootElementName && doc.GetElementsByTagName("Izvajalec").Count == 0)
                return UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro;

            // ePODK
            else if (doc.DocumentElement.LocalName == PotrdiloODarovanjuKrvi.RootElementName)
                return UserDocumentTitle.PotrdiloODarovanjuKrvi;

            else if (doc.DocumentElement.LocalName == StornoPotrdilaOZadrzanostiOdDela.RootElementName)
                return UserDocumentTitle.StornoPotrdilaOZadrzanostiOdDela;

            else if (doc.DocumentElement.LocalName == StornoPotrdilaODarovanjuKrvi.RootElementName)
                return UserDocumentTitle.StornoPotrdilaODarovanjuKrvi;

            else return UserDocumentTitle.Undefined;
        }

        // vrne prvi najden dokument z DocumentId ali null
        public static UserDocument GetByDocumentId(string DocumentId)
        {
            // Builds the lookup key: the bytes of DBManager.DatabaseEncryptionKey followed by the
            // UTF-8 bytes of DocumentId are hashed with SHA256. With a 32-byte key and id "A1",
            // the buffer is 34 bytes: the key at 0 to 31 and 0x41 0x31 at 32 and 33. A null
            // DocumentId throws here before any query runs.
            var docIdInBytes = Encoding.UTF8.GetBytes(DocumentId.ToString());
            var docIdBytesWithKey = new byte[DBManager.DatabaseEncryptionKey.Length + docIdInBytes.Length];
            Array.Copy(DBManager.DatabaseEncryptionKey, 0, docIdBytesWithKey, 0, DBManager.DatabaseEncryptionKey.Length);
            Array.Copy(docIdInBytes, 0, docIdBytesWithKey, DBManager.DatabaseEncryptionKey.Length, docIdInBytes.Length);
            var blindIndex = Hashing.SHA256Hash(docIdBytesWithKey);

            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "blindIndex", ParamType = DbType.Binary, Value = blindIndex }
            };

            // SQL compares only the hash; the rows found are then filtered in memory by exact
            // DocumentId, which drops any other id with the same hash, and the first match or null
            // is returned.
            List<UserDocument> docs = UserDocumentMap.SelectAllWhere("WHERE DocumentIdIndex = :blindIndex", parameters);
            UserDocument foundDoc = docs.FirstOrDefault(ud => ud.DocumentId == DocumentId);

            return foundDoc;
        }

        /// <summary>
        /// Returns a user's eBol documents whose validity overlaps the range: a row matches when it
        /// starts on or before dateTo and ends on or after dateFrom. For a range of day 10 to day
        /// 20, a document valid days 1 to 12 matches and one valid days 21 to 25 does not.
        /// </summary>
        public static List<UserDocument> GetEBolDocumentsForUser(int userId, DateTime dateFrom, DateTime dateTo, List<UserDocumentStatus> statuses, List<UserDocumentProcessingStatus> processingStatuses)
        {
            // CreateStatusFilter's output must stay last, because it begins with "AND" when a
            // filter is present and is empty otherwise.
            string sqlWhere =
                @"WHERE UserId = :userId" + "\n" +
                $@"AND DocumentValidFrom <= {DBManager.DbParamChar}dateTo" + "\n" +
                $@"AND DocumentValidTo >= {DBManager.DbParamChar}dateFrom" + "\n" +
                "AND DocumentTypePlain IN (" + eBolDcumentTypeIdsString + ")" + "\n" +
                CreateStatusFilter(statuses, processingStatuses);

            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = userId },
                new DbMapParameter() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom },
                new DbMapParameter() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo }
            };

            List<UserDocument> docs = UserDocumentMap.SelectAllWhere(sqlWhere, parameters);
            return docs;
        }

        /// <summary>
        /// Parses each row found by GetEBolDocumentsForUser and keeps those that deserialize and
        /// whose own IsValid accepts the range. Rows that fail are skipped without logging, unlike
        /// in GetEBolInfoForUser.
        /// </summary>
        public static List<IPotrdiloOZadrzanostiOdDela> GetDeserializedEBolDocumentsForUser(int userId, DateTime dateFrom, DateTime dateTo, List<UserDocumentStatus> statuses, List<UserDocumentProcessingStatus> processingStatuses)
        {
            List<IPotrdiloOZadrzanostiOdDela> foundPotrdila = new List<IPotrdiloOZadrzanostiOdDela>();

            List<UserDocument> documents = GetEBolDocumentsForUser(userId, dateFrom, dateTo, statuses, processingStatuses);
            foreach (var document in documents)
            {
                if (TryDeserializeEBolDocument(document, out var result) && result.IsValid(dateFrom, dateTo))
                {
                    foundPotrdila.Add(result);
                }
            }

            return foundPotrdila;
        }

        /// <summary>
        /// Passing null for both status lists removes status filtering; each EBolInfo takes its
        /// dates from the parsed XML and its Id and statuses from the stored row.
        /// </summary>
        public static List<EBolInfo> GetEBolInfoForUser(int userId, DateTime dateFrom, DateTime dateTo)
        {
            List<EBolInfo> EBolInfos = new List<EBolInfo>();
            List<UserDocument> eBolDocuments = GetEBolDocumentsForUser(userId, dateFrom, dateTo, null, null);

            foreach (var document in eBolDocuments)
            {
                if (TryDeserializeEBolDocument(document, out var result) && result.IsValid(dateFrom, dateTo))
                {
                    var info = new EBolInfo()
                    {
                        UserDocumentId = document.Id,
                        DateStart = result.DateStart,
                        DateEnd = result.DateEnd,
                        Status = document.Status,
                        ProcessingStatus = document.ProcessingStatus
                    };
                    EBolInfos.Add(info);
                }
                else
                {
                    // This branch logs both a document that failed to parse and one that parsed
                    // but failed IsValid, using the same message.
                    log.LogMessage(Message.ErrorDocumentDeserialization,
                        $"Unable to deserialize eBol. Document.Id: {document.Id.ToString()}, UserId: {userId.ToString()}", "", "GetEBolInfoForUser");
                }
            }
            return EBolInfos;
        }

        /// <summary>
        /// Returns an empty string when the id is not found; ConvertContentToHTML can itself return
        /// null or an empty string, so callers may get any of the three.
        /// </summary>
        public static string GetEBolHTML(int userDocumentId)
        {
            string results = string.Empty;
            UserDocument document = UserDocumentsRepository.Get(userDocumentId);
            if (document != null)
                results = ConvertContentToHTML(document);

            return results;
        }

        /// <summary>
        /// The single type is turned into its integer text, so the IN list below holds exactly one
        /// value.
        /// </summary>
        public static List<UserDocument> GetDocuments(DateTime from, DateTime to, int userId, UserDocumentTitle documentType)
        {
            return GetDocuments(from, to, userId, ((int)documentType).ToString());
        }

        /// <summary>
        /// The default userId of 0 means all users, because the private overload adds the UserId
        /// condition only for positive ids.
        /// </summary>
        public static List<UserDocument> GetEBolDocuments(DateTime from, DateTime to, int userId = 0)
        {
            return GetDocuments(from, to, userId, eBolDcumentTypeIdsString);
        }

        /// <summary>
        /// Uses the same overlap test as GetEBolDocumentsForUser. docTypeList is placed into IN
        /// (...) as it is, so it must be a non-empty comma-separated integer list; an empty string
        /// would produce "IN ()".
        /// </summary>
        private static List<UserDocument> GetDocuments(DateTime from, DateTime to, int userId, string docTypeList)
        {
            string sqlWhere = $@"WHERE DocumentValidFrom <= {DBManager.DbParamChar}upperLimit AND DocumentValidTo >= {DBManager.DbParamChar}lowerLimit";
            sqlWhere += " AND DocumentTypePlain IN (" + docTypeList + ")";
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "lowerLimit", ParamType = DBManager.DbDateType, Value= from },
                new DbMapParameter() { Name = "upperLimit", ParamType = DBManager.DbDateType, Value= to }
            };

            if (userId > 0)
            {
                // The id is formatted into the SQL as an integer; zero or a negative id leaves the
                // result unfiltered by user.
                sqlWhere += " AND UserId = " + userId.ToString();
            }

            return UserDocumentMap.SelectAllWhere(sqlWhere, parameters);
        }

        /// <summary>
        /// Here "unprocessed" means Status equals Added, the value TryDeserializeUserDocumentEBol
        /// gives new documents; ProcessingStatus is not checked.
        /// </summary>
        public static List<UserDocument> GetAllUnprocessedEBolDocuments()
        {
            string sqlWhere = @"WHERE Status= :status";
            sqlWhere += " AND DocumentTypePlain IN (" + eBolDcumentTypeIdsString + ")";
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "status", ParamType = DbType.Int32, Value= (int)UserDocumentStatus.Added }
            };

            return UserDocumentMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static List<UserDocument> GetAllErrorEBolDocuments()
        {
            // The OR is in parentheses so the eBol type filter applies to both branches: rows
            // still InProcess and rows whose ProcessingStatus is Error.
            string sqlWhere = @"WHERE (Status= :status OR ProcessingStatus= :processingStatus)";
            sqlWhere += " AND DocumentTypePlain IN (" + eBolDcumentTypeIdsString + ")";
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "status", ParamType = DbType.Int32, Value= (int)UserDocumentStatus.InProcess},
                new DbMapParameter() { Name = "processingStatus", ParamType = DbType.Int32, Value= (int)UserDocumentProcessingStatus.Error }
            };

            return UserDocumentMap.SelectAllWhere(sqlWhere, parameters);
        }

        public static void DeleteDocument(int DocumentId)
        {
            // Looks the row up by primary key and then deletes it; the int result of Delete is
            // discarded.
            UserDocument document = UserDocumentsRepository.Get(DocumentId);
            UserDocumentMap.Delete(document);
        }

        public static void DeleteDocumentsForUser(int UserId)
        {
            // Removes every document of the user in one statement, whatever its type or status.
            string sqlWhere = @"WHERE UserId =:userId";
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = UserId }
            };

            UserDocumentMap.DeleteAllWhere(sqlWhere, parameters);
        }

        /// <summary>
        /// existingId is written only when a match exists, so otherwise the caller's value is left
        /// as it was. The match comes from GetByDocumentId, which returns the first row with that
        /// DocumentId.
        /// </summary>
        public static bool IsDocumentAlreadyInSystem(string DocumentId, ref int existingId)
        {
            UserDocument existing = GetByDocumentId(DocumentId);
            if (existing != null)
            {
                existingId = existing.Id;
                return true;
            }
            else return false;
        }

        /// <summary>
        /// All users are loaded once before the loop and searched in memory for each document. The
        /// cost is one user query plus a linear scan per document, not one query per document.
        /// </summary>
        public static List<UserDocumentItem> TransformToListDocumentItem(List<UserDocument> documents)
        {
            List<UserDocumentItem> arrOfDocs = new();
            var users = UsersRepository.GetAllUsers();

            foreach (UserDocument docItem in documents)
            {
                // privzeta vrednost imena uporabnika za tabelo pregleda potrdil
                string forUserName = "Neznano";

                // če je id uporabnika večji od 0
                if (docItem.UserId > 0)
                {
                    // če id >0 poskusi najti ime v tabeli uporabnikov, če najde, uporabi to kot ime uporabnika
                    var userFromBd = users.FirstOrDefault(usr => usr.Id == docItem.UserId);
                    // A document whose UserId is not found among the loaded users keeps the
                    // default name, the same as one with a UserId of 0 or less.
                    if (userFromBd != null)
                        forUserName = userFromBd.LastAndFirstName;
                }

                // če id uporabnika ni večji od 0 ali pa uporabnika v bazi ni našlo, je zgoraj 'forUserName' le 'Neznano'

                string documentTypeStr = DocumentTypeString(docItem.DocumentType);
                string statusStr = StatusString(docItem.Status);
                string procesStatusStr = ProcessingStatusString(docItem.ProcessingStatus);

                // Both the raw status values and their labels are copied; a null DocumentId
                // becomes an empty string, while the dates and Amount pass through as stored.
                UserDocumentItem item = new UserDocumentItem()
                {
                    Id = docItem.Id,
                    ForUserId = docItem.UserId,
                    ForUser = forUserName,
                    DateAdded = docItem.DateAdded,
                    DateIssued = docItem.DocumentDateIssued,
                    DateFrom = docItem.DocumentValidFrom,
                    DateTo = docItem.DocumentValidTo,
                    Amount = docItem.Amount,
                    DocumentId = docItem.DocumentId ?? "",
                    DocumentType = documentTypeStr,
                    Status = docItem.Status,
                    StatusString = statusStr,
                    ProcessingStatus = docItem.ProcessingStatus,
                    ProcessingStatusString = procesStatusStr
                };
                arrOfDocs.Add(item);
            }

            return arrOfDocs;
        }

        /// <summary>
        /// Only the three renderable types are checked for a missing transformer. Any other type,
        /// such as a storno, falls to the default case below and produces an empty string, since
        /// nothing is written to the output stream.
        /// </summary>
        public static string ConvertContentToHTML(UserDocument document)
        {
            if ((eBolToHtmlTransformer == null && document.DocumentType == UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno)
                || (eModriBolToHtmlTransformer == null && document.DocumentType == UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro))
            {
                log.LogMessage(Message.ErrorTransformerConvert, "Unable to convert eBol document to HTML, transformer is null", "", "ConvertContentToHTML");
                return null;
            }
            if (ePodkToHtmlTransformer == null && document.DocumentType == UserDocumentTitle.PotrdiloODarovanjuKrvi)
            {
                log.LogMessage(Message.ErrorTransformerConvert, "Unable to convert ePODK document to HTML, transformer is null", "", "ConvertContentToHTML");
                return null;
            }

            // The stored bytes are read as XML, and the reader and both streams are disposed when
            // the block ends, including when the return inside it runs.
            using (var outStream = document.GetDocumentStream())
            using (var reader = XmlReader.Create(outStream))
            using (var memoryStream = new MemoryStream())
            {

                switch (document.DocumentType)
                {
                    case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                        // Each stylesheet writes its HTML into memoryStream; the new, empty
                        // XsltArgumentList passes no parameters to the stylesheet.
                        ePodkToHtmlTransformer.Transform(reader, new XsltArgumentList(), memoryStream);
                        break;

                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno:
                        eBolToHtmlTransformer.Transform(reader, new XsltArgumentList(), memoryStream);
                        break;

                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                        eModriBolToHtmlTransformer.Transform(reader, new XsltArgumentList(), memoryStream);
                        break;

                    default:
                        break;
                }

                // The stream is rewound before reading; without this ReadToEnd would start at the
                // end and return an empty string.
                memoryStream.Seek(0, SeekOrigin.Begin);

                using (var sr = new StreamReader(memoryStream))
                {
                    string result = sr.ReadToEnd();
                    return result;
                }
            }
        }

        /// <summary>
        /// Works for the three parseable types. Storno types fall into TryDeserializeEBolDocument's
        /// default branch, so they give String.Empty and two log entries, one there and one here.
        /// </summary>
        public static string GetSocialSecurityFromDocument(UserDocument document)
        {
            if (TryDeserializeEBolDocument(document, out var result))
                return result.ZZZSStevilka;
            else
            {
                log.LogMessage(Message.ErrorTryDeserialize, $"Iz dokumenta id: {document.Id.ToString()} {document.DocumentType.ToString()} ni mogoče dobiti številke ZZZS");
                return String.Empty;
            }
        }

        /// <summary>
        /// Chooses the parser from the stored DocumentType, not by looking at the XML again. On
        /// success SetUserDocumentId stamps the row's Id into the result, so the parsed object can
        /// be linked back to its row.
        /// </summary>
        public static bool TryDeserializeEBolDocument(UserDocument document, out IPotrdiloOZadrzanostiOdDela result)
        {
            using (var docStream = document.GetDocumentStream())
            {
                switch (document.DocumentType)
                {
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno:
                        if (PotrdiloOZadrzanostiOdDelaZeleno.TryDeserialize(docStream, out var potrdiloZeleno))
                        {
                            result = potrdiloZeleno;
                            result.SetUserDocumentId(document.Id);
                            return true;
                        }
                        // A failed parse breaks to the shared tail, which sets the out parameter
                        // to null and returns false; the out value must be assigned on every path.
                        break;

                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                        if (PotrdiloOZadrzanostiOdDelaModro.TryDeserialize(docStream, out var potrdiloModro))
                        {
                            result = potrdiloModro;
                            result.SetUserDocumentId(document.Id);
                            return true;
                        }
                        break;

                    case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                        if (PotrdiloODarovanjuKrvi.TryDeserialize(docStream, out var potrdilo))
                        {
                            result = potrdilo;
                            result.SetUserDocumentId(document.Id);
                            return true;
                        }
                        break;

                    default:
                        log.LogMessage(Message.ErrorEBol, "Unknown EBol DocumentType");
                        break;
                }
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Builds the optional status part of a WHERE clause. A one-item list gives "AND Status =
        /// n" and several items give "AND Status IN (a, b)". A null list adds nothing, but an empty
        /// list reaches the IN branch and gives "IN ()".
        /// </summary>
        private static string CreateStatusFilter(List<UserDocumentStatus> statuses, List<UserDocumentProcessingStatus> processingStatuses)
        {
            string sqlWhere = "";

            if (statuses != null)
            {
                // No space before "AND" here, because callers put a line break before this text;
                // the ProcessingStatus part begins with a space since it may follow the Status
                // part.
                sqlWhere += "AND Status ";
                if (statuses.Count == 1)
                    sqlWhere += "= " + ((int)statuses[0]).ToString();
                else
                    sqlWhere += "IN (" + string.Join(", ", statuses.Select(s => (int)s)) + ")";
            }

            if (processingStatuses != null)
            {
                sqlWhere += " AND ProcessingStatus ";
                if (processingStatuses.Count == 1)
                    sqlWhere += "= " + ((int)processingStatuses[0]).ToString();
                else
                    sqlWhere += "IN (" + string.Join(", ", processingStatuses.Select(s => (int)s)) + ")";
            }
            return sqlWhere;
        }

        /// <summary>
        /// Labels for the document overview table; any type not listed, including Undefined, shows
        /// "Neznano".
        /// </summary>
        private static string DocumentTypeString(UserDocumentTitle title)
        {
            string str = "Neznano";

            switch (title)
            {
                case UserDocumentTitle.PotrdiloOZadrzanostiOdDela_Zeleno:
                    str = "Potrdilo o zadrzanosti";
                    break;
                case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                    str = "Potrdilo o zadrzanosti (M)";
                    break;
                case UserDocumentTitle.StornoPotrdilaOZadrzanostiOdDela:
                    str = "Storno potrdila o zadrzanosti";
                    break;
                case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                    str = "Potrdilo o darovanju krvi";
                    break;
                case UserDocumentTitle.StornoPotrdilaODarovanjuKrvi:
                    str = "Storno potrdila o darovanju krvi";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Five statuses have labels; any other value shows "Neznan".
        /// </summary>
        private static string StatusString(UserDocumentStatus status)
        {
            string str = "Neznan";

            switch (status)
            {
                case UserDocumentStatus.Added:
                    str = "Dodan";
                    break;
                case UserDocumentStatus.Processed:
                    str = "Obdelan";
                    break;
                case UserDocumentStatus.Error:
                    str = "Napaka";
                    break;
                case UserDocumentStatus.InProcess:
                    str = "V obdelavi";
                    break;
                case UserDocumentStatus.Canceled:
                    str = "Stornirano";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Six processing statuses have labels; any other value, including a default or unknown
        /// one, shows "Neznan".
        /// </summary>
        private static string ProcessingStatusString(UserDocumentProcessingStatus processingStatus)
        {
            string str = "Neznan";

            switch (processingStatus)
            {
                case UserDocumentProcessingStatus.Pending:
                    str = "Čakajoče";
                    break;
                case UserDocumentProcessingStatus.SystemProcessed:
                    str = "Sistemsko obdelano";
                    break;
                case UserDocumentProcessingStatus.ManuallyCanceled:
                    str = "Ročno preklicano";
                    break;
                case UserDocumentProcessingStatus.Error:
                    str = "Napaka";
                    break;
                case UserDocumentProcessingStatus.Warning:
                    str = "Opozorilo";
                    break;
                case UserDocumentProcessingStatus.ManuallyProcessed:
                    str = "Ročno obdelano";
                    break;
            }

            return str;
        }
    }
}
