using System;
using System.Collections.Generic;
using System.Collections;
using Castle.ActiveRecord;
using NHibernate;
using NHibernate.Type;
using NHibernate.Transform;
using Fentevo.Domain;
using System.Linq;
using System.Reflection;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DomainMapper;
using PrimaryKeyAttribute = Castle.ActiveRecord.PrimaryKeyAttribute;
using PropertyAttribute = Castle.ActiveRecord.PropertyAttribute;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Base class for custom implementation of the abstract <see cref="Castle.ActiveRecord.ActiveRecordMediator{T}"/> class.
    /// Overrides NHibernate Type guessing only when multiple DBMSs are supported for the application.
    /// </summary>
    /// <typeparam name="T">The type representing the root of the query</typeparam>
    public class FentevoActiveRecordMediator<T> where T : class
    {
        public static List<T> Execute(string queryString, Dictionary<string, object> parameters)
        {
            return Execute<T>(queryString, parameters);
        }

        /*
         * Example of use:
         *     var parameters = new Dictionary<string, object>{
         *          {"employeeIds", new List<int> { 5, 6 }},
         *          {"dateBegin", new DateTime(2016, 08, 01)},
         *          {"dateEnd", new DateTime(2016, 08, 31)},
         *          {"employeeId", -1 },
         *          {"organisationUnitId", 1 },
         *          {"employeeActive", 1 },
         *          {"employeeNotActive", 0 },
         *          {"organisationUnitDescection", -1 },
         *          {"companyId", 9 }
         *     };
         *     var dbquery = FentevoActiveRecordMediator<Work>.Execute<EmployeeWorkAndLeaveStatisticsLocal>(query, parameters);
         */
        public static List<U> Execute<U>(string queryString, Dictionary<string, object> parameters)
        {
            Type type = typeof(U);
            // The query runs inside ActiveRecord's session handling for T, while results are
            // mapped onto U, which may be an unmapped DTO.
            return (List<U>)ActiveRecordMediator<T>.Execute((session, instance) =>
            {
                ISQLQuery query = session.CreateSQLQuery(queryString);
                SetParameters(query, parameters);
                SetResultTransformer(query, type);
                IList<U> instanceList = query.List<U>();
                // Results of FentevoObject subclasses are replaced by the cached instances with
                // the same Id. Rows whose Id is not cached are dropped, so the list may shrink.
                if (type.IsSubclassOf(typeof(FentevoObject)))
                {
                    instanceList = GetFentevoObjects(instanceList);
                }
                return instanceList;
            }, null);
        }


        public static int ExecuteUpdate(string queryString, Dictionary<string, object> parameters)
        {
            return (int)ActiveRecordMediator<T>.Execute((session, instance) =>
            {
                ISQLQuery query = session.CreateSQLQuery(queryString);
                SetParameters(query, parameters);
                return query.ExecuteUpdate();
            }, null);
        }

        /// <summary>
        /// Sets the parameters of the ISQLQuery object.
        /// </summary>
        /// <param name="query">The ISQLQuery object</param>
        /// <param name="parameters">A dictionary of the parameters</param>
        private static void SetParameters(ISQLQuery query, Dictionary<string, object> parameters)
        {
            foreach (var parameter in parameters)
            {
                // If not an ICollection, just set object as parameter, else add parameter list (ie. IN (xyz)). But if it is a string then treat it as a single object
                var collection = parameter.Value as ICollection;
                // Every parameter value must be non-null, since GetType is called on it.
                Type parameterType = parameter.Value.GetType();
                // A string is bound as one value and never expanded as a list.
                if (collection == null || parameterType == typeof(string))
                {
                    query.SetParameter(parameter.Key, parameter.Value, GuessType(parameterType));
                }
                else
                {
                    // A list parameter must be a generic collection with exactly one type
                    // argument, such as List<int>. Arrays and dictionaries make Single throw.
                    Type type = collection.GetType().GetGenericArguments().Single();
                    if (collection.Count == 0)
                    {
                        // An empty list is bound as a single null, so IN (:p) matches nothing
                        // instead of producing invalid SQL.
                        query.SetParameter(parameter.Key, null, GuessType(type));
                    }
                    else
                    {
                        query.SetParameterList(parameter.Key, collection, GuessType(type));
                    }
                }
            }
        }

        /// <summary>
        /// Overload to <see cref="Castle.ActiveRecord.ActiveRecordMediator{T}.SetResultTransformer(ISQLQuery)"/> to allow the custom implementation of 
        /// <see cref="FentevoActiveRecordMediator{T}.GuessType(Type)"/>.
        /// </summary>
        /// <param name="query">The SQLQuery at hand</param>
        /// <param name="type">The Type object prepared for manual mapping</param>
        private static void SetResultTransformer(ISQLQuery query, Type type)
        {
            // Only properties with the PrimaryKey, Property or FentevoActiveRecordProperty
            // attribute become scalars. Query column aliases must match those property names for
            // AliasToBean.
            foreach (PropertyInfo property in type.GetProperties().Where(p => Attribute.IsDefined(p, typeof(PrimaryKeyAttribute)) ||
                                                                              Attribute.IsDefined(p, typeof(PropertyAttribute)) ||
                                                                              Attribute.IsDefined(p, typeof(FentevoActiveRecordPropertyAttribute))))
            {
                query.AddScalar(property.Name, GuessType(property.PropertyType));
            }
            query.SetResultTransformer(Transformers.AliasToBean(type));
        }

        /// <summary>
        /// Gets a NHibernate Type mapping for the .Net Type. Override of the <see cref="NHibernateUtil.GuessType(Type)"/> E.g. Overrides the DbTimestamp mapping
        /// with <see cref="NHibernateUtil.DateTime2"/> on Postgres.
        /// </summary>
        /// <param name="type">The .Net Type</param>
        /// <returns>The NHibernate Type mapping</returns>
        /// <see cref="NHibernateUtil.GuessType(Type)"/>
        private static NHibernate.Type.IType GuessType(Type type)
        {
            NHibernate.Type.IType guessedType = NHibernateUtil.GuessType(type);
            // On Postgres, DbTimestamp is replaced by DateTime2 for both parameters and result
            // columns.
            if (guessedType == NHibernateUtil.DbTimestamp && CodeksConfigManager.ConfiguredDatabaseType == SupportedDatabases.Postgres)
            {
                guessedType = NHibernateUtil.DateTime2;
            }
            return guessedType;
        }

        private static List<U> GetFentevoObjects<U>(IList<U> list)
        {
            Type type = typeof(U);

            // The per-type cache is reached by reflection through its static Loaded, GetAll and
            // Dict members, and it is filled on first use.
            bool isLoaded = (bool)typeof(FentevoObjectCollection<>).MakeGenericType(new[] { type }).GetField("Loaded").GetValue(null);

            if (!isLoaded)
            {
                typeof(FentevoObjectCollection<>).MakeGenericType(new[] { type }).GetMethod("GetAll").Invoke(null, new object[] { });
            }

            var dict = (Dictionary<int, U>)typeof(FentevoObjectCollection<>).MakeGenericType(new[] { type }).GetField("Dict").GetValue(null);

            var returnedList = new List<U>();
            foreach (U item in list)
            {
                U value;
                if (dict.TryGetValue((item as IFentevoObject).Id, out value))
                {
                    returnedList.Add(value);
                }
            }
            return returnedList;
        }
    }
}
