using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using System.Xml.Serialization;
using PelmeRia;

namespace Fentevo.Domain
{
    /// <summary>
    /// These subclasses carry the real XmlIgnore behaviour under distinct names; the serializer
    /// still honours them because they derive from the framework attribute.
    /// </summary>
    internal class XmlIgnoreAttributeAttribute : System.Xml.Serialization.XmlIgnoreAttribute { }

    internal class XmlIgnoreElementAttribute : System.Xml.Serialization.XmlIgnoreAttribute { }

    internal class XmlIgnoreIgnoreAttribute : System.Xml.Serialization.XmlIgnoreAttribute { }

    /// <summary>
    /// Shadows the framework XmlIgnore inside this namespace, so [XmlIgnore] here throws when its
    /// attributes are read at runtime.
    /// </summary>
    internal class XmlIgnoreAttribute : Attribute
    {
        public XmlIgnoreAttribute()
        {
            throw new Exception("XmlIgnore should not be used in Fentevo.Domain! Use XmlIgnoreElementAttribute or XmlIgnoreAttributeAttribute instead.");
        }
    }

    /// <summary>
    /// Hardware controller; in mobile mode or with a negative id its readers and parameters are
    /// held in memory, otherwise they are loaded from the collection by Parent.
    /// </summary>
    [XmlRoot("controller")]
    [DBTable(UsedInMobile = true)]
    public class Controller : FentevoObject
    {
        public Controller() { }

        public Controller(int id) : base()
        {
            this.Id = id;
        }

        [XmlAttribute("name")]
        [Property]
        public String Name { get; set; }

        [Property]
        [XmlAttribute]
        public int Parent { get; set; }  // Foreign key to Communication determinating who is parent of controller

        [XmlIgnoreIgnore]
        private List<Reader> _Readers { get; set; }

        [XmlIgnoreIgnore]
        public List<Reader> Readers
        {
            get
            {
                // A negative id means an unsaved controller, so there is no stored data to query
                // by Parent yet.
                if (FentevoObjectCollection<Controller>.IsMobile || Id < 0)
                {
                    return this._Readers;
                }
                else
                {
                    return FentevoObjectCollection<Reader>.GetByPropertyIfSet("Parent", Id);
                }
            }
            set
            {
                if (FentevoObjectCollection<Controller>.IsMobile || Id < 0)
                {
                    this._Readers = value;
                }
                else
                {
                    // Stored readers are owned by the collection; they cannot be replaced through
                    // this object.
                    throw new Exception("Set is not supported");
                }
            }
        }

        /// <summary>
        /// USED IN JANTARLIB; USED IN BOOKINGS; Value is always controller.
        /// </summary>
        [XmlAttribute("object")]
        public string Object
        {
            get
            {
                return "controller";
            }
        }

        [XmlAttribute("type")]
        [Property]
        public PelmeRia.ControllerType Type { get; set; } // Type of controller: for example: CT4010, FE5000, GATE

        [XmlAttribute("maxreaders")]
        public int MaxReaders { get; set; }
                
        /// <summary>
        /// Serialization alias of Readers; outside mobile mode the setter silently ignores the
        /// value, so deserialized readers are dropped.
        /// </summary>
        [XmlElement("reader")]
        public List<Reader> ReadersList
        {
            get
            {
                return this.Readers;
            }
            set
            {
                if (FentevoObjectCollection<Controller>.IsMobile)
                {
                    this.Readers = value;
                }
            }
        }

        [XmlIgnoreIgnore]
        private List<ControllerParameter> _Parameters { get; set; }

        [XmlElement("parameter")]
        public List<ControllerParameter> Parameters
        {
            get
            {
                List<ControllerParameter> result;
                // The in-memory list is created on demand, so this branch never returns null.
                if (FentevoObjectCollection<Controller>.IsMobile || this.Id < 0)
                {
                    if (this._Parameters == null)
                        _Parameters = new List<ControllerParameter>();

                    result = this._Parameters;
                }
                else
                {
                    // Builds a new list on every read, so adding to the result outside mobile mode
                    // does not persist.
                    result = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", Id).ToList<ControllerParameter>();
                }
                return result;
            }
            set
            {
                if (FentevoObjectCollection<Controller>.IsMobile || this.Id < 0)
                {
                    _Parameters = value;
                }
                else
                {
                    throw new Exception("Set is not supported");
                }
            }
        }

        /// <summary>
        /// USED IN JANTARLIB<br/>
        /// Data types will be re-sent to controller at least once per 24hours regardless of their modification.
        /// </summary>
        [Property]
        [XmlAttribute]
        public DateTime LastTableSend { get; set; }

        /// <summary>
        /// USED IN JANTARLIB<br/>
        /// Version of table changes every time table is modified.<br/>
        /// + OR VERSION CHANGE !
        /// </summary>
        [Property]
        [XmlAttribute]
        public DateTime LastHardwareChange { get; set; }

        /// <summary>
        /// Flag which will cause that last table in hardware will be purged and table info sent again (programmed).
        /// </summary>
        [Property]
        [XmlAttribute]
        public Boolean NeedTableSend { get; set; }

        /// <summary>
        /// USED IN JANTARLIB<br/> IP address and port number will not be exported <br/>
        /// Returns True, if controller is in offline mode
        /// </summary>
        [XmlIgnoreIgnore]
        public bool IsOffline
        {
            get
            {
                // Model FE5555 is always offline, whatever its OfflineMode parameter says.
                return this.Type == ControllerType.FE5555 || this.GetParameterValue("OfflineMode") == "true";
            }
        }

        /// <summary>
        /// USED IN JANTARLIB<br/> IP address and port number will not be exported <br/>
        /// Returns flag IsOfflineMaster (only works for offline controller, others have no such controller)<br/>
        /// "If is it offline controller we use configuration master flag"
        /// </summary>
        [XmlIgnoreIgnore]
        public bool IsOfflineMaster
        {
            get
            {
                return this.GetParameterValue("FlagsOfflineMasterMode") == "true";
            }
        }

        /// <summary>
        /// USED IN JANTARLIB<br/> IP address and port number will not be exported <br/>
        /// Returns True, if controller is in InUse =true in JADTABs file.
        /// </summary>
        [XmlIgnoreIgnore]
        public bool IsInUse
        {
            get
            {
                return this.GetParameterValue("InUse") == "true";
            }
        }

        /// <summary>
        /// USED IN JANTARLIB<br/> IP address and port number will not be exported <br/>
        /// Returns True, if controller is finger controller and has finger reader on it<br/>
        /// Used to controoll division between finger templates and access rights
        /// </summary>
        [XmlIgnoreIgnore]
        public bool IsFingerController
        {
            get
            {
                // Also reads Readers, which can be null for an unsaved or mobile controller with
                // no readers set.
                return FentevoDevices.IsFingerController(this.Type) && this.Readers.Any(r => FentevoDevices.IsInternalFingerReader(r.Type));
            }
        }

        /// <summary>
        /// USED IN JANTARLIB<br/> IP address and port number will not be exported <br/>
        /// Used for start/finish event id
        /// </summary>
        [XmlIgnoreIgnore]
        public int ExternalReaderId { get; set; }

        /// <summary>
        /// Returns null when there are no parameters or the key is missing; keys are compared
        /// case-sensitively.
        /// </summary>
        public String GetParameterValue(String key)
        {
            this.BuildParameterIndex();
            if (this.ParameterIndex == null)
                return null;
            else if (!this.ParameterIndex.ContainsKey(key))
                return null;
            else
                return this.ParameterIndex[key].Value;
        }        
        private void BuildParameterIndex()
        {
            // The index is built once and cached; parameters added later are not seen by
            // GetParameterValue.
            if (this.ParameterIndex != null)
                return;

            // With no parameters the index stays null, so the next call tries to build it again.
            if (this.Parameters == null || this.Parameters.Count == 0)
                return;
            
                this.ParameterIndex = new Dictionary<string, ControllerParameter>();

                foreach (ControllerParameter param in this.Parameters)
                {
                    // On duplicate keywords the first parameter wins and later ones are ignored.
                    if (!this.ParameterIndex.ContainsKey(param.Keyword))
                        this.ParameterIndex.Add(param.Keyword, param);
                }

        }

        [XmlIgnoreIgnore]
        private Dictionary<string, ControllerParameter> ParameterIndex;

        public Communication GetTopLevel()
        {
            return FentevoObjectCollection<Communication>.GetIfSet(this.Parent);
        }
        /// <summary>
        /// TA-only: get time when number at display is shown when card touched, than is updated to zero again
        /// </summary>
        /// <returns></returns>
        public int GetLCDTime()
        {
            int result;
            // A missing or non-numeric TimeLCDTime falls back to 3.
            if(!int.TryParse(this.GetParameterValue("TimeLCDTime"), out result))
            {
                result = 3;
            }
            return result;
        }        
        /// <summary>
        /// Returns connected place from controller or null if not existing/valid
        /// </summary>
        /// <returns></returns>
        public Place GetConnectedPlace()
        {
            String value = this.GetParameterValue("Place");

            if (String.IsNullOrEmpty(value))
                return null;

            int result;
            // A Place value that is not an integer counts as no place.
            if (!int.TryParse(value, out result))
                return null;

            return FentevoObjectCollection<Place>.GetIfSet(result);
        }
        public int GetConnectedPlaceId()
        {
            Place place = this.GetConnectedPlace();
            // 0 stands for no connected place.
            if (place == null)
                return 0;
            return place.Id;
        }
        /// <summary>
        /// Returns list of places connected to reader on controller.
        /// </summary>
        /// <param name="onlyReservationPlaces">Return only place that has isReservationLocation == true</param>
        /// <returns></returns>
        public List<Place> GetConnectedReadersPlaces(bool onlyReservationPlaces)
        {
            List<Place> places = new List<Place>();

            foreach (Reader reader in this.Readers)
            {
                // A reader with ConnectedPlaceId 0 has no place and is skipped.
                if (reader.ConnectedPlaceId == 0)
                    continue;

                Place place = FentevoObjectCollection<Place>.GetIfSet(reader.ConnectedPlace);
                if (place == null)
                    continue;

                if (onlyReservationPlaces && !place.isReservationLocation)
                    continue;

                places.Add(place);
            }

            return places;
        }

        public List<int> GetConnectedReadersPlaceIds(bool onlyReservationPlaces)
        {
            return this.GetConnectedReadersPlaces(onlyReservationPlaces).Select(p => p.Id).ToList();
        }

        public string GetFullPath()
        {
            Communication level = this.GetTopLevel();
            // A controller whose parent communication is not found is shown under a virtual group.
            if (level == null)
                return "Virtual controllers / " + this.Name;

            string address = this.GetParameterValue("Address");
            if (string.IsNullOrEmpty(address))
            {
                return level.Name + " / " + this.Name;
            }
            else
            {
                // Example: level "Line1", address "5", name "Door" gives "Line1 / [5] Door".
                return level.Name + " / [" + address + "] " + this.Name;
            }
        }

        /// <summary>
        /// USED IN JANTARLIB
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string path = this.GetFullPath();

            return path + " [" + this.Id.ToString() + "]";
        }

        public Controller Clone()
        {
            // Shallow copy: the clone shares the cached parameter index and the in-memory reader
            // and parameter lists.
            return (Controller)this.MemberwiseClone();
        }
    }
}
