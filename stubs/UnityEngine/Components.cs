// Stand-in for the Unity engine's components and assets (Animator, renderers, Material, Texture,
// audio, Light, Collider): they hold the values the scripts set; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Records the state last played and the parameters set; there are no clips.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1;
        public string lastPlayed { get; internal set; }
        Dictionary<string, int> integers = new Dictionary<string, int>();

        public void Play(string stateName)
        {
            lastPlayed = stateName;
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        internal override Component Clone()
        {
            Animator clone = (Animator)base.Clone();
            clone.integers = new Dictionary<string, int>(integers);
            return clone;
        }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field here, so renderers given the same Material share it; in Unity, reading
        /// material makes a copy for this renderer first.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>
        /// Always one element, the material field itself, unlike Unity, which returns all of the
        /// renderer's materials.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTexture(string name, Texture texture)
        {
            textures[name] = texture;
        }

        public Texture GetTexture(string name)
        {
            return textures.TryGetValue(name, out Texture texture) ? texture : null;
        }

        public void SetTextureOffset(string name, Vector2 offset)
        {
            offsets[name] = offset;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 offset) ? offset : new Vector2();
        }
    }

    public class Texture : Object
    {
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// <summary>A clip plays from Play until its length has passed in game time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        double endsAt = -1;

        public bool isPlaying { get { return clip != null && Time.timeAsDouble < endsAt; } }

        public void Play()
        {
            // With no clip this throws a NullReferenceException, unlike Unity, which plays
            // nothing.
            endsAt = Time.timeAsDouble + clip.length;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Collider : Component
    {
    }
}
