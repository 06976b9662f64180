/*
 * Copies recent temperature and humidity readings from smart-house controllers into the database,
 * and defines two helpers: a batch of user-sending settings and a reader/upgradable/writer lock.
 * The sensor task walks every active smart variable, keeps only temperature-and-humidity sensor
 * controls whose location maps to a measuring quantity, fetches readings through the master
 * controller and stores each positive value under the matching sensor type. SendUsersTaskData
 * turns a list of controller ids into a sorted list of distinct active controllers. The lock
 * combines three semaphores with an AsyncLocal marker of which lock the current async flow holds,
 * and does nothing unless the configured database is FirebirdSmartData.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.CustomCryptoKeys;
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib.Definitions;
using PelmeRia;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PelmeRia.FENVIRO;

namespace Fentevo.Application.Managers
{
    public sealed partial class HardwareManager
    {
        /// <summary>
        /// Variables with no sensor control, or a control of another type, are skipped;
        /// howManyMinutesToRead is only passed on to GetSmartHouseSensorData.
        /// </summary>
        public static async Task GetSmartHouseSensorsDataTask(int howManyMinutesToRead)
        {
            var smartHouseVariables = SmartVariableRepository.GetAllActiveVariables();
            
            foreach (var conditionVariable in smartHouseVariables)
            {
                var sensorControl = SmartDeviceControlRepository.GetSmartControlSensorTypeByConditionVariable(conditionVariable.Id);

                if (sensorControl != null &&
                    sensorControl.Type == SmartHouseControlTypes.TemperatureAndHumiditySensor)
                {                
                    // If the sensor location has no measuring quantity, this variable is skipped
                    // without a request to the controller.
                    if (Fentevo.Models.SensorDataValue.TryConvertSensorTypesToMeasuringQuantities(
                            sensorControl.SelectedTemperatureSensorLocation, out PelmeRia.MeasuringQuantities mq))
                    {
                        // Readings are requested from the master controller, but they are saved
                        // under the sensor control's own ControllerId.
                        var controllerId =
                            HardwareRepository.GetSmartMasterControllerId(sensorControl.ControllerId);   
                        
                        var data = await Instance.GetSmartHouseSensorData(controllerId , mq
                            , conditionVariable.InternalId, howManyMinutesToRead);
                        var datas = data;
                        foreach (var instance in datas)
                        {
                            // Only values above zero are stored, so a zero or negative reading is
                            // never saved for any quantity. Each check pairs one quantity with one
                            // SensorTypes value. Readings of any other quantity are fetched but
                            // not stored.
                            if (instance.Value > 0 &&
                                mq == MeasuringQuantities.AmbientTemperatureExternal)
                            {
                                SmartDeviceStatusPublisher.SaveSensorDataToDatabase(sensorControl.ControllerId, instance.Value, instance.Time, SensorTypes.TemperatureExternalSensor);
                            }
                            if (instance.Value > 0 &&
                                mq == MeasuringQuantities.AmbientTemperatureInternal)
                            {
                                SmartDeviceStatusPublisher.SaveSensorDataToDatabase(sensorControl.ControllerId, instance.Value, instance.Time, SensorTypes.TemperatureInternalSensor);
                            } 
                            if (instance.Value > 0 &&
                                mq == MeasuringQuantities.AmbientHumidity)
                            {
                                SmartDeviceStatusPublisher.SaveSensorDataToDatabase(sensorControl.ControllerId, instance.Value, instance.Time, SensorTypes.AmbientHumiditySensor);
                            }
                            if (instance.Value > 0 &&
                                mq == MeasuringQuantities.PlantHumidity)
                            {
                                SmartDeviceStatusPublisher.SaveSensorDataToDatabase(sensorControl.ControllerId, instance.Value, instance.Time, SensorTypes.SoilHumiditySensor);
                            }                            
                        }                                
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the settings and operations for one send-to-controllers run. Controllers is built only
    /// through the ControllerIds setter.
    /// </summary>
    public class SendUsersTaskData
    {
        public bool Reset;
        public bool Silent;
        public bool SendKeypads;
        public bool SendAllFingers;
        public List<Controller> Controllers 
        {
            get => _controllers;
        }

        /// <summary>
        /// The getter is private, so callers read the resolved list through Controllers.
        /// </summary>
        public List<int> ControllerIds
        {
            private get => _controllerIds;
            // Both lists are rebuilt on each set. For ids [5, 3, 5], the distinct sorted ids are 3
            // and 5. If controller 5 is not active, its lookup returns null and only controller 3
            // remains. A null value throws in AddRange after the clear.
            set
            {
                _controllerIds.Clear();
                _controllerIds.AddRange(value);
                
                _controllers.Clear();
                _controllers.AddRange(_controllerIds.Distinct().OrderBy(id => id).Select(id => HardwareRepository.GetActiveController(id)).Where(c => c != null));
            }
        }

        private List<Controller> _controllers = new List<Controller>();
        public List<FentevoOperationBase> Operations = new List<FentevoOperationBase>();
        public bool SendToAllProtocolReaders = false;

        private List<int> _controllerIds = new List<int>();
    }

    public class ReaderWriterSemaphoreSlim : IDisposable
    {
        /// <summary>
        /// Records which semaphore the current async flow holds, so nested calls can be recognised.
        /// </summary>
        private readonly AsyncLocal<SemaphoreSlimCounter?> Parent = new();
        private readonly SemaphoreSlimCounter Reader = new(1, 1);
        private readonly SemaphoreSlimCounter Upgrader = new(1, 1);
        private readonly SemaphoreSlimCounter Writer = new(1, 1);

        /// <summary>
        /// Lets many readers share the single Reader slot. The first Increment takes the slot and
        /// the last Decrement frees it. With three readers, only the count going 0→1 waits and only
        /// 1→0 releases.
        /// </summary>
        private class SemaphoreSlimCounter : SemaphoreSlim
        {
            private int Counter = 0;

            public SemaphoreSlimCounter(int initialCount) : base(initialCount) { }

            public SemaphoreSlimCounter(int initialCount, int maxCount) : base(initialCount, maxCount) { }

            public void Increment()
            {
                if (Interlocked.Increment(ref Counter) is 1)
                {
                    Wait();
                }
            }

            public void Decrement()
            {
                if (Interlocked.Decrement(ref Counter) is 0)
                {
                    Release();
                }
            }
        }

        private struct Disposable : IDisposable
        {
            private readonly Action? Release;
            public Disposable(Action? release) => Release = release;
            public void Dispose() => Release?.Invoke();
        }

        public IDisposable ReadLock()
        {
            // For other database types, every lock method returns a disposable that does nothing.
            if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.FirebirdSmartData)
            {
                return new Disposable();
            }
            
            var parent = this.Parent.Value;
            // A read requested while this flow already holds any of the locks takes nothing new.
            if (parent == this.Reader)
            {
                return new Disposable();
            }
            if (parent == this.Upgrader || parent == this.Writer)
            {
                return new Disposable();
            }
            // Writer is taken briefly, so new readers queue behind a writer that is waiting for or
            // holding the lock.
            this.Writer.Wait();
            this.Reader.Increment();
            this.Writer.Release();
            this.Parent.Value = this.Reader;
            // Releasing sets the marker to null rather than restoring an earlier value.
            return new Disposable(() =>
            {
                this.Parent.Value = null;
                this.Reader.Decrement();
            });
        }

        /// <summary>
        /// Only one flow can hold the upgradable lock at a time, but readers can still enter
        /// alongside it. A flow that already holds a read lock gets a LockRecursionException.
        /// </summary>
        public IDisposable UpgradableReadLock()
        {
            if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.FirebirdSmartData)
            {
                return new Disposable();
            }

            var parent = this.Parent.Value;
            if (parent == this.Reader)
            {
                throw new LockRecursionException(parent.ToString());
            }
            if (parent == this.Upgrader || parent == this.Writer)
            {
                return new Disposable();
            }
            this.Upgrader.Wait();
            this.Parent.Value = this.Upgrader;
            return new Disposable(() =>
            {
                this.Parent.Value = null;
                this.Upgrader.Release();
            });
        }

        /// <summary>
        /// The writer takes Reader's slot, so it waits until the reader count drops to zero.
        /// Without an upgradable lock, Upgrader is taken first, which also excludes upgradable
        /// holders. Both paths take the semaphores in the same order: Upgrader, Writer, Reader.
        /// </summary>
        public IDisposable WriteLock()
        {
            if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.FirebirdSmartData)
            {
                return new Disposable();
            }
            
            var parent = this.Parent.Value;
            if (parent == this.Reader)
            {
                throw new LockRecursionException(parent.ToString());
            }
            if (parent == this.Upgrader)
            {
                this.Writer.Wait();
                this.Reader.Wait();
            }
            else if (parent == this.Writer)
            {
                return new Disposable();
            }
            else
            {
                this.Upgrader.Wait();
                this.Writer.Wait();
                this.Reader.Wait();
            }
            this.Parent.Value = this.Writer;
            // Restores the previous marker, so an upgraded flow returns to holding the upgradable
            // lock. Upgrader is released only when this call took it, that is, when parent was
            // null.
            return new Disposable(() =>
            {
                this.Parent.Value = parent;
                this.Reader.Release();
                this.Writer.Release();
                if (parent == null)
                {
                    this.Upgrader.Release();
                }
            });
        }

        /// <summary>
        /// Disposes all three semaphores, so no lock should be taken or released afterwards.
        /// </summary>
        public void Dispose()
        {
            this.Reader.Dispose();
            this.Upgrader.Dispose();
            this.Writer.Dispose();
        }
    }
}
