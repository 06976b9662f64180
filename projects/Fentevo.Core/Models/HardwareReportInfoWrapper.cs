/*
 * Root HardwareReport element that holds one ControllerInfoWrapper, which the constructor creates
 * empty so a new report already has a wrapper to fill.
 */
using System.Xml.Serialization;

namespace Fentevo.Models;

[XmlRoot("HardwareReport")]
public class HardwareReportInfoWrapper
{
    public HardwareReportInfoWrapper()
    {
        this.ControllerInfoWrapper = new ControllerInfoWrapper();
    }

    [XmlElement("ControllerInfo")]
    public ControllerInfoWrapper ControllerInfoWrapper { get; set; }
}
