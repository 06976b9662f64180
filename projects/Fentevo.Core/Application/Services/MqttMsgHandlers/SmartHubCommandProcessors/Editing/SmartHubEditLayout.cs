/*
 * Handles an MQTT edit-layout command. The JSON payload becomes an EditLayoutRequest, and an
 * optional Base64 image is uploaded under Layouts. The View is then saved, and for layout-type
 * views its child ViewObjects are reconciled with the list in the request. Deserialization and all
 * database work run inside Task.Run, under the global write lock and a single transaction.
 * Progress goes from Started at 10 to Running at 20, then ends as Completed or Failed at 100. The
 * hardware change date is published only after a successful commit.
 */
using AngleSharp.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using MailKit.Search;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubEditLayout : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log =
            MessageLogFactory.GetMessageLogger(typeof(SmartHubEditLayout));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.MessageInfoIn,
                "IN", "", nameof(ProcessCommandAsync), null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Edit layout operation started");

            MemoryStream stream = new MemoryStream();

            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            // The async lambda is awaited, so the caller resumes only after the whole edit,
            // including the MQTT publish, has finished; exceptions thrown before the try, such as
            // from deserialization, surface through this await.
            await Task.Run(async () =>
            {
                // Empty input makes Deserialize throw; only the JSON literal null returns null and
                // takes the Failed branch.
                EditLayoutRequest? layoutRequest = JsonSerializer.Deserialize<EditLayoutRequest>(stream);
                if (layoutRequest == null)
                {
                    PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No layout in request to edit");
                    return;
                }

                PublishProgress(TaskProgressStatus.Running, 20, "Smart Hub: Editing layout");

                using (LockManager.Locker.WriteLock())
                {
                    using (var transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The image is decoded and uploaded before any save, so an invalid
                            // Base64 string or a failed upload throws into the catch before any
                            // view or view object is written.
                            if (layoutRequest.LayoutImage != null)
                            {
                                var imageBytes = Convert.FromBase64String(layoutRequest.LayoutImage);
                                var memoryStream = new MemoryStream(imageBytes)
                                {
                                    Position = 0
                                };
                                // The image is stored under the request's File name with both
                                // numeric arguments set to 0; the same File value is then saved on
                                // the View.
                                ImageUpload.HttpUploadImage("Layouts", layoutRequest.File, 0, 0, memoryStream);
                            }

                            // Built from the request, including Id, so the saved record takes
                            // every listed field from the request and any View member not set here
                            // keeps its default.
                            Fentevo.Domain.View layout = new Fentevo.Domain.View()
                            {
                                Id = layoutRequest.Id,
                                Name = layoutRequest.Name,
                                X = layoutRequest.X,
                                Y = layoutRequest.Y,
                                Zoom = layoutRequest.Zoom,
                                Rotation = layoutRequest.Rotation,
                                File = layoutRequest.File,
                                ViewType = layoutRequest.ViewType,
                                OriginalViewId = layoutRequest.OriginalViewId
                            };

                            FentevoObjectCollection<Fentevo.Domain.View>.Save(layout);

                            // View-object reconciliation runs only for layout views; for other
                            // view types only the View record is saved.
                            if (layout.ViewType == Fentevo.Domain.ViewTypes.Layout)
                            {
                                // Loads the non-deleted view objects whose Parent is the edited
                                // layout, passing the id as a typed Int32 parameter instead of
                                // formatting it into the SQL text.
                                List<Fentevo.Domain.ViewObject> existingLayoutViewObjects = Fentevo.DomainMaps.ViewObjectMap.SelectAllWhere($"WHERE Parent = {DBManager.DbParamChar}Parent AND deleted=0",
                                [new()
                                {
                                    Name = "Parent",
                                    ParamType = System.Data.DbType.Int32,
                                    Value = layoutRequest.Id
                                }]);

                                List<Fentevo.Domain.ViewObject> layoutViewObjectIdsToDelete = [];
                                List<int> existingViewObjectsIds = existingLayoutViewObjects.Select(ea => ea.Id).ToList();
                                // A null ViewObjects list throws here, inside the try, and so
                                // takes the rollback path.
                                List<int> currentLayoutViewObjectIds = layoutRequest.ViewObjects.Select(ea => ea.Id).ToList();

                                if (existingViewObjectsIds != null && existingViewObjectsIds.Count > 0)
                                {
                                    // Worked example: stored ids 1, 2 and 3, with request ids 2, 3
                                    // and 4. Id 1 goes into the delete list, while 2 and 3 are
                                    // saved again with Parent set to the layout id.
                                    foreach (Fentevo.Domain.ViewObject existingViewObject in existingLayoutViewObjects)
                                    {
                                        if (!currentLayoutViewObjectIds.Contains(existingViewObject.Id))
                                        {
                                            layoutViewObjectIdsToDelete.Add(existingViewObject);
                                        }
                                        else
                                        {
                                            existingViewObject.Parent = layoutRequest.Id;
                                            FentevoObjectCollection<Fentevo.Domain.ViewObject>.Save(existingViewObject);
                                        }
                                    }
                                }

                                if (currentLayoutViewObjectIds != null && currentLayoutViewObjectIds.Count > 0)
                                {
                                    // Every request object, whatever its id, is saved with Parent
                                    // forced to the layout id; in the example this writes 2, 3 and
                                    // 4.
                                    foreach (Fentevo.Domain.ViewObject viewObject in layoutRequest.ViewObjects)
                                    {
                                        viewObject.Parent = layoutRequest.Id;
                                        FentevoObjectCollection<Fentevo.Domain.ViewObject>.Save(viewObject);
                                    }
                                }

                                // Saves the request objects whose id was not among the stored
                                // ones; in the example only 4 matches, so it is saved once more
                                // here.
                                foreach (Fentevo.Domain.ViewObject viewObject in layoutRequest.ViewObjects)
                                {
                                    if (existingViewObjectsIds != null && !existingViewObjectsIds.Contains(viewObject.Id))
                                    {
                                        viewObject.Parent = layoutRequest.Id;
                                        FentevoObjectCollection<Fentevo.Domain.ViewObject>.Save(viewObject);
                                    }
                                }

                                // Deletes run last, after all saves; in the example object 1 is
                                // removed only after 2, 3 and 4 have been written.
                                if (layoutViewObjectIdsToDelete.Count > 0)
                                {
                                    foreach (Fentevo.Domain.ViewObject viewObject in layoutViewObjectIdsToDelete)
                                    {
                                        FentevoObjectCollection<Fentevo.Domain.ViewObject>.Delete(viewObject);
                                    }
                                }
                            }

                            // Reached only when every step above succeeded, and before Commit.
                            CodeksConfigManager.UpdateLastDbChangeForHardware();

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            log.LogMessage(Message.MessageInfoIn,
                                "Failed to edit layout: " + e.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.Failed, 100,
                                "Smart Hub: unable to edit layout");
                            transaction.Rollback();
                            return;
                        }

                        // Reached only after a successful commit, still inside the write lock and
                        // the transaction's using block.
                        await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                        PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit layout completed");
                    }
                }
            });
        }
    }
}
