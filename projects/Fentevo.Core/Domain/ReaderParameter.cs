/*
 * Holds one keyword and value pair owned by a reader through Parent, and translates it into a
 * controller parameter for a given controller id. Reader.ToExternalController calls
 * ToControllerParameter for each of the reader's parameters. It handles the CommControllerType and
 * CommLineId results itself and adds the other non-null results to the generated controller.
 */
using System.Xml.Serialization;
using Fentevo.FentevoLib;
using System.Xml;
using Fentevo.DomainMapper;
using System.Text.Json.Serialization;
using Fentevo.FentevoLib.ExtentionMethods;

namespace Fentevo.Domain
{
    [XmlRoot("parameter")]
    [DBTable(UsedInMobile=true)]
    public class ReaderParameter : FentevoObject
    {
        public ReaderParameter()
        {
        }

        public ReaderParameter(int parent, string keyword, string value)
        {
            this.Parent = parent;
            this.Keyword = keyword;
            this.Value = value;
        }

        [XmlAttribute("keyword"),Property()]
        public string Keyword { get; set; }

        [XmlAttribute("value"), Property()]
        public string Value { get; set; }


        /// <summary>
        /// Id of the owning reader. Stored readers find their parameters by this property.
        /// ToExternalController gives its generated reader's parameter a negative id.
        /// </summary>
        [XmlAttribute,Property()]
        public int Parent { get; set; }

        /// <summary>
        /// Translates reader keywords to controller keywords. CommAddress and Tag both become
        /// Address, so when both are present the later one in the list overrides the earlier.
        /// </summary>
        public ControllerParameter ToControllerParameter(int parent)
        {
            // String switch matching is ordinal and case-sensitive, so "tag" returns null, and so
            // does a null Keyword.
            switch (this.Keyword)
            {
                // Renamed keywords keep the value as is: ReaderSound "1" becomes FlagsCTRBuzzer
                // "1".
                case "CardDetectedSound":
                    return new ControllerParameter(parent, "FlagsCardDetectedSound", this.Value);
                case "Change3ProKeyOnCard":
                    return new ControllerParameter(parent, "FlagsChange3ProKeyOnCard", this.Value);
                case "CommAddress":
                case "Tag":
                    return new ControllerParameter(parent, "Address", this.Value);
                case "CommDeviceType":
                    return new ControllerParameter(parent, "DeviceType", this.Value);
                case "Pro3Mode":
                    return new ControllerParameter(parent, "Flags3PProtectionMode", this.Value);
                case "ReaderSound":
                    return new ControllerParameter(parent, "FlagsCTRBuzzer", this.Value);
                case "UseSerialIfPro3Fails":
                    return new ControllerParameter(parent, "FlagsUseSerialNoIf3ProFails", this.Value);

                // These keep their keyword name unchanged.
                case "CardNumberLength":
                case "ColorsApproved":
                case "ColorsBlocked":
                case "ColorsIdle":
                case "ColorsRejected":
                case "CommControllerType":
                case "CommLineId":
                case "DeviceSubtype":
                case "ScanSpeed13M":
                case "TimeEnergyFor":
                    return new ControllerParameter(parent, this.Keyword, this.Value);
                // Unlisted keywords return null, and callers must drop them.
                default: return null;
            }
        }

    }
}
