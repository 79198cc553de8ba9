using UnityEngine;

namespace Jalmeria.Village
{
    /// <summary>
    /// Base of the bonuses a skill gives at one level.
    /// </summary>
    public abstract class SkillBonus : MonoBehaviour
    {
    }
}
