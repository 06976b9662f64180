using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The companies (Companies table) that departments and travel order destinations name.
    /// </summary>
    public class CompanysRepository
    {
        public static List<Company> GetAll()
        {
            return FentevoObjectCollection<Company>.GetAll();
        }

        public static Company Get(int companyId)
        {
            return FentevoObjectCollection<Company>.GetIfSet(companyId);
        }

        /// <summary>
        /// Inserts a company with Id 0, else updates it; returns its id.
        /// </summary>
        public static int UpdateSave(Company company)
        {
            return FentevoObjectCollection<Company>.Save(company);
        }
    }
}
