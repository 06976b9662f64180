/*
 * Holds one mapped macro row flagged for mobile use. It pairs a first set of controller,
 * class-type, flag, time and event fields with a second "B" set, and it can be copied through
 * ICloneable.
 */
using Fentevo.DomainMapper;
using System;

namespace Fentevo.Domain;

[DBTable(UsedInMobile = true)]
public class Macro2 : FentevoObject, ICloneable
{
    [Property]
    public int MacroId { get; set; }

    [Property]
    public string Name { get; set; }

    [Property]
    public string Description { get; set; }

    [Property]
    public int ControllerId { get; set; }

    [Property]
    public int SmartHomeDeviceId { get; set; }

    [Property]
    public PelmeRia.MacroClassTypes MacroClassType { get; set; }

    [Property]
    public int Sequence { get; set; }

    [Property]
    public int IndexFlags { get; set; }

    [Property]
    public int Time { get; set; }

    [Property]
    public int Fi { get; set; }

    [Property]
    public int Ev { get; set; }

    [Property]
    public int Fo { get; set; }

    [Property]
    public int P0 { get; set; }

    [Property]
    public int P1 { get; set; }

    [Property]
    public int Alarm { get; set; }

    [Property]
    public int TimeB { get; set; }

    [Property]
    public int FiB { get; set; }

    [Property]
    public int EvB { get; set; }

    [Property]
    public int FoB { get; set; }

    [Property]
    public int ControllerIdB { get; set; }

    [Property]
    public PelmeRia.MacroClassTypes MacroClassTypeB { get; set; }

    [Property]
    public int IndexFlagsB { get; set; }

    /// <summary>
    /// MemberwiseClone makes a shallow copy. Every member declared here is an int, an enum or an
    /// immutable string, so the copy can be changed without touching the source. Callers must cast
    /// the returned object to Macro2.
    /// </summary>
    public object Clone()
    {
        Macro2 RetVal = (Macro2)this.MemberwiseClone();
        return RetVal;
    }
}
