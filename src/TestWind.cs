/*
 * Holds a LevelMap reference set in the Inspector and has no behaviour of its own.
 */
using Jalmeria.Map;
using UnityEngine;

public class TestWind : MonoBehaviour
{
    public LevelMap levelMap;
}
