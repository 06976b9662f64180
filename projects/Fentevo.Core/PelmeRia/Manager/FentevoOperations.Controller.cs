/*
 * Builds one operation class per controller action, each deriving from FentevoOperationBase and
 * wrapping one or a few IFentevoController calls in its Do override. Constructor arguments are
 * stored in fields, so an operation can be built first and run later against whatever controller
 * is passed to Do. Do returns a short status text; operations that read from the device put the
 * result in public fields such as Settings, Events, SensorData, CardData or Template, which the
 * caller reads after Do returns. Several operations report through the inherited Progress object.
 * Order matters inside Reset, which waits before querying status, and inside UpdateMACSettings,
 * which commits after updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.PortServices;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Controllers.ZK;
using System.Net.Http;

namespace PelmeRia.Manager
{
    /// <summary>
    /// The three calls must stay in this order: the key manager status query follows the wait
    /// rather than being sent straight after the reset. The result of WaitForController is not
    /// inspected, so the status query runs after the wait whether or not the controller came back
    /// within the 30000 limit.
    /// </summary>
    public class FentevoOperationReset : FentevoOperationBase
    {
        public FentevoOperationReset() : base() { }
        public override object Do(IFentevoController controller)
        {
            controller.Reset();
            controller.WaitForController(30000);
            controller.GetKeyManagerStatus();
            return "Controller RESET";
        }
    }

    public class FentevoOperationIdentify : FentevoOperationBase
    {
        public FentevoOperationIdentify() : base() { }
        public override object Do(IFentevoController controller)
        {
            controller.Identify();
            return "Controller IDENTIFIED";
        }
    }

    public class FentevoOperationSetFactoryDefaults : FentevoOperationBase
    {
        public FentevoOperationSetFactoryDefaults() : base() { }
        public override object Do(IFentevoController controller)
        {
            controller.SetFactoryDefaults();
            return "Controller set factory defaults";
        }
    }

    /// <summary>
    /// The list is held by reference, so anything added to or removed from it between construction
    /// and Do is what SetOfflineCommands receives.
    /// </summary>
    public class FentevoOperationSetOfflineCommands : FentevoOperationBase
    {
        public Int32 SystemId;
        public List<PelmeRiaOfflineCommand> OfflineCommands;
        public FentevoOperationSetOfflineCommands(Int32 systemId, List<PelmeRiaOfflineCommand> offlineCommands) : base()
        {
            this.SystemId = systemId;
            this.OfflineCommands = offlineCommands;
        }
        public override object Do(IFentevoController controller)
        {
            controller.SetOfflineCommands(SystemId, OfflineCommands);
            return "Offline commands set";
        }
    }

    /// <summary>
    /// Do only returns status text; the settings read from the controller land in the public
    /// Settings field, which callers must read after Do completes. Until then Settings is a freshly
    /// constructed FentevoData, not null.
    /// </summary>
    public class FentevoOperationGetSettings : FentevoOperationBase
    {
        public FentevoData Settings = new FentevoData();
        public FentevoOperationGetSettings() : base() { }
        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetSettings();
            return "Got settings";
        }
    }

    public class FentevoOperationGetApplicationSettings : FentevoOperationBase
    {
        public FentevoData Settings = new FentevoData();
        public FentevoOperationGetApplicationSettings() : base() { }
        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetApplicationSettings();
            return "Got settings";
        }
    }

    /// <summary>
    /// Unlike the two settings reads above, Settings starts as null here, so reading it before Do
    /// runs gives null rather than an object.
    /// </summary>
    public class FentevoOperationGetSystemSettings : FentevoOperationBase
    {
        public FentevoData Settings = null;
        public FentevoOperationGetSystemSettings() : base() { }
        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetSystemSettings();
            return "Got net settings";
        }
    }


    /// <summary>
    /// Settings has no initializer, so it is null until Do assigns the controller's answer.
    /// </summary>
    public class FentevoOperationGetMACSettings : FentevoOperationBase
    {
        public FentevoData Settings;
        public FentevoOperationGetMACSettings() : base() { }
        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetMACSettings();
            return "Got settings";
        }
    }

    public class FentevoOperationUpdateMACSettings : FentevoOperationBase
    {
        public FentevoOperationUpdateMACSettings(FentevoData settings)
            : base() 
        {
            Settings = settings;
        }
        public FentevoData Settings;

        public override object Do(IFentevoController controller)
        {
            // The update is committed immediately with reset=true, which has the same effect as
            // running FentevoOperationCommit with its default argument right after this call.
            controller.UpdateMACSettings(Settings);
            controller.Commit(true);
            return "Updated MAC settings";
        }
    }


    public class FentevoOperationChangeAddress : FentevoOperationBase
    {
        public FentevoOperationChangeAddress(Int32 Address) 
            : base() 
        {
            newAddress = Address;
        }
        /// <summary>
        /// Public field, so the target address can still be changed after construction and before
        /// Do runs.
        /// </summary>
        public int newAddress;

        public override object Do(IFentevoController controller)
        {
            controller.ChangeControllerAddress(newAddress);
            return "Address changed";
        }
    }

    public class FentevoOperationDisplayText : FentevoOperationBase
    {
        private FentevoDisplayText Data;

        public FentevoOperationDisplayText(FentevoDisplayText displayData)
            : base()
        {
            this.Data = displayData;
        }

        public override object Do(IFentevoController controller)
        {
            controller.DisplayText(Data);
            return "Text written!";
        }
    }

    public class FentevoOperationExecuteFunction : FentevoOperationBase
    {
        private FentevoData Data;

        public FentevoOperationExecuteFunction(FentevoData data)
            : base()
        {
            this.Data = data;
        }

        public override object Do(IFentevoController controller)
        {
            controller.ExecuteFunction(Data);
            return "Function executed!";
        }
    }

    /// <summary>
    /// The holiday list is held by reference and sent in a single SetHolidays call, so changes made
    /// to it before Do runs are included.
    /// </summary>
    public class FentevoOperationSetHolidays : FentevoOperationBase
    {
        private List<PelmeRiaHoliday> Holidays;

        public FentevoOperationSetHolidays(List<PelmeRiaHoliday> holidays)
            : base()
        {
            this.Holidays = holidays;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetHolidays(Holidays);
            return "Holidays sent!";
        }
    }


    /// <summary>
    /// All cards get the one status in a single controller call, rather than one call per card.
    /// </summary>
    public class FentevoOperationSetAntiPassbackStatus : FentevoOperationBase
    {
        public FentevoOperationSetAntiPassbackStatus(List<String> cards, AntiPassbackStatus status)
            : base() 
        {
            this.Cards = cards;
            this.APBStatus = status;
        }
        public List<String> Cards;
        public AntiPassbackStatus APBStatus;
        public override object Do(IFentevoController controller)
        {
            controller.SetAntiPassbackStatus(Cards, APBStatus);
            return "Direction set.";
        }
    }

    public class FentevoOperationSetAlternativeActionState : FentevoOperationBase
    {
        public FentevoOperationSetAlternativeActionState(Int32 controllerId, List<String> cards, bool alternativeFunctionState)
            : base() 
        {
            // The controller id goes into the inherited ControllerId field; only Cards and the
            // state flag are passed to the controller in Do.
            this.ControllerId = controllerId;
            this.Cards = cards;
            this.AlternativeFunctionState = alternativeFunctionState;
        }
        public List<String> Cards;
        public bool AlternativeFunctionState;

        public override object Do(IFentevoController controller)
        {
            controller.SetAlternativeActionState(Cards, AlternativeFunctionState);
            return "Alternative action set.";
        }
    }

    public class FentevoOperationSetCardValidDate : FentevoOperationBase
    {
        public FentevoOperationSetCardValidDate(String card, DateTime d) :
            base() {
            Date = d;
            Card = card;
        }
        /// <summary>
        /// Card and Date are public, so both can be replaced between construction and Do.
        /// </summary>
        public String Card;
        public DateTime Date;
        public override object Do(IFentevoController controller)
        {
            controller.SetCardValidDate(Card, Date);
            return "Valid date s et.";
        }
    }


    public class FentevoOperationSetTime : FentevoOperationBase
    {
        private DateTime Date;

        /// <summary>
        /// Omitting the date leaves the default DateTime, which Do treats as "use the current
        /// time".
        /// </summary>
        public FentevoOperationSetTime(DateTime date = default(DateTime))
            : base()
        {
            this.Date = date;
        }

        public override object Do(IFentevoController controller)
        {
            // The current time is taken when Do runs, not when the operation is built. Because
            // Date is overwritten here, running Do a second time sends the timestamp from the
            // first run instead of a new one.
            if (Date == default(DateTime))
                Date = DateTime.Now;
            controller.SetTime(Date);

            return "Time sent!";
        }
    }

    public class FentevoOperationSetPresentCounter : FentevoOperationBase
    {
        public FentevoOperationSetPresentCounter(Int32 count) 
            : base() 
        {
            this.Count = count;
        }
        /// <summary>
        /// The initializer is overwritten by the constructor, so Count holds the value passed in
        /// unless changed afterwards.
        /// </summary>
        public Int32 Count = 0;
        public override object Do(IFentevoController controller)
        {
            controller.SetPresentCounter(Count);
            return "Counts et!";
        }
    }

    public class FentevoOperationGetEvents : FentevoOperationBase
    {
        /// <summary>
        /// Sets the inherited Retry and AllwaysRetry flags; this is the only operation in this file
        /// that sets them.
        /// </summary>
        public FentevoOperationGetEvents() : base() {
            Retry = true;
            AllwaysRetry = true;
        }
        public FentevoEvent[] Events;
        public override object Do(IFentevoController controller)
        {
            // The fetched events are kept in the public Events array for the caller to read after
            // Do.
            Events = controller.GetNewEvents();
            // Tells ControllerC whether this poll returned at least one event; an empty array
            // passes false. Events must be non-null here, since Count() is called on it.
            ControllerC.GotEvents(Events.Count() > 0);
            return "Got events!";
        }
    }

    /// <summary>
    /// Writes the same way as FentevoOperationWriteMemory; only the returned text differs.
    /// </summary>
    public class FentevoOperationWriteData : FentevoOperationBase
    {
        private byte[] Data;
        private Int32 Address;
        public FentevoOperationWriteData(byte[] data, Int32 address)
            : base()
        {
            this.Data = data;
            this.Address = address;
        }

        public override object Do(IFentevoController controller)
        {
            controller.WriteData(Data, Address, Progress);
            return "Data written";
        }
    }

    public class FentevoOperationWriteMemory : FentevoOperationBase
    {
        private byte[] Data;
        private Int32 Address;
        public FentevoOperationWriteMemory(byte[] data, Int32 address)
            : base()
        {
            this.Data = data;
            this.Address = address;
        }

        public override object Do(IFentevoController controller)
        {
            controller.WriteData(Data, Address, Progress);
            return "Memory write";
        }
    }

    public class FentevoOperationGetKeyManagerStatus : FentevoOperationBase
    {
        public FentevoOperationGetKeyManagerStatus() : base() { }
        public override object Do(IFentevoController controller)
        {
            controller.GetKeyManagerStatus();
            return "Got Keymanager data";
        }
    }

    public class FentevoOperationCommit : FentevoOperationBase
    {
        private Boolean Reset;
        /// <summary>
        /// Reset defaults to true, so a bare FentevoOperationCommit() commits with reset, matching
        /// the commit inside FentevoOperationUpdateMACSettings.
        /// </summary>
        public FentevoOperationCommit(bool reset = true)
            : base()
        {
            this.Reset = reset;
        }

        public override object Do(IFentevoController controller)
        {
            controller.Commit(Reset);
            return "Commited changes";
        }
    }


    public class FentevoOperationGetSensorData : FentevoOperationBase
    {
        /// <summary>
        /// Table and RecOffset are fixed at construction and forwarded unchanged, so reading at
        /// another offset takes a new operation instance.
        /// </summary>
        public FentevoOperationGetSensorData(MeasuringQuantities table, Int32 recOffset)
            : base() {
            this.Table = table;
            this.RecOffset = recOffset;
        }

        private MeasuringQuantities Table;
        private Int32 RecOffset;
        public PelmeRiaSensorData SensorData = new PelmeRiaSensorData();

        public override object Do(IFentevoController controller)
        {
            // The result replaces the initial empty PelmeRiaSensorData; callers read SensorData
            // after Do.
            this.SensorData = controller.GetSensorData(Table, RecOffset);
            return "Got sensor data.";
        }
    }

    public class FentevoOperationGetSensorCurrentData : FentevoOperationBase
    {
        public FentevoOperationGetSensorCurrentData() : base() { }
        public FentevoData SensorValues = new FentevoData();
        public override object Do(IFentevoController controller)
        {
            // The current readings replace the initial FentevoData in SensorValues; Do itself
            // returns only status text.
            SensorValues = controller.GetSensorCurrentData();
            return "Got  current sensor data.";
        }
    }


    /// <summary>
    /// Shared base for the finger-template operations: it stores the controller id in the inherited
    /// ControllerId field and exposes Template, which only the enroll operation fills; the delete
    /// operation leaves it unset.
    /// </summary>
    public class FentevoFingerOperations : FentevoOperationBase
    {
        public PelmeRiaFingerTemplate Template;
        public FentevoFingerOperations(Int32 contollerId) : base() { this.ControllerId = contollerId;}
    }
    public class FentevoOperationEnrollFinger : FentevoFingerOperations
    {
        public FentevoOperationEnrollFinger(Int32 contollerId, Int32 userId, Int32 userReferenceId, FingerNames finger, Int32 position) : base(contollerId)
        {
            UserId = userId;
            UserReferenceId = userReferenceId;
            Finger = finger;
            Position = position;
        }
        Int32 UserId;
        Int32 UserReferenceId;
        FingerNames Finger;
        Int32 Position;


        public override object Do(IFentevoController controller)
        {
            // The template returned by the controller is stored in the inherited public Template
            // field; Progress is passed into the enroll call.
            Template = controller.EnrollFinger(UserId, UserReferenceId, Finger, Position, Progress);
            // For TP4 controllers Do does not return as soon as EnrollFinger does; it keeps
            // polling until the controller object reports that enrolment is no longer in progress.
            // The cast in the loop requires a TP4 controller to be a ZKProSDK instance.
            if (controller.ToDiscovery().Type == ControllerType.TP4)
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                // Exits when isEnrollingFinger turns false or after 60000 ms on the stopwatch,
                // whichever comes first. Example: if enrolment finishes after 2 seconds, the loop
                // runs about 2000 / 50 = 40 times, ignoring the time each GetNewEvents call takes.
                while (watch.IsRunning && watch.ElapsedMilliseconds < 60000 && ((ZKProSDK)controller).GetControllerObjectState().isEnrollingFinger)
                {
                    // Events fetched while waiting are not kept by this operation, so they do not
                    // reach any Events field or ControllerC.
                    controller.GetNewEvents();
                    Thread.Sleep(50);
                }
            }
            return "Enroll finger";
        }
    }


    public class FentevoOperationDeleteFingerTemplates : FentevoFingerOperations
    {
        public readonly List<PelmeRiaFingerTemplate> Templates;

        /// <summary>
        /// Leaving templates null selects "delete everything", while an empty list deletes nothing;
        /// the two are handled differently below.
        /// </summary>
        public FentevoOperationDeleteFingerTemplates(Int32 controllerId, List<PelmeRiaFingerTemplate> templates = null) : base(controllerId)
        {
            Templates = templates;
        }

        public override object Do(IFentevoController controller)
        {
            // A null list deletes every template on the controller in one call, with no
            // intermediate progress reports.
            if (Templates == null)
            {
                controller.DeleteAllFingerTemplate();
            }
            else
            {
                // Templates are deleted one position at a time, in list order.
                for (int i = 0; i < Templates.Count; i++)
                {
                    var t = Templates[i];
                    controller.DeleteFingerTemplate(t.TemplatePosition);
                    // Percent is computed with integer division after each deletion. Example: with
                    // 3 templates it reports 33, 66, then 100.
                    Progress.Report(100 * (i + 1) / Templates.Count, null);
                }
            }
            // Completion is reported on every path, including the delete-all call and an empty
            // list, where the loop does not run.
            this.Progress.Complete(null);
            return "Delete finger templates";
        }
    }

    public class FentevoOperationResetScrKeypad : FentevoOperationBase
    {
        public FentevoOperationResetScrKeypad() : base() { }

        public override object Do(IFentevoController controller)
        {
            // Passes null to the controller call.
            controller.ResetScrKeypad(null);
            return "Screen keypad reset!";
        }
    }

    public class FentevoOperationSetScrKeypad : FentevoOperationBase
    {
        public FentevoOperationSetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> keypadButtons, List<byte[]> imageFiles, List<byte[]> soundFiles,
            List<String> streamIPAddresses, Int32 streamPortNumber, int highlightColor, int statusColor, int passiveColor, bool transparent) : base()
        {
            this.KeypadResolution = keypadResolution;
            this.KeypadButtons = keypadButtons;
            this.ImageFiles = imageFiles;
            this.SoundFiles = soundFiles;
            this.StreamIPAddresses = streamIPAddresses;
            this.StreamPortNumber = streamPortNumber;
            this.HighlightColor = highlightColor;
            this.StatusColor = statusColor;
            this.PassiveColor = passiveColor;
            this.Transparent = transparent;
        }
        private ScreenResoluton KeypadResolution;
        private List<PelmeRiaScrKeypadButton> KeypadButtons;
        private List<byte[]> ImageFiles;
        private List<byte[]> SoundFiles;
        private List<String> StreamIPAddresses;
        private Int32 StreamPortNumber;
        private int HighlightColor;
        private int StatusColor;
        private int PassiveColor;
        private bool Transparent;

        public override object Do(IFentevoController controller)
        {
            // Every stored setting is forwarded unchanged and in constructor order, together with
            // this operation's Progress object.
            controller.SetScrKeypad(KeypadResolution, KeypadButtons, ImageFiles, SoundFiles, StreamIPAddresses, StreamPortNumber, HighlightColor,
                                StatusColor, PassiveColor, Transparent, Progress);
            return "Screen keypad sent!";
        }
    }

    public class FentevoOperationGetProtocolCardData : FentevoOperationBase
    {
        public FentevoOperationGetProtocolCardData() : base() { }

        public PelmeRiaProtocolCardStatus Settings;
        public PelmeRiaProtocolCardData CardData;
        public override object Do(IFentevoController controller)
        {
            // Slot 0 is fixed. The out argument writes the card data straight into the public
            // CardData field, while the returned status goes into Settings.
            Settings = controller.GetProtocolCardData(0, out CardData);
            return "Got protocol card data!";
        }
    }

    public class FentevoOperationSetProtocolCardData : FentevoOperationBase
    {
        public FentevoOperationSetProtocolCardData(PelmeRiaProtocolCardData cardData) : base()
        {
            CardData = cardData;
        }

        public PelmeRiaProtocolCardStatus Settings;
        public PelmeRiaProtocolCardData CardData;
        public override object Do(IFentevoController controller)
        {
            // Also uses slot 0. The returned status is stored in Settings, so the caller can
            // inspect the outcome after Do.
            Settings = controller.SetProtocolCardData(0, CardData);
            return "Protocol card data set!";
        }
    }

    public class FentevoOperationResetProtocolCardKeyChange : FentevoOperationBase
    {
        public FentevoOperationResetProtocolCardKeyChange() : base() { }

        public override object Do(IFentevoController controller)
        {
            controller.ResetProtocolCardKeyChange();
            return "Protocol card key change reset!";
        }
    }

    public class FentevoOperationSetProtocolCardKeyChange : FentevoOperationBase
    {
        public FentevoOperationSetProtocolCardKeyChange(Boolean value) : base()
        {
            // Value is the flag passed unchanged to SetProtocolCardKeyChange.
            Value = value;
        }
        Boolean Value;

        public override object Do(IFentevoController controller)
        {
            controller.SetProtocolCardKeyChange(Value);
            return "Protocol card key change set!";
        }
    }

    public class FentevoOperationRecoverProtocolCard : FentevoOperationBase
    {
        public FentevoOperationRecoverProtocolCard(List<byte[]> keys) : base()
        {
            Keys = keys;
        }
        private List<byte[]> Keys;
        public PelmeRiaProtocolCardData CardData;
        public override object Do(IFentevoController controller)
        {
            // The recovered card data is kept in the public CardData field for the caller; the
            // keys list is passed as given.
            CardData = controller.RecoverProtocolCard(Keys);
            return "Protocol card recovered!";
        }
    }

    public class FentevoOperationSetAccessToVisitorCard : FentevoOperationBase
    {
        /// <summary>
        /// ValidFrom, ValidTo and IsLost are optional and stay null unless given; they are
        /// forwarded as null to CopyUserAccess.
        /// </summary>
        public FentevoOperationSetAccessToVisitorCard(Int32 controllerId, string sourceCard, string destinationCard, string noAccessCard,
            DateTime? validFrom = null, DateTime? validTo = null, bool? isLost = null) : base()
        { 
            this.ControllerId = controllerId;
            this.SourceCard = sourceCard;
            this.DestinationCard = destinationCard;
            this.NoAccessCard = noAccessCard;
            this.ValidFrom = validFrom;
            this.ValidTo = validTo;
            this.IsLost = isLost;
        }
        private string SourceCard;
        private string DestinationCard;
        private string NoAccessCard;
        private DateTime? ValidFrom;
        private DateTime? ValidTo;
        private bool? IsLost;

        public override object Do(IFentevoController controller)
        {
            // The boolean returned by CopyUserAccess decides both the Progress outcome and the
            // returned text: false marks Progress failed, true marks it complete.
            if (!controller.CopyUserAccess(SourceCard, DestinationCard, NoAccessCard, ValidFrom, ValidTo, IsLost))
            {
                Progress.Fail(null);
                return "Setting access failed";
            }
            else
            {
                Progress.Complete(null);
                return "Access set to visitor card";
            }

        }
    }

    public class FentevoOperationSetCommCryptoKey : FentevoOperationBase
    {
        public FentevoOperationSetCommCryptoKey(byte[] key) : base()
        {
            Key = key;
        }
        private byte[] Key;

        public override object Do(IFentevoController controller)
        {
            // Unlike the other operations, Do returns the controller's result directly instead of
            // a fixed status text.
            return controller.SetCommCryptoKey(Key, Progress);
        }
    }

    public class FentevoOperationSetCounterValue : FentevoOperationBase
    {
        public FentevoOperationSetCounterValue(ushort counterId, Int32 counterValue) : base()
        {
            this.CounterId = counterId;
            this.CounterValue = counterValue;
        }
        private UInt16 CounterId;
        private Int32 CounterValue;

        public override object Do(IFentevoController controller)
        {
            // The counter id is a 16-bit unsigned value; both values are forwarded unchanged.
            controller.SetCounterValue(CounterId, CounterValue);

            return "Counter value has been set!";
        }
    }
}
