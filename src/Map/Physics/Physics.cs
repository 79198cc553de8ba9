/*
 * Cell-level collision and model merging for map entities. A cell's occupancy is an array of
 * PhysicalSpace, each a floor number plus a bitmask of FloorPartEnum parts. An entity's spaces are
 * offset by its firstFloor before comparison. AddModels folds one PhysicsModel into another,
 * OR-ing the parts on a shared floor and appending a new space otherwise.
 */
using UnityEngine;

namespace Jalmeria.Map.Physics
{
    public static class Physics
    {
        public const int FLOOR_PART_COUNT = 10;

        /// <summary>
        /// True as soon as any pair of spaces collides; an empty array on either side never
        /// collides.
        /// </summary>
        public static bool Collides(PhysicalSpace[] entity1CellSpaces, int entity1FirstFloor, PhysicalSpace[] entity2CellSpaces, int entity2FirstFloor)
        {
            foreach (var entity1Space in entity1CellSpaces)
            {
                foreach (var entity2Space in entity2CellSpaces)
                {
                    if (Collides(entity1Space, entity1FirstFloor, entity2Space, entity2FirstFloor))
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        private static bool Collides(PhysicalSpace space1, int firstFloor1, PhysicalSpace space2, int firstFloor2)
        {
            // Floors are made absolute by adding each side's firstFloor. Floor 0 at firstFloor 1
            // meets floor 1 at firstFloor 0, and they collide if their part masks share a bit,
            // such as Center (0x20) with itself.
            return (space1.floor + firstFloor1 == space2.floor + firstFloor2 &&
                (space1.part & space2.part) != 0);
        }

        public static void AddModels(PhysicsModel model1, PhysicsModel model2)
        {
            AddModels(model1, model2, new Vector2I(0, 0), 0);
        }

        /// <summary>
        /// model2 cell (i, j) is merged into model1 cell (i + offset.x, j + offset.y) with its
        /// floor raised by model2Floor, so model1 has to cover that area.
        /// </summary>
        public static void AddModels(PhysicsModel model1, PhysicsModel model2, Vector2I offset, int model2Floor)
        {
            for (int i = 0; i < model2.Width; ++i)
            {
                for (int j = 0; j < model2.Height; ++j)
                {
                    var model2CellSpaces = model2.GetSpacesAt(i, j);
                    for (int k = 0; k < model2CellSpaces.Length; ++k)
                    {
                        var positionToAdd = new Vector2I(i + offset.x, j + offset.y);
                        var currentModel1CellSpaces = model1.GetSpacesAt(positionToAdd.x, positionToAdd.y);
                        var spaceToAdd = model2CellSpaces[k];
                        // spaceToAdd is a copy, so raising its floor leaves model2 unchanged.
                        spaceToAdd.floor += model2Floor;
                        int sameFloorIndex = FindSpaceIndexWithFloor(currentModel1CellSpaces, spaceToAdd.floor);

                        // A space already on that floor absorbs the new part bits, so each floor
                        // appears at most once per cell.
                        if (sameFloorIndex != -1)
                        {
                            model1.columns[positionToAdd.x].cells[positionToAdd.y]
                                .physicalSpaces[sameFloorIndex].part |= spaceToAdd.part;
                        }
                        else
                        {
                            // Otherwise the cell's array is grown by one with the new space set in
                            // the added slot.
                            model1.SetSpacesAt(positionToAdd.x, positionToAdd.y,
                                Utility.ChangeArraySize(currentModel1CellSpaces,
                                currentModel1CellSpaces.Length + 1,
                                spaceToAdd));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first index whose floor matches, or −1.
        /// </summary>
        private static int FindSpaceIndexWithFloor(PhysicalSpace[] spaces, int floor)
        {
            for (int i = 0; i < spaces.Length; ++i)
            {
                if (spaces[i].floor == floor)
                {
                    return (i);
                }
            }
            return (-1);
        }

        /// <summary>
        /// Absolute floor numbers, as produced by adding firstFloor to a space's floor.
        /// </summary>
        public enum FloorEnum
        {
            AnimalLayer = -20,
            Terrain = -1,
            UnderwaterFloor = 0,
            Floor1 = 1,
            Floor2 = 2,
            Floor3 = 3,
            Floor4 = 4,
            Floor5 = 5
        }

        /// <summary>
        /// Single-bit values, so several can be combined in one mask.
        /// </summary>
        public enum AnimalLayerEnum
        {
            SmallFish = 0x0001,
            MediumFish = 0x0002,
            BigFish = 0x0004,
            Shellfish = 0x0008,
            Seagull = 0x0010,
            Undefined1 = 0x0020,
            Undefined2 = 0x0040,
            Undefined3 = 0x0080,
            Undefined4 = 0x0100,
            Undefined5 = 0x0200,
            Undefined6 = 0x0400,
        }

        /// <summary>
        /// Single-bit masks that Collides ANDs together, so a space can hold several parts at once.
        /// </summary>
        public enum FloorPartEnum
        {
            Ground = 0x0001, //légèrement surélevé sans l'être totalement
            N_Corner = 0x0002,
            NW_Border = 0x0004, //|
            NE_Border = 0x0008, //--
            W_Corner = 0x0010,
            Center = 0x0020,
            E_Corner = 0x0040,
            SW_Border = 0x0080, //-- 
            SE_Border = 0x0100, //|
            S_Corner = 0x0200,
            Overall = 0x0400
        }
    } 
}
