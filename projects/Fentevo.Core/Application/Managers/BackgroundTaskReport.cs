/*
 * Holds the reportable state of a background task, serialised as XML under a task root, with
 * scalar fields as attributes and the operation progress as a child element.
 */
using System;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using Fentevo.FentevoLibEX;

namespace Fentevo.Application.Managers
{
    // BackgroundTask serialised for reporting to client
    [XmlRoot("task")]
    public class BackgroundTaskReport
    {
        /// <summary>
        /// The last three names alias earlier values, so FailedWithException equals Failed, Waiting
        /// equals Pending and Working equals Active in any comparison.
        /// </summary>
        public enum Status
        {
            Pending = 1,
            Active = 2,
            Completed = 3,
            Failed = 4,
            Canceled = 5,
            FailedWithException = Failed,
            Waiting = Pending,
            Working = Active,
        };

        [XmlAttribute("id")]
        public int Id;
        [XmlAttribute("user")]
        public string User;
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("message")]
        public string Message;
        [XmlAttribute("status")]
        public Status TaskStatus;
        [XmlAttribute("typename")]
        public string TypeName;
        [XmlElement("progress")]
        public OperationProgress Progress;
    }
}
