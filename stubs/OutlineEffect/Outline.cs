// Stand-in for OutlineEffect's Outline component: marks a renderer to outline; draws nothing.
using UnityEngine;

namespace OutlineEffect
{
    /// <summary>Outlines the renderer of its GameObject with one of the effect's colours.</summary>
    public class Outline : MonoBehaviour
    {
        /// <summary>Index of the outline colour.</summary>
        public int color;
    }
}
