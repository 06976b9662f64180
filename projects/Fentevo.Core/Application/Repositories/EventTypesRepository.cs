/*
 * Stores event types in the FentevoObjectCollection store and checks each one before it is saved.
 * Add builds a new record and Update loads an existing one, and both pass it to updateSave. On
 * first use, updateSave fills the static code lookup through GetAll. It then checks the code,
 * duplicates, the macro and the function group in that order, and returns either the Save result
 * or one of the negative constants. updateSave calls EventNumbers.Refresh whether or not the save
 * happened, and Remove calls it after a delete.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class EventTypesRepository
    {                  
        /// <summary>
        /// Negative status codes that Add and Update return in place of the Save result when a
        /// check fails.
        /// </summary>
        public const int EventTypeCodeSmallerThenZero = -1;
        public const int EventTypeCodeAlreadyUsed = -2;
        /// <summary>
        /// Returned only by Update, and only when the requested code differs from the stored one.
        /// </summary>
        public const int EventTypeChangeCode = -3;
        public const int EventTypeWrongMacroId = -4;
        public const int EventTypeWrongFuncGroupId = -5;

        /// <summary>
        /// Set by GetAll: true once Dict has been rebuilt from the loaded list, and false if that
        /// loop threw.
        /// </summary>
        private static bool DataConsistent = false;

        /// <summary>
        /// Holds the list from the most recent GetAll call.
        /// </summary>
        private static List<Domain.EventType> internalListOfevents = new List<Domain.EventType>();
        /// <summary>
        /// Code-to-event lookup used by updateSave for duplicate checks. It is filled by GetAll,
        /// which updateSave runs first if needed, and each save adds its record. If two records
        /// share a code, the later one replaces the earlier entry.
        /// </summary>
        static Dictionary<int, Domain.EventType> Dict;

        // Methods

        public static List<Domain.EventType> GetAll()
        {          
            // Reloads from the store on every call, and Dict is rebuilt below so the lookup
            // matches this list.
            internalListOfevents = DomainMapper.FentevoObjectCollection<Domain.EventType>.GetAll();

            // A fresh dictionary is made on each call, so codes that updateSave added earlier stay
            // in Dict only if the store returns them again.
            Dict = new Dictionary<int, Domain.EventType>();
                
                try
                {
                    foreach (Domain.EventType et in internalListOfevents)
                        Dict[et.Code] = et;

                    DataConsistent = true;
                }
                catch
                {
                    DataConsistent = false;
                }

            return internalListOfevents;         
        }

        public static Domain.EventType Get(int id)
        {          
            return FentevoObjectCollection<Domain.EventType>.GetIfSet(id);
        }

        public static Domain.EventType GetByCode(int code)
        {
            // "Code" is looked up by property name, so it must match the property on
            // Domain.EventType.
            return FentevoObjectCollection<Domain.EventType>.GetOneByPropertyIfSet("Code", code);
        }

        /// <summary>
        /// The name of the event type with this code, as HardwareEvent.EventName shows it when
        /// translate is set (keyword translation plus Append); null for an unknown code.
        /// </summary>
        public static string GetEventNameFromCode(int code, bool translate)
        {
            Domain.EventType et = GetByCode(code);
            if (et == null) return null;
            // Without translation, or when there is no keyword, the plain Name is returned and
            // Append is not added.
            if (!translate || string.IsNullOrEmpty(et.TranslationKeyword)) return et.Name;
            return Fentevo.FentevoLib.Translations.TranslationManager.Translate(et.TranslationKeyword, et.Name) + et.Append;
        }

        public static int Add(string name, int code, bool showOnMap, bool showNotification, int macroId, int funcGroupId, int recLevel, int sound)
        {          
            Domain.EventType et = new Domain.EventType(name, code, showOnMap, showNotification, "", "");
            et.MacroId = macroId;
            et.FuncGroupId = funcGroupId;
            et.RecordLevel = recLevel;
            et.Sound = sound;

            et.Id = 0;
            // Passing update false makes updateSave reject a code that is already in Dict.
            return updateSave(et, false);
        }

        public static int Update(int id, string name, int code, bool showOnMap, bool showNotification, int macroId, int funcGroupId, int recLevel, int sound, string emailRecipients,bool isTaEvent, bool showInMonitor)
        {         
            Domain.EventType et = DomainMaps.EventTypeMap.Select(id);

            et.Name = name;
            et.ShowOnMap = showOnMap;
            et.ShowNotification = showNotification;
            et.MacroId = macroId;
            et.FuncGroupId = funcGroupId;
            et.RecordLevel = recLevel;
            et.Sound = sound;
            et.EmailRecipients = emailRecipients;
            et.IsTaEvent = isTaEvent;
            et.ShowInMonitor = showInMonitor;

            // The fields above have already been set on et when this returns, but nothing is
            // saved.
            if (et.Code != code)
                return EventTypeChangeCode;

            et.Code = code;
            // Passing update true skips the duplicate check, so the record's own code in Dict does
            // not reject it.
            return updateSave(et, true);
        }

        public static void Remove(int id)
        {         
            Domain.EventType et =  DomainMapper.FentevoObjectCollection<Domain.EventType>.GetIfSet(id);


            if (et != null)
            {
                DomainMapper.FentevoObjectCollection<Domain.EventType>.Delete(et);
                // Dict still holds the removed code, so until GetAll runs again, a later Add with
                // that code returns EventTypeCodeAlreadyUsed.
                Domain.EventNumbers.Refresh();
            }
        }

        /// <summary>
        /// Only the first failing check counts: for example, code 0 returns -1 even when MacroId is
        /// also invalid. An id of 0 for the macro or function group skips its lookup.
        /// </summary>
        static int updateSave(Domain.EventType et, bool update)
        {         
            int ret = EventTypeWrongMacroId;

            // Loads the lookup lazily when neither GetAll nor an earlier save has created it.
            if (Dict == null)
                GetAll();

            if(et.Code <= 0)
            {
                ret = EventTypeCodeSmallerThenZero;
            }
            else if (Dict.ContainsKey(et.Code) && !update)
            {
                ret = EventTypeCodeAlreadyUsed;
            }
            else if ((et.MacroId != 0) && (FentevoObjectCollection<Domain.Macro>.GetIfSet(et.MacroId) == null))
            {
                ret = EventTypeWrongMacroId;
            }
            else if ((et.FuncGroupId != 0) && (FentevoObjectCollection<Domain.FuncGroup>.GetIfSet(et.FuncGroupId) == null))
            {
                ret = EventTypeWrongFuncGroupId;
            }
            else
            {
                ret = FentevoObjectCollection<Domain.EventType>.Save(et);
                // Records the code so a later Add with the same code returns -2.
                Dict[et.Code] = et;
            }

            // Runs on success and on every failed check alike.
            Domain.EventNumbers.Refresh();

            return ret;
        }        
    }
}
