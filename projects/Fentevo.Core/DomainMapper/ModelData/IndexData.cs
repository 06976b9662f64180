/*
 * Describes a named index and its columns; the two-argument constructor runs the parameterless one
 * first, so the column list exists before the column is added.
 */
using System.Collections.Generic;

namespace Fentevo.DomainMapper.ModelData
{
    public class IndexData
    {
        public string Name;
        public List<string> ColumnNames;
        public IndexData()
        {
            this.ColumnNames = new List<string>();
        }
        public IndexData(string name, string column):this()
        {
            Name = name;
            ColumnNames.Add(column);
        }
    }
}
