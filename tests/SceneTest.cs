/*
 * Gives each scene test a fresh start: the constructor calls Host.Reset and points
 * Application.persistentDataPath at a new, uniquely named temporary folder, which it creates, so a
 * test never sees another test's saves. The assembly attribute turns off xUnit's parallel runs,
 * because the tests set static state such as the data path. Derived tests use the helpers to build
 * objects, attach components with their fields already set, and read private fields.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Builds objects the way a scene would, for the tests, each with a fresh save folder (never the user's).
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset();
        // The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        // folder under the system temp directory.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "maddi-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    protected static GameObject Make(string name, float x = 0f, float y = 0f, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    protected static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // The object is inactive while the component is added and its fields are set. Unity only
        // runs Awake and OnEnable once the object is activated, so those callbacks see the given
        // values rather than the defaults.
        go.SetActive(false);
        T c = go.AddComponent<T>();
        Level.Set(c, fields);
        go.SetActive(true);
        return c;
    }

    protected static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false) { return Level.Box(go, w, h, trigger); }

    protected static object Get(object target, string field)
    {
        // Walks from the runtime type up the base chain with DeclaredOnly, because GetField does
        // not return private fields declared on a base class. The most derived match wins.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
