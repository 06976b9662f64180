using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Užívateľské skupiny
/// </summary>
namespace PelmeRia.Controllers
{
    /// <summary>
    /// Štruktúra nastavení funkcií na výstupoch pre rozsah pristupových bodov (čítačiek)
    /// </summary>
    internal class Structure
    {
        /// <summary>
        /// Číslo pristupového bodu (čítačky), od ktorého sú definované prúdy. Ak je nastavená na 0, znamená to, že prúdy sa neviažu na konkrétne PZ - platia pre všetky.
        /// </summary>
        public int ReaderFrom = 0;
        /// <summary>
        /// Číslo pristupového bodu (čítačky), do ktorého sú definované prúdy. Ak je nastavená na 0, znamená to, že prúdy sa neviažu na konkrétne PZ - platia pre všetky.
        /// </summary>
        public int ReaderTo = 0;
        /// <summary>
        /// Funkcia prúdu, id prúdu
        /// </summary>
        public int Function = 0;
        /// <summary>
        /// Alternatívna funkcia prúdu, id prúdu
        /// </summary>
        public int AlternativeFunction = 0;

        /// <summary>
        /// Identifikátor skupiny
        /// </summary>
        public int Group = 0;
        /// <summary>
        /// Id prúdov, ktoré sú v štruktúre definované
        /// </summary>
        public List<Tuple<int, int, int, int, int>> IntervalIds = new List<Tuple<int, int, int, int, int>>();

        /// <summary>
        /// Overenie rovnosti štruktúr
        /// 
        /// Štruktúry sú rovnaké, ak majú rovnaký rozsah PZ, rovnaké funkcie a rovnakú množinu prúdov.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object? obj)
        {
            Structure st = (Structure)obj;
            bool m3 = false;
            if (this.IntervalIds.Count == st.IntervalIds.Count)
            {
                foreach (var item in this.IntervalIds)
                {
                    // Tuple.Contains compares item by item, so order does not matter here. With no
                    // duplicates, equal counts plus containment means both lists hold the same
                    // tuples.
                    if (!st.IntervalIds.Contains(item)) return false;
                }
                m3 = true;
            }
            return ((this.ReaderFrom == st.ReaderFrom) && (this.ReaderTo == st.ReaderTo) && (this.Function == st.Function) && (this.AlternativeFunction == st.AlternativeFunction) && m3);
        }

        /// <summary>
        /// Vrátenie v textovom vyjadrení
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string tmp = "[";
            foreach (var intvl in this.IntervalIds)
                tmp += intvl.Item1.ToString() + "[" + intvl.Item2.ToString() + "|" + intvl.Item3.ToString() + "|" + intvl.Item4.ToString() + "|" + intvl.Item5.ToString() + "], ";
            // Example output: "Group: 2, ReaderFrom: 1, ReaderTo: 16, Function: 3,
            // AlternativeFunction: 0, Intervals: [5[3|0|1|0], ]".
            return "Group: " + this.Group.ToString() + ", ReaderFrom: " + this.ReaderFrom.ToString() + ", ReaderTo: " + this.ReaderTo.ToString() + ", Function: " + this.Function.ToString() + ", AlternativeFunction: " + this.AlternativeFunction.ToString() + ", Intervals: " + tmp + "]";
        }
    }

    /// <summary>
    /// Skupina štruktúr
    /// </summary>
    internal class StructureGroup
    {
        /// <summary>
        /// Identifikátor skupiny
        /// </summary>
        public int Id;
        /// <summary>
        /// Skupiny štruktúr, ktoré sú v tejto skupine
        /// </summary>
        public List<Structure> Structures;

        /// <summary>
        /// Porovnanie skupín štruktúr
        /// 
        /// Skupiny sú ekvivalentné ak sú používané rovnaké štruktúry
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object? obj)
        {
            StructureGroup gr = (StructureGroup)obj;
            // overenie počtu
            if (this.Structures.Count != gr.Structures.Count) return false;
            foreach (var st1 in this.Structures)
            {
                // overenie ekvivalentných štruktúr v jednej a druhej skupine
                bool found = false;
                foreach (var st2 in gr.Structures)
                {
                    // This is a pairwise search, quadratic in the number of structures. Equality
                    // is by content, not by reference.
                    if (st1.Equals(st2))
                    {
                        found = true;
                        break;
                    }
                }
                // ak nenájde
                if (!found) return false;
            }
            return true;
        }

        /// <summary>
        /// Nastavenie identifikátora užívateľskej skupiny
        /// </summary>
        /// <param name="gid">identifikátor užívateľskej skupiny, ktorá je nastavená vo všetkých prislúchajúcich štruktúrach</param>
        public void SetGroupId(int gid)
        {
            this.Id = gid;
            // Every structure in the group carries the same id, so a flat list from
            // GetAllStructures can still be split back into groups.
            foreach (var st in Structures) st.Group = gid;
        }
    }

    /// <summary>
    /// Optimalizácia užívateľských štruktúr (nastavenia vstupov, resp. funkcií na výstupoch)
    /// </summary>
    internal class StructureOptimizer
    {
        private OptFunctions Functions = new OptFunctions();
        /// <summary>
        /// Skupiny štruktúr, id je id skupiny implicitne vzostupné
        /// </summary>
        public List<StructureGroup> Groups = new List<StructureGroup>();
        /// <summary>
        /// Pridanie nasatvenia funkcie na daný prúd
        /// </summary>
        /// <param name="readerId">čítačka</param>
        /// <param name="intervalId">prúd</param>
        /// <param name="function">funkcia</param>
        /// <param name="alternativeFunction">alternatívna funkcia</param>
        /// <param name="intervalFunction">funkcia prúdu</param>
        /// <param name="outputsOverride">prienik s signalizáciami na výstupoch presviedčania identity</param>
        public void Add(int readerId, int intervalId, int function, int alternativeFunction, int intervalFunction, int outputsOverride)
        {
            // Settings are keyed by the function pair first and then by reader. One structure
            // comes out for each distinct pair and reader combination.
            Tuple<int, int> fns = Tuple.Create(function, alternativeFunction);
            OptReaders? frs;
            if (Functions.ContainsKey(fns))
            {
                frs = Functions[fns];
            }
            else
            {
                frs = new OptReaders();
                Functions.Add(fns, frs);
            }
            OptIntervals? its;
            if (frs.ContainsKey(readerId))
            {
                its = frs[readerId];
            }
            else
            {
                its = new OptIntervals();
                frs.Add(readerId, its);
            }
            // The function pair is stored again inside the tuple, so tuples under different keys
            // never compare equal.
            var pfnt = Tuple.Create<int, int, int, int, int>(intervalId, function, alternativeFunction, intervalFunction, outputsOverride);
            // Duplicate tuples are skipped, so each interval list acts as a set. Structure.Equals
            // relies on this when it compares counts and then checks containment.
            if (!its.Contains(pfnt))
            {
                its.Add(pfnt);
            }
        }
        /// <summary>
        /// Optimalizácia poradia prúdov a PZ
        /// 
        /// Pred optimalizáciou je vhodnejšie, aby boli prúdy priebežne očíslované. Pri optimalizácii sa prúdy porovnávajú
        /// na základe ich poradia v zadefinovanej funkcii.
        /// </summary>
        public void Optimize()
        {
            // najprv zotriedime PZ (ReaderId)
            // ---------- Vstupy ----------
            Functions.OrderBy((pair) => pair.Value);
            foreach (var fn in Functions)
            {
                // najprv zotriedim podľa pristupových bodov
                fn.Value.OrderBy((pair) => pair.Value);
                foreach (var ir in fn.Value)
                    // potom zoradím intervaly rovnakého poradia v rámci jedného pristupového bodu
                    ir.Value.Sort();
            }
        }
        /// <summary>
        /// Pridelenie užívateľskej skupiny
        /// </summary>
        /// <returns>identifikátor užívateľskej skupiny</returns>
        public int GetUserGroupId()
        {
            // vytvorenie štruktúry
            List<Structure> sts1 = new List<Structure>();
            Optimize();

            foreach (var fn in Functions)
            {
                fn.Value.OrderBy((pair) => pair.Value);
                // preiteruj pristupové body
                foreach (var readr in fn.Value)
                {
                    Structure st = new Structure();
                    st.ReaderFrom = readr.Key;
                    st.ReaderTo = st.ReaderFrom;
                    // ak sa jedná o ReaderId=0, tak nastavenie pre všetky PZ
                    if (st.ReaderFrom == 0)
                    {
                        // Reader 0 means every reader, expanded here to readers 1 to 16. A setting
                        // on reader 0 therefore compares equal to the same setting stored for the
                        // range 1 to 16.
                        st.ReaderFrom = 1;
                        st.ReaderTo = 16;
                    }
                    st.Function = fn.Key.Item1;
                    st.AlternativeFunction = fn.Key.Item2;
                    // The list is assigned by reference, not copied, so the structure shares it
                    // with the optimizer. NewUser replaces the whole dictionary instead of
                    // clearing it, which keeps stored groups from changing when the next user is
                    // added.
                    st.IntervalIds = readr.Value;
                    sts1.Add(st);
                }
            }

            StructureGroup sts = new StructureGroup();
            sts.Structures = sts1;
            bool found = false;
            int groupId = 0;
            foreach (var group in this.Groups)
            {
                // The first matching group wins. Groups are searched in id order.
                if (group.Equals(sts))
                {
                    found = true;
                    groupId = group.Id;
                    break;
                }
            }
            if (!found)
            {
                // Groups are never removed, so ids run 1, 2, 3 in order of creation and 0 is never
                // assigned. A user whose settings match an existing group gets that group's id.
                groupId = this.Groups.Count + 1;
                // The group id is written only into the structures of a new group. When a match is
                // found, the new set is dropped and its structures keep Group 0.
                sts.SetGroupId(groupId);
                this.Groups.Add(sts);
            }
            return groupId;
        }
        /// <summary>
        /// Vrátenie všetkých štruktúr v ich liste
        /// </summary>
        /// <returns></returns>
        public List<Structure> GetAllStructures()
        {
            List<Structure> sts = new List<Structure>();
            foreach (var grp in this.Groups)
            {
                // Structures are returned in group id order, with each group's structures
                // following in their build order.
                sts.AddRange(grp.Structures);
            }
            return sts;
        }
        /// <summary>
        /// Nový užívateľ
        /// </summary>
        public void NewUser()
        {
            // Call this before each user. Otherwise the next user's settings are added to the
            // previous ones, and both yield one combined group.
            Functions = new OptFunctions();
        }
    }

    /// <summary>
    /// Intervaly (Id intervalu, prúdu) s rovnakým poradím - jednej funkcie,
    /// </summary>
    internal class OptIntervals : List<Tuple<int, int, int, int, int>>
    {
    }

    /// <summary>
    /// Dictionary pristupových zariadení a k nim príslušné funkcie
    /// </summary>
    internal class OptReaders : Dictionary<int, OptIntervals>
    {
    }

    /// <summary>
    /// Dictionary funkcií a k nim príslušné dictionary intervalov (prúdy)
    /// </summary>
    internal class OptFunctions : Dictionary<Tuple<int, int>, OptReaders>
    {
    }
}
