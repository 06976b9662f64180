using Fentevo.Domain;
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    public partial class DbCollectionsInitializer
    {

        /// <summary>
        /// The constructor is empty and sets no state; instances are built only for the partial
        /// class members.
        /// </summary>
        public DbCollectionsInitializer()
        {    }
    }
}
