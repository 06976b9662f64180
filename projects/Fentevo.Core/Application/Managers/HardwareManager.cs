/*
 * Coordinates access to hardware controllers as a lazily created singleton, built on the first
 * read of Instance. The constructor loads communication and card keys from the crypto key file. It
 * starts a background task that consumes a bounded HardwareEvent queue, then creates the PelmeRia
 * manager, subscribes to its operation, event and status callbacks, and sets up virtual
 * controllers. Protocol-card methods each wrap one PelmeRia operation with a timeout and report
 * success from the operation's own IsCompleted flag. Shutdown disposes the PelmeRia manager and
 * closes the event queue.
 */
using Fentevo.Application.Services.AnprCamera;
using Fentevo.CustomCryptoKeys;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Enums;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLibEX;
using Fentevo.Models;
using Fentevo.Models.Fifo;
using PelmeRia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Fentevo.Application.Managers
{
    public sealed partial class HardwareManager
    {
        static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(HardwareManager), "");

        /// <summary>
        /// The default Lazy constructor uses the public parameterless constructor with thread-safe
        /// initialization, so concurrent first reads of Instance build only one HardwareManager.
        /// </summary>
        static readonly Lazy<HardwareManager> instance = new Lazy<HardwareManager>();

        /// <summary>
        /// Bounded to 10000 items, so Add blocks producers once the queue is full until the
        /// consumer task takes items.
        /// </summary>
        readonly BlockingCollection<HardwareEvent> Events = new BlockingCollection<HardwareEvent>(10000);
        /// <summary>
        /// The initializer is replaced in the constructor by the running ProcessEvents task.
        /// </summary>
        readonly Task ProcessEventsTask = Task.CompletedTask;

        readonly ConcurrentDictionary<int, FingerTemplateType> ControllerFingerTemplateTypes = new ConcurrentDictionary<int, FingerTemplateType>();

        readonly ConcurrentDictionary<int, string> LicensesOnGeoLocations = new ConcurrentDictionary<int, string>();

        readonly ConcurrentDictionary<int, HashSet<int>> UsersOnGeoLocations = new ConcurrentDictionary<int, HashSet<int>>();

        /// <summary>
        /// Looks up an integer id from a smart extender's device id, location and series combined
        /// as a tuple key.
        /// </summary>
        readonly ConcurrentDictionary<(int DeviceId, int Location, int Series), int> SmartExtenderAddress2Id = new ConcurrentDictionary<(int DeviceId, int Location, int Series), int>();

        readonly byte[] key3PROCurrent;

        readonly byte[] key3PROOld;

        readonly byte[] key3PRODefault;

        readonly byte[] keyMobile;

        readonly byte[] keyV9Current;

        readonly byte[] keyV9Old;

        readonly byte[] keyV9Default;

        readonly byte[] keyThirdParty;

        bool UseCustomV9CommKey;

        static byte[] databaseEncryptionKey;
        /// <summary>
        /// Contains timetable group id as a key.
        /// Value of byte is treated as TimetableGroupUseSelector.
        /// </summary>
        readonly ConcurrentDictionary<int, byte> shTimetableGroupDictionary = new ConcurrentDictionary<int, byte>();

        public readonly PelmeRia.Manager.PelmeRiaManager FENVIRO;
		/// <summary>
		/// ANPR cameras are stored by their serial number. This way we can get easily the registered
		/// camera interface used to read the license plate and communicate with it.
		/// </summary>
		readonly ConcurrentDictionary<string, IAnprEventHandler> AnprCameras = new();
        readonly ConcurrentDictionary<int, FifoApplianceStateHolder> fifoAppliances = new ConcurrentDictionary<int, FifoApplianceStateHolder>();
        readonly ConcurrentDictionary<int, ExtendedKeymanagerAppliance> extendedFunKMAppliances = new ConcurrentDictionary<int, ExtendedKeymanagerAppliance>();
        readonly ConcurrentDictionary<int, int> fifoSlot2Appliance = new ConcurrentDictionary<int, int>();
        readonly ConcurrentDictionary<int, int> extendedSlot2Appliance = new ConcurrentDictionary<int, int>();
        public HardwareManager()
        {
            log.LogMessage(Message.INFO, nameof(HardwareManager), "IN");
            // The key file is read once here, and every key field below is taken from this single
            // list.
            var keys = KeysHandling.GetAllKeys(CodeksConfigManager.GetCryptoKeyFileLocation());

            key3PROCurrent = KeysHandling.LoadKey(keys, KeyTypes.Fentevo3ProKey, KeyStatus.CurrentKey);
            key3PROOld = KeysHandling.LoadKey(keys, KeyTypes.Fentevo3ProKey, KeyStatus.OldKey);
            key3PRODefault = null; //remove default key

            keyMobile = KeysHandling.LoadKey(keys, KeyTypes.MobileCardKey, KeyStatus.CurrentKey);

            keyV9Current = KeysHandling.LoadKey(keys, KeyTypes.V9CommKey, KeyStatus.CurrentKey);
            keyV9Old = KeysHandling.LoadKey(keys, KeyTypes.V9CommKey, KeyStatus.OldKey);
            keyV9Default = null; //remove default key


            keyThirdParty = KeysHandling.LoadKey(keys, KeyTypes.ThirdPartyKey, KeyStatus.CurrentKey); 
            // Event processing starts before the PelmeRia manager exists.
            ProcessEventsTask = Task.Run(ProcessEvents);

            FENVIRO = new PelmeRia.Manager.PelmeRiaManager();
            FENVIRO.OnOperationDone += CheckCommunicationWithController;
            FENVIRO.OnGetEvents += GetEvents;
            FENVIRO.OnStatusChanged += StatusChanged;
            // Runs after the three handlers are attached, so callbacks raised during virtual
            // controller setup reach this instance.
            SetupVirtualControllers(DateTime.Now);
        }

        public static HardwareManager Instance
        {
            get
            {
                return instance.Value;
            }
        }

        public void Shutdown()
        {
            log.LogMessage(Message.INFO, "HardwareManager.Shutdown", "", "Shutdown", null, 10);
            // Locking on the queue serializes concurrent Shutdown calls. The IsAddingCompleted
            // check stops a second call from adding to a completed collection, which
            // BlockingCollection rejects with InvalidOperationException.
            lock (Events)
            {
                FENVIRO.Dispose();

                if (!Events.IsAddingCompleted)
                {
                    // Adds a null entry, then marks the queue complete so no further events can be
                    // added.
                    Events.Add(null);
                    Events.CompleteAdding();
                }
            }
        }

        public async Task<bool> ResetProtocolCardKeyChange(int controllerId)
        {
            var operation = new PelmeRia.Manager.FentevoOperationResetProtocolCardKeyChange();
            // The awaited result is ignored, and success is read from the operation object after
            // it finishes or times out.
            await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
            return operation.IsCompleted;
        }

        public async Task<bool> SetProtocolCardKeyChange(int controllerId, bool value)
        {
            var operation = new PelmeRia.Manager.FentevoOperationSetProtocolCardKeyChange(value);
            await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
            return operation.IsCompleted;
        }

        public async Task<long> RecoverProtocolCard(int placeId)
        {
            // Re-reads the key file on every call instead of using the keys loaded in the
            // constructor, and keeps only Fentevo3ProKey entries ordered newest first. For
            // example, keys created on two different days are passed with the later one first.
            var keys = KeysHandling.GetAllKeys(CodeksConfigManager.GetCryptoKeyFileLocation()).Where(k => k.Type == KeyTypes.Fentevo3ProKey).OrderByDescending(k => k.TimeCreated).Select(k => k.keyData).ToList();
            // Returns -1 without contacting the controller when the file holds no matching keys.
            if(keys.Count == 0) { return -1; }
            return await RecoverProtocolCard(placeId, keys);
        }

        async Task<long> RecoverProtocolCard(int controllerId, List<byte[]> keys)
        {
            var operation = new PelmeRia.Manager.FentevoOperationRecoverProtocolCard(keys);
            // Allows 60000 where the other card operations allow 10000.
            await FENVIRO.ExecuteOperation(controllerId, operation, 60000);
            // The same -1 is returned for an incomplete operation, so callers cannot tell it apart
            // from having no keys.
            if (operation.IsCompleted) return operation.CardData.Code;
            else return -1;
        }

        public async Task InitCommunication(int id)
        {
            // The three arrays select communication, controller and reader ids in that order, and
            // only one is filled per overload.
            await Init(new int[] { id }, null, null, false);
        }

        public async Task InitController(int id)
        {
            await Init(null, new int[] { id }, null, false);
        }

        public async Task InitReader(int id)
        {
            await Init(null, null, new int[] { id }, false);
        }

        public async Task Init()
        {
            // Clears the cached fingerprint template types only in this full-initialization
            // overload, so controllers re-initialized individually keep their cached entries.
            ControllerFingerTemplateTypes.Clear();
            await Init(null, null, null, false);
        }
    }
}
