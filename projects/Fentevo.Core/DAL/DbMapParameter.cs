using System.Data;

namespace Fentevo.DAL
{
    //Purpose of simple wrapping is to decuple SQL backend dependency for API
    public class DbMapParameter
    {
        /// <summary>
        /// Name is given without the dialect's parameter prefix character.
        /// </summary>
        public string Name { get; set; }
        public DbType ParamType { get; set; }
        public object Value { get; set; }
    }
}
