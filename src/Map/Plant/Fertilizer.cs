/*
 * Unity component holding a radius and fertility settings (`maxFertility`, `fertilityStep`) as
 * plain configuration fields.
 */
using Jalmeria.Attribute;
using UnityEngine;

namespace Jalmeria.Map.Plant
{
    public class Fertilizer : MonoBehaviour
    {
        public float radius;
        public float maxFertility;
        public float fertilityStep;
    }
}
