/*
 * Lets any map object be recycled by villagers through one shared contract: it gives the skill,
 * time, tool uses and products recycling costs and yields, and keeps its own recycled flag.
 */
using Jalmeria.Map;

namespace Jalmeria.Recipe
{
    /// <summary>
    /// A map object that villagers can recycle into products.
    /// </summary>
    public interface IRecyclable
    {
        string GetName();
        SkillRequirement GetRecycleSkillRequirement();
        int GetRecycleTime();
        int GetRecycleRequiredToolUses();
        HarvestProduct[] GetRecycleProducts();
        bool HasSurpriseContent();
        void GenerateSurpriseContent();
        bool IsRecycled();
        void SetRecycled(bool recycled);
        MapEntity GetEntityAfterRecycling();
        string GetRecycledSound();
    }
}
