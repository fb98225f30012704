// Stand-in for Unity's scene manager, audio mixer and video player, and for the TextMeshPro and
// Cinemachine packages, written from the scripts' own calls. No renderer and no real physics engine.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host builds the named scene at the end of this frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pending = sceneName;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the values of the parameters that it exposes.</summary>
    public class AudioMixer : Object
    {
        public readonly Dictionary<string, float> exposed = new();

        public AudioMixer(params string[] exposedNames)
        {
            foreach (var n in exposedNames)
                exposed[n] = 0;
        }

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
                return false;
            exposed[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Plays a clip of length seconds from the first frame and raises loopPointReached at its end.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public double length;
        public double time;

        void Update()
        {
            if (time >= length)
                return;
            time += Time.deltaTime;
            if (time >= length)
                loopPointReached?.Invoke(this);
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    /// <summary>Shakes no camera: counts the impulses, which the host reads and clears.</summary>
    public class CinemachineImpulseSource : Behaviour
    {
        public int impulses;
        public void GenerateImpulse(Vector3 velocity) => impulses++;
    }
}
