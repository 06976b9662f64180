using System.Security.Cryptography;

namespace Fentevo.SDK.V9.Tables
{
    /// <summary>
    /// This is the contract each table class meets: it can be loaded from a byte image and walked
    /// record by record.
    /// </summary>
    public interface ISDKTable
    {
        /// <summary>
        /// Sets the data to the class.
        /// </summary>
        /// <param name="_data">Table information.</param>
        /// <param name="_tableOffset">Initial position of the table.</param>
        void LoadData(byte[] _data, int _tableOffset);

        /// <summary>
        /// Gets the table name.
        /// </summary>
        /// <returns>Table name.</returns>
        SDKV9Table GetTable();

        /// <summary>
        /// Gets the initial table offset.
        /// </summary>
        /// <returns>Table initial offset.</returns>
        int GetInitialTableOffset();

        /// <summary>
        /// Gets the current position of the table.
        /// </summary>
        /// <returns>Record position.</returns>
        int GetRecordOffset();

        /// <summary>
        /// Gets if the table contains more than one record.
        /// </summary>
        /// <returns>Table contains more than one record.</returns>
        bool HasManyRecords();

        /// <summary>
        /// Gets the table record size.
        /// </summary>
        /// <returns>Record size.</returns>
        int GetRecordSize();

        /// <summary>
        /// Sets the record position to the first record.
        /// </summary>
        void FirstRecord();

        /// <summary>
        /// Increments the record position and gets if it returns to the first record.
        /// </summary>
        /// <returns>Returns to the first record.</returns>
        bool NextRecord();

        /// <summary>
        /// Decrements the record position
        /// </summary>
        bool PrevoiusRecord();

        /// <summary>
        /// This moves directly to the given record index.
        /// </summary>
        void GotoRecord(int record);
    }
}
