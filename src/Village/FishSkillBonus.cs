namespace Jalmeria.Village
{
    /// <summary>
    /// Multiplies the fish caught in one hour.
    /// </summary>
    public class FishSkillBonus : SkillBonus
    {
        public float fishingFactor = 1f;
    }
}
