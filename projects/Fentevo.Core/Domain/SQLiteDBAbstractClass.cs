/*
 * Abstract generic base over ActiveRecordBase<T> that adds no members of its own.
 */
using Castle.ActiveRecord;

namespace Fentevo.Domain
{
    public abstract class SQLiteDBAbstractClass<T> : ActiveRecordBase<T>
    {
        protected SQLiteDBAbstractClass() { }
    }
}
