/*
 * Defines the fixed set of translatable texts: two nested classes of plain string keys, and
 * TranslationKeyword objects whose lookup key, English fallback and optional description are
 * assigned in the static constructor. Once every object is in AllKeywords, each one is looked up
 * once per supported language through TranslationManager.Translate, and the result is stored
 * inside the object. Later TranslationKeyword.Translate calls therefore read that stored text
 * rather than the loaded file. The lookup runs only once per process, so a later
 * TranslationManager.Init with another file replaces the manager's tables but leaves the texts
 * already stored in these objects unchanged.
 */
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Fentevo.FentevoLib.Utils;
using System.Web;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.FentevoLib.Translations
{
    /// <summary>
    /// Static keyword table. The static constructor sets each keyword and English text, then fills
    /// every keyword's cache for all supported languages. Touching any member therefore triggers
    /// TranslationManager initialization, which throws if the translations file is missing.
    /// </summary>
    public static class TranslatedStrings
    {
        /// <summary>
        /// Keywords of the timetable report, by the screen they come from; each keyword is its own name.
        /// </summary>
        public static class Timetable
        {
            /// <summary>
            /// Because these are const, the compiler copies each value into the code that uses it,
            /// so a change here takes effect in other assemblies only after they are rebuilt.
            /// </summary>
            public const string LabelNightWorkEnd = "LabelNightWorkEnd";
            public const string LabelNightWorkStart = "LabelNightWorkStart";
        }

        /// <summary>
        /// Reading a const here is resolved at compile time and does not run the static constructor
        /// below, so these keys can be used without loading the translations file. They are not
        /// TranslationKeyword objects and get no stored translations.
        /// </summary>
        public static class TimetableEditor
        {
            public const string FridayName = "FridayName";
            public const string HolidayName = "HolidayName";
            public const string LetterFriday = "LetterFriday";
            public const string LetterHoliday = "LetterHoliday";
            public const string LetterMonday = "LetterMonday";
            public const string LetterPlusday = "LetterPlusday";
            public const string LetterRestday = "LetterRestday";
            public const string LetterSaturday = "LetterSaturday";
            public const string LetterSplitTime = "LetterSplitTime";
            public const string LetterSunday = "LetterSunday";
            public const string LetterThursday = "LetterThursday";
            public const string LetterTuesday = "LetterTuesday";
            public const string LetterWednesday = "LetterWednesday";
            public const string MondayName = "MondayName";
            public const string SaturdayName = "SaturdayName";
            public const string StartAt = "StartAt";
            public const string StopAt = "StopAt";
            public const string SundayName = "SundayName";
            public const string ThursdayName = "ThursdayName";
            public const string TuesdayName = "TuesdayName";
            public const string WednesdayName = "WednesdayName";
            public const string btnButton = "btnButton";
        }

        /// <summary>
        /// Static field initializers run in textual order before the static constructor body, so
        /// this list and every keyword object below already exist when the constructor fills them.
        /// The list is public and mutable. Its order is the order of the Add calls, not of the
        /// field declarations, and an object that other code adds later gets no stored translations
        /// from the loop at the end of the constructor.
        /// </summary>
        public static List<TranslationKeyword> AllKeywords = new List<TranslationKeyword>();

        /// <summary>
        /// Each object starts with null keyword, englishText and description. Since this class has
        /// an explicit static constructor, reading any of these fields first runs that constructor,
        /// so outside callers see the filled values or, if loading failed, a type initialization
        /// exception.
        /// </summary>
        public static TranslationKeyword ErrorEntryExit = new TranslationKeyword();
        public static TranslationKeyword Home = new TranslationKeyword();
        public static TranslationKeyword Back = new TranslationKeyword();
        public static TranslationKeyword Error = new TranslationKeyword();
        public static TranslationKeyword EntryExit = new TranslationKeyword();
        public static TranslationKeyword Late = new TranslationKeyword();
        public static TranslationKeyword Overtime = new TranslationKeyword();
        public static TranslationKeyword IllegalEntry = new TranslationKeyword();
        public static TranslationKeyword PrematureEntry = new TranslationKeyword();
        public static TranslationKeyword WorkTime = new TranslationKeyword();
        public static TranslationKeyword NotPresent = new TranslationKeyword();
        public static TranslationKeyword OnlyEntry = new TranslationKeyword();
        public static TranslationKeyword NoReturn = new TranslationKeyword();
        public static TranslationKeyword Weekend = new TranslationKeyword();
        public static TranslationKeyword Holiday = new TranslationKeyword();
        public static TranslationKeyword Entry = new TranslationKeyword();
        public static TranslationKeyword Exit = new TranslationKeyword();
        public static TranslationKeyword NoInterval = new TranslationKeyword();
        public static TranslationKeyword Sum = new TranslationKeyword();
        public static TranslationKeyword Saldo = new TranslationKeyword();
        public static TranslationKeyword Return = new TranslationKeyword();
        public static TranslationKeyword Time = new TranslationKeyword();
        public static TranslationKeyword Present = new TranslationKeyword();
        public static TranslationKeyword From = new TranslationKeyword();
        public static TranslationKeyword Undefined = new TranslationKeyword();
        public static TranslationKeyword Sunday = new TranslationKeyword();
        public static TranslationKeyword Monday = new TranslationKeyword();
        public static TranslationKeyword Tuesday = new TranslationKeyword();
        public static TranslationKeyword Wednesday = new TranslationKeyword();
        public static TranslationKeyword Thursday = new TranslationKeyword();
        public static TranslationKeyword Friday = new TranslationKeyword();
        public static TranslationKeyword Saturday = new TranslationKeyword();
        public static TranslationKeyword Registered = new TranslationKeyword();
        public static TranslationKeyword WrongCard = new TranslationKeyword();
        public static TranslationKeyword Leave = new TranslationKeyword();
        public static TranslationKeyword OldLeave = new TranslationKeyword();
        public static TranslationKeyword PreviousLeave = new TranslationKeyword();
        public static TranslationKeyword AutoEntry = new TranslationKeyword();
        public static TranslationKeyword AutoExit = new TranslationKeyword();
        public static TranslationKeyword Private = new TranslationKeyword();
        public static TranslationKeyword Report = new TranslationKeyword();
        public static TranslationKeyword PeriodStatReport = new TranslationKeyword();
        public static TranslationKeyword ErrorReport = new TranslationKeyword();
        public static TranslationKeyword Legend = new TranslationKeyword();
        public static TranslationKeyword Cancel = new TranslationKeyword();
        public static TranslationKeyword WrongLocation = new TranslationKeyword();
        public static TranslationKeyword TooLateToCancel = new TranslationKeyword();
        public static TranslationKeyword LunchUndefined = new TranslationKeyword();
        public static TranslationKeyword OnlyExit = new TranslationKeyword();
        public static TranslationKeyword WeekSum = new TranslationKeyword();

        /// <summary>
        /// Every keyword must be added to AllKeywords, or it never receives translations and
        /// Translate on it returns only englishText.
        /// </summary>
        static TranslatedStrings()
        {
            // The keyword must equal the name attribute of a keyword element in the translations
            // file exactly, because the manager's per-language dictionaries use the default
            // case-sensitive comparer. englishText is returned only for a language whose
            // dictionary lacks that name, so for "en" a file entry wins over it.
            Legend.keyword = "ta_legend";
            Legend.englishText = "Legend";
            AllKeywords.Add(Legend);

            ErrorReport.keyword = "ta_errorreport";
            ErrorReport.englishText = "Error report";
            AllKeywords.Add(ErrorReport);

            PeriodStatReport.keyword = "ta_periodstatreport";
            PeriodStatReport.englishText = "Period statistic report";
            AllKeywords.Add(PeriodStatReport);

            // This keyword uses a different prefix from its report neighbours above; only the
            // exact string matters for the lookup, not the prefix.
            Report.keyword = "mm_report";
            Report.englishText = "Report";
            AllKeywords.Add(Report);

            Private.keyword = "ta_private";
            Private.englishText = "Private";
            AllKeywords.Add(Private);

            AutoEntry.keyword = "ta_auto_entry";
            AutoEntry.englishText = "Auto entry";
            AllKeywords.Add(AutoEntry);

            AutoExit.keyword = "ta_auto_exit";
            AutoExit.englishText = "Auto exit";
            AllKeywords.Add(AutoExit);

            // The capital L in "jsc_Leave" is part of the key, so the file entry must use the same
            // casing.
            Leave.keyword = "jsc_Leave";
            Leave.englishText = "Leave";
            AllKeywords.Add(Leave);

            OldLeave.keyword = "jsc_Old_leave";
            OldLeave.englishText = "Old leave";
            AllKeywords.Add(OldLeave);

            PreviousLeave.keyword = "jsc_Previous_leave";
            PreviousLeave.englishText = "Previous leave";
            AllKeywords.Add(PreviousLeave);

            WrongCard.keyword = "txt_cardx";
            WrongCard.englishText = "Wrong card";
            AllKeywords.Add(WrongCard);

            Registered.keyword = "txt_registered";
            Registered.englishText = "Registered";
            AllKeywords.Add(Registered);

            // The week days are registered from Saturday back to Sunday, so anything walking
            // AllKeywords meets them in that reverse order, not week order.
            Saturday.keyword = "mm_saturday";
            Saturday.englishText = "Saturday";
            AllKeywords.Add(Saturday);

            Friday.keyword = "mm_friday";
            Friday.englishText = "Friday";
            AllKeywords.Add(Friday);

            Thursday.keyword = "mm_thursday";
            Thursday.englishText = "Thursday";
            AllKeywords.Add(Thursday);

            Wednesday.keyword = "mm_wednesday";
            Wednesday.englishText = "Wednesday";
            AllKeywords.Add(Wednesday);

            Tuesday.keyword = "mm_tuesday";
            Tuesday.englishText = "Tuesday";
            AllKeywords.Add(Tuesday);

            Monday.keyword = "mm_monday";
            Monday.englishText = "Monday";
            AllKeywords.Add(Monday);

            Sunday.keyword = "mm_sunday";
            Sunday.englishText = "Sunday";
            AllKeywords.Add(Sunday);

            // This keyword has no prefix and is all lowercase; a file entry named "Undefined"
            // would not match it.
            Undefined.keyword = "undefined";
            Undefined.englishText = "Undefined";
            AllKeywords.Add(Undefined);

            From.keyword = "mm_from";
            From.englishText = "From";
            AllKeywords.Add(From);

            Present.keyword = "ta_present";
            Present.englishText = "Present";
            AllKeywords.Add(Present);

            Time.keyword = "mm_time";
            Time.englishText = "Time";
            AllKeywords.Add(Time);

            Return.keyword = "ta_return";
            Return.englishText = "Return";
            // Descriptions are set only on some keywords; the rest keep null, which nothing in
            // this file reads.
            Return.description = "Tekst on LCD when user returns from interval";
            AllKeywords.Add(Return);

            Sum.keyword = "ta_sum";
            Sum.englishText = "Sum";
            Sum.description = "Tekst on LCD at exit intervals.";
            AllKeywords.Add(Sum);

            // The field and keyword say saldo while the fallback text is "Balance"; the fallback
            // is shown only where the file has no "ta_saldo" entry for the language.
            Saldo.keyword = "ta_saldo";
            Saldo.englishText = "Balance";
            Saldo.description = "Text on LCD for T&A";
            AllKeywords.Add(Saldo);

            Exit.keyword = "mm_exit";
            Exit.englishText = "Exit";
            Exit.description = "Used in exit intervals for messages an in userinterface";
            AllKeywords.Add(Exit);

            NoInterval.keyword = "ta_nointerval";
            NoInterval.englishText = "No interval";
            NoInterval.description = "Message when user tries to register but there is no valid interval in timetable";
            AllKeywords.Add(NoInterval);

            Entry.keyword = "mm_entry";
            Entry.englishText = "Entry";
            Entry.description = "Work entry, used in TA display texts and in user intereface";
            AllKeywords.Add(Entry);

            Holiday.keyword = "mm_holiday";
            Holiday.englishText = "Holiday";
            Holiday.description = "Statistic description.";
            AllKeywords.Add(Holiday);

            Weekend.keyword = "stat_weekend";
            Weekend.englishText = "Weekend";
            Weekend.description = "Statistic description.";
            AllKeywords.Add(Weekend);

            NoReturn.keyword = "stat_noreturn";
            NoReturn.englishText = "No return";
            NoReturn.description = "Statistic description.";
            AllKeywords.Add(NoReturn);

            OnlyEntry.keyword = "stat_onlyentry";
            OnlyEntry.englishText = "Only entry";
            OnlyEntry.description = "Statistic description.";
            AllKeywords.Add(OnlyEntry);

            NotPresent.keyword = "ta_notpresent";
            NotPresent.englishText = "Not present";
            NotPresent.description = "T&A status.";
            AllKeywords.Add(NotPresent);

            WorkTime.keyword = "stat_worktime";
            WorkTime.englishText = "Work Time";
            WorkTime.description = "Statistic description.";
            AllKeywords.Add(WorkTime);

            IllegalEntry.keyword = "ta_illegalentry";
            IllegalEntry.englishText = "Illegal entry";
            IllegalEntry.description = "TA: when user tries to enter but there is no interval.";
            AllKeywords.Add(IllegalEntry);

            PrematureEntry.keyword = "ta_premature_entry";
            PrematureEntry.englishText = "Premature entry";
            PrematureEntry.description = "TA: when user tries to enter before rest time between consecutive work days has passed.";
            AllKeywords.Add(PrematureEntry);

            Overtime.keyword = "stat_overtime";
            Overtime.englishText = "Overtime";
            // An empty description is allowed; descriptions are informational and not used in
            // lookup.
            Overtime.description = "";
            AllKeywords.Add(Overtime);

            Late.keyword = "ta_late";
            Late.englishText = "Late";
            Late.description = "Used when user returnes late from lunch, for example";
            AllKeywords.Add(Late);

            EntryExit.keyword = "mm_entry_exit";
            // Fallback texts also pass through HttpUtility.UrlDecode inside
            // TranslationManager.Translate, so a '+' or a '%' followed by two hex digits in an
            // englishText would be changed. The texts here, such as "ENTRY/EXIT", contain neither
            // and come out as written.
            EntryExit.englishText = "ENTRY/EXIT";
            EntryExit.description = "Name of required interval for TA";
            AllKeywords.Add(EntryExit);

            // Unlike most keywords this one is the field name itself, with mixed case and no
            // prefix, and it must appear in the file with exactly that casing.
            ErrorEntryExit.keyword = "ErrorEntryExit";
            ErrorEntryExit.englishText = "ERROR (entry/exit)";
            ErrorEntryExit.description = "Used in TA processing, when user had wrong interval.";
            AllKeywords.Add(ErrorEntryExit);

            Home.keyword = "mm_home";
            Home.englishText = "Home";
            Home.description = "Home button in HTML Addon Modules.";
            AllKeywords.Add(Home);

            Back.keyword = "mm_back";
            Back.englishText = "Back";
            Back.description = "Back button in HTML Addon Modules.";
            AllKeywords.Add(Back);

            Error.keyword = "mm_error";
            Error.englishText = "Error";
            Error.description = "Used in error reporting, also name of time interval";
            AllKeywords.Add(Error);

            Cancel.keyword = "mm_cancel";
            Cancel.englishText = "Cancel";
            Cancel.description = "Used in TA processing, ignores previous event.";
            AllKeywords.Add(Cancel);

            WrongLocation.keyword = "mm_wrong_location";
            WrongLocation.englishText = "Wrong location";
            WrongLocation.description = "Used in TA processing, signals it's wrong location.";
            AllKeywords.Add(WrongLocation);

            TooLateToCancel.keyword = "mm_too_late_to_cancel";
            TooLateToCancel.englishText = "Too late to cancel";
            TooLateToCancel.description = "Used in TA processing, signals it's too late to cancel.";
            AllKeywords.Add(TooLateToCancel);

            // The keyword is long and differs from the field name; the file must carry
            // "lunch_undefined_lunch_interval" exactly for a translated text to be stored.
            LunchUndefined.keyword = "lunch_undefined_lunch_interval";
            LunchUndefined.englishText = "Undefined lunch interval";
            LunchUndefined.description = "If a lunch doesnt have a valid interval it is send to this value";
            AllKeywords.Add(LunchUndefined);

            OnlyExit.keyword = "stat_onlyexit";
            OnlyExit.englishText = "Only exit";
            OnlyExit.description = "If interval strict mode is enabled an event without prior entry will be labled as only exit";
            AllKeywords.Add(OnlyExit);

            // The fallback "Week" differs from the field name WeekSum; lookup goes only by
            // "blk_week".
            WeekSum.keyword = "blk_week";
            WeekSum.englishText = "Week";
            WeekSum.description = "Text on LCD";
            // Adding an object twice would only repeat its lookups, since AddTranslation
            // overwrites by language key. Two different objects given the same keyword string
            // would each store the same texts.
            AllKeywords.Add(WeekSum);

            // Runs after all keywords are registered so each one gets an entry per supported
            // language. TranslationManager.Translate already returns englishText when the file has
            // no entry.
            foreach(TranslationKeyword key in AllKeywords)
            {
                // supportedLanguages holds 19 entries, "en" among them, so English texts are
                // stored too; with the 50 keywords registered above, this loop makes 950 lookups.
                // A language code outside the list gets no stored text, and
                // TranslationKeyword.Translate then returns englishText.
                foreach(KeyValuePair<string, string> lang in TranslationManager.supportedLanguages)
                {
                    // For Saldo and "de", the call returns the URL-decoded text stored under
                    // "ta_saldo" in the "de" table if the file had one, otherwise "Balance". If
                    // the lookup itself throws, TranslationManager.Translate swallows the
                    // exception and returns an empty string. That empty string is stored here and
                    // later replaced by englishText in TranslationKeyword.Translate.
                    key.AddTranslation(lang.Key, TranslationManager.Translate(key.keyword, key.englishText, lang.Key));
                }
            }
        }
    }
}
