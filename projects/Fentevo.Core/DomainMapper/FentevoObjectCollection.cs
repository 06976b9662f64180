/*
 * Keeps a per-type in-memory cache of business objects in front of database procedures supplied as
 * delegates. Every field is static on a generic class, so each closed type T gets its own Dict,
 * DeletedDict, Indexes and Loaded flag. Reads call Require, which loads all non-deleted rows
 * through DbSelectAllProcedure on first use; Save and Delete call the insert, update or delete
 * delegates and then patch the cache. Property lookups go through Indexes, which are built lazily
 * per property name and dropped wholesale on each write while AutoReindex is on. Locker is a
 * Monitor lock, so the nested Require calls made while it is held do not deadlock.
 */
namespace Fentevo.DomainMapper
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Fentevo.DomainMapper.ModelData;

    public class FentevoObjectCollection<T> where T : FentevoObject, new()
    {
        public static Dictionary<int, T> Dict = new Dictionary<int, T>();
        public static Dictionary<int, T> DeletedDict = new Dictionary<int, T>();
        /// <summary>
        /// Maps a property name to a value-to-objects lookup built from Dict only, so soft-deleted
        /// objects in DeletedDict never appear in property lookups.
        /// </summary>
        public static Dictionary<string, Dictionary<object, List<T>>> Indexes = new Dictionary<string, Dictionary<object, List<T>>>();
        public static bool Loaded = false;
        private static object Locker = new object();
        private static object AddingLocker = new Object();
        /// <summary>
        /// Index builders and lookups both apply value ?? NullKey, so a null search value finds
        /// objects whose property is null.
        /// </summary>
        private static readonly object NullKey = new object();

        private static DbObjectData objectData;

        // DB procedures
        public delegate int DbInsertDelegate(T obj);
        public delegate int DbUpdateDelegate(T obj);
        public delegate int DbDeleteDelegate(T obj);
        public delegate T DbSelectDelegate(int id);
        public delegate List<T> DbSelectAllDelegate(bool includeDeleted);

        // questo e' il punto di ingresso del modulo DB
        public static DbInsertDelegate DbInsertProcedure;
        // questo e' il punto di ingresso del modulo DB
        public static DbUpdateDelegate DbUpdateProcedure;
        // questo e' il punto di ingresso del modulo DB
        public static DbDeleteDelegate DbDeleteProcedure;
        // questo e' il punto di ingresso del modulo DB
        public static DbSelectDelegate DbSelectProcedure;
        // questo e' il punto di ingresso del modulo DB
        public static DbSelectAllDelegate DbSelectAllProcedure;

        // some debug helpers
        private static string TypeName = typeof(T).Name;
        static bool Debug = false;
        public static bool IsMobile = false;
        public static bool AutoReindex = true; // will rebuild indexes on each save/delete operation.
        /// <summary>
        /// When false, Require never loads, Save and Delete skip the cache dictionaries, and Get
        /// reads each object through DbSelectProcedure.
        /// </summary>
        private static bool cacheObjectDict = true;

        private static void Log(string msg)
        {
            if (Debug)
                System.Console.WriteLine("JOC <" + TypeName + "> : " + msg);
        }

        // this will reload the dictionary of objects and should not be called from the outside (only from DB procedures)
        public static void Init(DbObjectData objectData)
        {
            // Load calls ClearAll first, so Init drops every object previously held in Dict and
            // DeletedDict before refilling.
            FentevoObjectCollection<T>.objectData = objectData;
            Load();
        }

        // updates the cached list of objects
        private static void UpdateObjDict(T obj)
        {
            // AddingLocker guards Dict writes; Save and Load already hold Locker when they call
            // this, so it nests inside that lock.
            lock (AddingLocker)
            {
               // Replacing by Id lets a re-saved object overwrite its earlier cached instance,
               // where Add alone would throw on the duplicate key.
               if (Dict.ContainsKey(obj.Id))
               {
                  Dict[obj.Id] = obj;
               }
               else
               {
                  Dict.Add(obj.Id, obj);
               }
            }
        }

        public static int Save(T obj)
        {
            Log("saving " + obj.Id);

            // Require runs first so the first save on an unloaded type fills the cache from the
            // database before this object is added to it.
            Require();

            lock (Locker)
            {
                // Id 0 marks an object never stored; the method's result is whatever obj.Id holds
                // after the insert delegate has run.
                if (obj.Id == 0)
                {
                    DbInsertProcedure(obj);
                }
                else
                {
                    // Zero affected rows means no row with this Id was updated; the throw comes
                    // before UpdateObjDict, so the cache keeps its old instance.
                    if (DbUpdateProcedure(obj) == 0)
                    {
                        throw new FentevoObjectException("Update failed. T Id =" + obj.Id.ToString() + " did not update any object.");
                    }
                }

                if (cacheObjectDict)
                    // updates the cached list of objects
                    UpdateObjDict(obj);

                // rebuild all indexes
                if (AutoReindex)
                    UpdateIndexes(obj);

                return obj.Id;
            }
        }

        private static void Load()
        {
            lock (Locker)
            {
                Log("loading...");

                ClearAll();

                List<T> rawlist = new List<T>();

                // With no select-all delegate assigned, the cache starts empty but is still marked
                // Loaded.
                if (DbSelectAllProcedure != null)
                {
                    // Passing false excludes deleted rows, so after a load DeletedDict is empty
                    // and only fills as objects are soft-deleted in this process.
                    rawlist = DbSelectAllProcedure(false);
                }


                if (cacheObjectDict)
                {
                    foreach (T obj in rawlist)
                       UpdateObjDict(obj);

                    Loaded = true;
                }

            }
        }

        public static void Require()
        {
            lock (Locker)
            {
                if (!Loaded)
                    if (cacheObjectDict == true)
                       Load();
             }
        }

        public static T Get(int id)
        {
            Require();

            // Id 0 returns null without a lookup, but Require has already run, so even this call
            // can trigger the first load.
            if (id == 0)
                return null;

            lock (Locker)
            {
            if (cacheObjectDict)
            {
               // Live objects are checked first, then soft-deleted ones; an Id in neither throws
               // FentevoObjectNotFoundException, whereas GetIfSet returns null.
               if (!Dict.ContainsKey(id))
               {
                   if (!DeletedDict.ContainsKey(id))
                   {
                       throw new FentevoObjectNotFoundException
                           (typeof(T).Name + " with ID " + id + " not found in FentevoObjectCollection<" + typeof(T).Name + ">");
                   }
                   else
                   {
                       return DeletedDict[id];
                   }
               }
               else
                  return Dict[id];
            }
            else
                return DbSelectProcedure(id);
            }

        }

        public static List<T> GetAll()
        {
            Require();
            // Returns a copy of the live values, so callers can change the list without touching
            // Dict; deleted objects are excluded.
            lock (Locker)
                return new List<T>(Dict.Values);
        }

        // for cache db search it just gets the item from the hashtable
        public static T GetIfSet(int id)
        {
            Require();
            lock (Locker)
            {
            if (Dict.ContainsKey(id))
                return Dict[id];
            else if (DeletedDict.ContainsKey(id))
                return DeletedDict[id];
            else
                return null;
            }
        }

        public static List<T> GetByProperty(string name, object value)
        {
            lock (Locker)
            {
               Require();
               // A value no live object holds throws KeyNotFoundException from the indexer. Keys
               // compare with Equals, so value must have the property's type: a boxed long 5 does
               // not match an int property holding 5. The copy keeps callers from altering the
               // shared index list.
               return new List<T>(GetIndex(name)[value ?? NullKey]);
            }
        }

        public static List<T> GetAllByProperty(string name, object value)
        {
            lock (Locker)
            {
               Require();

               var type = typeof(T);
               PropertyInfo prop = type.GetProperty(name);

               if (prop != null)
               {
                  // Scans Dict with reflection instead of using Indexes, so no index is built and
                  // each call is a full pass; matching uses object.Equals like the index does.
                  return Dict.Values.Where(x => object.Equals(prop.GetValue(x, null), value)).ToList();
               }
               else
               {
                   throw new Exception("Can't get property info for: " + name + ". Probably wrong property name of class" + type.Name);
               }
            }
        }


        public static List<T> GetByPropertyIfSet(string name, object value)
        {
            lock (Locker)
            {
               Require();
               // Same lookup as GetByProperty, but a value with no matches gives an empty list; an
               // unknown property name still throws from CreateIndex.
               var dict = GetIndex(name);
               if (dict.ContainsKey(value ?? NullKey))
                   return new List<T>(dict[value ?? NullKey]);
               else
                   return new List<T>();
            }
        }

        public static T GetOneByProperty(string name, object value)
        {
            // Throws when nothing matches; among several matches, which comes first follows Dict
            // enumeration order when the index was built.
            return GetByProperty(name, value)[0];
        }

        public static T GetOneByPropertyIfSet(string name, object value)
        {
            var list = GetByPropertyIfSet(name, value);
            return list.Count > 0 ? list[0] : null;
        }

        public static int Count()
        {
            // Counts live cached objects only and does not call Require, so before the first load
            // it returns 0.
            return Dict.Count;
        }

        static Dictionary<object, List<T>> GetIndex(string name)
        {
            // An index is built on the first request for its name and kept until a write or
            // ClearAll empties Indexes.
            if (!Indexes.ContainsKey(name))
                CreateIndex(name);
            return Indexes[name];
        }

        static Dictionary<object, List<T>> CreateIndex(string name)
        {
            Dictionary<object, List<T>> index = new Dictionary<object, List<T>>();
            var type = typeof(T);
            PropertyInfo prop = type.GetProperty(name);

            if (prop != null)
            {
               Log("creating index for " + name);
               // For objects 1 and 2 with Name "a" and object 3 with Name null, the index becomes
               // {"a": [1, 2], NullKey: [3]}.
               foreach (KeyValuePair<int, T> pair in Dict)
               {
                   // A null property value is stored under NullKey, because Dictionary does not accept a null key.
                   object key = prop.GetValue(pair.Value, null) ?? NullKey;
                   if (!index.ContainsKey(key))
                       index[key] = new List<T>();
                   index[key].Add(pair.Value);
               }

               Indexes[name] = index;
               Log("index created");
            }
            else
            {
                throw new Exception("Can't get property info for: " + name + ". Probably wrong property name of class" + type.Name);
            }
            return index;
        }

        static void UpdateIndexes(T obj)
        {
            Log("updating indexes...");
            // Drops every index rather than patching one object's entries, so the next property
            // lookup rebuilds from Dict; this covers changed, added and removed objects alike.
            Indexes.Clear();
        }

        // this will clear all data from this class
        public static void ClearAll()
        {
            lock (Locker)
            {
                Dict.Clear();
                DeletedDict.Clear(); 
                Indexes.Clear();
                // Resetting Loaded makes the next Require reload from the database.
                Loaded = false;
            }
        }

        public static void Delete(T obj)
        {
            Delete(obj, false);
        }

        // remove the object from all dictionaries and indexes
        static void InternalDelete(T obj, bool purge)
        {
            // update in database
            obj.Deleted = true;

            // A soft delete keeps the row and writes Deleted=true through the update delegate,
            // then parks the object in DeletedDict so Get still finds it.
            if (!purge)
            {
                DbUpdateProcedure(obj);
                if (cacheObjectDict)
                    DeletedDict[obj.Id] = obj;
            }
            else
            {
                // A purge removes the row, and the object leaves DeletedDict too.
                DbDeleteProcedure(obj);
                if (cacheObjectDict)
                    DeletedDict.Remove(obj.Id);
            }

            if (cacheObjectDict)
            {
                // In both modes the object leaves Dict, so GetAll and property lookups stop
                // returning it.
                if (Dict.ContainsKey(obj.Id))
                    Dict.Remove(obj.Id);
            }

            if (AutoReindex)
                UpdateIndexes(obj);
        }

        public static void Delete(T obj, bool purge)
        {
            Require();

            lock (Locker)
            {
                InternalDelete(obj, purge);
            }
        }

        public static void Delete(List<T> list)
        {
            Delete(list, false);
        }

        public static void Delete(List<T> list, bool purge)
        {
            // A null list returns before Require, so it never triggers a load.
            if (list == null)
                return;

            Require();

            lock (Locker)
            {
                // Reindexing is suspended during the loop so Indexes is cleared once at the end
                // instead of once per object.
                bool autoReindex = AutoReindex;
                AutoReindex = false;

                try
                {
                foreach(T obj in list)
                    InternalDelete(obj, purge);
                }
                finally
                {
                // The saved value is restored even when the loop throws.
                AutoReindex = autoReindex;

                // rebuild all indexes
                if (AutoReindex)
                    UpdateIndexes(null);
                }
            }
        }
    }

    /// <summary>
    /// Raised by Save when the update delegate reports zero rows changed.
    /// </summary>
    public class FentevoObjectException : Exception
    {
        public FentevoObjectException(string msg)
            : base(msg)
        {
        }
    }

    /// <summary>
    /// Raised by Get when an Id is in neither Dict nor DeletedDict.
    /// </summary>
    public class FentevoObjectNotFoundException : Exception
    {

        public FentevoObjectNotFoundException(string msg)
            : base(msg)
        {
        }
    }
}
