/*
 * Test component that, when A is pressed, flies the sprite along a curved path to dest while
 * fading it in, and while B is held puts it back at its starting position, faded out. The start
 * position is recorded once in Start and reused by both keys.
 */
using UnityEngine;
using DG.Tweening;

public class TestDOTween : MonoBehaviour
{
    public Vector2 dest;
    public float dy;
    public float duration;

    private Vector2 orig;

    void Start()
    {
        orig = new Vector2(transform.position.x, transform.position.y);
    }

    void Update()
    {
        // Only the press starts the path and fade tweens, not each frame the key is held.
        if (Input.GetKeyDown(KeyCode.A))
        {
            // The waypoints make an arc above the straight route: a tenth of the way in at height
            // dy, the midpoint at 1.25 × dy, and a tenth short of dest at dy above it.
            float dx = (dest.x - orig.x) / 10f;
            Vector2 wayPoint1 = new Vector2(orig.x + dx, orig.y + dy);
            Vector2 wayPoint2 = new Vector2(orig.x + (dest.x - orig.x)/2f, orig.y + dy * 1.25f);
            Vector2 wayPoint3 = new Vector2(dest.x - dx, dest.y + dy);

            transform.DOPath(new Vector3[] { wayPoint1, wayPoint2, wayPoint3, dest}, duration, PathType.CatmullRom, PathMode.TopDown2D).SetEase(Ease.InOutSine);
            // The fade-in takes a fifth of the flight time, so the sprite is fully visible early
            // in the arc.
            GetComponent<SpriteRenderer>().DOFade(1f, duration/5f).SetEase(Ease.InOutSine);
        }
        else if (Input.GetKey(KeyCode.B))
        {
            // Checked every frame while B is held, so the sprite keeps snapping back to its start
            // and starting a short fade-out.
            transform.position = orig;
            GetComponent<SpriteRenderer>().DOFade(0f, .1f);
        }
    }
}
