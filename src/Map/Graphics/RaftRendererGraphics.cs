/*
 * Finds which villager sprite renderer shows the same sprite as the given skin, and returns -1
 * when none matches.
 */
namespace Jalmeria.Map.Graphics {
using UnityEngine;

public class RaftRendererGraphics : SimpleRendererGraphics
{
    public SpriteRenderer[] villagerSpriteRenderers;

    public int GetSpriteVillagerIndex(int skinIndex)
    {
        for (int i = 0; i < villagerSpriteRenderers.Length; i++)
        {
            if (GetSkin(skinIndex).GetComponent<SpriteRenderer>().sprite == villagerSpriteRenderers[i].sprite)
            {
                return i;
            }
        }
        return -1;
    }
}
}
