/*
 * For several terrain and vegetation kinds, holds a proportion range (low extreme, ideal, high
 * extreme) and draws a value from it according to the resource distribution. Optimal returns the
 * ideal, Random spreads over the whole range and Fair over a narrowed range around the ideal; any
 * other distribution gives -1.
 */
using System;
using UnityEngine;

namespace Jalmeria.ProcGen
{
    public class ProportionDatas : MonoBehaviour
    {
        public ProportionData lowBiomes;

        public ProportionData swamp;

        public ProportionData clay;

        public ProportionData vegetal;

        public ProportionData grassland;

        public ProportionData forestBorder;

        [Serializable]
        public class ProportionData
        {
            public float lowExtreme;

            public float ideal;

            public float highExtreme;

            public float Random(NewSurvivalGameParameters.ResourceDistribution resourceDistribution)
            {
                switch (resourceDistribution)
                {
                    case NewSurvivalGameParameters.ResourceDistribution.Optimal:
                        return this.ideal;
                    case NewSurvivalGameParameters.ResourceDistribution.Random:
                        return this.Map(UnityEngine.Random.Range(0f, 1f), this.lowExtreme, this.ideal, this.highExtreme);
                    case NewSurvivalGameParameters.ResourceDistribution.Fair:
                        // Fair moves both ends half-way toward the ideal, so 0.2, 0.5 and 0.8
                        // become a range from 0.35 to 0.65.
                        return this.Map(UnityEngine.Random.Range(0f, 1f), (this.lowExtreme + this.ideal) / 2f, this.ideal, (this.highExtreme + this.ideal) / 2f);
                    default:
                        return -1f;
                }
            }

            /// <summary>
            /// Maps [0,1] piecewise linearly: 0 gives low, 0.5 gives middle and 1 gives high. For
            /// example, with 0, 10 and 30, an input of 0.25 gives 5 and 0.75 gives 20.
            /// </summary>
            public float Map(float random, float low, float middle, float high)
            {
                if (random < 0.5f)
                {
                    return random / 0.5f * (middle - low) + low;
                }
                return (random - 0.5f) / 0.5f * (high - middle) + middle;
            }
        }
    }
}
