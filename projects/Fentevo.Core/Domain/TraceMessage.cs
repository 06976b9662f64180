/*
 * Records one traced action: the administrator or user behind it, the action, service, caller and
 * trace type, the affected object by type name and id, the time, remote address, referer, two date
 * parameters and a message. Username and ObjectName are computed on every read by looking up the
 * referenced rows. They are therefore filled in for XML output, while any value assigned to them
 * is discarded. TraceMessageDetail rows refer back to a message through its Id.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;

using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    [XmlRoot("tracemessage")]
    [DBTable()]
    public class TraceMessage
    {
        /// <summary>
        /// Plain field with no Property attribute, unlike the stored members. It starts false and
        /// is written as an XML attribute; nothing in this class sets it.
        /// </summary>
        [XmlAttribute]
        public bool HasTraceMessageDetail = false;

        public TraceMessage()
        {
        }

        [XmlAttribute("id"), PrimaryKey()]
        public int Id { get; set; }

        [XmlAttribute("adminid"), DomainMapper.Property()]
        public int AdminId { get; set; }

        [XmlAttribute("action"), Property()]
        public TraceAction Action { get; set; }

        [XmlAttribute("objecttype"), Property()]
        public string ObjectType { get; set; }

        [XmlAttribute("objectid"), Property()]
        public int ObjectId { get; set; }

        [XmlAttribute("time"), Property()]
        public DateTime Time { get; set; }

        [XmlAttribute("message"), Property()]
        public string Message { get; set; }

        [XmlAttribute("username")]
        public string Username
        {
            get
            {
                // The administrator lookup comes first. Only when it yields null is UserId tried,
                // and when neither yields a row the result is "SYSTEM". The administrator text is
                // built as Lastname, a space, then Name.
                Administrator admin = FentevoObjectCollection<Administrator>.GetIfSet(AdminId);
                if (admin != null)
                {
                    return admin.Lastname + " " + admin.Name;
                }
                else
                {
                    User user = FentevoObjectCollection<User>.GetIfSet(UserId);
                    if (user != null)
                    {
                        return user.LastAndFirstName;
                    }
                }
                return "SYSTEM";
            }
            // Discards the value; Username always comes from the lookups.
            set
            {

            }
        }

        [XmlAttribute]
        [Property]
        public ServiceIds ServiceId { get; set; }

        [XmlAttribute]
        [Property]
        public ServiceCallerTypes CallerType { get; set; }

        [XmlAttribute]
        [Property]
        public int UserId { get; set; }

        [XmlAttribute]
        [Property]
        public string RemoteAddress { get; set; }

        [XmlAttribute]
        [Property]
        public ServiceTraceTypes TraceType { get; set; }

        [XmlAttribute]
        [Property]
        public string Referer { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime DateParamFrom { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime DateParamTo { get; set; }

        [XmlAttribute("objectname")]
        public string ObjectName
        {
            get
            {
                // Id 0 returns "0" at once, without a lookup or a check of ObjectType.
                if (this.ObjectId == 0) return "0";
                try
                {
                    string objectName = "";
                    // ObjectType is matched case-sensitively against these type names. Each case
                    // loads the row by ObjectId and reads its display member. A null or unlisted
                    // ObjectType reaches default, so an unknown type with ObjectId 7 gives "7".
                    switch (ObjectType)
                    {
                        case "AccessesCollection":
                            objectName = FentevoObjectCollection<AccessesCollection>.Get(ObjectId).Name;
                            break;
                        case "Administrator":
                            objectName = FentevoObjectCollection<Administrator>.Get(ObjectId).LastAndFirstname;
                            break;
                        case "Communication":
                            objectName = FentevoObjectCollection<Communication>.Get(ObjectId).Name;
                            break;
                        case "Condition":
                            objectName = FentevoObjectCollection<Condition>.Get(ObjectId).Name;
                            break;
                        case "Controller":
                            objectName = FentevoObjectCollection<Controller>.Get(ObjectId).Name;
                            break;
                        case "Counter":
                            objectName = FentevoObjectCollection<Counter>.Get(ObjectId).Name;
                            break;
                        case "Country":
                            objectName = FentevoObjectCollection<Country>.Get(ObjectId).Name;
                            break;
                        case "Department":
                            objectName = FentevoObjectCollection<Department>.Get(ObjectId).Name;
                            break;
                        case "FuncGroup":
                            objectName = FentevoObjectCollection<FuncGroup>.Get(ObjectId).Name;
                            break;
                        case "Holiday":
                            objectName = FentevoObjectCollection<Holiday>.Get(ObjectId).Name;
                            break;
                        case "Interval":
                            objectName = FentevoObjectCollection<Interval>.Get(ObjectId).Name;
                            break;
                        case "Macro":
                            objectName = FentevoObjectCollection<Macro>.Get(ObjectId).Name;
                            break;
                        case "Place":
                            objectName = FentevoObjectCollection<Place>.Get(ObjectId).Name;
                            break;
                        case "Reader":
                            objectName = FentevoObjectCollection<Reader>.Get(ObjectId).Name;
                            break;
                        case "Region":
                            objectName = FentevoObjectCollection<Region>.Get(ObjectId).Name;
                            break;
                        case "Setting":
                            objectName = FentevoObjectCollection<Setting>.Get(ObjectId).Key;
                            break;
                        case "ScrKeypad":
                            objectName = FentevoObjectCollection<ScrKeypad>.Get(ObjectId).KeypadName;
                            break;
                        case "Statistic":
                            objectName = FentevoObjectCollection<Statistic>.Get(ObjectId).Description;
                            break;
                        case "Timetable":
                            objectName = FentevoObjectCollection<Timetable>.Get(ObjectId).Name;
                            break;
                        case "User":
                            objectName = FentevoObjectCollection<User>.Get(ObjectId).LastAndFirstName;
                            break;
                        default:
                            objectName = ObjectId.ToString();
                            break;
                    }
                    // A row found with a null display member returns null here rather than the id.
                    return objectName;
                }
                catch (Exception)
                {
                    return ObjectId.ToString();
                }
            }
            set
            {

            }
        }
    }
}
