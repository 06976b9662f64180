/*
 * Holds the mapping metadata for one type: its table name, primary key, properties keyed by name,
 * indexes and foreign keys. The constructor works out the table name from DBTableAttribute or the
 * type name. Callers then fill in the rest through SetPrimaryKey and the Add methods. Index and
 * foreign-key additions skip duplicates, but AddPropertyData does not.
 */
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.DomainMapper.ModelData
{
    public class DbObjectData
    {
        private DBTableAttribute tableAttribute;
        private PrimaryKeyData primaryKey;
        /// <summary>
        /// True only after SetPrimaryKey has been given a non-null value; assigning to this
        /// property has no effect.
        /// </summary>
        public bool hasPrimaryKey { get { return primaryKey != null; } set { } }
        /// <summary>
        /// Static, so a change affects every DbObjectData built afterwards but not the table names
        /// of ones already built.
        /// </summary>
        public static bool pluralizeTableNames = true;
        private Dictionary<string, PropertyData> properties;
        private List<IndexData> indexes;
        private List<PropertyData> foreignKeys;
        private string typeName = "";
        private string tableName = "";
        private bool reservedKeyword = false;
        public bool TablePropertiesAlreadySet = false;
        public bool TablePropertiessetStarted = false ;
        public bool hasProperties { get { return properties.Count > 0; } set { } } 
        private System.Type type;
        public PrimaryKeyData PrimaryKey { get { return primaryKey; } set { } }
        public Dictionary<string, PropertyData> Properties { get { return properties; } set { } }
        public List<IndexData> Indexes { get { return indexes; } }
        public bool hasIndexes { get { return indexes.Count > 0; } }
        public List<PropertyData> ForeignKeys { get { return foreignKeys; } }
        public bool hasForeignKeys { get { return foreignKeys.Count > 0; } }
        public bool isReservedKeyword { get { return reservedKeyword; } }

        public DbObjectData(System.Type type)
        {
            properties = new Dictionary<string, PropertyData>();
            this.typeName = type.Name;
            this.type = type;
            this.indexes = new List<IndexData>();
            this.foreignKeys = new List<PropertyData>();
            tableAttribute = ((DBTableAttribute)System.Attribute.GetCustomAttribute(type, typeof(DBTableAttribute)));
            // An explicit table name wins; otherwise "s" is added to the type name when
            // pluralizeTableNames is set, so Customer maps to Customers.
            if (tableAttribute?.Table != null) this.tableName = tableAttribute.Table;
            else this.tableName = pluralizeTableNames ? typeName + "s" : typeName;
            if (tableAttribute?.ReservedKeyword != null) this.reservedKeyword = tableAttribute.ReservedKeyword;
            // On Oracle the table name is upper-cased unless the attribute marks it as a reserved
            // keyword, so Customers becomes CUSTOMERS.
            if (Mapper.ConfiguredDatabase == SupportedDatabases.Oracle && !reservedKeyword) 
                this.tableName = this.tableName.ToUpper();

        }
        public void SetPrimaryKey(PrimaryKeyData pk)
        {
            this.primaryKey = pk;
        }
        public void AddPropertyData(string name, PropertyData prop)
        {
            // Dictionary.Add throws ArgumentException if a property with the same name was already
            // added.
            this.properties.Add(name, prop);
        }

        public void AddIndexData(IndexData index)
        {
            // Indexes are unique by Name, so a second index with an existing name is ignored even
            // if its columns differ.
            if (this.indexes.Where(x => x.Name == index.Name).Count() == 0) this.indexes.Add(index);
        }

        public void AddForeignKeyData(PropertyData fk)
        {
            // Foreign keys are unique by the reflected property's name, and later duplicates are
            // dropped without notice.
            if (this.foreignKeys.Where(x => x.Property.Name == fk.Property.Name).Count() == 0) this.foreignKeys.Add(fk);
        }

        public Dictionary<string, PropertyData> GetProperties() { return this.properties; }
        public PrimaryKeyData GetPrimaryKey() { return this.primaryKey; }
        public string GetDbObjectTypeName() { return this.typeName; }
        public System.Type GetDbObjectType() { return this.type; }
        public string GetTableName() { return this.tableName; }
        public override string ToString() { return this.typeName; }

    }
}
