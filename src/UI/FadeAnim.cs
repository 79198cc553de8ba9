/*
 * Fades groups of Graphics up to full opacity when StartAnim is called, each group with its own
 * duration and start delay.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class FadeAnim : MonoBehaviour
    {
        public FadeData[] fadeDatas;

        public void StartAnim()
        {
                foreach (FadeData fd in fadeDatas)
                {
                    foreach (Graphic graphic in fd.graphics)
                    {
                        graphic.DOFade(1f, fd.duration).SetDelay(fd.delay);
                    }
                }
        }

        /// <summary>
        /// Serializable so the groups can be edited in the Unity Inspector.
        /// </summary>
        [Serializable]
        public class FadeData
        {
                public Graphic[] graphics;
                public float duration;
                public float delay;
        }
    }
}
