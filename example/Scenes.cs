// The host's scenes: Unity can't run here, so this builds in code what the scene files would hold,
// one GameObject per scene object, and wires serialized fields as the Unity editor would.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    public const int SeatLayer = 8;
    public const int RecycleLayer = 9;

    /// <summary>
    /// Inactive root kept across scenes: prefabs live under it and never run.
    /// </summary>
    public static GameObject Prefabs;

    /// <summary>
    /// Clears the engine, builds the prefabs, registers both scenes and loads "MergeScene".
    /// </summary>
    public static void Start()
    {
        EngineLoop.Reset();
        Prefabs = new GameObject("Prefabs");
        Prefabs.SetActive(false);
        Object.DontDestroyOnLoad(Prefabs);
        HangarPrefabs();
        DropPrefabs();
        HomePrefabs();
        GamePrefabs();
        SceneManager.AddScene("MergeScene", () => Build("MergeScene", scene =>
        {
            Hangar(scene);
            Drops(scene);
            Home(scene);
        }));
        SceneManager.AddScene("GameScene", () => Build("GameScene", scene => Game(scene)));
        SceneManager.LoadScene("MergeScene");
    }

    static partial void HangarPrefabs();
    static partial void DropPrefabs();
    static partial void HomePrefabs();
    static partial void GamePrefabs();
    static partial void Hangar(GameObject scene);
    static partial void Drops(GameObject scene);
    static partial void Home(GameObject scene);
    static partial void Game(GameObject scene);
    static partial void Shared(GameObject scene);

    static void Build(string name, Action<GameObject> parts)
    {
        if (Object.FindObjectOfType<GameDontDestroy>() == null)
        {
            new GameObject("GameDontDestroy").AddComponent<GameDontDestroy>();
        }
        var scene = new GameObject(name);
        scene.SetActive(false);
        var camera = Add<Camera>(scene, "Main Camera");
        camera.orthographic = true;
        camera.orthographicSize = 9.6f;
        camera.transform.position = new Vector3(0, 0, -10);
        Shared(scene);
        parts(scene);
        Fill(scene);
        scene.SetActive(true);
    }

    /// <summary>
    /// A child object holding a T; UI types get a RectTransform.
    /// </summary>
    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return (T)Add(parent, name, typeof(T));
    }

    static Component Add(GameObject parent, string name, Type type)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        return type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }

    /// <summary>
    /// Sets a serialized field, public or not, as the editor would.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    static FieldInfo Field(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                return field;
            }
        }
        throw new MissingFieldException(name);
    }

    /// <summary>
    /// Fills the unassigned serialized fields of every game component under root.
    /// </summary>
    public static void Fill(GameObject root)
    {
        foreach (var component in root.GetComponentsInChildren<Component>(true))
        {
            FillBlanks(component);
        }
    }

    /// <summary>
    /// Serialized Object fields left unassigned get a blank child object of that type, and unset
    /// arrays an empty one, as a scene file would hold them.
    /// </summary>
    static void FillBlanks(Component component)
    {
        if (component.GetType().Assembly == typeof(GameObject).Assembly)
        {
            return;
        }
        for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(component) is object value && !(value is Object o && o == null))
                {
                    continue;
                }
                if (field.FieldType.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                }
                else if (field.FieldType == typeof(GameObject))
                {
                    field.SetValue(component, Add(component.gameObject, field.Name, typeof(Transform)).gameObject);
                }
                else if (typeof(Component).IsAssignableFrom(field.FieldType))
                {
                    var blank = Add(component.gameObject, field.Name, field.FieldType);
                    field.SetValue(component, blank);
                    FillBlanks(blank);
                }
            }
        }
    }

    public static Vector3 Screen(Component target)
    {
        return Camera.main.WorldToScreenPoint(target.transform.position);
    }

    /// <summary>
    /// Steps frames of the given length until the seconds have passed.
    /// </summary>
    public static void Run(float seconds, float frame = 0.02f)
    {
        for (float t = 0; t < seconds; t += frame)
        {
            EngineLoop.Step(frame);
        }
    }

    public static void Tap(Component target)
    {
        Input.SetMouse(Screen(target), true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Screen(target), false);
        EngineLoop.Step(0.02f);
    }

    /// <summary>
    /// Presses on one object, moves the held pointer to the other and releases it there.
    /// </summary>
    public static void Drag(Component from, Component to)
    {
        Input.SetMouse(Screen(from), true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Screen(to), true);
        EngineLoop.Step(0.02f);
        Input.SetMouse(Screen(to), false);
        EngineLoop.Step(0.02f);
    }
}
