/*
 * Keeps a static table of place types. Going by the data, each entry holds a display name, a
 * resource keyword, a list of allowed parent types and a list of allowed child types. The static
 * constructor fills the table once before any method runs, and every method only reads it
 * afterwards. Parents and children are stored separately for each type, so IsAllowedChild and
 * IsAllowedParent each consult only one side.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;

namespace Fentevo.Domain;

public class PlaceTypesList
{
    /// <summary>
    /// Keyed by place type. Dictionary.Add throws on a duplicate key, and inside the static
    /// constructor that exception would make the class fail with TypeInitializationException on
    /// every later use.
    /// </summary>
    private static Dictionary<PlaceTypes, PlaceTypeInfo> placeTypesData;

    static PlaceTypesList()
    {
        placeTypesData = new Dictionary<PlaceTypes, PlaceTypeInfo>();
        // Organization accepts only itself as a parent. Its child list comes from Enum.GetValues,
        // so every PlaceTypes member, including any added later, is an allowed child without
        // editing this entry.
        placeTypesData.Add(PlaceTypes.Organization, new PlaceTypeInfo(
            PlaceTypes.Organization, "Organisation", "mm_organization",
            new PlaceTypes[]
            {
                PlaceTypes.Organization
            },
            (PlaceTypes[])Enum.GetValues(typeof(PlaceTypes))
        ));
        placeTypesData.Add(PlaceTypes.Building, new PlaceTypeInfo(
            PlaceTypes.Building, "Building", "mm_building",
            new PlaceTypes[]
            {
                PlaceTypes.Organization
            },
            new PlaceTypes[]
            {
                PlaceTypes.Floor, PlaceTypes.Room, PlaceTypes.Passage, PlaceTypes.Locker, PlaceTypes.Sensor, PlaceTypes.Trap,
                PlaceTypes.KeymanagerFifo, PlaceTypes.KeyManagerLocker
            }
        ));
        placeTypesData.Add(PlaceTypes.Floor, new PlaceTypeInfo(
            PlaceTypes.Floor, "Floor", "mm_floor",
            new PlaceTypes[]
            {
                    PlaceTypes.Organization, PlaceTypes.Building
            },
            new PlaceTypes[]
            {
                PlaceTypes.Room, PlaceTypes.Passage, PlaceTypes.Locker, PlaceTypes.Sensor, PlaceTypes.Trap,
                PlaceTypes.KeymanagerFifo, PlaceTypes.KeyManagerLocker
            }
        ));
        // Room appears in both its own parent list and its own child list, so rooms can nest
        // inside rooms.
        placeTypesData.Add(PlaceTypes.Room, new PlaceTypeInfo(
            PlaceTypes.Room, "Room", "mm_room",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room
            },
            new PlaceTypes[]
            {
                PlaceTypes.Room, PlaceTypes.Passage, PlaceTypes.Locker, PlaceTypes.Sensor, PlaceTypes.Trap,
                PlaceTypes.KeymanagerFifo, PlaceTypes.KeyManagerLocker
            }
        ));
        placeTypesData.Add(PlaceTypes.Locker, new PlaceTypeInfo(
            PlaceTypes.Locker, "Locker", "mm_locker",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room
            },
            new PlaceTypes[]
            {
                 PlaceTypes.Passage, PlaceTypes.Sensor
            }
        ));
        placeTypesData.Add(PlaceTypes.EquipmentCabinet, new PlaceTypeInfo(
            PlaceTypes.EquipmentCabinet, "Equipment cabinet", "mm_equipment_cabinet",
            new PlaceTypes[]
            {
                        PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room
            },
            new PlaceTypes[]
            {
                PlaceTypes.Passage, PlaceTypes.Sensor
            }
        ));
        // Passage has an empty child list, so no type is allowed under it.
        placeTypesData.Add(PlaceTypes.Passage, new PlaceTypeInfo(
            PlaceTypes.Passage, "Passage", "am_stat_passage",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room,
                PlaceTypes.Locker, PlaceTypes.Trap,
                PlaceTypes.KeymanagerFifo, PlaceTypes.KeyManagerLocker, PlaceTypes.KeyManagerUnit
            },
            new PlaceTypes[]
            {
            }
        ));
        placeTypesData.Add(PlaceTypes.Sensor, new PlaceTypeInfo(
            PlaceTypes.Sensor, "Sensor", "csm_sensor",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room, PlaceTypes.Locker, PlaceTypes.Trap
            },
            new PlaceTypes[]
            {
            }
        ));
        placeTypesData.Add(PlaceTypes.Trap, new PlaceTypeInfo(
            PlaceTypes.Locker, "Trap", "mm_trap",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room
            },
            new PlaceTypes[]
            {
                 PlaceTypes.Passage, PlaceTypes.Sensor
            }
        ));

        // The FIFO key manager is a fixed three-level chain: the appliance takes KmFifoUnit
        // children, each unit takes only KmFifoSlot children, and a slot takes no children. The
        // unit and the slot each accept a single parent type.
        placeTypesData.Add(PlaceTypes.KeymanagerFifo, new PlaceTypeInfo(
            PlaceTypes.KeymanagerFifo, "Keymanager FIFO apliance", "mm_FifoKmApl",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room
            },
              new PlaceTypes[]
            {
                PlaceTypes.KmFifoUnit, PlaceTypes.Passage
            }
        ));
        placeTypesData.Add(PlaceTypes.KmFifoUnit, new PlaceTypeInfo(
            PlaceTypes.KmFifoUnit, "Keymanager FIFO unit", "mm_FifoKmUnit",
            new PlaceTypes[]
            {
                PlaceTypes.KeymanagerFifo
            },
              new PlaceTypes[]
            {
                PlaceTypes.KmFifoSlot
            }
        ));
         placeTypesData.Add(PlaceTypes.KmFifoSlot, new PlaceTypeInfo(
            PlaceTypes.KmFifoSlot, "Keymanager FIFO slot", "mm_FifoKmSlot",
            new PlaceTypes[]
            {
                PlaceTypes.KmFifoUnit
            },
              new PlaceTypes[]
            {
                
            }
        ));
         // The locker variant is two levels deep: a KeyManagerLocker holds KeyManagerUnit entries,
         // and each unit accepts only KeyManagerLocker as its parent.
         placeTypesData.Add(PlaceTypes.KeyManagerLocker, new PlaceTypeInfo(
            PlaceTypes.KeyManagerLocker, "Keymanager Locker", "mm_key_manager_locker",
            new PlaceTypes[]
            {
                PlaceTypes.Organization, PlaceTypes.Building, PlaceTypes.Floor, PlaceTypes.Room,
            },
              new PlaceTypes[]
            {
                PlaceTypes.KeyManagerUnit, PlaceTypes.Passage
            }
        ));
         placeTypesData.Add(PlaceTypes.KeyManagerUnit, new PlaceTypeInfo(
            PlaceTypes.KeyManagerUnit, "Keymanager Unit", "mm_key_manager_unit",
            new PlaceTypes[]
            {
                PlaceTypes.KeyManagerLocker,
            },
              new PlaceTypes[]
            {
                  PlaceTypes.Passage
            }
        ));
    }

    /// <summary>
    /// Unlike the two checks below, an unregistered type does not throw here; it falls back to the
    /// "mm_unknown" keyword.
    /// </summary>
    public static string GetTypeNameKeyword(PlaceTypes type)
    {
        if (placeTypesData.ContainsKey(type))
            return placeTypesData[type].NameKeyword;
        else
            return "mm_unknown";
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when placeType has no entry, so a new
    /// enum member must be registered above before it is checked. For example,
    /// IsAllowedChild(Floor, Room) reads the Floor entry, whose child list contains Room, and
    /// passes the test to that entry.
    /// </summary>
    public static bool IsAllowedChild(PlaceTypes placeType, PlaceTypes childType)
    {
        return placeTypesData[placeType].IsAllowedChild(childType);
    }

    /// <summary>
    /// Reads only placeType's own parent list; for example, IsAllowedParent(Passage,
    /// KeyManagerUnit) reads the Passage entry. It never consults parentType's child list, so this
    /// answer and IsAllowedChild can differ wherever the two lists disagree.
    /// </summary>
    public static bool IsAllowedParent(PlaceTypes placeType, PlaceTypes parentType)
    {
        return placeTypesData[placeType].IsAllowedParent(parentType);
    }
}
