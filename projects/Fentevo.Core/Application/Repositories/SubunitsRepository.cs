/*
 * Looks up, creates, updates and deletes subunits through FentevoObjectCollection, with name and
 * code lookups scanning the whole collection and deletion also detaching users from the removed
 * subunit.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    public class SubunitsRepository
    {
        public static List<Subunit> GetAll()
        {
            return FentevoObjectCollection<Subunit>.GetAll();
        }

        public static Subunit Get(int SubunitId)
        {
            return FentevoObjectCollection<Subunit>.GetIfSet(SubunitId);
        }

        /// <summary>
        /// Returns the first subunit whose name matches exactly, or null when none does;
        /// GetSubunitByCode works the same way on Code.
        /// </summary>
        public static Subunit GetSubunitByName(string SubunitName)
        {
            Subunit Subunit = null;

            foreach (Subunit d in FentevoObjectCollection<Subunit>.GetAll())
            {
                if (d.Name == SubunitName)
                {
                    Subunit = d;
                    break;
                }
            }

            return Subunit;
        }

        public static Subunit GetSubunitByCode(string code)
        {
            Subunit Subunit = null;
            foreach (var d in FentevoObjectCollection<Subunit>.GetAll())
            {
                if (d.Code == code)
                {
                    Subunit = d;
                    break;
                }
            }

            return Subunit;
        }

        /// <summary>
        /// Returns the Id read from the object after Save, rather than Save's return value as
        /// UpdateSave does.
        /// </summary>
        public static int Add(string name, string code, int departmentId)
        {
            var Subunit = new Subunit();
            Subunit.Name = name;
            Subunit.Code = code;
            Subunit.DepartmentId = departmentId;
            FentevoObjectCollection<Subunit>.Save(Subunit);
            return Subunit.Id;
        }

        /// <summary>
        /// Removes the subunit first, then sets SubunitId to 0 on every user whose FK_SUBUNIT
        /// property held this id and saves each user separately, so no user keeps pointing at the
        /// deleted record.
        /// </summary>
        public static void Delete(int SubunitId)
        {
            var Subunit = FentevoObjectCollection<Subunit>.Get(SubunitId);
            FentevoObjectCollection<Subunit>.Delete(Subunit);

            var users = FentevoObjectCollection<User>.GetByPropertyIfSet(User.FK_SUBUNIT, SubunitId);

            foreach (User user in users)
            {
                user.SubunitId = 0;
                FentevoObjectCollection<User>.Save(user);
            }
        }

        /// <summary>
        /// Loads the stored subunit with Get and overwrites only its name, code and department
        /// before saving.
        /// </summary>
        public static void Update(int SubunitId, string NewName, string newCode, int departmentId)
        {
            var Subunit = FentevoObjectCollection<Subunit>.Get(SubunitId);
            Subunit.Name = NewName;
            Subunit.Code = newCode;
            Subunit.DepartmentId = departmentId;

            FentevoObjectCollection<Subunit>.Save(Subunit);
        }

        public static int UpdateSave(Subunit subunit)
        {
            return FentevoObjectCollection<Subunit>.Save(subunit);
        }
    }
}
