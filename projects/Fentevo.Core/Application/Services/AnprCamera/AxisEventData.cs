/*
 * Property bags that the Axis handler fills by deserializing the camera's JSON event body with
 * System.Text.Json. No naming attributes are applied, so each property name must match its JSON
 * key exactly, as written. Most values are kept as strings, even counters and confidences.
 */
using System.Text.Json.Serialization;


namespace Fentevo.Application.Services.AnprCamera
{
    internal class AxisEventData
    {
        public string packetCounter { get; set; }
        public string capture_timestamp { get; set; }
        public string frame_timestamp { get; set; }
        public string capture_ts { get; set; }
        /// <summary>
        /// Parsed by the handler with the format "yyyyMMdd HHmmssfff" as local time.
        /// </summary>
        public string datetime { get; set; }
        public string plateText { get; set; }
        public string plateUnicode { get; set; }
        /// <summary>
        /// The plate value the handler uses for lookups, after it removes all spaces.
        /// </summary>
        public string plateUTF8 { get; set; }
        public string plateASCII { get; set; }
        public string plateCountry { get; set; }
        public string plateConfidence { get; set; }
        /// <summary>
        /// The handler compares this with "update" to skip repeated update events.
        /// </summary>
        public string carState { get; set; }
        public string roiID { get; set; }
        public AxisGeotag geotag { get; set; }
        public string imageType { get; set; }
        public string plateImageType { get; set; }
        public string plateImageSize { get; set; }
        public string carMoveDirection { get; set; }
        public string timeProcessing { get; set; }
        public int[] plateCoordinates { get; set; }
        public int[] plateCoordinatesRelative { get; set; }
        /// <summary>
        /// Combined with plateUTF8 to tell whether an update event repeats the previous one.
        /// </summary>
        public string carID { get; set; }
        public string GEOtarget { get; set; }
        public string[] imagesURI { get; set; }
        public string imageFile { get; set; }
        public AxisEventCameraInfo camera_info { get; set; }
        public string sensorProviderID { get; set; }
    }

    internal class AxisGeotag
    {
        public decimal lat { get; set; }
        public decimal lon { get; set; }
    }

    internal class AxisEventCameraInfo
    {
        public string SerialNumber { get; set; }
        public string ProdShortName { get; set; }
        public string MACAddress { get; set; }
    }
}
