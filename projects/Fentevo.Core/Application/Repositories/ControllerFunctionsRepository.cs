/*
 * Supplies a fixed list of seven reader functions, built in code instead of being read from
 * storage, each with two numbers and two strings.
 */
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories
{
    public class ControllerFunctionsRepository
    {
        /// <summary>
        /// A new list is built on every call, so a caller that adds to or removes from the returned
        /// list changes no later result.
        /// </summary>
        public static List<ControllerFunction> GetAllControllerFunctions()
        {
            #region Static reader action list filling

            List<ControllerFunction> readerActions = new List<ControllerFunction>();

            readerActions.Add(new ControllerFunction(1, 1, "open", "sel_val_Open"));   // open
            // The first two constructor numbers do not match for every entry: lock has 2 then 3,
            // and unlock has 3 then 2.
            readerActions.Add(new ControllerFunction(2, 3, "lock", "sel_val_Lock"));   // lock
            readerActions.Add(new ControllerFunction(3, 2, "unlock", "sel_val_Unlock"));   // unlock
            readerActions.Add(new ControllerFunction(4, 4, "toggle", "sel_val_Toggle"));   // toggle

            readerActions.Add(new ControllerFunction(5, 7, "enable", "sel_val_EnableReader"));   // enable
            readerActions.Add(new ControllerFunction(6, 8, "disable", "sel_val_DisableReader"));   // disable
            readerActions.Add(new ControllerFunction(7, 9, "unblock", "sel_val_UnblockReader"));   // unblock
            
            #endregion Static reader action list filling

            return readerActions;
        }
    }
}
