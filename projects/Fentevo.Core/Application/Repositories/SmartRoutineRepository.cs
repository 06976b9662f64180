/*
 * Read-only lookups of smart routines: All returns every routine, and GetRoutine finds one by its
 * Id property through GetOneByPropertyIfSet.
 */
using System.Collections.Generic;
using Fentevo.FentevoLib;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.DomainMaps;
using PelmeRia;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using System.Data.Common;
using Fentevo.FentevoLib.Translations;

using Fentevo.Application.Managers;

namespace Fentevo.Application.Repositories
{
    public class SmartRoutineRepository
    {
        public static List<SmartRoutine> All()
        {
            return FentevoObjectCollection<SmartRoutine>.GetAll();
        }
        public static SmartRoutine GetRoutine(int routineId)
        {
            return FentevoObjectCollection<SmartRoutine>.GetOneByPropertyIfSet("Id", routineId);
        }
    }
}
