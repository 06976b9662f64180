/*
 * Keeps a per-type in-memory cache of database entities, filled by ActiveRecord queries on the
 * first call that runs Require. Rows with Deleted false go into Dict and soft-deleted rows into
 * DeletedDict; Get and GetIfSet check both, while GetAll, Count and the property queries see only
 * Dict. Property indexes map an int property value to the entities holding it, are built on demand
 * by reflection, and are all dropped whenever Save or Delete runs with AutoReindex on. Save and
 * Delete call the database before updating the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using NHibernate.Criterion;
using Castle.ActiveRecord;

namespace Fentevo.Domain
{
    public class FentevoObjectCollection<T> where T : FentevoObject
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every T gets its own cache keyed by
        /// Id.
        /// </summary>
        public static Dictionary<int, T> Dict = new Dictionary<int, T>();
        public static Dictionary<int, T> DeletedDict = new Dictionary<int, T>();

        /// <summary>
        /// Keyed by property name, then by that property's int value; CreateIndex builds an entry
        /// lazily and UpdateIndexes clears them all.
        /// </summary>
        public static Dictionary<string, Dictionary<int, List<T>>> Indexes = new Dictionary<string, Dictionary<int, List<T>>>(); 

        public static bool Loaded = false;

        static private Object Locker = new Object();
        /// <summary>
        /// Add locks only this object, so it does not wait on threads holding Locker.
        /// </summary>
        static private Object AddingLocker = new Object();
                                       
        static string TypeName = typeof(T).Name;

        private static bool Debug = false;

        private static void Log(string msg)
        {
            if (Debug) System.Console.WriteLine("JOC <" + TypeName + "> : " + msg);
        }

        public static void Add(T obj)
        {
            lock (AddingLocker)
            {	
				// Overwriting keeps the newest instance for an Id, where Dict.Add alone would
				// throw on a duplicate key.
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

        public static T Get(int id)
        {
            lock (Locker)
            {
            Require();

			// Id 0 returns null instead of throwing, but only after Require has loaded the cache.
			if (id == 0) return null;
			
			// Active records are looked up first, then deleted ones; an id in neither throws
			// FentevoObjectException.
			if (!Dict.ContainsKey(id))
			{
				if (!DeletedDict.ContainsKey(id))
				{
					throw new FentevoObjectException(typeof(T).Name + " with ID " + id + " not found in FentevoObjectCollection<" + typeof(T).Name + ">");					
				}
				else
				{
					return DeletedDict[id];					
				}
			}
            
			return Dict[id];
            }
        }

        public static List<T> GetAll()
        {
            Require();

            lock (Locker)
            {
                return new List<T>(Dict.Values);
            }
        }

		/// <summary>
		/// Gets the instance of type T with given ID without throwing FentevoObjectException
		/// </summary>
		/// <returns>
		/// The instance of type T.
		/// </returns>
		/// <param name='id'>
		/// The ID of instance to be found
		/// </param>
		public static T GetIfSet(int id)
		{
			// Apart from the load inside Require, these reads take no lock, and id 0 or an id in
			// neither dictionary yields null.
			Require();
			
			if (Dict.ContainsKey(id)) return Dict[id];
			else if (DeletedDict.ContainsKey(id)) return DeletedDict[id];
            return null;
		}

		public static int Count()
		{
			// Counts only non-deleted entries and skips Require, so before the first load it
			// reflects only objects passed to Add.
			return Dict.Count;	
		}
	
		private static Dictionary<int, List<T>> GetIndex(string name)
		{
			if (!Indexes.ContainsKey(name)) CreateIndex(name);
			return Indexes[name];
		}
		
		//if called internal from get, Dict is already locked, no need to lock it more
		private static Dictionary<int, List<T>> CreateIndex(string name)
		{
			Dictionary<int, List<T>> index = new Dictionary<int, List<T>>();

            Type type = typeof(T);
            PropertyInfo member = type.GetProperty(name);
            if (member != null)
			{
				Log("creating index for " + name);
				{
	         	   	foreach (KeyValuePair<int, T> pair in Dict)
					{
						// The property value must unbox to int, otherwise the cast throws
						// InvalidCastException.
						int key = (int)member.GetValue(pair.Value, null);
						if (!index.ContainsKey(key)) index[key] = new List<T>();
						index[key].Add(pair.Value);
					}
				}
				Indexes[name] = index;
				Log("index created");
			} else 
			{
				throw new Exception("Can't get property info for: " + name
					+  ". Probably wrong property name of class" + type.Name);
			}	
			return index;
		}
		
		private static void UpdateIndexes(T obj)
		{
			Log("updating indexes...");
			{
				// Every index is discarded rather than patched; the next property lookup rebuilds
				// from the current Dict.
				Indexes.Clear();
			}
		}

		public static List<T> GetByProperty(string name, int value)
		{
			lock (Locker)
			{
				Require();
				Dictionary<int, List<T>> index = GetIndex(name);
				// Throws KeyNotFoundException when no entity has this value, unlike
				// GetByPropertyIfSet, and returns the index's own list.
				return index[value];
			}
		}
		
		public static List<T> GetAllByProperty(string name, int value)
		{
			lock (Locker)
			{
				Require();
				Type type = typeof(T);
            	PropertyInfo member = type.GetProperty(name);
            	if (member != null)	
				{
					// Scans Dict on every call instead of using an index, so it sees current
					// property values even between reindexes.
					return Dict.Values.Where(x => (int)member.GetValue(x, null) == value).ToList();
				}
				else
				{
					throw new Exception("Can't get property info for: " + name
						+  ". Probably wrong property name of class" + type.Name);
				} 
			}
		}
		
		public static List<T> GetByPropertyIfSet(string name, int value)
		{
			lock (Locker)
			{
				Require();
				Dictionary<int, List<T>> index = GetIndex(name);
				if (index.ContainsKey(value)) return index[value];
				else return new List<T>();
			}
		}
		
		public static T GetOneByProperty(string name, int value)
		{
			// Returns the first entity for the value, in Dict enumeration order at the time the
			// index was built.
			return GetByProperty(name, value)[0];
		}

		public static T GetOneByPropertyIfSet(string name, int value)
		{
			List<T> list = GetByPropertyIfSet(name, value);
			if (list.Count > 0) return list[0];
			else return null;
		}

        public static void ClearAll()
        {
            lock (Locker)
            {
				Dict.Clear();
				DeletedDict.Clear();
				Indexes.Clear();
				Loaded = false;
            }
        }


        private static void Load()
        {
            lock (Locker)
            {
				Log("loading...");
                // Clearing first means a reload drops any cached instances and indexes.
                ClearAll();
                DetachedCriteria criteria = DetachedCriteria.For<T>().Add(Restrictions.Eq("Deleted", false));    
                var results = ActiveRecordMediator<T>.FindAll(criteria);
								
                foreach (T obj in results)
                {
					// Filtering applies only to non-deleted rows; deleted rows go into DeletedDict
					// unfiltered.
					if (obj.EnableOnLoadFiltering)
					   {
					       if (obj.OnLoadFilter()) Add(obj);
					   }
                       else Add(obj);
                }

                results = ActiveRecordMediator<T>.FindAllByProperty("Deleted", true);

               foreach (T obj in results)
               {
                   DeletedDict[obj.Id] = obj;
               }

                // Set last, so if a query throws, Loaded stays false and the next Require tries
                // again.
                Loaded = true;
            }
        }

        public static void Unload()
        {
            lock (Locker)
            {
                ClearAll();
                Loaded = false;
            }
        }

        public static void Require()
        {
            lock (Locker)
            {
                if (!Loaded) Load();
            }
        }

        public static bool AutoReindex = true;
        
        public static int Save(T obj)
        {
			Log("saving " + obj.Id);
            Require();
            lock (Locker)
            {
				//if new item
                if (obj.Id == 0)
                    ActiveRecordMediator<T>.Create(obj);
                else
                    ActiveRecordMediator<T>.Save(obj);

                Add(obj);
                if (AutoReindex) UpdateIndexes(obj);
                return obj.Id;
            }
        }

        public static void Delete(T obj)
        {
			Delete(obj, false);
        }
        
        public static void Delete(T obj, bool purge)
        {
        	Require();
            lock (Locker)
            {
                // Without purge the row is saved with Deleted true and moved to DeletedDict; with
                // purge the row is deleted and removed from both dictionaries.
                obj.Deleted = true;
				if (!purge)
				{
           			ActiveRecordMediator<T>.Save(obj);
	                DeletedDict[obj.Id] = obj;
				}
				else
				{
					ActiveRecordMediator<T>.Delete(obj);
					DeletedDict.Remove(obj.Id);
				}
                if (Dict.ContainsKey(obj.Id)) Dict.Remove(obj.Id);
                if (AutoReindex) UpdateIndexes(obj);
            }		
        }
        
        public static void Delete(List<T> list)
        {
			Delete(list, false);
		}
        
        public static void Delete(List<T> list, bool purge)
        {
            Require();
            lock (Locker)
            {
				// Checked after Require, so a null list still triggers loading, then does nothing.
				if (list == null) return;

				foreach (T obj in list)
				{
	                obj.Deleted = true;
					if (!purge)
                {
                        ActiveRecordMediator<T>.Save(obj);
                        if (Dict.ContainsKey(obj.Id)) Dict.Remove(obj.Id);
                        DeletedDict[obj.Id] = obj;
				}
				else
				{
						ActiveRecordMediator<T>.Delete(obj);
                        if (Dict.ContainsKey(obj.Id)) Dict.Remove(obj.Id);
                        DeletedDict.Remove(obj.Id);
				}
				}
                
                // Reindexing runs once after the whole batch rather than per object.
                if (AutoReindex) UpdateIndexes(null);
            }
        }
    }
}
