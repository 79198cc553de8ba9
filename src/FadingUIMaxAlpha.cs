/*
 * Per-Graphic settings read by FadingUI.FadeTo: an alpha cap and an opt-out flag.
 */
using UnityEngine;

public class FadingUIMaxAlpha : MonoBehaviour
{
    public float maxAlpha = 0f;
    public bool notAffected = false;
}
