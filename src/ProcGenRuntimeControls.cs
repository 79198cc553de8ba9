/*
 * Gives keyboard control over a map generator at run time. It mirrors the generator's state text
 * in a label, rebuilds the map with a new size and seed or with the current seed, and pans and
 * zooms an orthographic camera. moveDirections and zoomAmounts are indexed with the positions of
 * moveKeyCodes and zoomKeyCodes, so each must be at least as long as its key array.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ProcGenRuntimeControls : MonoBehaviour
{
    public KeyCode[] newMapKeyCodes;
    public KeyCode[] moveKeyCodes;
    public Vector2I[] moveDirections;
    public KeyCode[] zoomKeyCodes;
    public float[] zoomAmounts;
    public float moveAmount;
    public Jalmeria.ProcGen.MapGenerator mapGenerator;
    public static ProcGenRuntimeControls instance;
    public Camera mainCamera;
    public Text stateText;

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        // The texts are compared first so that the label is assigned only when the state changes.
        if (stateText.text != mapGenerator.state)
        {
            stateText.text = mapGenerator.state;
        }
        for (int i = 0; i < newMapKeyCodes.Length; i++)
        {
            if (Input.GetKeyDown(newMapKeyCodes[i]))
            {
                // The key's index selects a power of two: the first key gives size 1, the fourth
                // gives 8 and the seventh gives 64.
                int size = (int)Mathf.Pow(2f, i);
                StartCoroutine(RegenerateMap(size, true));
            }
        }
        for (int j = 0; j < moveKeyCodes.Length; j++)
        {
            if (Input.GetKey(moveKeyCodes[j]))
            {
                // The step is scaled by orthographicSize, so panning moves the same share of the
                // view at any zoom.
                mainCamera.transform.position += (Vector3)(moveDirections[j] * moveAmount * mainCamera.orthographicSize);
            }
        }
        for (int k = 0; k < zoomKeyCodes.Length; k++)
        {
            if (Input.GetKeyDown(zoomKeyCodes[k]))
            {
                // The factor scales the view's half-height, so a value below 1 zooms in and a
                // value above 1 zooms out.
                mainCamera.orthographicSize *= zoomAmounts[k];
            }
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space rebuilds the map at its current size and keeps the current seed and settings.
            StartCoroutine(RegenerateMap(mapGenerator.levelMap.size, false));
        }
    }

    /// <summary>
    /// The map is hidden while it is cleared and its cells rebuilt, and shown again for Generate,
    /// which finds the cells' elements only on active cells. The yields let destroyed children go
    /// away before Init and Generate run.
    /// </summary>
    private IEnumerator RegenerateMap(int size, bool newSeed = true)
    {
        mapGenerator.levelMap.gameObject.SetActive(false);
        Jalmeria.Utility.RemoveAllChildren(mapGenerator.levelMap.Cells);
        Jalmeria.Utility.RemoveAllChildren(mapGenerator.levelMap.GetEntitiesParent());
        yield return null;
        mapGenerator.levelMap.Init(size);
        yield return null;
        if (newSeed) {
            mapGenerator.seed = Random.Range(int.MinValue, int.MaxValue).ToString();
            // Amplitude and smoothing scale with the size relative to 64: size 32 gives an
            // amplitude of 200 and a smooth factor of 2, and size 1 gives an amplitude of 6 by
            // integer division.
            mapGenerator.altitudeAmplitude = size * 400 / 64;
            mapGenerator.globalSmoothFactor = 64f / size;
        }
        Debug.Log("Size and seed: " + size + ", " + mapGenerator.seed);
        mapGenerator.levelMap.gameObject.SetActive(true);
        yield return StartCoroutine(mapGenerator.Generate());
        Debug.Log("bleigh");
    }
}
