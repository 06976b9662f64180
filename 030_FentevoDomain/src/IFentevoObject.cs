using Castle.ActiveRecord;


namespace Fentevo.Domain
{
    public enum GroupCounterTypes
    {
        Departments = 0,
        Department = 1,
    }
    
    /// <summary>
    /// Minimal contract for records kept in the collection cache.
    /// </summary>
    public interface IFentevoObject {
		int Id {get; set;}
		bool Deleted {get; set;}
	}
}
