using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;

using PelmeRia;
using PelmeRia.Manager;

namespace Fentevo.Application.Managers;

/// <summary>
/// The calls the REST services and the desktop tools make on the controllers: live settings and
/// sensor readings, display texts, anti-passback and alternative actions, front desk cards,
/// fingerprints, discovery and connection control. Each runs as an operation on the
/// controller's line; the ones a user starts run as a background task of that user.
/// </summary>
public sealed partial class HardwareManager
{
    /// <summary>
    /// True while a background task (a table send, an enrollment, ...) is still running.
    /// </summary>
    public bool WorkInProgress => BackgroundTaskManager.GetTasks().Any(t => !t.IsDone);

    public async Task<FentevoData> GetLiveControllerSettings(int controllerId)
    {
        var operation = new FentevoOperationGetSettings();
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.Settings;
    }

    public async Task<FentevoData> GetLiveControllerApplicationSettings(int controllerId)
    {
        var operation = new FentevoOperationGetApplicationSettings();
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.Settings;
    }

    public async Task<PelmeRiaSensorData> GetSensorData(int controllerId, MeasuringQuantities table, int recOffset)
    {
        var operation = new FentevoOperationGetSensorData(table, recOffset);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.SensorData;
    }

    public async Task<FentevoData> GetSensorCurrentData(int controllerId)
    {
        var operation = new FentevoOperationGetSensorCurrentData();
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.SensorValues;
    }

    /// <summary>
    /// The operation after it ran: Status is "OK" when the controller showed the text.
    /// </summary>
    public async Task<FentevoOperationDisplayText> WriteTextToLCDAsync(int controllerId, FentevoDisplayText text)
    {
        var operation = new FentevoOperationDisplayText(text);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation;
    }

    /// <summary>
    /// Clears the anti-passback state of every card on the controller (no card named: all of
    /// them may pass in any direction again).
    /// </summary>
    public async Task<bool> ResetControllerAntiPassbackStatus(int controllerId)
    {
        var operation = new FentevoOperationSetAntiPassbackStatus(new List<string>(), AntiPassbackStatus.All);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.IsCompleted;
    }

    /// <summary>
    /// Turns the alternative action of the user's cards on or off on every controller.
    /// </summary>
    public BackgroundTask SetAlternativeActionState(int userId, bool isAlternativeActionActive, object owner)
    {
        var user = UsersRepository.GetUser(userId);
        var cards = new List<string>();
        if (!string.IsNullOrEmpty(user?.Card))
            cards.Add(user.Card);
        cards.AddRange((FentevoObjectCollection<UserCard>.GetByPropertyIfSet("UserId", userId) ?? new List<UserCard>()).Select(c => c.Card).Where(c => !string.IsNullOrEmpty(c)));
        return StartOperations("Setting alternative action", FENVIRO.GetControllers().Select(c => c.Id),
            controllerId => new FentevoOperationSetAlternativeActionState(controllerId, cards.Distinct().ToList(), isAlternativeActionActive), owner);
    }

    /// <summary>
    /// A front desk visitor's card: the controllers of the visitor's access group get their
    /// tables again (the tables carry the present visitors with their group's accesses).
    /// </summary>
    public BackgroundTask SetNewUserAccess(ActiveVisitor visitor, DateTime lastChange, object owner)
    {
        var controllerIds = GetAccessGroupControllerIds(visitor.AccessGroup, lastChange);
        return StartTask_SendUsersForPlaces(false, true, false, false, controllerIds, owner);
    }

    /// <summary>
    /// Gives the card the access that the source card has, on the controllers of the access
    /// group; the front desk's no-access card stands for "no access".
    /// </summary>
    public BackgroundTask SetNewUserAccess(int accessGroupId, string sourceCard, string card, object owner)
    {
        string noAccessCard = UsersRepository.GetUsersByCardType(UserCardType.NoAccessCard).Select(u => u.Card).FirstOrDefault() ?? string.Empty;
        return StartOperations("Copying access to card " + card, GetAccessGroupControllerIds(accessGroupId, DateTime.Now),
            controllerId => new FentevoOperationSetAccessToVisitorCard(controllerId, sourceCard, card, noAccessCard), owner);
    }

    public BackgroundTask SetUserValidDate(int accessGroupId, string card, DateTime validDate, object owner)
    {
        return StartOperations("Setting validity of card " + card, GetAccessGroupControllerIds(accessGroupId, DateTime.Now),
            controllerId => new FentevoOperationSetCardValidDate(card, validDate), owner);
    }

    /// <summary>
    /// Asks the key managers (of the places, all of them for null) for their slot statuses, which
    /// come back as events; true when every one answered.
    /// </summary>
    public async Task<bool> GetKeyManagerStatuses(List<int> placeIds, Session session)
    {
        var keyManagers = FentevoObjectCollection<Controller>.GetAll()
            .Where(c => c.Type == ControllerType.KEY_MANAGER || c.Type == ControllerType.KEY_MANAGER_12_READERS || c.Type == ControllerType.KEY_MANAGER_32_READERS_A)
            .Where(c => placeIds == null || c.Readers.Any(r => placeIds.Contains(r.ConnectedPlace)))
            .Where(c => FENVIRO.HasController(c.Id))
            .ToList();
        var results = await Task.WhenAll(keyManagers.Select(async c =>
        {
            var operation = new FentevoOperationGetKeyManagerStatus();
            await FENVIRO.ExecuteOperation(c.Id, operation, 10000);
            return operation.IsCompleted;
        }));
        return results.All(r => r);
    }

    /// <summary>
    /// The controller that reads fingers at the place: an external finger reader's own
    /// controller, or the reader's controller when it reads fingers itself; null when none.
    /// </summary>
    public Controller GetFingerControllerOnPlace(int placeId)
    {
        var place = PlacesRepository.GetPlace(placeId);
        if (place == null)
            return null;
        var reader = HardwareRepository.GetReader(place.ConnectedReader);
        if (reader == null)
            return null;
        if (FentevoDevices.IsExternalReader(reader.Type))
        {
            if (reader.ConnectedPlace <= 0)
                return null;
            var external = reader.ToExternalController();
            return external.IsFingerController && FENVIRO.HasController(external.Id) ? external : null;
        }
        var controller = HardwareRepository.GetControllerById(reader.Parent);
        return controller != null && controller.IsFingerController ? controller : null;
    }

    /// <summary>
    /// Enrolls the template's finger of its user on the place's finger controller, at the first
    /// free template number of the place. The task's state is the enroll operation, whose
    /// Template holds the result.
    /// </summary>
    public BackgroundTask StartEnrollFinger(int placeId, FingerTemplate template, object owner)
    {
        var controller = GetFingerControllerOnPlace(placeId) ?? throw new InvalidOperationException("No finger controller on place " + placeId);
        var user = UsersRepository.GetUser(template.UserId);
        int position = FingerTemplatesRepository.GetNextFingerTemplateNumber(placeId);
        var operation = new FentevoOperationEnrollFinger(controller.Id, template.UserId, user?.UserReferenceId ?? 0, template.Finger, position);
        var task = new BackgroundTask(BackgroundTask.PelmeRiaOperationAction, operation, "Enrolling finger on " + controller.GetFullPath(), owner);
        BackgroundTaskManager.AddTask(task);
        return task;
    }

    /// <summary>
    /// Deletes a (deleted) template from the finger controllers that hold it; the stored
    /// locations of the copies the controllers report deleted go too.
    /// </summary>
    public BackgroundTask DeleteFingerTemplate(int templateId, object owner)
    {
        var locations = FingerTemplatesRepository.GetLocationsByTemplateId(templateId) ?? new List<FingerTemplateLocation>();
        var operations = new List<FentevoOperationDeleteFingerTemplates>();
        foreach (var group in locations.GroupBy(l => l.PlaceId))
        {
            var controller = GetFingerControllerOnPlace(group.Key);
            if (controller != null)
                operations.Add(new FentevoOperationDeleteFingerTemplates(controller.Id, group.Select(l => l.ToPelmeRiaFingerTemplate()).ToList()));
        }
        var task = new BackgroundTask(async t =>
        {
            var children = operations.Select(o => t.AttachChildTask(BackgroundTask.PelmeRiaOperationAction, o, "Deleting finger template on controller " + o.ControllerId, 100.0 / operations.Count).Start()).ToList();
            await Task.WhenAll(children.Select(c => c.Wait()));
            using (LockManager.Locker.WriteLock())
            {
                foreach (var deleted in operations.SelectMany(o => o.Templates).Where(p => p.Deleted).GroupBy(p => p.PlaceId))
                    FingerTemplatesRepository.DeleteLocationsByPlaceId(deleted.Key, deleted.Select(p => p.TemplateId));
            }
        }, templateId, "Deleting finger template", owner);
        BackgroundTaskManager.AddTask(task);
        return task;
    }

    /// <summary>
    /// The controllers (with searchOnlyTerminals the terminals, readers with their own address)
    /// that answer on the communication line. The line's processing is stopped for the search, as
    /// DrameLio stops the hardware before its search: its polls would take the find replies.
    /// </summary>
    public List<PelmeRiaDiscoveryController> DiscoverControllers(int communicationId, bool searchOnlyTerminals = false)
    {
        var communication = HardwareRepository.GetCommunicationById(communicationId);
        // With communication disabled the lines are stopped already.
        var line = CodeksConfigManager.DisableCommunication ? null : FENVIRO.GetCommLine(communicationId);
        line?.StopOperationProcessing();
        try
        {
            return FENVIRO.FindControllers(HardwareRepository.CommunicationToDiscovery(communication), searchOnlyTerminals);
        }
        finally
        {
            line?.StartOperationProcessing();
        }
    }

    /// <summary>
    /// The terminals (readers with their own address) that answer on the communication line.
    /// </summary>
    public List<PelmeRiaDiscoveryController> DiscoverReaders(int communicationId)
    {
        return DiscoverControllers(communicationId, true);
    }

    /// <summary>
    /// Drops the connection to the controller until ReconnectController or the next Init.
    /// </summary>
    public void TempControllerDisconnect(int controllerId)
    {
        FENVIRO.GetController(controllerId)?.Disconnect();
    }

    public Task ReconnectController(int controllerId)
    {
        return InitController(controllerId);
    }

    /// <summary>
    /// The controllers holding the readers of the places the access group reaches on the date.
    /// </summary>
    private List<int> GetAccessGroupControllerIds(int accessGroupId, DateTime revisionDate)
    {
        return AccessGroupsRepository.GetAccessesForGroup(accessGroupId, revisionDate)
            .Select(a => PlacesRepository.GetConnectedReader(a.Place))
            .Where(r => r != null && r.Parent > 0)
            .Select(r => r.Parent)
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// One background task of the owner that runs an operation on each connected controller
    /// of the list.
    /// </summary>
    private BackgroundTask StartOperations(string name, IEnumerable<int> controllerIds, Func<int, FentevoOperationBase> createOperation, object owner)
    {
        var ids = controllerIds.Distinct().Where(FENVIRO.HasController).ToList();
        var task = new BackgroundTask(async t =>
        {
            var children = ids.Select(id => t.AttachChildTask(BackgroundTask.PelmeRiaOperationAction, createOperation(id), name + " on controller " + id, 100.0 / ids.Count).Start()).ToList();
            await Task.WhenAll(children.Select(c => c.Wait()));
        }, null, name, owner);
        BackgroundTaskManager.AddTask(task);
        return task;
    }
}
