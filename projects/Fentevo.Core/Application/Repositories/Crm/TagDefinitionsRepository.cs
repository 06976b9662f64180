/*
 * Static helpers that load a TagDefinition by integer id and delete one through the generic
 * FentevoObjectCollection.
 */
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.Crm;
using System.Data.Common;

namespace Fentevo.Application.Repositories.Crm
{
    public class TagDefinitionsRepository
    {
        public static TagDefinition Get(int id)
        {
            return FentevoObjectCollection<TagDefinition>.Get(id);
        }

        public static void Delete(int TagDefinitionId)
        {
            // Delete takes an object, so the record is first loaded by id and that instance is
            // then removed.
            FentevoObjectCollection<TagDefinition>.Delete(FentevoObjectCollection<TagDefinition>.Get(TagDefinitionId));
        }
    }
}
