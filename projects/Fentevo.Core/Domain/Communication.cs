/*
 * Communication record whose controllers and parameters come from two sources. In mobile mode
 * (FentevoObjectCollection IsMobile) they live in private fields that are filled through the
 * setters. Otherwise they are looked up as objects whose Parent equals this Id. GetParameterValue
 * reads one parameter by keyword, and CloneCommunication copies the main fields together with the
 * controller list.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using PelmeRia;

namespace Fentevo.Domain
{
    [XmlRoot("item")]
    [DBTable(UsedInMobile = true)]
    public class Communication : FentevoObject
    {
        [XmlIgnoreIgnore]
        private List<Controller> _Controllers;

        public Communication()
        {
        }

        /// <summary>
        /// Sets only Id, and every other member keeps its default.
        /// </summary>
        public Communication(int id)
        {
            Id = id;
        }

        [XmlAttribute("name")]
        [Property]
        public string Name {get; set; }

        [XmlAttribute("object")]
        public string Object { get { return "communication"; } }
        
        [XmlAttribute("type")]
        [Property]
        public CommType Type {get; set; }

        [XmlAttribute]
        [Property]
        public DateTime LastHardwareChange { get; set; }

        [XmlIgnoreIgnore]
        public List<Controller> Controllers
        {
            // In mobile mode the field is returned as is, even when null. Otherwise an assigned
            // list wins, and only a null field triggers a lookup of controllers whose Parent is
            // this Id, run again on each read.
            get
            {
                if (FentevoObjectCollection<Controller>.IsMobile)
                    return _Controllers;
                else
                    return _Controllers == null ? FentevoObjectCollection<Controller>.GetByPropertyIfSet("Parent", Id) : _Controllers;
            }
            set
            {
                _Controllers = value;
            }
        }

        [XmlIgnoreIgnore]
        private List<CommunicationParameter> _Parameters { get; set; }

		[XmlElement("parameter")]
        public List<CommunicationParameter> Parameters { 
			// Outside mobile mode every read queries parameters whose Parent is this Id and
			// ignores _Parameters.
			get
			{
				if (FentevoObjectCollection<Communication>.IsMobile)
					return this._Parameters;
				else
					return FentevoObjectCollection<CommunicationParameter>.GetByPropertyIfSet("Parent", Id);
			}
			// Assigning outside mobile mode throws, so the list can be replaced only in mobile
			// mode.
			set
			{
				if (FentevoObjectCollection<Communication>.IsMobile)
					this._Parameters = value;
				else
					throw new Exception("Set is not supported");

			}
		}

        [XmlElement("controller")]
        public List<Controller> ControllersList {
			get{
				return Controllers;
			}
			// Outside mobile mode the assigned list is dropped, so controllers read from XML are
			// kept only in mobile mode.
			set{
				if (FentevoObjectCollection<Communication>.IsMobile)
					Controllers = value;
			}


        }

        /// <summary>
        /// Returns the Value of the first parameter whose Keyword matches ParamName exactly
        /// (case-sensitive ==). It returns an empty string when there is no list or no match.
        /// </summary>
        public string GetParameterValue(string ParamName)
        {
            if (Parameters != null)
            {
                CommunicationParameter p = Parameters.Find(delegate(CommunicationParameter cp)
                {
                    return cp.Keyword == ParamName;
                });
                if (p != null)
                    return p.Value;
                else
                    return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies Id, Name and Type, plus a new list holding the same Controller instances.
        /// LastHardwareChange and parameters are not copied. Because the clone's controller field
        /// is set, it no longer falls back to a lookup outside mobile mode.
        /// </summary>
        public Communication CloneCommunication()
        {
			Communication cloned = new Communication();
			cloned.Id = Id;
            cloned.Name = Name;
			cloned.Type = Type;
            if(Controllers!=null)
            {
                cloned.Controllers=new List<Controller>();
                foreach(Controller c in Controllers)
                    cloned.Controllers.Add(c);
            }
		 	return cloned;
        }
    }
}
