/*
 * Downloads eBol documents from the eVem service for a date range and stores the new ones as user
 * documents. GetNewEbolDocumentsAsync first asks which year/month pairs have data. For each pair
 * it pages through the eBol list, keeping every id for later requests and each list entry in
 * seznamEBol. It then fetches full document content in batches of ten and hands each batch to
 * SaveEBols, which sorts parsed documents into an absence list and a cancel list.
 * CheckIncomingEBols stores them, and eBolServices.ProcessNewEBolDocuments runs afterwards. Every
 * trace is linked to masterId, and GetUserIdSafe reads seznamEBol, so the listing step must finish
 * before SaveEBols runs.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.eVem;
using Fentevo.eVem.DTO;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Holds per-run state in its fields; GetNewEbolDocumentsAsync overwrites masterId and
    /// seznamEBol at the start of each call, so results from one call do not leak into the next on
    /// the same instance.
    /// </summary>
    internal class eBolCollector
    {
        /// <summary>
        /// Session passed to every eVemTraceRepository.SaveTraceMessage call so traces are
        /// attributed to the caller.
        /// </summary>
        private Session callerSessionData;

        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(eBolCollector), "");

        /// <summary>
        /// Id of the master trace record written at the start of GetNewEbolDocumentsAsync; every
        /// later trace passes it so they group under that record. Stays 0 until the first call.
        /// </summary>
        private int masterId = 0;

        /// <summary>
        /// List entries from getListEBOL keyed by eBol id; GetUserIdSafe reads the insured person's
        /// Emso from here when SaveEBols resolves a user.
        /// </summary>
        private Dictionary<long, BolniskiList> seznamEBol = new Dictionary<long, BolniskiList>();

        public eBolCollector(Session sessionData)
        {
            callerSessionData = sessionData;
        }

        /// <summary>
        /// Returns false on any failed call or failed deserialization, and true on success. It also
        /// returns true when the month query fails with the specific "no data" error. Nothing is
        /// stored on the failure paths, but entries collected before a later failure stay in
        /// seznamEBol.
        /// </summary>
        public async Task<bool> GetNewEbolDocumentsAsync(DateTime obdobjeOd, DateTime obdobjeDo, eBolClient client)
        {
            log.LogMessage(Message.INFO, "IN", "", "GetNewEbolDocumentsAsync", null, -1);

            // The master trace is written before any service call so masterId is already set when
            // error paths (including CreateNdmWsErrorsTrace) write their child traces.
            masterId = eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_LIST_UPDATE_CHECK, "Preverjanje če so novi eBol dokumenti", 0, obdobjeOd, obdobjeDo, callerSessionData);

            log.LogMessage(Message.INFO, $"Call getListMeseciAsync for {obdobjeOd.ToString("d")} {obdobjeDo.ToString("d")}", "");
            var soapResult = await client.getListMeseciAsync(obdobjeOd, obdobjeDo);

            SoapEnvelope soapEnvelope = soapResult;

            // eVem ndmws odgovori s faultstring če je kaj narobe
            if (string.IsNullOrWhiteSpace(soapEnvelope?.Body?.InnerText))
            {
                // A null envelope, null body or whitespace-only body counts as a failure; the
                // service's error details are then read from client.LastNdmWsError rather than
                // from the envelope.
                log.LogMessage(Message.ERROR, $"Napaka getListMeseciAsync: {client.LastNdmWsError.GetError()}", "");
                CreateNdmWsErrorsTrace(EVemTraceAction.GET_EBOL_GET_LETO_MESEC, "Napaka getListMeseci: ", client.LastNdmWsError, obdobjeOd, obdobjeDo);

                //Če je rezultat code/title (14)/(NE_OBSTAJAJO_ARHIVIRANI_PODATKI). Se pravi ni novih bolniških, uspešen konec procesa
                bool isHandledError = client.LastNdmWsError.wsErrorId == 14 && client.LastNdmWsError.ZzzsErrors?[0]?.Error?[0]?.id == "TBA0001";

                // Only wsErrorId 14 together with a first ZZZS error id of "TBA0001" yields true;
                // any other error yields false. In both cases the method ends here and nothing is
                // fetched or processed.
                return isHandledError;
            }

            // The deserializer fills this variable through ref and reports success through its
            // return value.
            getListMeseciEBolResponseData Getlistmeseciebolresponsedata = null;
            if (eVemUtil.DeserializeListMeseciResponse(soapEnvelope.Body.InnerText, ref Getlistmeseciebolresponsedata) == false)
            {
                log.LogMessage(Message.ERROR, "Failed to deserialize response ListMeseci", "");
                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_GET_LETO_MESEC, "Napaka pri odgovoru ListMeseci", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);

                return false;
            }

            // Telo.LetoMesec is read without null checks here, so a successful deserialization is
            // expected to contain the month list.
            eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_GET_LETO_MESEC, "Meseci s podatki: " + Getlistmeseciebolresponsedata.Telo.LetoMesec.Count, 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);

            eBolSeznam eBolList = new eBolSeznam();
            // Reset so entries from an earlier call on this instance cannot be matched by
            // GetUserIdSafe in this run.
            seznamEBol = new Dictionary<long, BolniskiList>();
            foreach (var date in Getlistmeseciebolresponsedata?.Telo?.LetoMesec)
            {
                // totalPages starts at 1 so the first page is always requested; each response then
                // replaces it with Telo.SteviloStrani. Example: if page 1 reports 3 pages, pages
                // 1, 2 and 3 are fetched; if it reports 0 or 1, the loop ends after page 1.
                int actualPage = 1;
                int totalPages = 1;

                while (actualPage <= totalPages)
                {
                    log.LogMessage(Message.INFO, $"Call getListEBOLAsync for {date.Leto.ToString()} {date.Mesec.Mesec} Page: {actualPage}", "");
                    // The full requested period is sent along with the year, the month number and
                    // the page, so each call is narrowed to one month page within the range.
                    var soapEBOLResult = await client.getListEBOLAsync(obdobjeOd, obdobjeDo, date.Leto, date.Mesec.MesecNum, actualPage);

                    SoapEnvelope soapListEBolEnvelope = soapEBOLResult;

                    // eVem ndmws odgovori s faultstring če je kaj narobe
                    if (soapListEBolEnvelope == null)
                    {
                        // Unlike the month query, only a null envelope is treated as failure here;
                        // one failed page aborts the whole run with false.
                        log.LogMessage(Message.ERROR, "Napaka getListEBOLAsync: " + client.LastNdmWsError.GetError(), "");
                        CreateNdmWsErrorsTrace(EVemTraceAction.GET_EBOL_LIST, "Napaka getListEBOL: ", client.LastNdmWsError, obdobjeOd, obdobjeDo);
                        return false;
                    }

                    getListEBolResponse getListEBolResponse = null;
                    if (eVemUtil.DeserializeListEBolResponse(soapListEBolEnvelope.Body.InnerText, ref getListEBolResponse) == false)
                    {
                        log.LogMessage(Message.ERROR, "Failed to deserialize response ListEBol", "");
                        eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_LIST, "Napaka pri odgovoru ListEBol", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                        return false;
                    }

                    // Page count is taken from every response, so the latest page's value controls
                    // how far the loop goes.
                    totalPages = getListEBolResponse.Telo.SteviloStrani;

                    log.LogMessage(Message.INFO, $"Got getListEBOL. Pages cont: {totalPages} eBol page {actualPage} count: {getListEBolResponse.Telo.BolniskiListi.BolniskiList.Count}", "");
                    // Written with DateTime.MinValue dates instead of the requested period.
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_LIST, $"Dobil seznam eBol. Vseh stran1 {totalPages}, število eBol na strani {actualPage}: {getListEBolResponse.Telo.BolniskiListi.BolniskiList.Count}", 0, DateTime.MinValue, DateTime.MinValue, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    //Dodajamo tako da se izognemo nemu error zaradi dva pod sklopa z eBol. In samo posebej seznam eBol posljemo naprej.
                    foreach (var newBolniskilist in getListEBolResponse.Telo.BolniskiListi.BolniskiList)
                    {
                        // eBolList gathers ids from all months and pages in the order received; it
                        // does not drop repeated ids, unlike the dictionary below.
                        eBolList.eBol.Add(new eBol() { id = newBolniskilist.Id, oznaka = newBolniskilist.OznakaBolniskegaLista });
                        // Indexer assignment instead of Add, so an id returned twice replaces the
                        // earlier entry instead of throwing.
                        seznamEBol[newBolniskilist.Id] = newBolniskilist;

                    }

                    actualPage++;
                }
            }

            // Ids are written to the log and trace in chunks. After an id is appended, if the text
            // is longer than 230 characters, it is closed with ")", written out and restarted as
            // "(". Otherwise ", " is added unless this was the last id. Example: ids of about 10
            // characters each fill a chunk after roughly 20 ids.
            string eBolEbolIdList = "(";
            for (int i = 0; i < eBolList.eBol.Count; i++)
            {
                eBolEbolIdList = eBolEbolIdList + eBolList.eBol[i].id.ToString();
                if (eBolEbolIdList.Length > 230)
                {
                    eBolEbolIdList += ")";
                    log.LogMessage(Message.INFO, $"Got getListEBOL. eBol list: {eBolEbolIdList}", "", "GetNewEbolDocumentsAsync", null, 8);
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_LIST, $"{eBolEbolIdList}", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);

                    eBolEbolIdList = "(";
                }
                else
                {
                    if (i < eBolList.eBol.Count - 1)
                    {
                        eBolEbolIdList += ", ";
                    }
                }
            }

            // The string always holds at least "(", so this branch always runs and a closing trace
            // is written. The trace reads "()" when there are no ids or when the last id completed
            // a chunk.
            if (eBolEbolIdList.Length > 0)
            {
                eBolEbolIdList += ")";
                log.LogMessage(Message.INFO, $"Got getListEBOL. eBol list: {eBolEbolIdList}", "", "GetNewEbolDocumentsAsync", null, 8);
                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL_LIST, $"{eBolEbolIdList}", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
            }
            // Filled by SaveEBols across all batches and consumed once by CheckIncomingEBols after
            // every batch has been fetched.
            List<UserDocument> AbsenceDocument = new List<UserDocument>();
            List<UserDocument> CancelDocument = new List<UserDocument>();

            //Pridobimo celovita razmerja s posameznega eBol lističa Če se mi zdi
            var eBolDividedList = new eBolSeznam();
            var eBolDividedArray = new List<eBolSeznam>();
            // Batch size for getEBOLAsync. A batch is sent when it reaches 10 ids or when the last
            // id is reached. Example: 23 ids give calls of 10, 10 and 3; an empty list gives no
            // calls.
            int listCount2 = 10;
            for (int i = 0; i < eBolList.eBol.Count; i++)
            {
                eBolDividedList.eBol.Add(eBolList.eBol[i]);

                if ((eBolDividedList.eBol.Count == listCount2) || (i + 1 >= eBolList.eBol.Count))
                {
                    log.LogMessage(Message.INFO, $"Call getEBOLAsync for ({string.Join(" ,", eBolDividedList.eBol.Select(ebl => ebl.id).ToList())})", "");
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, $"({string.Join(" ,", eBolDividedList.eBol.Select(ebl => ebl.id).ToList())})", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);

                    // The same eBolSeznam object is reused for every batch; it is cleared only
                    // after this awaited call and its processing finish.
                    var soapGetEbolResult = await client.getEBOLAsync(eBolDividedList);

                    SoapEnvelope soapGetEBOLEnvelope = soapGetEbolResult;

                    // eVem ndmws odgovori s faultstring če je kaj narobe
                    if (soapGetEBOLEnvelope == null)
                    {
                        // A failure in any batch returns false before CheckIncomingEBols runs, so
                        // documents parsed from earlier batches are not stored.
                        log.LogMessage(Message.ERROR, "Napaka getEBOLAsync: " + client.LastNdmWsError.GetError(), "");
                        CreateNdmWsErrorsTrace(EVemTraceAction.GET_EBOL, "Napaka getEBOL: ", client.LastNdmWsError, obdobjeOd, obdobjeDo);
                        return false;
                    }

                    GetEbolResponse geteBolResponse = null;
                    if (eVemUtil.DeserializeGetEBolReponse(soapGetEBOLEnvelope.Body.InnerText, ref geteBolResponse) == false)
                    {
                        log.LogMessage(Message.ERROR, "Failed to deserialize response GetEBol", "");
                        eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, "Napaka pri odgovoru getEBOL", 0, obdobjeOd, obdobjeDo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                        return false;
                    }

                    //Vsi eBol dobljeni v flat list struktur. Da je lažja obdelava.
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, "Dobil eBol dokumente. Število: " + geteBolResponse.Telo.EBOLi.EBOL.Count, 0, DateTime.MinValue, DateTime.MinValue, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    log.LogMessage(Message.INFO, $"Got getEBOLAsync, count: {geteBolResponse.Telo.EBOLi.EBOL.Count}", "");

                    // Appends to the shared lists; documents from all batches accumulate there.
                    SaveEBols(geteBolResponse, ref AbsenceDocument, ref CancelDocument);
                    //Nastavimo nov seznam eBol potreben za ponujanje na eVem.
                    eBolDividedList.eBol.Clear();
                    soapGetEBOLEnvelope = null;
                    geteBolResponse = null;
                }
            }


            //Check if Cancel document is already processed
            //If it is, still insert it to document table with correct link

            if ((AbsenceDocument.Count > 0) || (CancelDocument.Count > 0))
            {
                // Stores only when something was parsed; ProcessNewEBolDocuments is skipped when
                // neither list has entries. The method still returns true in that case.
                CheckIncomingEBols(ref AbsenceDocument, ref CancelDocument);

                //Process New Documents -> after we added new ones we check
                eBolServices.ProcessNewEBolDocuments(masterId, callerSessionData);
            }

            return true;
        }

        /// <summary>
        /// Each received document is routed by OznakaBolniskegaLista (1 is a document, 2 is a
        /// storno per the case comments) and then by GetVrstaBolniskegaLista. Each entry is parsed
        /// into the matching type and, on success, becomes a UserDocument in AbsenceDocument or
        /// CancelDocument. Parse failures of documents are traced with the eBol id.
        /// </summary>
        private void SaveEBols(GetEbolResponse eBolResponse, ref List<UserDocument> AbsenceDocument, ref List<UserDocument> CancelDocument)
        {
            log.LogMessage(Message.INFO, "IN", "", "SaveEBols", null, -1);

            // A response without the EBOL list is only logged; no trace is written and both lists
            // are left unchanged.
            if (eBolResponse?.Telo?.EBOLi?.EBOL == null)
            {
                log.LogMessage(Message.ERROR, "Response did not contain EBol's", "", "SaveEBols");
                return;
            }

            foreach (var ebol in eBolResponse.Telo.EBOLi.EBOL)
            {
                log.LogMessage(Message.DEBUG, $"Deserializing ({ebol.VrstaBolniskegaLista}) Id: {ebol.Id.ToString()}", "", "SaveEBols");
                switch (ebol.OznakaBolniskegaLista)
                {
                    //ebol
                    case 1:
                        // EBOL90_ZELENO content is stored as document type EBOL90.
                        if (ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL90_ZELENO)
                        {
                            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(ebol.Vsebina)))
                            {
                                PotrdiloOZadrzanostiOdDelaZeleno zRes;
                                if (PotrdiloOZadrzanostiOdDelaZeleno.TryDeserialize(stream, out zRes))
                                {
                                    // User is looked up first through the list entry's Emso and,
                                    // failing that, through the ZZZS number found in the document
                                    // itself.
                                    int userId = GetUserIdSafe(ebol.Id, zRes.ZZZSStevilka);
                                    UserDocumentStatus documentStatus = UserDocumentStatus.Initial;
                                    // A document that parses but fails IsValid is still kept, with
                                    // status InExceptionHandling instead of Initial.
                                    if (!zRes.IsValid())
                                    {
                                        documentStatus = UserDocumentStatus.InExceptionHandling;
                                        log.LogMessage(Message.ERROR, "Failed to validate document", "", "SaveEBols");
                                    }

                                    // DocumentId comes from StevilkaPotrdilaOZadrzanostiOdDela.
                                    // CheckIncomingEBols uses it to detect documents already
                                    // stored, and cancels use it to find their target. The raw
                                    // Vsebina text is stored as UTF-8 bytes in the database.
                                    var d = new UserDocument
                                    {
                                        DateAdded = DateTime.Now,
                                        UserId = userId,
                                        Document = Encoding.UTF8.GetBytes(ebol.Vsebina),
                                        Version = "1",
                                        DocumentType = UserDocumentTitle.EBOL90,
                                        DocumentId = zRes.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                        Status = documentStatus,
                                        FileStorageType = FileStorageType.Database,
                                        FileType = DocumentFileType.UNSET,
                                        DocumentDateIssued = zRes.DateIssued,
                                        DocumentValidFrom = zRes.DateStart,
                                        DocumentValidTo = zRes.DateEnd
                                    };

                                    AbsenceDocument.Add(d);
                                }
                                else
                                {
                                    // On parse failure no UserDocument is created; only this
                                    // trace, with null dates, records the skipped id.
                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, $"Napaka pri obdelavi prejetega dokumenta ({ebol.VrstaBolniskegaLista}) Id: {ebol.Id.ToString()}", 0, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                                }
                            }
                        }
                        else if (ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL77_MODRO)
                        {
                            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(ebol.Vsebina)))
                            {
                                PotrdiloOZadrzanostiOdDelaModro mRes;
                                if (PotrdiloOZadrzanostiOdDelaModro.TryDeserialize(stream, out mRes))
                                {
                                    // Same flow as the EBOL90 branch, stored as EBOL77.
                                    int userId = GetUserIdSafe(ebol.Id, mRes.ZZZSStevilka);
                                    UserDocumentStatus documentStatus = UserDocumentStatus.Initial;
                                    if (!mRes.IsValid())
                                    {
                                        documentStatus = UserDocumentStatus.InExceptionHandling;
                                        log.LogMessage(Message.ERROR, "Failed to validate document", "", "SaveEBols");
                                    }

                                    var d = new UserDocument
                                    {
                                        DateAdded = DateTime.Now,
                                        UserId = userId,
                                        Document = Encoding.UTF8.GetBytes(ebol.Vsebina),
                                        Version = "1",
                                        DocumentType = UserDocumentTitle.EBOL77,
                                        DocumentId = mRes.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                        Status = documentStatus,
                                        FileStorageType = FileStorageType.Database,
                                        FileType = DocumentFileType.UNSET,
                                        DocumentDateIssued = mRes.DateIssued,
                                        DocumentValidFrom = mRes.DateStart,
                                        DocumentValidTo = mRes.DateEnd
                                    };

                                    AbsenceDocument.Add(d);
                                }
                                else
                                {
                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, $"Napaka pri obdelavi prejetega dokumenta ({ebol.VrstaBolniskegaLista}) Id: {ebol.Id.ToString()}", 0, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                                }
                            }
                        }
                        else if (ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL75)
                        {
                            using (MemoryStream fileStream = new MemoryStream(Encoding.UTF8.GetBytes(ebol.Vsebina)))
                            {
                                PotrdiloODarovanjuKrvi eBol;
                                // EBOL75 content is parsed as PotrdiloODarovanjuKrvi and stored as
                                // DarovanjeKrviEBOL; its DocumentId is read from a field with the
                                // same name as in the other two kinds.
                                if (PotrdiloODarovanjuKrvi.TryDeserialize(fileStream, out eBol))
                                {
                                    int userId = GetUserIdSafe(ebol.Id, eBol.ZZZSStevilka);
                                    UserDocumentStatus documentStatus = UserDocumentStatus.Initial;
                                    if (!eBol.IsValid())
                                    {
                                        documentStatus = UserDocumentStatus.InExceptionHandling;
                                        log.LogMessage(Message.ERROR, "Failed to validate document", "", "SaveEBols");
                                    }

                                    var d = new UserDocument
                                    {
                                        DateAdded = DateTime.Now,
                                        UserId = userId,
                                        Document = Encoding.UTF8.GetBytes(ebol.Vsebina),
                                        Version = "1",
                                        DocumentType = UserDocumentTitle.DarovanjeKrviEBOL,
                                        DocumentId = eBol.StevilkaPotrdilaOZadrzanostiOdDela.ToString(),
                                        Status = documentStatus,
                                        FileStorageType = FileStorageType.Database,
                                        FileType = DocumentFileType.UNSET,
                                        DocumentDateIssued = eBol.DateIssued,
                                        DocumentValidFrom = eBol.DateStart,
                                        DocumentValidTo = eBol.DateEnd
                                    };

                                    AbsenceDocument.Add(d);
                                }
                                else
                                {
                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, $"Napaka pri obdelavi prejetega dokumenta ({ebol.VrstaBolniskegaLista}) Id: {ebol.Id.ToString()}", 0, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                                }
                            }
                        }
                        else
                        {
                            // An unrecognised kind with marker 1 is only logged; it is neither
                            // traced nor stored.
                            log.LogMessage(Message.ERROR, $"Neznana vrsta bolnišlega lista: {ebol.GetVrstaBolniskegaLista().ToString()}", "", "SaveEBols");
                        }
                        break;
                    //storno
                    case 2:
                        // EBOL90 and EBOL77 cancels share one storno type and are stored as
                        // Preklic.
                        if (ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL90_ZELENO || ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL77_MODRO)
                        {
                            using (MemoryStream fileStream = new MemoryStream(Encoding.UTF8.GetBytes(ebol.Vsebina)))
                            {
                                StornoPotrdilaOZadrzanostiOdDela cancelDocument = null;
                                // Parsing here only decides whether the cancel is kept; if it
                                // fails, the entry is dropped with no log or trace.
                                // CheckIncomingEBols parses the stored bytes again to read the
                                // target document number.
                                if (StornoPotrdilaOZadrzanostiOdDela.TryDeserialize(fileStream, ref cancelDocument))
                                {
                                    // No ZZZS number is passed, so the fallback lookup uses the
                                    // default argument. This UserId is replaced in
                                    // CheckIncomingEBols by the user of the cancelled document.
                                    int userId = GetUserIdSafe(ebol.Id);

                                    // No DocumentId or validity dates are set on cancels; their
                                    // link to the target exists only inside the stored content.
                                    UserDocument cancelUserDocument = new UserDocument
                                    {
                                        UserId = userId,
                                        DateAdded = DateTime.Now,
                                        Document = Encoding.UTF8.GetBytes(ebol.Vsebina),
                                        FileStorageType = FileStorageType.Database,
                                        DocumentType = UserDocumentTitle.Preklic,
                                        Version = "1",
                                        FileType = DocumentFileType.UNSET,
                                        Status = UserDocumentStatus.Initial
                                    };
                                    CancelDocument.Add(cancelUserDocument);
                                }
                            }
                        }
                        else if (ebol.GetVrstaBolniskegaLista() == VrstaBolniskegaLista.EBOL75)
                        {
                            using (MemoryStream fileStream = new MemoryStream(Encoding.UTF8.GetBytes(ebol.Vsebina)))
                            {
                                StornoPotrdilaODarovanjuKrvi cancelDocument = null;
                                // Blood-donation cancels get type PrekinitevDarovanjaEBOL, and
                                // CheckIncomingEBols relies on that type to choose the parser.
                                if (StornoPotrdilaODarovanjuKrvi.TryDeserialize(fileStream, ref cancelDocument))
                                {
                                    int userId = GetUserIdSafe(ebol.Id);

                                    UserDocument cancelUserDocument = new UserDocument
                                    {
                                        UserId = userId,
                                        DateAdded = DateTime.Now,
                                        Document = Encoding.UTF8.GetBytes(ebol.Vsebina),
                                        FileStorageType = FileStorageType.Database,
                                        DocumentType = UserDocumentTitle.PrekinitevDarovanjaEBOL,
                                        Version = "1",
                                        FileType = DocumentFileType.UNSET,
                                        Status = UserDocumentStatus.Initial
                                    };
                                    CancelDocument.Add(cancelUserDocument);
                                }
                            }
                        }
                        break;
                    default:
                        // Any marker other than 1 or 2 is only logged.
                        log.LogMessage(Message.ERROR, "Neznan tip dokumenta", "", "SaveEBols");
                        break;
                }

            }
        }

        /// <summary>
        /// Absence documents are stored before cancels are handled, so a cancel that arrives in the
        /// same run as its target can find it through GetByDocumentId.
        /// </summary>
        private void CheckIncomingEBols(ref List<UserDocument> AbsenceDocument, ref List<UserDocument> CancelDocument)
        {
            log.LogMessage(Message.INFO, "IN", "", "CheckIncomingEBols", null, -1);

            log.LogMessage(Message.INFO_VERBOSE, "Check absence documents", "", "CheckIncomingEBols", null, -1);
            foreach (UserDocument item in AbsenceDocument)
            {
                log.LogMessage(Message.NOTICE, "Preverjam eBol " + item.DocumentId, "", "CheckIncomingEBols");
                int DocumentIdInSystem = 0;
                // The duplicate check is done by DocumentId; when a match exists, its stored id
                // comes back through the ref argument and is recorded in the trace below.
                if (!UserDocumentsRepository.IsDocumentAlreadyInSystem(item.DocumentId, ref DocumentIdInSystem))
                {
                    // Only documents not yet present are added; repeated ones are traced as
                    // already in the database and skipped.
                    UserDocumentsRepository.AddUserDocument(item);
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, "Dodan eBol " + item.DocumentId, item.Id, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    this.log.LogMessage(Message.NOTICE, "Dodan eBol " + item.DocumentId, "", "CheckIncomingEBols");
                }
                else
                {
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, "eBol " + item.DocumentId + " je že v bazi", DocumentIdInSystem, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    log.LogMessage(Message.NOTICE, "Document with this Id already present in system: " + item.DocumentId, "", "CheckIncomingEBols");
                }
            }

            log.LogMessage(Message.INFO_VERBOSE, "Check cancel documents", "", "CheckIncomingEBols", null, -1);

            StornoPotrdilaOZadrzanostiOdDela res = null;
            foreach (UserDocument item_1 in CancelDocument)
            {
                using (MemoryStream stream = item_1.GetDocumentStream())
                {
                    string docId = null;
                    // The parser is chosen from the type set in SaveEBols: blood-donation cancels
                    // use their own storno type, and every other cancel uses the EBOL90/EBOL77
                    // storno type.
                    if (item_1.DocumentType == UserDocumentTitle.PrekinitevDarovanjaEBOL)
                    {
                        StornoPotrdilaODarovanjuKrvi resKrvi = null;
                        if (StornoPotrdilaODarovanjuKrvi.TryDeserialize(stream, ref resKrvi))
                            docId = resKrvi.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
                    }
                    else if (StornoPotrdilaOZadrzanostiOdDela.TryDeserialize(stream, ref res))
                    {
                        docId = res.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
                    }

                    if (docId != null)
                    {
                        // The target is looked up by the document number read from the cancel's
                        // content.
                        UserDocument absenceDocument = UserDocumentsRepository.GetByDocumentId(docId);

                        if (absenceDocument != null)
                        {
                            // The cancel takes the target's user before it is stored, replacing
                            // the provisional id set in SaveEBols.
                            item_1.UserId = absenceDocument.UserId;
                            UserDocumentsRepository.AddUserDocument(item_1);
                            eVemTraceRepository.SaveTraceMessage(EVemTraceAction.GET_EBOL, $"Preklic dokumenta {docId}", item_1.Id, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                        }
                        else
                        {
                            // A cancel whose target is not stored is only logged and is not added,
                            // so it is not retried within this run.
                            log.LogMessage(Message.ERROR, "Failed to find document number: " + docId, "");
                        }
                    }
                    else
                    {
                        log.LogMessage(Message.ERROR, "Failed to deserialize document", "", "CheckIncomingEBols");
                    }
                }
            }
        }

        /// <summary>
        /// Writes one summary trace with the requested period, then one trace for each ZZZS error
        /// (id, opis, ukrep) and one for each validation error (field, key). The detail traces have
        /// null dates, and all of them are linked to masterId. Null or empty collections are
        /// skipped.
        /// </summary>
        private void CreateNdmWsErrorsTrace(EVemTraceAction action, string masterMessage, NdmWSErrors errorsWrapper, DateTime paramFrom, DateTime paramTo)
        {
            eVemTraceRepository.SaveTraceMessage(action, masterMessage + errorsWrapper.GetError(), 0, paramFrom, paramTo, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);

            if (errorsWrapper.ZzzsErrors?.Count > 0)
            {
                foreach (NdmZZZSErrors item in errorsWrapper.ZzzsErrors)
                {
                    if (item.Error?.Count > 0)
                    {
                        foreach (NdmZZZSErrorInfo errorItem in item.Error)
                            eVemTraceRepository.SaveTraceMessage(action, "(" + errorItem.id + ") " + errorItem.opis + " - " + errorItem.ukrep, 0, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    }
                }
            }

            if (errorsWrapper.ValidationErrors?.Count > 0)
            {
                foreach (NdmValidationErrors item in errorsWrapper.ValidationErrors)
                {
                    if (item.Error?.Count > 0)
                    {
                        foreach (NdmValidationError errorItem in item.Error)
                            eVemTraceRepository.SaveTraceMessage(action, "field: " + errorItem.field + " key: " + errorItem.key, 0, null, null, ServiceTraceTypes.NDMWS, this.masterId, callerSessionData);
                    }
                }
            }
        }



        /// <summary>
        /// First tries the Emso from the list entry seen during paging. If the id was not listed,
        /// or the Emso lookup returns 0, the result of the social security number lookup with
        /// zzzsNumber is returned as is.
        /// </summary>
        private int GetUserIdSafe(long eBolId, string zzzsNumber = "")
        {
            int idUser = 0;

            if (seznamEBol.ContainsKey(eBolId))
            {
                string emso = seznamEBol[eBolId].Zavarovanec.Emso;
                idUser = UserDetailsRepository.GetUserIdByEmso(emso);
            }
            else
            {
                // Logged under "SaveEBols" because SaveEBols is the caller.
                log.LogMessage(Message.ERROR, $"Can't find eBol {eBolId} in dictionary", "", "SaveEBols");
            }

            if (idUser == 0)
            {
                return UserDetailsRepository.GetUserIdFromSocialSecurityNumber(zzzsNumber);
            }
            else
            {
                return idUser;
            }
        }
    }
}
