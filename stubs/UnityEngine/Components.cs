// Stand-in for Unity's built-in components and assets (not Unity): camera, canvas, audio, renderers,
// particles and sorting groups. Art and sound are blank placeholders: a Sprite or AudioClip is a named object.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            // Always projects as an orthographic camera looking along +z, ignoring the transform's
            // rotation, unlike Unity, which also handles perspective and rotated cameras.
            var unitsPerPixel = 2 * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (screen.y - Screen.height / 2f) * unitsPerPixel, p.z + screen.z);
        }

        public Ray ScreenPointToRay(Vector3 screen) => new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0)), Vector3.forward);
    }

    public class Canvas : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;
        public bool loop;
        [System.NonSerialized] private bool _playing;

        /// <summary>A blank clip ends at once; only a looping one keeps playing.</summary>
        public bool isPlaying => _playing && loop;
        public void Play() => _playing = true;
        public void Stop() => _playing = false;
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, never null, unlike Unity, which gives null for a name it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        /// <summary>
        /// Both setters discard their values, unlike Unity, which stores them on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool _playing;
        public void Play() => _playing = true;
        public void Stop() => _playing = false;
        public bool IsAlive() => _playing;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
