/*
 * Describes key manager controllers and their numbered readers for XML report output. A
 * KeyManagerController owns a list of KeyManagerReader entries, and each entry carries the last
 * event and the current state of one reader. XmlSerializer builds both classes through their
 * parameterless constructors and then fills the fields from attributes and from repeated
 * keymanagerreader elements, so every field starts from a known default rather than null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Application.Reports
{
    [XmlRoot("keymanagerreader")]
    public class KeyManagerReader
    {
        [XmlAttribute("readernumber")]
        public int ReaderNumber;
        [XmlAttribute("readername")]
        public string ReaderName;
        [XmlAttribute("username")]
        public string UserName;
        [XmlAttribute("eventtime")]
        public DateTime EventTime;
        [XmlAttribute("eventstatus")]
        public KeyManagerStatus EventStatus;
        [XmlAttribute("currentstatus")]
        public KeyManagerStatus CurrentStatus;

        [XmlElement]
        public User KeyTag { get; set; }

        /// <summary>
        /// XmlSerializer uses this parameterless form; the reader strings start empty and both
        /// statuses are NotConnected until attributes overwrite them.
        /// </summary>
        public KeyManagerReader()
        {
            ReaderNumber = 0;
            ReaderName = string.Empty;
            UserName = string.Empty;
            EventTime = DateTime.MinValue;
            EventStatus = KeyManagerStatus.NotConnected;
            CurrentStatus = KeyManagerStatus.NotConnected;
        }
        public KeyManagerReader(int readerNumber)
        {
            ReaderNumber = readerNumber;
            ReaderName = string.Empty;
            UserName = string.Empty;
            EventTime = DateTime.MinValue;
            EventStatus = KeyManagerStatus.NotConnected;
            CurrentStatus = KeyManagerStatus.NotConnected;
        }
    }

    [XmlRoot("keymanagercontroller")]
    public class KeyManagerController
    {
        /// <summary>
        /// No name is given here, so the attribute is written as ControllerId, unlike the lowercase
        /// names of the other attributes.
        /// </summary>
        [XmlAttribute]
        public int ControllerId;
        [XmlAttribute("controllerposition")]
        public int ControllerPosition;
        [XmlAttribute("controllername")]
        public string ControllerName;
        [XmlAttribute("connected")]
        public bool Connected;

        /// <summary>
        /// Each reader is written as a sibling keymanagerreader element directly under the
        /// controller, with no wrapping list element.
        /// </summary>
        [XmlElement("keymanagerreader")]
        public List<KeyManagerReader> Readers;

        /// <summary>
        /// Leaves Readers empty; deserialization then appends one entry per keymanagerreader
        /// element.
        /// </summary>
        public KeyManagerController()
        {
            ControllerId = 0;
            ControllerPosition = 0;
            ControllerName = string.Empty;
            Connected = false;
            Readers = new List<KeyManagerReader>();
        }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, so this one runs only
        /// when a count is passed. It pre-creates readers numbered 1 to maxReaders, so 4 gives
        /// readers 1, 2, 3 and 4, while zero or a negative count leaves the list empty.
        /// </summary>
        public KeyManagerController(int maxReaders = 10)
        {
            ControllerId = 0;
            ControllerPosition = 0;
            ControllerName = string.Empty;
            Connected = false;
            Readers = new List<KeyManagerReader>();
            for (int readerNum = 1; readerNum <= maxReaders; readerNum++)
            {
                Readers.Add(new KeyManagerReader(readerNum));
            }

        }
    }
}
