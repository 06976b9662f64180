/*
 * Five operation classes each wrap one controller call, so the work can be handed around as
 * FentevoOperationBase objects and run later against an IFentevoController. Each constructor
 * stores its arguments, including whether to route the call through a protocol reader and at which
 * address. Do performs the call and returns a short status string. The settings-reading operation
 * keeps its result in a public field for the caller to read after Do. The upload operations also
 * pass a progress callback through.
 */
using Fentevo.FentevoLib.Utils.OperationProgress;

namespace PelmeRia.Manager
{
    /// <summary>
    /// FentevoOperation  for getting the raw settings
    /// </summary>
    public class FentevoOperationGetNetSettings : FentevoOperationBase
    {
        /// <summary>
        /// Stays null until Do runs, and afterwards holds whatever the controller returned.
        /// </summary>
        public FentevoData Settings = null;
        /// <summary>
        /// When set, the call is routed through a protocol reader at ProtocolReaderAddress rather
        /// than to the controller directly.
        /// </summary>
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        public FentevoOperationGetNetSettings(bool protocolReader = false, byte protocolReaderAddress = (byte)0)
        {
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        /// <summary>
        /// The returned string is only a status message, and the settings themselves come back
        /// through Settings.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetNetSettings(ProtocolReader, ProtocolReaderAddress);
            return "Got net settings";
        }
    }

    /// <summary>
    /// FentevoOperation for updating the raw settings
    /// </summary>
    public class FentevoOperationUpdateBasicSettings : FentevoOperationBase
    {
        public FentevoData Settings;
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        public FentevoOperationUpdateBasicSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = (byte)0)
        {
            Settings = settings;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            // Unlike the net-settings operation, no Commit follows here.
            controller.UpdateBasicSettings(Settings, ProtocolReader, ProtocolReaderAddress);
            return "Updated basic settings";
        }
    }

    /// <summary>
    /// FentevoOperation for updating the raw settings
    /// </summary>
    public class FentevoOperationUpdateNetSettings : FentevoOperationBase
    {
        public FentevoData Settings;
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        public FentevoOperationUpdateNetSettings(FentevoData settings, bool protocolReader = false, byte protocolReaderAddress = (byte)0)
        {
            Settings = settings;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            controller.UpdateNetSettings(Settings, ProtocolReader, ProtocolReaderAddress);
            // Net settings are committed straight after the update, so one Do both writes and
            // applies them.
            controller.Commit(true, ProtocolReader, ProtocolReaderAddress, null, false);
            return "Updated net settings";
        }
    }

    /// <summary>
    /// FentevoOperation for updating firmware
    /// </summary>
    public class FentevoOperationUploadFirmware : FentevoOperationBase
    {
        private byte[] newFirmware;
        private int controllerNumber;
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        /// <summary>
        /// controllerId defaults to -1 and is passed to FirmwareUpload unchanged.
        /// </summary>
        public FentevoOperationUploadFirmware(byte[] myBytes, int controllerId = -1, bool protocolReader = false, byte protocolReaderAddress = (byte)0, OperationProgress.OnProgress onProgress = null)
        {
            newFirmware = myBytes;
            controllerNumber = controllerId;
            // OnProgress is the base-class callback, and it may stay null.
            OnProgress = onProgress;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
        }

        public override object Do(IFentevoController controller)
        {
            controller.FirmwareUpload(newFirmware, controllerNumber, ProtocolReader, ProtocolReaderAddress, OnProgress);
            return "Firmware send";
        }
    }

    /// <summary>
    /// Writes a raw byte block to one numbered controller table, optionally through a protocol
    /// reader, with progress reporting.
    /// </summary>
    public class FentevoOperationUploadFile : FentevoOperationBase
    {
        private byte[] Data;
        private byte Table;
        private bool ProtocolReader;
        private byte ProtocolReaderAddress;

        public FentevoOperationUploadFile(byte[] data, byte table, bool protocolReader = false, byte protocolReaderAddress = (byte)0, OperationProgress.OnProgress onProgress = null)
        {
            Data = data;
            Table = table;
            ProtocolReader = protocolReader;
            ProtocolReaderAddress = protocolReaderAddress;
            OnProgress = onProgress;
        }

        public override object Do(IFentevoController controller)
        {
            // The data array is stored by reference, so changes the caller makes to it before Do
            // runs are what gets uploaded.
            controller.UploadFile(Data, Table, ProtocolReader, ProtocolReaderAddress, OnProgress);
            return "Data written";
        }
    }
}
