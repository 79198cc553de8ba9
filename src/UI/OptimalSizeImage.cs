using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    /// <summary>
    /// Sizes the Image on this object to fit its parent without blurring its sprite.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class OptimalSizeImage : MonoBehaviour
    {
        /// <summary>
        /// While the parent has no size yet (layout not done), the image gets no size either.
        /// </summary>
        public void AdjustSize()
        {
            Utility.MakeImageFitParentButNotPixelated(GetComponent<Image>());
        }
    }
}
