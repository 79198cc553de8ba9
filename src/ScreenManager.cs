/*
 * Keeps the game's screen resolution in line with saved player preferences and offers a filtered
 * list of choices. Awake builds that list from distinct sizes at least 600 pixels high. Start then
 * applies either the stored size or the last size Screen.resolutions reports. Every change goes
 * through ApplyResolution, which may write PlayerPrefs, calls screenSizeChangeListeners and
 * records the size that CurrentResolutionIndex looks up. GetMaxUIScaleX10 derives a whole-number
 * UI scale bound from a size.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    public delegate void OnScreenSizeChanged(int width, int height);

    /// <summary>
    /// Parallel lists: the same index gives a resolution and its "width x height" label.
    /// </summary>
    List<Resolution> validResolutions;
    List<string> validResolutionStrings;

    Resolution currentResolution;
    public OnScreenSizeChanged screenSizeChangeListeners;

    static int BIGGEST_UI_WIDTH = 1414;
    static int BIGGEST_UI_HEIGHT = 1000;
    static int MIN_HEIGHT = 600;

    void Awake()
    {
        InitValidResolutions();
    }

    void Start()
    {
        if (PlayerPrefsResolutionExists())
        {
            Resolution resolution = GetPlayerPrefsResolution();
            if (IsResolutionValid(resolution))
            {
                // A stored size that the screen still offers is applied with the stored fullscreen
                // flag, and PlayerPrefs are not rewritten.
                ApplyResolution(resolution, (PlayerPrefs.GetInt("ResolutionFullscreen") != 0), false);
            }
            else //if the PlayerPrefs contain resolution that are not valid on anymore
            {
                // PlayerPrefs keep the old value, so this fallback repeats on every start until a
                // new size is saved.
                ApplyResolution(GetDefaultResolution(), Screen.fullScreen, false);
            }
        }
        else
        {
            // On the first run the default size is applied and written to PlayerPrefs.
            ApplyResolution(GetDefaultResolution(), Screen.fullScreen, true);
        }
    }

    public void ApplyResolution(Resolution resolution, bool fullscreen, bool updatePlayerPrefs, bool force = true)
    {
        ApplyResolution(resolution.width, resolution.height, fullscreen, updatePlayerPrefs, force);
    }
    public void ApplyResolution(int width, int height, bool fullscreen, bool updatePlayerPrefs, bool force = true)
    {
        // With force false, the call does nothing when the screen size and fullscreen flag already
        // match; Start relies on the default true.
        if (force || (Screen.currentResolution.width != width || Screen.currentResolution.height != height || Screen.fullScreen != fullscreen))
        {
            Screen.SetResolution(width, height, fullscreen);
            if (updatePlayerPrefs)
            {
                PlayerPrefs.SetInt("ResolutionWidth", width);
                PlayerPrefs.SetInt("ResolutionHeight", height);
                PlayerPrefs.SetInt("ResolutionFullscreen", fullscreen ? 1 : 0);
                PlayerPrefs.Save();
            }
            if (screenSizeChangeListeners != null)
            {
                // Listeners get the new size before currentResolution is updated; only width and
                // height are kept there, and the refresh rate stays 0.
                screenSizeChangeListeners(width, height);
            }
            currentResolution = new Resolution();
            currentResolution.width = width;
            currentResolution.height = height;
        }
    }
    public bool IsResolutionValid(Resolution resolution)
    {
        return IsResolutionValid(resolution.width, resolution.height);
    }
    /// <summary>
    /// Checks against the full Screen.resolutions list, not the filtered one, so a size under 600
    /// pixels high still counts as valid.
    /// </summary>
    public bool IsResolutionValid(int width, int height)
    {
        foreach (Resolution res in Screen.resolutions)
        {
            if (res.width == width && res.height == height)
            {
                return true;
            }
        }
        return false;
    }
    public Resolution GetDefaultResolution()
    {
        return Screen.resolutions[Screen.resolutions.Length - 1];
    }

    public bool PlayerPrefsResolutionExists()
    {
        return PlayerPrefs.HasKey("ResolutionWidth");
    }
    /// <summary>
    /// A missing height key reads as 0; the refresh rate is taken from the current screen.
    /// </summary>
    public Resolution GetPlayerPrefsResolution()
    {
        return new Resolution()
        {
            width = PlayerPrefs.GetInt("ResolutionWidth"),
            height = PlayerPrefs.GetInt("ResolutionHeight"),
            refreshRate = Screen.currentResolution.refreshRate
        };
    }

    public List<string> ValidResolutionStrings
    {
        get
        {
            return validResolutionStrings;
        }
    }
    /// <summary>
    /// Heights below MIN_HEIGHT are dropped, and sizes that differ only in refresh rate keep only
    /// the first one seen. Inserting at 0 reverses the order Screen.resolutions reports.
    /// </summary>
    private void InitValidResolutions()
    {
        validResolutions = new List<Resolution>();
        validResolutionStrings = new List<string>();
        foreach (Resolution res in Screen.resolutions)
        {
            if (res.height >= MIN_HEIGHT && !ContainsResolution(validResolutions, res))
            {
                validResolutions.Insert(0, res);
                validResolutionStrings.Insert(0, ResolutionToString(res));
            }
        }
    }
    private bool ContainsResolution(List<Resolution> list, Resolution res)
    {
        foreach (Resolution listedResolution in list)
        {
            if (listedResolution.width == res.width && listedResolution.height == res.height)
            {
                return true;
            }
        }
        return false;
    }

    public int CurrentResolutionIndex
    {
        get
        {
            int index = validResolutionStrings.IndexOf(ResolutionToString(currentResolution));
            // A current size that is not in the list reports index 0.
            return index == -1 ? 0 : index;
        }
    }

    private string ResolutionToString(Resolution resolution)
    {
        return resolution.width + " x " + resolution.height;
    }

    public List<Resolution> ValidResolutions
    {
        get
        {
            return validResolutions;
        }
    }

    public static float GetMaxUIScaleX10(Resolution resolution)
    {
        return GetMaxUIScaleX10(resolution.width, resolution.height);
    }
    /// <summary>
    /// For example, 1920 x 1080 gives floor(1920 / 1414 * 10) = 13 and floor(1080 / 1000 * 10) =
    /// 10, so 10 is returned. The result is always a whole number despite the float return type.
    /// </summary>
    public static float GetMaxUIScaleX10(int width, int height)
    {
        int flooredXRatio = Mathf.FloorToInt((width / (float)BIGGEST_UI_WIDTH) * 10);
        int flooredYRatio = Mathf.FloorToInt((height / (float)BIGGEST_UI_HEIGHT) * 10);
        return Mathf.Min(flooredXRatio, flooredYRatio);
    }
}
