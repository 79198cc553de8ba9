// Stand-in for Unity's Screen and Resolution (UnityEngine): a fixed list of resolutions and the current one.
namespace UnityEngine
{
    /// <summary>A display mode.</summary>
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    /// <summary>The window: 1280x720, 1600x900 or 1920x1080; SetResolution changes it.</summary>
    public static class Screen
    {
        private static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static Resolution[] resolutions => (Resolution[])modes.Clone();

        public static Resolution currentResolution { get; private set; } = modes[2];

        public static int width => currentResolution.width;

        public static int height => currentResolution.height;

        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height, refreshRate = 60 };
            fullScreen = fullscreen;
        }

        internal static void Reset() => SetResolution(1920, 1080, true);
    }
}
