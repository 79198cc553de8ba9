// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio): event instances and VCAs that hold their state; nothing plays.
using System.Collections.Generic;

namespace FMOD
{
    /// <summary>Result code of an FMOD call; the stand-in always succeeds.</summary>
    public enum RESULT
    {
        OK
    }
}

namespace FMOD.Studio
{
    /// <summary>How an event instance stops.</summary>
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>Whether an event instance is playing.</summary>
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    /// <summary>Handle of one playing copy of an event: holds its state, volume and parameters.</summary>
    public struct EventInstance
    {
        internal string path;
        private bool playing;
        private float volume;
        private Dictionary<string, float> parameters;

        internal EventInstance(string path)
        {
            this.path = path;
            playing = false;
            volume = 1f;
            parameters = new Dictionary<string, float>();
        }

        public RESULT start()
        {
            playing = true;
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            playing = false;
            return RESULT.OK;
        }

        /// <summary>PLAYING from start until stop (sounds never end by themselves here).</summary>
        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            (parameters ??= new Dictionary<string, float>())[name] = value;
            return RESULT.OK;
        }
    }

    /// <summary>Handle of a volume control; its volume is kept by the runtime manager under its path.</summary>
    public struct VCA
    {
        internal string path;

        public RESULT setVolume(float volume)
        {
            FMODUnity.RuntimeManager.vcaVolumes[path] = volume;
            return RESULT.OK;
        }

        /// <summary>Gives the volume last set (1 at first) as both the set and the final volume.</summary>
        public RESULT getVolume(out float volume, out float finalVolume)
        {
            if (!FMODUnity.RuntimeManager.vcaVolumes.TryGetValue(path, out volume))
            {
                volume = 1f;
            }
            finalVolume = volume;
            return RESULT.OK;
        }
    }
}
