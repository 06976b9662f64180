using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The rights of an administrator (the administrator counterpart of UserACL). A super
    /// administrator has every right. Rights are loaded on the first check; Update reloads them.
    /// Object id "0" stands for the right on the whole object type, and ALL for every action.
    /// </summary>
    public class ACL
    {
        private readonly Administrator administrator;
        private Dictionary<string, List<ActionsEnum>> dict = new Dictionary<string, List<ActionsEnum>>();
        private bool loaded;
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ACL), "");

        public ACL(Administrator administrator)
        {
            this.administrator = administrator;
        }

        private bool IsSuperAdmin => administrator != null && administrator.SuperHero;

        /// <summary>
        /// Reloads the rights of the administrator with the id.
        /// </summary>
        public void Update(int adminId)
        {
            dict = new Dictionary<string, List<ActionsEnum>>();
            if (adminId > 0)
            {
                foreach (AdminRight right in FentevoObjectCollection<AdminRight>.GetByPropertyIfSet(AdminRight.FK_ADMIN, adminId))
                {
                    string key = GetKey(right.ObjectType, right.ObjectId);
                    if (!dict.ContainsKey(key)) dict[key] = new List<ActionsEnum>();
                    dict[key].Add(right.Action);
                }
            }
            loaded = true;
        }

        public bool HasRight(ObjectTypeEnum type, ActionsEnum action, string id)
        {
            if (IsSuperAdmin) return true;
            if (!loaded) Update(administrator?.Id ?? 0);

            if (id != "0" && Allows(GetKey(type, "0"), action))
                return true;
            return Allows(GetKey(type, id), action);
        }

        public bool HasRight(ObjectTypeEnum type, ActionsEnum action)
        {
            return HasRight(type, action, "0");
        }

        /// <summary>
        /// True when the administrator has any right on any object of the type.
        /// </summary>
        public bool HasAnyRight(ObjectTypeEnum type)
        {
            if (IsSuperAdmin) return true;
            if (!loaded) Update(administrator?.Id ?? 0);
            string prefix = type.ToString() + "_";
            return dict.Keys.Any(k => k.StartsWith(prefix));
        }

        /// <summary>
        /// True when the administrator has any right on the menu item.
        /// </summary>
        public bool HasAnyRight(MenuActions menuAction)
        {
            if (IsSuperAdmin) return true;
            if (!loaded) Update(administrator?.Id ?? 0);
            string id = ((int)menuAction).ToString();
            return dict.Keys.Any(k => k.EndsWith("_" + id));
        }

        public void RequireAnyRight(ObjectTypeEnum type)
        {
            if (!HasAnyRight(type))
            {
                string message = "Administrator does not have any right on " + type;
                log.LogMessage(Message.SECURITY_ERROR, message, "");
                throw new CodeksACLException(message);
            }
        }

        public List<T> FilterList<T>(ObjectTypeEnum type, ActionsEnum action, List<T> list) where T : FentevoObject
        {
            return list.Where(o => HasRight(type, action, o.Id.ToString())).ToList();
        }

        /// <summary>
        /// The ids in the list on whose objects the administrator has the right.
        /// </summary>
        public List<int> FilterList(ObjectTypeEnum type, ActionsEnum action, List<int> ids)
        {
            return ids.Where(id => HasRight(type, action, id.ToString())).ToList();
        }

        /// <summary>
        /// The ids of the objects of T with the right, within the filter; the filter unchanged
        /// (null: no restriction) when every object is allowed.
        /// </summary>
        public List<int> GetObjectFilterFromRights<T>(ObjectTypeEnum type, ActionsEnum action, List<int> filter = null) where T : FentevoObject, new()
        {
            List<T> all = FentevoObjectCollection<T>.GetAll();
            List<int> allowed = FilterList(type, action, all).Select(o => o.Id).ToList();
            if (all.Count == allowed.Count) return filter;
            if (filter == null) return allowed;
            return allowed.Where(filter.Contains).ToList();
        }

        public List<int> GetAllowedPlaceIds(ActionsEnum action)
        {
            return FilterList(ObjectTypeEnum.Place, action, FentevoObjectCollection<Place>.GetAll()).Select(p => p.Id).ToList();
        }

        public List<FuncGroup> GetAllowedFuncGroups(ActionsEnum action)
        {
            return FilterList(ObjectTypeEnum.FuncGroup, action, FentevoObjectCollection<FuncGroup>.GetAll());
        }

        private bool Allows(string key, ActionsEnum action)
        {
            return dict.TryGetValue(key, out List<ActionsEnum> actions) && (actions.Contains(action) || actions.Contains(ActionsEnum.All));
        }

        private static string GetKey(ObjectTypeEnum type, string id)
        {
            // A menu item is kept by its number, so that each of its names (aliases) finds it.
            if (System.Enum.TryParse(id, out MenuActions menu)) id = ((int)menu).ToString();
            return type.ToString() + "_" + id;
        }
    }
}
