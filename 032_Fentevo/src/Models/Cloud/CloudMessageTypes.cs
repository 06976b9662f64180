namespace Fentevo.Models.Cloud
{
    /// <summary>
    /// Messages are plain enum members, so their numeric values follow declaration order; adding or
    /// removing one shifts every later value.
    /// </summary>
    public enum CloudMessageTypes
    {
        #region Export

        DataRevision,
        HardwareGet,
        HardwareAddDevice,
        HardwareDeleteDevice,
        HardwareEditDevice,
        HardwareAddControl,
        HardwareEditControl,
        HardwareDeleteControl,
        DataImport,
        DataExport,

        #endregion Export

        #region Export Smarthub

        UsersAdd,
        UsersEdit,
        UsersDelete,
        UsersGet,
        /// <summary>
        /// The number is part of the name.
        /// </summary>
        ExecuteMacro2,
        ChangeMacro2,
        SendTables,
        ClearTable,
        ProgressInfo,
        SmartHubLastWill,
        SmartHubConnectionState,
        MessageReceivedConfirmation,
        PlacesAdd,
        PlacesDelete,
        PlacesGet,
        PlacesEdit,
        SmartDeviceStatusPost,
        SmartAllDeviceStatusPost,
        SmartDeviceIOStatusPost,
        SmartDeviceTemperaureStatusPost,
        SmartDeviceHumidityStatusPost,
        SmartDeviceLightStatusPost,
        SmartDeviceLevelStatusPost,
        SmartDeviceIODimmerStatusPost,
        SmartDeviceActiveRoutineStatusPost,
        TimetablesAdd,
        TimetablesEdit,
        TimetablesDelete,
        TimetablesDuplicate,
        IntervalAdd,
        IntervalEdit,
        IntervalDelete,
        IntervalsDelete,
        IntervalsUpdate,
        SmartDeviceIOAllStatuses,
        SmartDeviceAlarmTriggered,
        SmartDeviceFireAlarmTriggered,
        SmartDeviceAlarmActive,
        SmartDeviceFireAlarmActive,
        SmartDeviceEnableDisable,
        LayoutAdd,
        LayoutEdit,
        LayoutDelete,
        ViewObjectAdd,
        ViewObjectEdit,
        TraceMessageAdd,
        RoutineAdd,
        RoutineEdit,
        RoutineDelete,
        DownloadCameraImage,
        DownloadLayoutImages,
        UserAddNotification,
        PlacesPositionEdit,
        ControlsPositionEdit,
        RoutinesPositionEdit,
        ResetControllers,
        GetSensorData,

        /// <summary>
        /// Key exchange and login messages follow the earlier smart hub group; new members belong
        /// at the end to keep existing values.
        /// </summary>
        GetPublicKey,
        PublishPubicKey,
        PublishDimmerValues,
        Login,
        LoginResponse,
        SmartDeviceOperationStatusPost,
        ReLogin,
        ControlsIsChartVisibleEdit,
        VariableAdd,
        VariableEdit,
        VariableDelete,
        PaletteAdd,
        PaletteEdit,
        PaletteDelete,
        PaletteReset,
        GroupsAdd,
        GroupsEdit,
        GroupsDelete,
        PausePulseTimerChange,
        /// <summary>
        /// Last member; keep new members after it.
        /// </summary>
        ParyTimeChange
        #endregion Export Smarthub
    }
}
