using Castle.ActiveRecord;


namespace Fentevo.Domain
{
    public enum GroupCounterTypes
    {
        Departments = 0,
        Department = Departments,
    }
    
    // IFentevoObject (Id, Deleted) is Fentevo.DomainMapper.IFentevoObject (007), which the domain classes implement.
}
