using System.Linq;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Fentevo.Domain;
using NHibernate;
using NHibernate.Criterion;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// NHibernate ActiceRecord fix for multithread issues, as ActiveRecord uses the ThreadScope with
    /// the same session factory. This class should use ActiveRecord database configuration for
    /// a specific session. 
    /// 
    /// As the old architecture needs work, this should temporarily fix the issue with opening multiple 
    /// transactions in a single session.
    /// 
    /// On the short term ActiveRecord abstraction should be replaced with pure NHibernate
    /// </summary>
    public class FentevoActiveRecordManager
    {
        public static ISession GetActiveRecordSession()
        {
            ISessionFactoryHolder holder = ActiveRecordMediator.GetSessionFactoryHolder();

            ISessionScope scopeInfo = holder.ThreadScopeInfo.GetRegisteredScope();
            ISession session = null;

            // This is the factory for the ActiveRecordBase configuration, used as the key into the
            // thread scope.
            ISessionFactory configFactory = holder.GetSessionFactory(typeof(ActiveRecordBase));    // get session factory for current configuration, not the db session factory
            if (scopeInfo == null)                                      // if thread scope is not defined, create new session   
            {
                // With no registered thread scope, a fresh session is created outside any scope.
                session = holder.CreateSession(typeof(ActiveRecordBase));
            }
            else
            {
                // A scope that already knows this factory reuses its session. Otherwise a separate
                // session is opened.
                if(scopeInfo.IsKeyKnown(configFactory))                 // if key is known for scope, this may mean that there are two or more configurations used on the same AR configured DB                        
                    session = scopeInfo.GetSession(configFactory);      // use session obtained from thread scope
                else
                    session = holder.GetSessionFactory(typeof(ActiveRecordBase)).OpenSession(); // just open a new session
            }
         
            // The caller owns any session opened here.
            return session;             
        }




    }
}
