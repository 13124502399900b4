// Stand-in for the Unity engine (not the engine): rendering, animation and sound only keep a
// record of what the scripts set, for the host to read; nothing is drawn, played or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect;

        /// <summary>Host-only: a sprite of that size in pixels.</summary>
        public Sprite(Rect rect)
        {
            this.rect = rect;
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public float speed = 1;

        public void SetTrigger(string name) => parameters[name] = 1;
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;

        /// <summary>A bool, or a trigger that was set.</summary>
        public bool GetBool(string name) => GetFloat(name) != 0;
        public float GetFloat(string name) => parameters.TryGetValue(name, out float value) ? value : 0;
        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out float weight) ? weight : 0;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Cloth : Component
    {
        public Vector3 externalAcceleration;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
