/*
 * Returns every UserRight from the FentevoObjectCollection for that type, exactly as GetAll gives
 * it, without filtering.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories
{
    public class UserRightsRepository
    {
        public static List<UserRight> All()
        {
            List<UserRight> lstResult = FentevoObjectCollection<UserRight>.GetAll();
            return lstResult;
        }
    }
}
