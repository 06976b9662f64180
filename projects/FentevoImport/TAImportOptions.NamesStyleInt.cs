/*
 * Plain settings bag for an import with no logic of its own; several options pair a bool switch
 * with the value it governs, such as ImportStartDate with ImportDateValue.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Import
{
    public class TAImportOptions
    {

		public TAImportOptions()
        {

        }


        public bool ClearBeforeImport { get; set; }

        public int NamesStyle { get; set; }

        public string UpdateFieldIdentifier { get; set; }

        public bool ImportStartDate { get; set; }

        /// <summary>
        /// Left unset, this stays DateTime.MinValue, because the constructor assigns nothing.
        /// </summary>
        public DateTime ImportDateValue { get; set; }

        public bool UpdateTAStartDate { get; set; }


        public bool SetAllowNegativeTransfer { get; set; }

        public bool AllowNegativeTransferValue { get; set; }


        public bool UseSetMaxTransfer { get; set; }

        public bool SetMaxTransfer { get; set; }

        /// <summary>
        /// Held as a string, and this class does no parsing or range checking of it.
        /// </summary>
        public string MaxTransferValue { get; set; }


        public bool CreateGroups { get; set; }

		public bool CreateGroupsForTAUsers { get; set; }

		public string TAUsersGroupName { get; set; }


        public bool LeaveSpecifiedInMinutes { get; set; }


	}
}
