using System;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Shared constants for ports, broker addresses, MQTT topics, limits and JWT claim names.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Value taken as meaning unlimited for a license item count.
        /// </summary>
        public const int LicenseItemsUnlimited = 1023;

        public const int defaultCodeksPort = 9090;
        /// <summary>
        /// Built from defaultCodeksPort, giving the local address on port 9090.
        /// </summary>
        public static readonly string defaultCodeksUrl = string.Format("http://localhost:{0}", defaultCodeksPort);

        public const string mqttBrokerAddress = "mqtt.broker.example";
        public const int mqttBrokerPort = 8883;
        /// <summary>
        /// A change to the address or port also changes this Uri, built at type initialization.
        /// </summary>
        public static readonly Uri mqttBrokerUri = new Uri("mqtts://" + mqttBrokerAddress + ":" + mqttBrokerPort);

        /// <summary>
        /// Fixed byte lengths used for MQTT client ids, Unix timestamps and GUID payloads; a GUID
        /// is 16 bytes.
        /// </summary>
        public const int mqttClientIdLen = 20;
        public const int unixTimestampDataLen = 8;
        public const int guidDataLen = 16;

        public const int mqttUserManagementPort = 443;
        
        public const string mqttUserManagementProtocol = "https://";

        /// <summary>
        /// Same broker host, reached over HTTPS on port 443 for user management.
        /// </summary>
        public static readonly Uri mqttUserManagementUri = new Uri(mqttUserManagementProtocol + mqttBrokerAddress + ":" + mqttUserManagementPort);

        /// <summary>
        /// Seconds to wait for an MQTT response.
        /// </summary>
        public const int mqttResponseWaitSecondsTimeout = 5;

        /// <summary>
        /// Root of every topic; the parts below are appended to it.
        /// </summary>
        public const string mqttTopicRoot = "fentevo.si";

        public const string mqttPartnerId_Fentevo = "01";


        /// <summary>
        /// Subtopics start with a slash so they can be joined by plain concatenation. The two
        /// characters before the optional part are reserved for topic conversion for Android, to
        /// percent and dollar signs.
        /// </summary>
        public const string mqttTopicLogin = "/l";  //zadnja dva chara pred tem opcijskim delom sta reserved za pretvorbo topica za android (% in $)
        public const string mqttTopicSmartHouse = "/sh";
        /// <summary>
        /// Topics for Codeks are grouped under this prefix.
        /// </summary>
        public const string mqttTopicCodeks = "/cx";

        //od tu naprej vse pod mqttTopicSmartHouse            
        //Topics ketere pošilja codeks
        public const string mqttTopicSmartHouseAdmin = "/a"; //samo od codeksa v SH 
        /// <summary>
        /// Topics under /sh/u are sent from Codeks to smart house users, and /sh/a to the admin.
        /// </summary>
        public const string mqttTopicSmartHouseUser = "/u"; //samo od codeksa v SH
        /// <summary>
        /// Full value is "/sh/a/sec".
        /// </summary>
        public const string mqttTopicSystemEditCommands = mqttTopicSmartHouse + mqttTopicSmartHouseAdmin + "/sec";   //SH administratorju

        //Topics ketere pošilja SH App
        public const string mqttTopicSmartHouseApp = "/app";   
        /// <summary>
        /// Full value is "/sh/app/sac"; sent by the smart house app.
        /// </summary>
        public const string mqttTopicSystemAppCommands = mqttTopicSmartHouse + mqttTopicSmartHouseApp + "/sac"; //System application command
        /// <summary>
        /// From here on, topics resolve to "/sh/u/" plus their own part, such as "/sh/u/hw/ev".
        /// </summary>
        public const string mqttTopicHardwareEvents = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/hw/ev";
        /// <summary>
        /// The last two characters are used for topic conversion for Android.
        /// </summary>
        public const string mqttTopicSmartCommands = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/scmd"; //zadnja dva znaka so za pretvorbo za android
        public const string mqttHubDataAddingSmartHubUser = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/ashu";    //Message od codeksa, ki vsebuje data za dodajanje SH userja, zadnja dva chara pred tem delom so za pretvorbo topica za android (% in $)
        public const string mqttHubDataDownloadCameraImage = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/dci"; //data from camera
        public const string mqttHubDataDownloadLayoutImages = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/dli"; //download of layout images request
        public const string mqttHubDataDownloadSensorData = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/dsd"; //sensor data of a controller
        public const string mqttTopicDeviceAllControllerStatuses = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/stcall";    //Codeks - SmartHome Mobile (all statuses of one controller)
        public const string mqttTopicDeviceAllStatuses = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/stall";    //Codeks - SmartHome Mobile
        public const string mqttTopicDeviceAllActiveRoutineStatuses = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/arstall";    //Codeks - SmartHome Mobile (all active routine statuses of one controller)
        public const string mqttControllerOutputs = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/out"; //controller output state
        public const string mqttControllerInputs = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/in"; //controller input state
        public const string mqttControllerOutputsDimmer = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/dmr"; //splošna komanda dimmerju  - dimmeringa k ga spremenjajo funkcije da se pošlje po mqtt
        /// <summary>
        /// Command to dim or undim all at once.
        /// </summary>
        public const string mqttControllerOutputsDimmerAll = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/dmrall"; //MQTT dimmer all + un dimmer all command
        public const string mqttControllerTemperature = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/t";    //a periodically send temperature state
        public const string mqttControllerHumidity = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/h";   //periodically sent humidity state
        public const string mqttControllerLight = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/li";  //periodically sent light (% state)
        /// <summary>
        /// Periodically sent state of a sensor that detected a person.
        /// </summary>
        public const string mqttControllerLevel = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/le";  //periodically sent state of sensor when a person is detected S and where
        public const string mqttTopicSmartDeviceStatuses = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/hw/st";   //Hardware statuses - Codeks - SmartHome Mobile (periodično)
        public const string mqttTopicAlarmArmed = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/aa"; //Alarm armed
        public const string mqttTopicAlarmTriggered = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/at";    //Alarm triggered
        public const string mqttTopicAlarmActive = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/aac"; //Alarm active
        public const string mqttTopicFireAlarmArmed = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/faa"; //Fire alarm armed
        public const string mqttTopicFireAlarmTriggered = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/fat"; //Fire alarm triggered
        public const string mqttTopicFireAlarmActive = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/fac"; //Fire alarm active
        public const string mqttTopicEnableDisable = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/edt"; //enable/disable section or group
        /// <summary>
        /// Other smart house traffic, such as status requests.
        /// </summary>
        public const string mqttHubDataTranster = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/hdt";    //ostalo za namene smarthouse (send status request ...)
        /// <summary>
        /// Everything sent from Codeks to the smart house app as a revision.
        /// </summary>
        public const string mqttHubDataRevision = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/hdr";    //vse kar pride kot revizija od codeksa do SH app
        public const string mqttTopicProgressInfo = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/pi";

        // currently only *published* by Codeks
        public const string mqttTopicOperationStatus = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/os";

        // topic for SmartHouse App
        public const string mqttTopicSmartHubConnectedState = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/shcs";

        // topic which is used to confirm sending the message
        public const string mqttTopicReceiptConfirmation = mqttTopicSmartHouse + mqttTopicSmartHouseUser + "/rc";

        // all SmartHouse Apps can receive this message
        public const string mqttTopicGetCodeksServerPublicKey = mqttTopicSmartHouse + mqttTopicSmartHouseUser +"/gpk";


        /// <summary>
        /// Prefix placed before a communication line id in a topic.
        /// </summary>
        public const string mqttCommLineIdPrefix = "/cl"; //"/commlineId/"

        /// <summary>
        /// Prefix placed before a controller id in a topic.
        /// </summary>
        public const string mqttControllerIdPrefix = "/c";  //"/controllerId/"


        /// <summary>
        /// Highest number of macro2 names allowed for one command.
        /// </summary>
        public const int MaxMacro2Names = 10000; // Max macro2 names for a command
        /// <summary>
        /// Time in seconds.
        /// </summary>
        public const int SmartHouseDefaultAlarmTime = 30; //seconds
        public const int SmartHouseM1DeviceAddress = 1;
        public const int SmartHouseMaxVariablesCountInSettings = 30;
        public const int SmartHouseMaxPalettesCountInSettings = 30;
        public const int SmartHouseMaxGroupsCountInSettings = 4;

        /// <summary>
        /// System card numbers span 10000 to 99999 inclusive, five digits.
        /// </summary>
        public const int SystemCardNumberMin = 10000;

        public const int SystemCardNumberMax = 99999;

        /// <summary>
        /// Shown in place of a real password.
        /// </summary>
        public const string PasswordReplacement = "******";

        //JWT claim types
        public const string JwtClaimExpire = "exp";
        /// <summary>
        /// Standard JWT claim names for issue time and expiry.
        /// </summary>
        public const string JwtClaimIssuedAt = "iat";
        public const string JwtClaimSid = "sid";  //user id claim type
        /// <summary>
        /// Private claim carrying a JSON object of application data.
        /// </summary>
        public const string JwtClaimFentevoData = "priv_jsd"; // private claim used to carry pack of Fentevo data as a Json object
    }
}
