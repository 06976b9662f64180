// Stand-in for Castle.ActiveRecord (the library is not served): the session factory holder and the
// session scopes. Sessions come from the NHibernate session factory that ActiveRecordStarter built.
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Cfg;

namespace Castle.ActiveRecord.Framework
{
    /// <summary>A unit of work: every session opened on this thread while it is registered stays open until it is disposed.</summary>
    public interface ISessionScope : IDisposable
    {
        bool IsKeyKnown(object key);
        ISession GetSession(object key);
        void RegisterSession(object key, ISession session);
    }

    /// <summary>Keeps the scopes registered on the current thread.</summary>
    public interface IThreadScopeInfo
    {
        ISessionScope GetRegisteredScope();
        void RegisterScope(ISessionScope scope);
        void UnRegisterScope(ISessionScope scope);
    }

    public interface ISessionFactoryHolder
    {
        IThreadScopeInfo ThreadScopeInfo { get; }
        Configuration GetConfiguration(Type type);
        ISessionFactory GetSessionFactory(Type type);
        ISession CreateSession(Type type);
        void ReleaseSession(ISession session);
    }

    internal class ThreadScopeInfo : IThreadScopeInfo
    {
        [ThreadStatic]
        private static Stack<ISessionScope> scopes;

        public ISessionScope GetRegisteredScope()
        {
            return scopes != null && scopes.Count > 0 ? scopes.Peek() : null;
        }

        public void RegisterScope(ISessionScope scope)
        {
            (scopes ??= new Stack<ISessionScope>()).Push(scope);
        }

        public void UnRegisterScope(ISessionScope scope)
        {
            if (GetRegisteredScope() != scope)
                throw new InvalidOperationException("Only the innermost SessionScope can be disposed.");
            scopes.Pop();
        }
    }

    /// <summary>One configuration and its session factory, for every ActiveRecord type.</summary>
    internal class SessionFactoryHolder : ISessionFactoryHolder
    {
        private readonly Configuration configuration;
        private readonly ISessionFactory sessionFactory;

        public SessionFactoryHolder(Configuration configuration)
        {
            this.configuration = configuration;
            sessionFactory = configuration.BuildSessionFactory();
        }

        public IThreadScopeInfo ThreadScopeInfo { get; } = new ThreadScopeInfo();

        public Configuration GetConfiguration(Type type)
        {
            return configuration;
        }

        public ISessionFactory GetSessionFactory(Type type)
        {
            return sessionFactory;
        }

        /// <summary>Inside a scope the scope's session is shared; outside one, every call opens a new session.</summary>
        public ISession CreateSession(Type type)
        {
            ISessionScope scope = ThreadScopeInfo.GetRegisteredScope();
            if (scope == null)
                return sessionFactory.OpenSession();
            if (!scope.IsKeyKnown(sessionFactory))
                scope.RegisterSession(sessionFactory, sessionFactory.OpenSession());
            return scope.GetSession(sessionFactory);
        }

        /// <summary>A session outside any scope is flushed and closed; a scope's session waits for the scope.</summary>
        public void ReleaseSession(ISession session)
        {
            ISessionScope scope = ThreadScopeInfo.GetRegisteredScope();
            if (scope != null && scope.IsKeyKnown(sessionFactory) && scope.GetSession(sessionFactory) == session)
                return;
            session.Flush();
            session.Dispose();
        }
    }
}

namespace Castle.ActiveRecord
{
    using Castle.ActiveRecord.Framework;

    /// <summary>
    /// Shares one session per thread until disposed, then flushes and closes it. Opened while
    /// ActiveRecord is not started (the domain then works over DBManager), it has no session to
    /// share and only marks the block.
    /// </summary>
    public class SessionScope : ISessionScope
    {
        private readonly Dictionary<object, ISession> sessions = new Dictionary<object, ISession>();
        private readonly bool registered;

        public SessionScope()
        {
            registered = ActiveRecordStarter.IsInitialized;
            if (registered)
                ActiveRecordStarter.Holder.ThreadScopeInfo.RegisterScope(this);
        }

        public bool IsKeyKnown(object key)
        {
            return sessions.ContainsKey(key);
        }

        public ISession GetSession(object key)
        {
            return sessions[key];
        }

        public void RegisterSession(object key, ISession session)
        {
            sessions[key] = session;
        }

        public void Dispose()
        {
            if (registered)
                ActiveRecordStarter.Holder.ThreadScopeInfo.UnRegisterScope(this);
            foreach (ISession session in sessions.Values)
            {
                session.Flush();
                session.Dispose();
            }
            sessions.Clear();
        }
    }
}
