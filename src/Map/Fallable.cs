/*
 * Plays a fall animation for a map entity. The first sprite rotates to 90 × direction degrees
 * around z with an accelerating ease, and after fadeDelay the entity fades out and is removed.
 * FallAndFade stores the map and the flag that the delayed Fade call relies on. Fade can place
 * entityAfterFall in the entity's spot through PlantUtil.
 */
namespace Jalmeria.Map {
using DG.Tweening;
using Jalmeria.Map.Plant;
using Jalmeria.Village;
using UnityEngine;

public class Fallable : MonoBehaviour
{
    private const float FALL_DURATION = 1.5f;
    private const float FADE_DELAY = 1.25f;
    private const float FADE_DURATION = 0.5f;
    private LevelMap levelMap;
    private bool addNextEntity = false;

    public MapEntity entityAfterFall;
    public void FallAndFade(LevelMap levelMap, int direction, float fallDuration = FALL_DURATION, float fadeDelay = FADE_DELAY, bool addNextEntity = true)
    {
        this.addNextEntity = addNextEntity;

        this.levelMap = levelMap;
        GetComponent<Jalmeria.Map.Renderer.MapEntityRenderer>().GetSprites(levelMap)[0].transform.DOLocalRotate(new Vector3(0f, 0f, 90 * direction), fallDuration).SetEase(Ease.InCubic);
        Invoke("Fade", fadeDelay);
    }

    private void Fade()
    {
        MapUtility.RemoveMapEntityWithFadeOut(GetComponent<MapEntity>(), levelMap, true, FADE_DURATION);

        if (addNextEntity) 
        {
            MapEntity me = GetComponent<MapEntity>();
            PlantUtil.AddNextEntity(entityAfterFall, me, Village.Instance.levelMap, Village.Instance.levelMap.calendar.turn, PlantUtil.IsSnowy(me, Village.Instance.levelMap), FALL_DURATION);
        }
    }
}
}
