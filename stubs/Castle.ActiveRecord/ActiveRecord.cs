// Stand-in for Castle.ActiveRecord (the library is not served): the starter, which maps the classes
// marked [ActiveRecord] to NHibernate by convention, and the mediators, which run the calls on
// NHibernate sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.ActiveRecord.Framework;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Mapping.ByCode;
using NHibernate.Tool.hbm2ddl;

namespace Castle.ActiveRecord
{
    public delegate object NHibernateDelegate(ISession session, object instance);

    public static class ActiveRecordStarter
    {
        private static ISessionFactoryHolder holder;

        public static bool IsInitialized
        {
            get { return holder != null; }
        }

        internal static ISessionFactoryHolder Holder
        {
            get { return holder ?? throw new InvalidOperationException("ActiveRecord is not initialized."); }
        }

        /// <summary>
        /// Maps every class of the assembly marked [ActiveRecord]: its [PrimaryKey] property (or "Id")
        /// as a database-generated identifier and its [Property] properties as columns.
        /// </summary>
        public static void Initialize(Assembly assembly, IConfigurationSource source)
        {
            List<Type> types = assembly.GetTypes().Where(t => t.IsDefined(typeof(ActiveRecordAttribute), false)).ToList();

            var mapper = new ConventionModelMapper();
            mapper.IsEntity((type, declared) => types.Contains(type));
            mapper.IsRootEntity((type, declared) => types.Contains(type));
            mapper.IsPersistentId((member, declared) => member.IsDefined(typeof(PrimaryKeyAttribute), true)
                || (member.Name == "Id" && !member.DeclaringType.GetProperties().Any(p => p.IsDefined(typeof(PrimaryKeyAttribute), true))));
            mapper.IsPersistentProperty((member, declared) => member.IsDefined(typeof(PropertyAttribute), true));
            mapper.BeforeMapClass += (inspector, type, map) =>
            {
                map.Table(type.GetCustomAttribute<ActiveRecordAttribute>().Table ?? type.Name);
                map.Id(id => id.Generator(Generators.Native));
            };
            mapper.BeforeMapProperty += (inspector, member, map) =>
            {
                string column = member.LocalMember.GetCustomAttribute<PropertyAttribute>(true)?.Column;
                if (column != null)
                    map.Column(column);
            };

            var configuration = new Configuration();
            configuration.SetProperties(new Dictionary<string, string>(source.GetProperties()));
            configuration.AddMapping(mapper.CompileMappingFor(types));
            // Calling this again replaces the holder without a word, whereas Castle ActiveRecord
            // throws when Initialize is called more than once.
            holder = new SessionFactoryHolder(configuration);
        }

        /// <summary>Adds the missing tables and columns; nothing is dropped.</summary>
        public static void UpdateSchema()
        {
            new SchemaUpdate(Holder.GetConfiguration(typeof(ActiveRecordBase))).Execute(false, true);
        }
    }

    public class ActiveRecordMediator
    {
        public static ISessionFactoryHolder GetSessionFactoryHolder()
        {
            return ActiveRecordStarter.Holder;
        }

        /// <summary>Runs the call on a session of the current scope, or on a new one that is flushed and closed after it.</summary>
        public static object Execute(Type targetType, NHibernateDelegate call, object instance)
        {
            ISessionFactoryHolder holder = ActiveRecordStarter.Holder;
            ISession session = holder.CreateSession(targetType);
            try
            {
                // An exception from the call passes through unchanged here. In Castle ActiveRecord
                // the session is marked as failed and the exception is wrapped in an
                // ActiveRecordException.
                return call(session, instance);
            }
            finally
            {
                holder.ReleaseSession(session);
            }
        }
    }

    public class ActiveRecordMediator<T> : ActiveRecordMediator where T : class
    {
        public static object Execute(NHibernateDelegate call, object instance)
        {
            return Execute(typeof(T), call, instance);
        }

        public static void Create(T instance)
        {
            Execute((session, obj) => session.Save(obj), instance);
        }

        public static void Save(T instance)
        {
            Execute((session, obj) => { session.SaveOrUpdate(obj); return null; }, instance);
        }

        public static void Delete(T instance)
        {
            Execute((session, obj) => { session.Delete(obj); return null; }, instance);
        }

        public static T[] FindAll(params ICriterion[] criteria)
        {
            return (T[])Execute((session, obj) =>
            {
                ICriteria query = session.CreateCriteria(typeof(T));
                foreach (ICriterion criterion in criteria)
                    query.Add(criterion);
                return query.List<T>().ToArray();
            }, null);
        }

        public static T[] FindAll(DetachedCriteria criteria)
        {
            return (T[])Execute((session, obj) => criteria.GetExecutableCriteria(session).List<T>().ToArray(), null);
        }

        public static T[] FindAllByProperty(string property, object value)
        {
            return FindAll(value == null ? Restrictions.IsNull(property) : Restrictions.Eq(property, value));
        }
    }
}
