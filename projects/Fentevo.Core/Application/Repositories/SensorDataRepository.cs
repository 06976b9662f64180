/*
 * Stores sensor measurements and keeps the latest record for each place, measuring quantity and
 * variable in a process-wide cache. The static constructor fills that cache from the database.
 * SaveMeasurement uses the cache to drop repeats or to stretch the last record into an interval
 * instead of inserting a row. GetData reads a filtered, time-ordered range straight from the
 * table.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Utils;
using PelmeRia;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public static class SensorDataRepository
    {
        /// <summary>
        /// Shared by all threads, with one entry per key, replaced whenever a new row is inserted.
        /// </summary>
        private static readonly ConcurrentDictionary<(int PlaceId, PelmeRia.MeasuringQuantities MeasuringQuantitie, int VariableId), SensorData> LastRecords = new();

        static SensorDataRepository()
        {
            // Fills the cache from rows stamped from midnight of the previous day up to now. For
            // each key the row with the latest Timestamp is kept; on equal timestamps the row
            // later in the result wins because of the <= comparison.
            var query =
                $"where {nameof(SensorData.Timestamp)} >= {DBManager.DbParamChar}from AND {nameof(SensorData.Timestamp)} < {DBManager.DbParamChar}to" +
                $"\n{$" ORDER BY {nameof(SensorData.ConnectedPlaceId)} ASC"}";
            var from = DateTime.Now.Date.AddDays(-1);
            var to = DateTime.Now;
            var sqlParams = new List<DbMapParameter>() {
                        new DbMapParameter() { Name = "from", ParamType = DBManager.DbDateType, Value = from },
                        new DbMapParameter() { Name = "to", ParamType = DBManager.DbDateType, Value = to }};
            var result = SensorDataMap.SelectAllWhere(query, sqlParams);

            foreach (var item in result)
            {
                var key = (item.ConnectedPlaceId, item.MeasuringQuantity, item.VariableId);

                if (!LastRecords.TryGetValue(key, out var previous) || previous.Timestamp <= item.Timestamp)
                    LastRecords[key] = item;
            }
        }

        public static void SaveMeasurement(PelmeRia.MeasuringQuantities measuringQuantitie, DateTime timestamp, float value, int placeId, int variableId)
        {
            // The key holds one last record per sensor. Rounding to minutes makes a repeat in the
            // minute that record started equal to it, and that repeat is dropped.
            timestamp = DateTimeUtils.RoundTimeToMinutes(timestamp);

            var key = (placeId, measuringQuantitie, variableId);
            if (LastRecords.TryGetValue(key, out var existing))
            {
                if (existing.Timestamp.Equals(timestamp)) return;

                // A reading that has not moved past its threshold, falls on the same date and
                // comes less than three hours after the record's start extends that record:
                // IntervalEnd moves forward and the row is updated. The test uses the start
                // timestamp and start value, so drift is measured from the start and an interval
                // ends within three hours of it. Example: temperature 21.0 is stored at 10:00;
                // 21.05 at 10:07 extends it to 10:07; 21.05 at 13:30 fails the three-hour test and
                // is inserted.
                if (!MeasurementChangedEnough(existing.Value, value, measuringQuantitie) && existing.Timestamp.Date.Equals(timestamp.Date) && existing.Timestamp > timestamp.AddHours(-3))
                {
                    existing.IsInterval = true;
                    existing.IntervalEnd = timestamp;
                    SensorDataMap.Update(existing);
                    return;
                }
            }

            // Any other reading is inserted as a new row and becomes the key's last record.
            var toInsert = new SensorData() { MeasuringQuantity = measuringQuantitie, Timestamp = timestamp, Value = value, ConnectedPlaceId = placeId, VariableId = variableId };
            SensorDataMap.Insert(toInsert);
            LastRecords[key] = toInsert;
        }

        private static bool MeasurementChangedEnough(double value, double oldValue, MeasuringQuantities measuringQuantitie)
        {
            // Thresholds are 0.1 for temperature and 1 for humidity, power and POWER_L1. Any other
            // quantity always counts as changed, so every reading of it that passes the per-minute
            // repeat check is inserted.
            switch (measuringQuantitie)
            {
                case MeasuringQuantities.TEMPERATURE:
                    if (Math.Abs(value - oldValue) >= 0.1) return true;
                    break;

                case MeasuringQuantities.HUMIDITY:
                    if (Math.Abs(value - oldValue) >= 1) return true;
                    break;

                case MeasuringQuantities.POWER:
                    if (Math.Abs(value - oldValue) >= 1) return true;
                    break;

                case MeasuringQuantities.POWER_L1:
                    if (Math.Abs(value - oldValue) >= 1) return true;
                    break;

                default:
                    return true;
            }
            return false;
        }

        public static List<SensorData> GetData(MeasuringQuantities measuringQuantitie, int placeId, DateTime from, DateTime to, int variableId = 0)
        {
            var query = new List<string>()
                    {
                        $"where {nameof(SensorData.ConnectedPlaceId)} = {DBManager.DbParamChar}placeId",
                        $" AND {nameof(SensorData.Timestamp)} >= {DBManager.DbParamChar}from AND {nameof(SensorData.Timestamp)} < {DBManager.DbParamChar}to",
                        $" AND {nameof(SensorData.MeasuringQuantity)} = {DBManager.DbParamChar}measuringQuantitie",
                    };
            // Place, quantity and the half-open time range (from included, to excluded) always
            // filter. The variable filter and its parameter are added together, and only for a
            // positive variableId, so 0 returns every variable.
            if (variableId > 0)
            {
                query.Add($" AND {nameof(SensorData.VariableId)} = {DBManager.DbParamChar}variableId");
            }
            query.Add($" ORDER BY {nameof(SensorData.Timestamp)} ASC");

            var queryFilter = string.Join("\n", query);

            var sqlParams = new List<DbMapParameter>() {
                        new DbMapParameter() { Name = "placeId", ParamType = DbType.Int32, Value = placeId },
                        new DbMapParameter() { Name = "from", ParamType = DBManager.DbDateType, Value = from },
                        new DbMapParameter() { Name = "to", ParamType = DBManager.DbDateType, Value = to },
                        new DbMapParameter() { Name = "measuringQuantitie", ParamType = DbType.Int32, Value = (int)measuringQuantitie },
                    };
            if (variableId > 0)
            {
                sqlParams.Add(new DbMapParameter() { Name = "variableId", ParamType = DbType.Int32, Value = variableId });
            }

            return SensorDataMap.SelectAllWhere(queryFilter, sqlParams);
        }
    }
}
