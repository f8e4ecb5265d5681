// Stand-in for Unity's engine (UnityEngine) camera, physics, UI and state-holding parts: plain C#, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Orthographic, looking along +z; orthographicSize is half the screen height in world units.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        /// <summary>
        /// Takes the first enabled Camera on any active object, with no tag check; Unity's
        /// Camera.main returns only an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => EngineLoop.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<Camera>().FirstOrDefault(c => c.enabled);
        public float aspect => (float)Screen.width / Screen.height;
        float Scale => Screen.height / (2 * orthographicSize);

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) * Scale + Screen.width / 2f, (p.y - c.y) * Scale + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3((s.x - Screen.width / 2f) / Scale + c.x, (s.y - Screen.height / 2f) / Scale + c.y, s.z + c.z);
        }

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0.3f)), Vector3.forward);
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        // The ray is taken to run along +z: a box is hit when its x/y extent holds the origin; the nearest wins.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var box = EngineLoop.all.Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g.comps.OfType<BoxCollider>())
                .Where(b => Mathf.Abs(origin.x - b.transform.position.x) <= b.size.x / 2 && Mathf.Abs(origin.y - b.transform.position.y) <= b.size.y / 2
                    && b.transform.position.z - b.size.z / 2 - origin.z <= maxDistance)
                .OrderBy(b => b.transform.position.z - b.size.z / 2).FirstOrDefault();
            hitInfo = new RaycastHit { transform = box?.transform };
            return box != null;
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam ? cam.WorldToScreenPoint(worldPoint) : worldPoint;

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = (cam ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint) - rect.position;
            // Always true here and only subtracts rect.position; Unity converts into the
            // rectangle's local space and returns false when the point cannot be projected onto
            // its plane.
            return true;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new();
        public float speed = 1;
        public List<string> triggers = new();

        public static int StringToHash(string name)
        {
            int h = name.Aggregate(17, (a, c) => a * 31 + c);
            names[h] = name;
            return h;
        }

        /// <summary>
        /// Only records the trigger name; Unity's SetTrigger drives the animator's state machine.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetTrigger(int id) => triggers.Add(names.TryGetValue(id, out var n) ? n : id.ToString());
    }

    public class AudioSource : Behaviour
    {
        public List<AudioClip> played = new();
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }
}
