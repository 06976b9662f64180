namespace Fentevo.Import {
    /// <summary>
    /// Holds options selected for the T&A import.
    /// </summary>
    public class TAImportOptions {
        /// <summary>
        /// Initializes a new instance of the <see cref="TAImportOptions"/> class.
        /// </summary>
        public TAImportOptions() {
            // The list starts empty rather than null, so a caller can call Add on SelectedColumns
            // straight after construction without a null check. Every other property keeps its
            // default: the bools start false, NamesStyle starts as First_Last because it is the
            // first enum member, ImportDateValue starts as DateTime.MinValue, and
            // UpdateFieldIdentifier, MaxTransferValue and TAUsersGroupName start null. The setter
            // is public, so a caller can still replace this list with another list or with null.
            // Code that reads SelectedColumns cannot rely on it being non-null unless it is known
            // never to be reassigned.
            SelectedColumns = new System.Collections.Generic.List<ImportFunctions.ImportColumns>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clear existing data before import.
        /// </summary>
        public bool ClearBeforeImport { get; set; }

        /// <summary>
        /// Gets or sets the order style for names.
        /// </summary>
        public NameOrderStyles NamesStyle { get; set; }

        /// <summary>
        /// Gets or sets the field identifier to use for matching records during import.
        /// </summary>
        public string UpdateFieldIdentifier { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to import the T&A start date.
        /// </summary>
        public bool ImportStartDate { get; set; }

        /// <summary>
        /// Gets or sets the date value used for the date import.
        /// </summary>
        public System.DateTime ImportDateValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to update the T&A start date.
        /// </summary>
        public bool UpdateTAStartDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow setting the negative transfer flag.
        /// </summary>
        public bool SetAllowNegativeTransfer { get; set; }

        /// <summary>
        /// Gets or sets the value for allowing negative transfer.
        /// </summary>
        public bool AllowNegativeTransferValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use max transfer setting.
        /// </summary>
        public bool UseSetMaxTransfer { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to set the max transfer value.
        /// </summary>
        public bool SetMaxTransfer { get; set; }

        /// <summary>
        /// Gets or sets the value for max transfer.
        /// </summary>
        public string MaxTransferValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create groups during import.
        /// </summary>
        public bool CreateGroups { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create groups for T&A users.
        /// </summary>
        public bool CreateGroupsForTAUsers { get; set; }

        /// <summary>
        /// Gets or sets the name of the group to assign to T&A users.
        /// </summary>
        public string TAUsersGroupName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether leaves are specified in minutes.
        /// </summary>
        public bool LeaveSpecifiedInMinutes { get; set; }

        /// <summary>
        /// Gets or sets the list of selected columns for import.
        /// </summary>
        public System.Collections.Generic.List<ImportFunctions.ImportColumns> SelectedColumns { get; set; }

        /// <summary>
        /// Defines the name order styles used during import.
        /// </summary>
        public enum NameOrderStyles {
            /// <summary>
            /// First name followed by last name.
            /// </summary>
            First_Last,

            /// <summary>
            /// Last name followed by first name.
            /// </summary>
            Last_First,

            /// <summary>
            /// Two columns are used for names.
            /// </summary>
            TwoColumns
        }
    }
}
