// Fills a component's empty inspector references as a scene would: one blank object per empty field, named after
// the field, carrying the component of the field's type (an Animator on plain objects, which the menus toggle as
// panels). A reference to one of the game's own components points at the one in the scene, if there is one.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Fill
{
    /// <summary>Fields ("Type.field") that a scene leaves empty because the game sets them at run time, to objects
    /// that a scene does not hold when it loads (the player, a sensor, a spline): Fill leaves them empty.</summary>
    public static readonly System.Collections.Generic.HashSet<string> LeftEmpty = new System.Collections.Generic.HashSet<string>();

    public static void All()
    {
        var done = new System.Collections.Generic.HashSet<MonoBehaviour>();
        while (true)
        {
            var todo = Engine.Scene().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(m => IsGame(m) && !done.Contains(m)).ToArray();
            if (todo.Length == 0) return;
            foreach (var mb in todo) { done.Add(mb); Inspector(mb); }
        }
    }

    static bool IsGame(object o) => o.GetType().Assembly.GetName().Name == "Game";

    public static void Inspector(Component c)
    {
        for (Type t = c.GetType(); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                if (LeftEmpty.Contains(t.Name + "." + f.Name)) continue;
                if (f.FieldType.IsArray)
                {
                    var arr = (Array)f.GetValue(c);
                    Type e = f.FieldType.GetElementType();
                    if (arr == null) { f.SetValue(c, Array.CreateInstance(e, 0)); continue; }
                    for (int i = 0; i < arr.Length; i++)
                        if (arr.GetValue(i) == null || (arr.GetValue(i) is Object o && !o)) arr.SetValue(Make(e, f.Name + i, c.transform), i);
                    continue;
                }
                object v = f.GetValue(c);
                if (v is Object uo ? uo : v != null) continue;
                object made = Make(f.FieldType, f.Name, c.transform);
                if (made != null) f.SetValue(c, made);
            }
    }

    /// <summary>A blank object of the given type, or null for types a scene does not hold.</summary>
    public static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject)) return Child(name, parent, typeof(Animator)).gameObject;
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(name, parent).transform;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            if (IsGameType(type))
            {
                var existing = Object.FindObjectOfType(type);
                if (existing != null) return existing;
            }
            return Child(name, parent, type).GetComponent(type);
        }
        if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        return null;
    }

    static bool IsGameType(Type t) => t.Assembly.GetName().Name == "Game";

    public static Transform Child(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (var t in components) if (go.GetComponent(t) == null) go.AddComponent(t);
        return go.transform;
    }
}
