// Stand-in for the FMOD Studio runtime and its Unity integration, not FMOD: the members src/ calls,
// written from those calls. There are no banks, so every event path is accepted and every event
// plays for one fixed length of unscaled time. It writes a line, "[FMOD] ...", when an event starts,
// stops or pauses, when one of its parameters changes value and when a bus is paused.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_PARAM, ERR_EVENT_NOTFOUND }

    public struct ATTRIBUTES_3D
    {
        public Vector3 position;
    }

    public struct DSP_STATE { }

    public delegate RESULT DSP_READCALLBACK(ref DSP_STATE dsp_state, global::System.IntPtr inbuffer, global::System.IntPtr outbuffer, uint length, int inchannels, ref int outchannels);

    public struct DSP_DESCRIPTION
    {
        public DSP_READCALLBACK read;
    }

    public enum DSP_FFT { WINDOWSIZE, WINDOWTYPE }
    public enum DSP_FFT_WINDOW { RECT, HAMMING }
    public enum CHANNELCONTROL_DSP_INDEX { TAIL = -1, HEAD = 0 }

    public class DSP
    {
        public DSP_DESCRIPTION description;
        public readonly Dictionary<int, int> intParameters = new Dictionary<int, int>();

        public RESULT setParameterInt(int index, int value)
        {
            intParameters[index] = value;
            return RESULT.OK;
        }

        /// <summary>Nothing native to free here.</summary>
        public RESULT release() => RESULT.OK;
    }

    public class ChannelGroup
    {
        /// <summary>The chain of DSPs, head first.</summary>
        public readonly List<DSP> dsps = new List<DSP>();

        public RESULT addDSP(int index, DSP dsp)
        {
            if (index < 0 || index > dsps.Count) dsps.Add(dsp);
            else dsps.Insert(index, dsp);
            return RESULT.OK;
        }

        public RESULT removeDSP(DSP dsp) => dsps.Remove(dsp) ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
    }

    public class System
    {
        readonly ChannelGroup master = new ChannelGroup();

        public RESULT createDSP(ref DSP_DESCRIPTION description, ref DSP dsp)
        {
            dsp = new DSP { description = description };
            return RESULT.OK;
        }

        public RESULT getMasterChannelGroup(out ChannelGroup channelgroup)
        {
            channelgroup = master;
            return RESULT.OK;
        }
    }
}

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public class EventInstance
    {
        /// <summary>How long every event plays, in unscaled seconds (the real lengths are in the banks).</summary>
        public const float length = 2f;
        internal static readonly List<EventInstance> playing = new List<EventInstance>();

        public readonly string path;
        ATTRIBUTES_3D attributes;
        bool paused;
        readonly List<string> names = new List<string>();
        readonly List<float> values = new List<float>();
        PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        float end, left;

        internal EventInstance(string path) => this.path = path;

        static void Report(string what) => Debug.Log("[FMOD] " + what);

        /// <summary>Stops the events whose time is up; the engine stand-in calls it every frame.</summary>
        internal static void Tick()
        {
            foreach (var e in playing.Where(e => !e.paused && Time.unscaledTime >= e.end).ToList()) e.Stop();
        }

        void Stop()
        {
            state = PLAYBACK_STATE.STOPPED;
            playing.Remove(this);
            Report("stop " + path);
        }

        public RESULT start()
        {
            playing.Remove(this);
            playing.Add(this);
            state = PLAYBACK_STATE.PLAYING;
            paused = false;
            end = Time.unscaledTime + length;
            Report("start " + path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            if (state == PLAYBACK_STATE.PLAYING) Stop();
            return RESULT.OK;
        }

        /// <summary>A released event still plays to its end.</summary>
        public RESULT release() => RESULT.OK;

        /// <summary>A paused event's clock holds until it resumes.</summary>
        public RESULT setPaused(bool pause)
        {
            if (pause == paused) return RESULT.OK;
            if (pause) left = end - Time.unscaledTime;
            else end = Time.unscaledTime + left;
            paused = pause;
            Report((pause ? "pause " : "resume ") + path);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = this.state;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            this.attributes = attributes;
            return RESULT.OK;
        }

        public RESULT getParameterCount(out int count)
        {
            count = names.Count;
            return RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return RESULT.ERR_INVALID_PARAM;
            int i = names.IndexOf(name);
            if (i < 0) { names.Add(name); values.Add(float.NaN); i = names.Count - 1; }
            return setParameterValueByIndex(i, value);
        }

        public RESULT setParameterValueByIndex(int index, float value)
        {
            if (index < 0 || index >= names.Count) return RESULT.ERR_INVALID_PARAM;
            if (values[index] != value) Report(path + " " + names[index] + " = " + value);
            values[index] = value;
            return RESULT.OK;
        }

        public RESULT getParameterValue(string name, out float value, out float finalvalue) =>
            getParameterValueByIndex(string.IsNullOrEmpty(name) ? -1 : names.IndexOf(name), out value, out finalvalue);

        public RESULT getParameterValueByIndex(int index, out float value, out float finalvalue)
        {
            bool known = index >= 0 && index < names.Count;
            value = finalvalue = known ? values[index] : 0f;
            return known ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }
    }

    public class EventDescription
    {
        readonly string path;

        internal EventDescription(string path) => this.path = path;

        public RESULT createInstance(out EventInstance instance)
        {
            instance = new EventInstance(path);
            return RESULT.OK;
        }
    }

    public class Bus
    {
        readonly string path;
        bool paused;
        float volume = 1f;

        internal Bus(string path) => this.path = path;

        public RESULT setPaused(bool pause)
        {
            if (pause != paused) Debug.Log("[FMOD] " + path + (pause ? " paused" : " resumed"));
            paused = pause;
            return RESULT.OK;
        }

        public RESULT getPaused(out bool paused)
        {
            paused = this.paused;
            return RESULT.OK;
        }

        public RESULT getVolume(out float volume, out float finalvolume)
        {
            volume = finalvolume = this.volume;
            return RESULT.OK;
        }

        public RESULT stopAllEvents(STOP_MODE mode)
        {
            foreach (var e in EventInstance.playing.ToList()) e.stop(mode);
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    [global::System.AttributeUsage(global::System.AttributeTargets.Field)]
    public class EventRefAttribute : global::System.Attribute { }

    public static class RuntimeManager
    {
        static readonly Dictionary<string, EventDescription> descriptions = new Dictionary<string, EventDescription>();
        static readonly Dictionary<string, Bus> buses = new Dictionary<string, Bus>();

        public static FMOD.System LowlevelSystem { get; private set; } = new FMOD.System();

        internal static void Reset()
        {
            foreach (var e in EventInstance.playing.ToList()) e.stop(STOP_MODE.IMMEDIATE);
            descriptions.Clear();
            buses.Clear();
            LowlevelSystem = new FMOD.System();
        }

        public static EventDescription GetEventDescription(string path)
        {
            if (!descriptions.TryGetValue(path, out var d)) descriptions[path] = d = new EventDescription(path);
            return d;
        }

        public static EventInstance CreateInstance(string path)
        {
            GetEventDescription(path).createInstance(out var instance);
            return instance;
        }

        public static Bus GetBus(string path)
        {
            if (!buses.TryGetValue(path, out var b)) buses[path] = b = new Bus(path);
            return b;
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody = null) =>
            instance.set3DAttributes(transform.To3DAttributes());

        public static void PlayOneShot(string path, Vector3 position)
        {
            var instance = CreateInstance(path);
            instance.set3DAttributes(new FMOD.ATTRIBUTES_3D { position = position });
            instance.start();
            instance.release();
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Transform transform) => new FMOD.ATTRIBUTES_3D { position = transform.position };
    }
}
