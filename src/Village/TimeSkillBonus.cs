namespace Jalmeria.Village
{
    /// <summary>
    /// Cuts the time a task takes by a percentage.
    /// </summary>
    public class TimeSkillBonus : SkillBonus
    {
        public int percentage;
    }
}
