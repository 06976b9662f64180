/*
 * Read-only queries for the controls that belong to smart routines, going straight to
 * FentevoObjectCollection. AllByRoutineId returns the controls whose RoutineId matches, using
 * GetByPropertyIfSet like the other repositories' filtered lookups.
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
    public class SmartRoutineControlRepository
    {
        public static List<SmartRoutineControl> All()
        {
            return FentevoObjectCollection<SmartRoutineControl>.GetAll();
        }
        public static List<SmartRoutineControl> AllByRoutineId(int routineId)
        {
            return FentevoObjectCollection<SmartRoutineControl>.GetByPropertyIfSet("RoutineId", routineId);
        }
    }
}
