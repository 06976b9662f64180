/*
 * Holds the settings of one smart-house control: its type, controller and place ids, thermostat,
 * dimmer, shade, door, camera and display-segment values, timing delays, and links to macros,
 * timetables, IO places and view objects. Almost every scalar carries both the Property attribute
 * and XmlAttribute, so the object is written as one XML element with flat attributes. The nested
 * Reader and the four lists are written as child elements and carry no Property attribute. Apart
 * from the constructor, the class has no logic of its own.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using PelmeRia;

namespace Fentevo.Domain
{
    [DBTable(UsedInMobile = true)]
    public class SmartDeviceControl :  FentevoObject
    {
        /// <summary>
        /// Starts Macro2s and ControlTimetables as empty lists, so callers can add to them at once.
        /// SmartControlIoPlaces and ViewObjects get no such start and stay null until assigned, so
        /// code that reads them must check for null.
        /// </summary>
        public SmartDeviceControl(): base()
        {
            Macro2s = new List<SmartDeviceMacro2Id>();
            ControlTimetables = new List<SmartControlTimetable>();
        }
        [Property]
        [XmlAttribute]
        public string Name { get; set; }

        [Property]
        [XmlAttribute]
        public SmartHouseControlTypes Type { get; set; }

        [Property]
        [XmlAttribute]
        public int ControllerId { get; set; }

        [Property]
        [XmlAttribute]
        public int PlaceId { get; set; }

        /// <summary>
        /// Reader is serialized as a nested element but lacks the Property attribute that ReaderId
        /// carries. Nothing in this class keeps the two in step.
        /// </summary>
        [XmlElement]
        public Reader Reader { get; set; }

        [Property]
        [XmlAttribute]
        public int ReaderId { get; set; }

        [Property]
        [XmlAttribute]
        public bool Disabled { get; set; }

        [Property]
        [XmlAttribute]
        public bool Hidden { get; set; }

        [Property]
        [XmlAttribute]
        // pre riadenie ci je control oblubeny
        public bool IsFavorite { get; set; }

        /// <summary>
        /// ThermostatT0, ThermostatT1 and ThermostatT2 are independent integers; this class keeps
        /// no ordering or range among them.
        /// </summary>
        [Property]
        [XmlAttribute]
        public int ThermostatT0 { get; set; }

        [Property]
        [XmlAttribute]
        public int ThermostatT1 { get; set; }

        [Property]
        [XmlAttribute]
        public int ThermostatT2 { get; set; }

        /// <summary>
        /// This property and SettableValue have no XmlAttribute, so XmlSerializer writes each as a
        /// child element named after the property rather than as an attribute.
        /// </summary>
        [Property]
        public int ThermostatPartyTempTime { get; set; } //in hours

        [Property]
        public int SettableValue { get; set; } //in percents

        /// <summary>
        /// An XmlElement on a list makes XmlSerializer write one repeated element per item, with no
        /// wrapping element around them.
        /// </summary>
        [XmlElement]
        public List<SmartDeviceMacro2Id> Macro2s { get; set; }
        [XmlElement]
        public List<SmartControlTimetable> ControlTimetables { get; set; }

        [XmlAttribute]
        [Property]
        public int ControllerIdB { get; set; }

        [XmlAttribute]
        [Property]
        public int ShadesTime { get; set; }

        [XmlAttribute]
        [Property]
        public int DoorOpenTime { get; set; } //vstupný oneskorovač pre dvere

        [XmlAttribute]
        [Property]
        public int PreAlarmTime { get; set; } //vstupný oneskorovač pre alarmy

        /// <summary>
        /// XmlSerializer writes enum-typed attributes such as this one as the enum member name, so
        /// renaming an enum member changes the XML this class reads and writes.
        /// </summary>
        [XmlAttribute]
        [Property]
        public DimmerTypes SelectedDimmerType { get; set; }

        /// <summary>
        /// DimmerValue, MinimalDimmerValue and MaximalDimmerValue are separate integers; nothing in
        /// this class relates them or keeps DimmerValue between the other two.
        /// </summary>
        [XmlAttribute]
        [Property]
        public int DimmerValue { get; set; }

        [XmlAttribute]
        [Property]
        public MacroActionTypes SelectedThermostatType { get; set; } //ON, OFF

        [Property]
        [XmlAttribute]
        public int IndexFlags { get; set; }

        [Property]
        [XmlAttribute]
        public int IndexFlagsB { get; set; }

        [Property]
        [XmlAttribute]
        public bool NCInput { get; set; }

        [Property]
        [XmlAttribute]
        public SensorTypes SelectedTemperatureSensorLocation { get; set; }

        [Property]
        [XmlAttribute]
        public bool MaskedInputs { get; set; }

        [Property]
        [XmlAttribute]
        public int SwitchDelay { get; set; }

        [Property]
        [XmlAttribute]
        public int ExecuteControl { get; set; } //ID prikazu na vykonanie

        [Property]
        [XmlAttribute]
        public int ExecuteDelay { get; set; }

        [Property]
        [XmlAttribute]
        public bool StartMacro { get; set; }

        [XmlElement]
        public List<SmartControlIoPlace> SmartControlIoPlaces { get; set; }//vo funkcii zaradenia do moze

        [XmlElement]
        public List<ViewObject> ViewObjects { get; set; } //vizualizacie

        [Property]
        [XmlAttribute]
        public string CustomControlIcon { get; set; }

        [Property]
        [XmlAttribute]
        public int ExecuteNotification { get; set; } //prikaz pri prebehnuti

        [Property]
        [XmlAttribute]
        public string CameraIPAddress { get; set; }  //ip adresa kamery

        [Property]
        [XmlAttribute]
        public int CameraChannel { get; set; }

        [Property]
        [XmlAttribute]
        public string CameraUsername { get; set; }

        [Property]
        [XmlAttribute]
        public string CameraPassword { get; set; }

        [Property]
        [XmlAttribute]
        public SmartHouseCameraTypes SelectedCameraType { get; set; } //typ kamery (napr Samsung, SSP, LilinHiden 9000

        [Property]
        [XmlAttribute]
        public int ExecuteDelaySecond { get; set; } //oneskorovac - 4 sekundovy prikaz

        [Property]
        [XmlAttribute]
        public int SwitchDelaySecond { get; set; } //spinac - 4 sekundovy prikaz

        /// <summary>
        /// Position is the only attribute given an explicit XML name, so it is written as lowercase
        /// position, while all the others use the property name.
        /// </summary>
        [Property]
        [XmlAttribute("position")]
        public int Position { get; set; } //pozicia objektu v ViweObjects poli - kniznice

        [Property]
        [XmlAttribute]
        public int MinimalDimmerValue { get; set; } //minimalna hodnota pre stmievac (zabrani zhasnutiu svetla)

        [Property]
        [XmlAttribute]
        public int MaximalDimmerValue { get; set; } //maximalna hodnota pre stmievac (zabrani tomu, aby rozhasol stmievac na 100%)

        [Property]
        [XmlAttribute]
        public bool IsAvailableInAndroidAuto { get; set; } //pre riadenie moze byt daju vlastnostou, ktora sa zapina v android auto mode

        [XmlAttribute]
        [Property]
        public SensorConditions SelectedTemperatureSensorCondition { get; set; }

        [Property]
        [XmlAttribute]
        public int ConditionVariable { get; set; }

        [Property]
        [XmlAttribute]
        public int SegmentValue1 { get; set; } //nastavenie presnej hodnoty cisla pre dvojcisla displeja

        [Property]
        [XmlAttribute]
        public int SegmentValue2 { get; set; } //nastavenie presnej hodnoty cisla pre dvojcisla displeja

        [Property]
        [XmlAttribute]
        public int SegmentValue3 { get; set; } //nastavenie presnej hodnoty cisla pre dvojcisla displeja

        [Property]
        [XmlAttribute]
        public bool IsChartVisible { get; set; } //bool na zapnutie a vypnutie zobrazenia grafu v automatoch
     
        [Property]
        [XmlAttribute]
        public int VariabeOperation { get; set; }

        [Property]
        [XmlAttribute]
        public int PaletteId  { get; set; }

        [Property]
        [XmlAttribute]
        public int GroupId { get; set; }

        [Property]
        [XmlAttribute]
        public int CarPosition { get; set; }

        [Property]
        [XmlAttribute]
        public ContactorTypes ContactorType { get; set; }

        [Property]
        [XmlAttribute]
        public int SegmentValue4 { get; set; } //nastavenie presnej hodnoty cisla pre dvojcisla displeja

        [Property]
        [XmlAttribute]
        public bool DatabaseChangeWaiting { get; set; }

        [Property]
        [XmlAttribute]
        public int InputExt { get; set; }
    }
}
