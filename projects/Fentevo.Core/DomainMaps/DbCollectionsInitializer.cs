using Fentevo.Domain;
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;
using Fentevo.DAL;
using System.Reflection;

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

        /// <summary>
        /// Gives every mapped table's map class (Fentevo.DomainMaps.{Type}Map) the SQL fragments
        /// Mapper built for it, hooks the map's Insert, Update, Delete, Select and SelectAll into
        /// FentevoObjectCollection of that type, and (re)loads the collection. Called after
        /// DBManager.Init, and again to reload the collections after rows were added or fixed.
        /// </summary>
        public static void Init()
        {
            foreach (KeyValuePair<Type, DbObjectData> table in DBManager.Tables)
            {
                Type mapType = typeof(DbCollectionsInitializer).Assembly.GetType("Fentevo.DomainMaps." + table.Key.Name + "Map");
                if (mapType == null)
                    continue;

                mapType.GetMethod("SetSQLs", new[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) })
                    .Invoke(null, new object[] {
                        Mapper.MakeSQLInsertProperties(table.Value),
                        Mapper.MakeSQLSelectProperties(table.Value),
                        Mapper.MakeSQLUpdateProperties(table.Value),
                        Mapper.MakeSQLPrimaryKeyWhere(table.Value),
                        table.Value.GetTableName() });

                // Only FentevoObject types are kept in a FentevoObjectCollection.
                if (!typeof(FentevoObject).IsAssignableFrom(table.Key) || table.Key.GetConstructor(Type.EmptyTypes) == null)
                    continue;

                Type collection = typeof(FentevoObjectCollection<>).MakeGenericType(table.Key);
                SetProcedure(collection, "DbInsertProcedure", mapType.GetMethod("Insert", new[] { table.Key }));
                SetProcedure(collection, "DbUpdateProcedure", mapType.GetMethod("Update", new[] { table.Key }));
                SetProcedure(collection, "DbDeleteProcedure", mapType.GetMethod("Delete", new[] { table.Key }));
                SetProcedure(collection, "DbSelectProcedure", mapType.GetMethod("Select", new[] { typeof(int) }));
                SetProcedure(collection, "DbSelectAllProcedure", mapType.GetMethod("SelectAll", new[] { typeof(bool) }));
                collection.GetMethod("Init").Invoke(null, new object[] { table.Value });
            }
        }

        private static void SetProcedure(Type collection, string field, MethodInfo method)
        {
            if (method == null)
                return;
            FieldInfo procedure = collection.GetField(field);
            procedure.SetValue(null, Delegate.CreateDelegate(procedure.FieldType, method));
        }
    }
}
