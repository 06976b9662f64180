/*
 * Collects eBol documents from every configured eBol client and then processes the stored,
 * not-yet-processed ones per user. GetNewEbolDocumentsAsync walks the clients in turn, runs a
 * collector for each initialized one and combines the outcomes into one success flag.
 * ProcessNewEBolDocuments loads all unprocessed eBol documents, closes those with no user, groups
 * the rest by user and hands each group to ProcessUserEBolDocuments in parallel. Each user's group
 * runs under that user's write lock and inside its own database transaction.
 * ProcessUserEBolDocuments updates document statuses, records the widest date span the documents
 * touch, and finally triggers a time-attendance recompute over that span.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared;
using Fentevo.DAL;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Application.TA;
using Fentevo.eVem.DTO;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Stateless static service; the only shared member is the logger, so the methods can be called
    /// from several threads at once.
    /// </summary>
    public class eBolServices
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(eBolServices), "");

        /// <summary>
        /// Returns true only if every client was initialized and every collector call reported
        /// success; any failure turns the result false, but the loop still goes on to the remaining
        /// clients.
        /// </summary>
        public static async Task<bool> GetNewEbolDocumentsAsync(DateTime obdobjeOd, DateTime obdobjeDo,
            Session sessionData)
        {
            // Starts as true so an empty client list counts as success.
            bool getEBolsResult = true;

            // Clients come from configuration and are visited one after another, not in parallel,
            // so each collector finishes before the next starts.
            foreach (eVem.eBolClient cl in CodeksConfigManager.eBolClients)
            {
                // An uninitialized client is not asked to collect at all; its last web-service
                // error is logged and traced instead.
                if (!cl.IsInitialized)
                {
                    // If client fails, skip it, set global result to fail and continue to next client
                    getEBolsResult = false;
                    log.LogMessage(Message.INFO, $"Collecting eBols for {cl.CompanyRegnum}failed. eBolClient error: {cl.LastNdmWsError.GetError()}");

                    // The trace stores the requested period with the failure, so the failed
                    // transfer can be matched to its date range.
                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.INIT, $"Prenos eBol za {cl.CompanyRegnum}neuspešen. Napaka: {cl.LastNdmWsError.GetError()}", 0, obdobjeOd, obdobjeDo, sessionData);
                    continue;
                }

                log.LogMessage(Message.INFO, $"Collecting eBols for {cl.CompanyRegnum}");
                // A fresh collector per client; the caller's session is passed through so traces
                // written during collection share that session.
                eBolCollector collector = new eBolCollector(sessionData);
                // The flag is combined with AND, so after one client returns false the method's
                // result stays false whatever later clients return.
                getEBolsResult &= await collector.GetNewEbolDocumentsAsync(obdobjeOd, obdobjeDo, cl);

                if (!getEBolsResult)
                    log.LogMessage(Message.ERROR, $"Napaka pri prenosu eBol dokumentov");
                else
                    log.LogMessage(Message.INFO_TASK_END, $"Končan prenos eBol za {cl.CompanyRegnum} obdobje {obdobjeOd.ToString("yyyy-MM-dd")} - {obdobjeDo.ToString("yyyy-MM-dd")}");
            }

            // Reports the combined outcome of all clients, not just the last one.
            return getEBolsResult;
        }

        /// <summary>
        /// Takes no document list; it reads every unprocessed eBol document from the repository
        /// itself, and masterId is attached to every trace it writes so the messages group under
        /// one master trace.
        /// </summary>
        public static void ProcessNewEBolDocuments(int masterId, Session sessionData)
        {
            log.LogMessage(Message.INFO, "IN");

            // Fetched once up front, so documents stored after this call are left for the next
            // run.
            List<UserDocument> userDocuments = UserDocumentsRepository.GetAllUnprocessedEBolDocuments();
            // Nothing to do when no document is pending; no trace or recompute is started.
            if (userDocuments.Count == 0) return;

            // Documents with user id 0 have no owner to recompute for; they are marked in
            // processing and DONE so they are not fetched again, and a trace records the missing
            // user.
            foreach (UserDocument doc in userDocuments.Where(d => d.UserId == 0))
            {
                doc.Status = UserDocumentStatus.V_OBDELAVI;
                doc.ProcessingStatus = UserDocumentProcessingStatus.DONE;

                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument: {doc.DocumentId} nima dodeljenega uporabnika", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                UserDocumentsRepository.UpdateUserDocument(doc);
            }

            // Only positive user ids are grouped, one list per user, so each user's documents are
            // handled together by one worker; ids below zero fall into neither this group nor the
            // one above.
            Dictionary<int, List<UserDocument>> usersEbolssesss = userDocuments.Where(d => d.UserId > 0)
                .GroupBy(d => d.UserId)
                .ToDictionary(d => d.Key, d => d.ToList());

            // The degree of parallelism comes from configuration, which caps how many users are
            // processed at the same time.
            OperationParallelData parallelData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
            // Each dictionary entry is one user; different users run concurrently while one user's
            // documents stay on one thread.
            Parallel.ForEach(usersEbolssesss, parallelData.parallelOptions, kvp =>
            {
                int userId = kvp.Key;
                var documents = kvp.Value;

                // The user is loaded again here; if it cannot be found its documents are left
                // untouched and stay unprocessed.
                User user = UsersRepository.GetUser(userId);
                if (user is null) return;

                // The user's write lock keeps other code that takes the same lock from changing
                // this user's data while its documents and recompute are in progress.
                using (user.Locker.ObjectWriteLock())
                {
                    // One transaction per user, so a failure rolls back only that user's status
                    // changes, traces and recompute, and other users still commit.
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // Commit happens only after both the status updates and the recompute
                            // inside this call have finished without throwing.
                            ProcessUserEBolDocuments(userId, documents, masterId, sessionData);
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and not rethrown, so the parallel loop
                            // carries on with the remaining users and the caller gets no error.
                            log.LogMessage(Message.ERROR, "Exception when processing user ebol documents. Trying rollback.", ex);
                            try
                            {
                                // A rollback failure is caught separately so it cannot escape the
                                // parallel loop either.
                                transaction.Rollback();
                            }
                            catch (Exception ex2)
                            {
                                log.LogMessage(Message.ERROR, "Processing user ebol documents rollback exception", ex2);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Also public on its own; when called from ProcessNewEBolDocuments it runs under the
        /// user's lock and transaction, and it expects every document in the list to belong to
        /// userId.
        /// </summary>
        public static void ProcessUserEBolDocuments(int userId, List<UserDocument> documents, int masterId, Session sessionData)
        {
            // Start with the extreme opposite values so the first parsed date replaces each bound;
            // for example documents spanning days 3 to 10 and 8 to 15 of a month end with a range
            // of days 3 to 15.
            DateTime ejbDayMin = DateTime.MaxValue;
            DateTime ejbDayMax = DateTime.MinValue;

            // Ascending Id gives a fixed processing order for the user's documents regardless of
            // how the repository returned them.
            foreach (var doc in documents.OrderBy(ud => ud.Id))
            {
                // Document types not listed here are skipped and keep their current status.
                switch (doc.DocumentType)
                {
                    // For the three certificate types a document is only updated when its content
                    // deserializes; otherwise it keeps its status and is picked up again next run.
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaZeleno:
                        using (MemoryStream stream = doc.GetDocumentStream())
                        {
                            if (eVem.DTO.PotrdiloOZadrzanostiOdDelaZeleno.TryDeserialize(stream, out var potrdiloOZadrzanostiOdDelaZeleno))
                            {
                                // Widen the recompute range to cover this certificate's period.
                                if (potrdiloOZadrzanostiOdDelaZeleno.DateStart < ejbDayMin) ejbDayMin = potrdiloOZadrzanostiOdDelaZeleno.DateStart;
                                if (potrdiloOZadrzanostiOdDelaZeleno.DateEnd > ejbDayMax) ejbDayMax = potrdiloOZadrzanostiOdDelaZeleno.DateEnd;
                                doc.DateChanged = DateTime.Now;
                                doc.Status = UserDocumentStatus.V_OBDELAVI;
                                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {doc.DocumentId} je bil dan v obdelavo", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                UserDocumentsRepository.UpdateUserDocument(doc);
                            }
                        }
                        break;
                    // Same handling as the previous case, with this certificate type's own
                    // deserializer.
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                        using (MemoryStream stream = doc.GetDocumentStream())
                        {
                            if (eVem.DTO.PotrdiloOZadrzanostiOdDelaModro.TryDeserialize(stream, out var potrdiloOZadrzanostiOdDelaModro))
                            {
                                if (potrdiloOZadrzanostiOdDelaModro.DateStart < ejbDayMin) ejbDayMin = potrdiloOZadrzanostiOdDelaModro.DateStart;
                                if (potrdiloOZadrzanostiOdDelaModro.DateEnd > ejbDayMax) ejbDayMax = potrdiloOZadrzanostiOdDelaModro.DateEnd;
                                doc.DateChanged = DateTime.Now;
                                doc.Status = UserDocumentStatus.V_OBDELAVI;
                                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {doc.DocumentId} je bil dan v obdelavo", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                UserDocumentsRepository.UpdateUserDocument(doc);
                            }
                        }
                        break;
                    // Same handling again for this certificate type; its dates also widen the
                    // recompute range.
                    case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                        using (MemoryStream stream = doc.GetDocumentStream())
                        {
                            if (eVem.DTO.PotrdiloODarovanjuKrvi.TryDeserialize(stream, out var potrdiloODarovanjuKrvi))
                            {
                                if (potrdiloODarovanjuKrvi.DateStart < ejbDayMin) ejbDayMin = potrdiloODarovanjuKrvi.DateStart;
                                if (potrdiloODarovanjuKrvi.DateEnd > ejbDayMax) ejbDayMax = potrdiloODarovanjuKrvi.DateEnd;

                                doc.DateChanged = DateTime.Now;
                                doc.Status = UserDocumentStatus.V_OBDELAVI;
                                eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {doc.DocumentId} je bil dan v obdelavo", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                UserDocumentsRepository.UpdateUserDocument(doc);
                            }
                        }
                        break;
                    // A cancellation refers to an earlier certificate by number; that original is
                    // marked cancelled and the cancellation itself is marked processed.
                    case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaCancellation:
                        using (MemoryStream stream = doc.GetDocumentStream())
                        {
                            // This deserializer fills a caller-created instance passed by ref
                            // rather than returning one through out.
                            eVem.DTO.StornoPotrdilaOZadrzanostiOdDela stornoPotrdilaOZadrzanostiOdDela = new StornoPotrdilaOZadrzanostiOdDela();
                            if (eVem.DTO.StornoPotrdilaOZadrzanostiOdDela.TryDeserialize(stream, ref stornoPotrdilaOZadrzanostiOdDela))
                            {
                                // The referenced certificate number is turned into a string
                                // because documents are looked up by their string DocumentId.
                                string Id = stornoPotrdilaOZadrzanostiOdDela.StevilkaPotrdilaOZadrzanostiOdDela.ToString();
                                // The lookup goes to the repository, not to the current list, so
                                // the original may come from an earlier run or another batch.
                                UserDocument? documentForCancellation = UserDocumentsRepository.GetByDocumentId(Id);
                                if (documentForCancellation != null)
                                {
                                    // The original's dates widen the range so the recompute also
                                    // covers days the cancelled certificate had affected; an
                                    // original of any other type is left unchanged.
                                    switch (documentForCancellation.DocumentType)
                                    {
                                        // If the original cannot be deserialized it is left as it
                                        // is, but the cancellation below is still marked
                                        // processed.
                                        case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaZeleno:
                                            using (MemoryStream stremOld = documentForCancellation.GetDocumentStream())
                                            {
                                                if (eVem.DTO.PotrdiloOZadrzanostiOdDelaZeleno.TryDeserialize(stremOld, out var potrdiloOZadrzanostiOdDelaZelenoOld))
                                                {
                                                    if (potrdiloOZadrzanostiOdDelaZelenoOld.DateStart < ejbDayMin) ejbDayMin = potrdiloOZadrzanostiOdDelaZelenoOld.DateStart;
                                                    if (potrdiloOZadrzanostiOdDelaZelenoOld.DateEnd > ejbDayMax) ejbDayMax = potrdiloOZadrzanostiOdDelaZelenoOld.DateEnd;

                                                    documentForCancellation.DateCanceled = DateTime.Now;
                                                    documentForCancellation.Status = UserDocumentStatus.PREKLICAN;
                                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {documentForCancellation.DocumentId} je bil preklican", documentForCancellation.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                                    UserDocumentsRepository.UpdateUserDocument(documentForCancellation);
                                                }
                                            }
                                            break;
                                        // Same cancellation steps for the second certificate type.
                                        case UserDocumentTitle.PotrdiloOZadrzanostiOdDelaModro:
                                            using (MemoryStream streamOld = documentForCancellation.GetDocumentStream())
                                            {
                                                if (eVem.DTO.PotrdiloOZadrzanostiOdDelaModro.TryDeserialize(streamOld, out var potrdiloOZadrzanostiOdDelaModroOld))
                                                {
                                                    if (potrdiloOZadrzanostiOdDelaModroOld.DateStart < ejbDayMin) ejbDayMin = potrdiloOZadrzanostiOdDelaModroOld.DateStart;
                                                    if (potrdiloOZadrzanostiOdDelaModroOld.DateEnd > ejbDayMax) ejbDayMax = potrdiloOZadrzanostiOdDelaModroOld.DateEnd;

                                                    documentForCancellation.DateChanged = DateTime.Now;
                                                    documentForCancellation.Status = UserDocumentStatus.PREKLICAN;
                                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {documentForCancellation.DocumentId} je bil preklican", documentForCancellation.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                                    UserDocumentsRepository.UpdateUserDocument(documentForCancellation);
                                                }
                                            }
                                            break;
                                        // Same cancellation steps for the third certificate type.
                                        case UserDocumentTitle.PotrdiloODarovanjuKrvi:
                                            using (MemoryStream streamOld = documentForCancellation.GetDocumentStream())
                                            {
                                                if (eVem.DTO.PotrdiloODarovanjuKrvi.TryDeserialize(streamOld, out var potrdiloODarovanjuKrviOld))
                                                {
                                                    if (potrdiloODarovanjuKrviOld.DateStart < ejbDayMin) ejbDayMin = potrdiloODarovanjuKrviOld.DateStart;
                                                    if (potrdiloODarovanjuKrviOld.DateEnd > ejbDayMax) ejbDayMax = potrdiloODarovanjuKrviOld.DateEnd;

                                                    documentForCancellation.DateChanged = DateTime.Now;
                                                    documentForCancellation.Status = UserDocumentStatus.PREKLICAN;
                                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokument {documentForCancellation.DocumentId} je bil preklican", documentForCancellation.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                                    UserDocumentsRepository.UpdateUserDocument(documentForCancellation);
                                                }
                                            }
                                            break;
                                    }
                                    // Reached whenever the original exists, whatever its type, so
                                    // the cancellation is not processed twice.
                                    doc.DateChanged = DateTime.Now;
                                    doc.Status = UserDocumentStatus.OBDELAN;
                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Preklic dokumenta {doc.DocumentId} je bil uspešno obdelan", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                    UserDocumentsRepository.UpdateUserDocument(doc);
                                }
                                else
                                {
                                    // With no matching original the cancellation is still marked
                                    // processed, so it is not retried on later runs; the trace
                                    // names the missing document number.
                                    doc.Status = UserDocumentStatus.OBDELAN;
                                    doc.DateChanged = DateTime.Now;
                                    eVemTraceRepository.SaveTraceMessage(EVemTraceAction.bndDOK, $"Dokumenta {Id} ni v sistemu in ga ni bilo mogoče preklicati", doc.Id, null, null, ServiceTraceTypes.EVEM, masterId, sessionData);
                                    log.LogMessage(Message.ERROR, "Failed to find document to cancel");
                                    UserDocumentsRepository.UpdateUserDocument(doc);
                                }
                            }
                        }
                        break;
                }
            }

            // Now all documents have been parsed.
            // Next step is to call TA recomputation for the user
            RecomputeInputInfo recomputeInfo = new RecomputeInputInfo()
            {
                CallerSessionData = sessionData,
                UserId = userId,
                TraceMasterId = masterId,
                SkipManual = true,
                OverwriteManual = false,
                DeleteManual = false,
                CheckMonthLocking = true,
                StartDay = ejbDayMin,
                EndDay = ejbDayMax,
                WorktimesNavigator = new TAWorktimesNavigator(userId, ejbDayMin, ejbDayMax, true, true)
            };

            // Recomputes only the span gathered above, skipping manual entries without overwriting
            // or deleting them and honouring month locking; an exception here propagates to the
            // caller, which rolls back the whole user's transaction.
            TAUtils.Recompute(recomputeInfo);
        }
    }
}
