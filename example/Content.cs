/*
 * Fills static registries with content prefabs made through Scenes.Prefab. Build clears the
 * dictionaries, then creates, in order: material attributes, groups, categories and essences; item
 * groups and items; tool categories with their stone tools; skills; trait data; and villagers.
 * Later steps look up what earlier ones stored: MaterialItem reads categories and essences, skill
 * tool requirements read ToolCategories, and NewVillager copies whatever Skills holds at that
 * moment. ItemList reads Items, so it needs Build to have run first. Every icon and sprite points
 * at the one shared Blank sprite.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmeria.Item;
using Jalmeria.Item.Material;
using Jalmeria.Item.Tool;
using Jalmeria.Village;
using UnityEngine;
using Material = Jalmeria.Item.Material.Material;

namespace Jalmeria.Example
{
    /// <summary>
    /// The game's content as prefabs, in its plainest form: items of each kind the code tells
    /// apart, skills, traits and villagers. Art is one blank placeholder sprite. Built once per
    /// start, after the engine is reset.
    /// </summary>
    public static partial class Content
    {
        /// <summary>
        /// Created once in the static initializer from a 1x1 texture with a zero pivot, so every
        /// Build reuses this same sprite instead of making a new one.
        /// </summary>
        public static readonly Sprite Blank = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        /// <summary>
        /// Keyed by item name. NewItem assigns through the indexer, so a repeated name would
        /// replace the earlier entry rather than throw.
        /// </summary>
        public static Dictionary<string, Item.Item> Items;
        public static Dictionary<string, ToolCategory> ToolCategories;
        public static Dictionary<string, Skill> Skills;
        public static List<Villager> Villagers;
        public static List<TraitData> Traits;
        /// <summary>
        /// These private maps are filled during Build and read by MaterialItem. A name missing from
        /// them makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, MaterialCategory> categories;
        private static Dictionary<string, MaterialEssence> essences;

        /// <summary>Builds every prefab of the content; called by the scenes after an engine reset.</summary>
        public static void Build()
        {
            // Fresh dictionaries on each call drop the prefabs of a previous Build. Traits and
            // Villagers are replaced further down instead.
            Items = new Dictionary<string, Item.Item>();
            ToolCategories = new Dictionary<string, ToolCategory>();
            Skills = new Dictionary<string, Skill>();
            categories = new Dictionary<string, MaterialCategory>();
            essences = new Dictionary<string, MaterialEssence>();

            MaterialAttribute solidity = Scenes.Prefab<MaterialAttribute>("Solidity");
            // Both groups carry the single solidity attribute, so each essence's attributeValues
            // holds one entry, at index 0, lined up with it.
            MaterialGroup mineral = Scenes.Prefab<MaterialGroup>("Mineral", g => g.attributes = new[] { solidity });
            MaterialGroup vegetal = Scenes.Prefab<MaterialGroup>("Vegetal", g => g.attributes = new[] { solidity });
            foreach (string name in new[] { "Stone", "Ore", "Clay" })
            {
                categories[name] = Scenes.Prefab<MaterialCategory>(name, c => c.group = mineral);
            }
            foreach (string name in new[] { "Wood", "Fiber", "Soil" })
            {
                categories[name] = Scenes.Prefab<MaterialCategory>(name, c => c.group = vegetal);
            }
            // The third argument is the solidity value; for example, Magnetite gets 4 and Pine
            // gets 1.
            Essence("Granite", mineral, 2);
            Essence("Shale", mineral, 1);
            Essence("Malachite", mineral, 3);
            Essence("Cassiterite", mineral, 3);
            Essence("Magnetite", mineral, 4);
            Essence("Oak", vegetal, 2);
            Essence("Pine", vegetal, 1);
            Essence("Reed", vegetal, 1);
            Essence("Loam", vegetal, 1);

            ItemGroup materials = Scenes.Prefab<ItemGroup>("Materials");
            ItemGroup foods = Scenes.Prefab<ItemGroup>("Foods");
            ItemGroup seeds = Scenes.Prefab<ItemGroup>("Seeds");
            ItemGroup tools = Scenes.Prefab<ItemGroup>("Tools");

            MaterialItem("Oak Log", materials, "Wood", "Oak");
            MaterialItem("Pine Log", materials, "Wood", "Pine");
            MaterialItem("Granite Stone", materials, "Stone", "Granite");
            MaterialItem("Shale Stone", materials, "Stone", "Shale");
            MaterialItem("Malachite Ore", materials, "Ore", "Malachite");
            MaterialItem("Cassiterite Ore", materials, "Ore", "Cassiterite");
            MaterialItem("Magnetite Ore", materials, "Ore", "Magnetite");
            // Clay and Soil share the Loam essence and differ only in category.
            MaterialItem("Clay", materials, "Clay", "Loam");
            MaterialItem("Reed Fiber", materials, "Fiber", "Reed");
            MaterialItem("Soil", materials, "Soil", "Loam");
            foreach (string name in new[] { "Berries", "Fish", "Meat", "Wheat" })
            {
                NewItem(name, foods).gameObject.AddComponent<Food>();
            }
            foreach (string name in new[] { "Wheat Seeds", "Berry Bush Seeds", "Oak Seeds" })
            {
                NewItem(name, seeds);
            }
            foreach (string name in new[] { "Axe", "Pickaxe", "Hammer", "Fishing Rod", "Hoe", "Knife" })
            {
                // The category is stored under the bare name, such as "Axe". The prefab itself is
                // named "Axe Category" and the tool item "Stone Axe".
                ToolCategory category = Scenes.Prefab<ToolCategory>(name + " Category", c => c.icon = Blank);
                ToolCategories[name] = category;
                Tool tool = NewItem("Stone " + name, tools).gameObject.AddComponent<Tool>();
                tool.category = category;
                tool.timeFactor = 0.5f;
            }

            // Skills must exist before any villager is made, since NewVillager copies
            // Skills.Values at that point.
            foreach (string name in new[] { "Woodcutting", "Mining", "Construction", "Crafting", "Farming", "Fishing", "Hunting" })
            {
                Skills[name] = Scenes.Prefab<Skill>(name, s =>
                {
                    s.icon = s.tabIcon = s.tabIconSelected = Blank;
                    s.reqHoursToLevelUp = 20;
                });
            }
            // Only these three skills get a tool requirement; the other four leave requireTool
            // unset here.
            Skills["Woodcutting"].requireTool = ToolCategories["Axe"];
            Skills["Mining"].requireTool = ToolCategories["Pickaxe"];
            Skills["Fishing"].requireTool = ToolCategories["Fishing Rod"];

            Traits = new List<TraitData>();
            // Makes one TraitData per enum value, named after it, so this list follows whatever
            // values the enum has.
            foreach (Villager.Trait trait in System.Enum.GetValues(typeof(Villager.Trait)))
            {
                Traits.Add(Scenes.Prefab<TraitData>(trait.ToString(), t =>
                {
                    t.trait = trait;
                    t.icon = Blank;
                }));
            }

            // Six villagers are created. With seven skills registered, each gets seven KnownSkill
            // entries at zero progress.
            Villagers = new List<Villager>
            {
                NewVillager("Ada", 10, Villager.Trait.Builder),
                NewVillager("Bram", 10, Villager.Trait.Cook),
                NewVillager("Cleo", 8, Villager.Trait.Lucky),
                NewVillager("Dario", 10, Villager.Trait.GoodPickaxe),
                NewVillager("Elin", 9, Villager.Trait.Insomniac),
                NewVillager("Faro", 10, Villager.Trait.Social),
            };
        }

        public static ItemList ItemList()
        {
            // Copies Items.Values into a new list when called, so items registered after this call
            // are not in the returned list.
            return Scenes.Prefab<ItemList>("Item List", l => l.items = Items.Values.ToList());
        }

        private static void Essence(string name, MaterialGroup group, float solidity)
        {
            essences[name] = Scenes.Prefab<MaterialEssence>(name, e =>
            {
                e.group = group;
                e.attributeValues = new[] { solidity };
            });
        }

        private static Item.Item NewItem(string name, ItemGroup group)
        {
            // Returns the item so callers can attach a Food, Material or Tool component to its
            // game object afterwards.
            Item.Item item = Scenes.Prefab<Item.Item>(name, i =>
            {
                i.icon = Blank;
                i.group = group;
                i.encumbering = 1;
            });
            Items[name] = item;
            return item;
        }

        private static void MaterialItem(string name, ItemGroup group, string category, string essence)
        {
            // The category and essence names must already be registered by the earlier Essence
            // calls and category loops in Build.
            Material material = NewItem(name, group).gameObject.AddComponent<Material>();
            material.category = categories[category];
            material.essence = essences[essence];
        }

        private static Villager NewVillager(string name, int maxHealth, Villager.Trait trait)
        {
            return Scenes.Prefab<Villager>(name, v =>
            {
                v.portraitCircle = v.portraitRect = v.mapSprite = Blank;
                v.maxHealth = maxHealth;
                v.currentHealth = maxHealth;
                v.traits = new[] { trait };
                // Each villager gets a freshly built array of new KnownSkill objects in the order
                // of Skills.Values, so progress set on one villager's entry leaves the others
                // unchanged.
                v.knownSkills = Skills.Values.Select(s => new KnownSkill { skill = s, progress = 0 }).ToArray();
            });
        }
    }
}
