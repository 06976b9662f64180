/*
 * Builds an id-to-name map of lunch suppliers for an administrator picker, drawing on the
 * administrator collection and each administrator's rights.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories.Lunch
{
    public class LunchSuppliersRepository
    {
        /// <summary>
        /// An unknown adminId returns an empty map. An ordinary admin sees only themself. A
        /// SuperHero sees every administrator holding the Lunch ListManage right, and is listed
        /// only if they hold that right too.
        /// </summary>
        public static Dictionary<int, String> GetLunchSuppliers(int adminId)
        {
            //nazivi dobavljaaca izlun setings stranice 
            Dictionary<int, String> result = new Dictionary<int, string>();
            Administrator admin = FentevoObjectCollection<Administrator>.Get(adminId);
            if (admin == null)
                return result;

            if (!admin.SuperHero)
            {
                result.Add(admin.Id, admin.Name);
            }
            else
            {
                List<Administrator> all = FentevoObjectCollection<Administrator>.GetAll();
                foreach (Administrator a in all)
                {
                    foreach (AdminRight right in a.Rights)
                    {
                        // Dictionary.Add throws ArgumentException if one administrator holds this
                        // right more than once.
                        if (right.ObjectId == "Lunch" && right.Action == AdminRight.ActionsEnum.ListManage)
                            result.Add(a.Id, a.Name);
                    }
                }
            }
            return result;
        }
    }
}
