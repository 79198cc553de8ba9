// Stand-in for FMOD's Unity integration (FMODUnity): RuntimeManager, StudioEventEmitter and [EventRef]; nothing plays.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as the path of an FMOD event.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    /// <summary>Entry point of the FMOD runtime: event instances, one-shots and VCAs.</summary>
    public static class RuntimeManager
    {
        internal static readonly Dictionary<string, float> vcaVolumes = new Dictionary<string, float>();

        public static EventInstance CreateInstance(string path)
        {
            return new EventInstance(path);
        }

        /// <summary>Would play the event once; the stand-in does nothing.</summary>
        public static void PlayOneShot(string path, Vector3 position = default)
        {
        }

        public static VCA GetVCA(string path)
        {
            return new VCA { path = path };
        }
    }

    /// <summary>Component that plays its Event.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        /// <summary>Path of the event.</summary>
        public string Event;
        private EventInstance instance;

        public void Play()
        {
            instance = RuntimeManager.CreateInstance(Event);
            instance.start();
        }
    }
}
