/*
 * Shows the ok or ko sprite as the icon background, depending on whether a storage requirement is
 * satisfied.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageRequirementIcon : MonoBehaviour
{
    public Image backgroundImage;
    public Sprite okSprite;
    public Sprite koSprite;

    public void SetOK(bool ok)
    {
        backgroundImage.sprite = ok ? okSprite : koSprite;
    }
}
