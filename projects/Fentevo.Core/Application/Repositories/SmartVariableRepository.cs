/*
 * Reads and saves smart variables and renumbers the active ones. ReIndexVariableInternalId gives
 * the variables returned for IsActive = true consecutive InternalId values and saves each one in
 * turn.
 */
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Logger;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.DomainMaps;
using PelmeRia;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;


namespace Fentevo.Application.Repositories
{
    public class SmartVariableRepository
    {
        public static List<SmartVariable> GetAll()
        {
            return FentevoObjectCollection<SmartVariable>.GetAll();
        }

        public static List<SmartVariable> GetAllActiveVariables()
        {
            return FentevoObjectCollection<SmartVariable>.GetAllByProperty("IsActive", true);            
        }

        public static int AddVariable(SmartVariable smartVariable)
        {
            return FentevoObjectCollection<SmartVariable>.Save(smartVariable);
        }

        /// <summary>
        /// Numbering starts at 1 and follows the order GetAllByProperty returns. With three active
        /// variables they get 1, 2 and 3, while inactive variables keep their old InternalId.
        /// </summary>
        public static void ReIndexVariableInternalId()
        {
            List<SmartVariable> variables = GetAllActiveVariables();
            int i = 1;
            foreach (SmartVariable smartVariable in variables)
            {
                smartVariable.InternalId = i;
                i++;
                FentevoObjectCollection<SmartVariable>.Save(smartVariable);
            }
        }
    }
}
