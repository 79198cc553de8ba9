/*
 * Holds serializable noise settings: octave count, persistence and smoothing. It also holds a
 * private offset pair that can only be set together through SetDelta and is read back through Dx
 * and Dy.
 */
using System;
using UnityEngine;

namespace Jalmeria.ProcGen
{
    [Serializable]
    public class NoiseParameters
    {
        public int octaves;
        public float persistence;
        public float smooth;
        private float dx;
        private float dy;

        public void SetDelta(float dx, float dy)
        {
            this.dx = dx;
            this.dy = dy;
        }

        public float Dx
        {
            get
            {
                return dx;
            }
        }

        public float Dy
        {
            get
            {
                return dy;
            }
        }
    }
}
