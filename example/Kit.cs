// Builds the scene objects the game's scripts expect, as Unity's editor would hold them: named
// nodes, blank placeholder art (a renderer with a plain material), texts, buttons with colliders.
using System.Reflection;
using UnityEngine;

public static partial class Kit
{
    public const int GUI_LAYER = 10;

    public static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        if (parent != null) go.layer = parent.gameObject.layer;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Node(name, parent, x, y, z).AddComponent<T>();
    }

    /// <summary> Blank placeholder art: a quad-sized renderer with a plain material of one colour. </summary>
    public static Renderer Quad(string name, Transform parent, float x, float y, float w, float h, Color color)
    {
        GameObject go = Node(name, parent, x, y);
        go.transform.localScale = new Vector3(w, h, 1);
        go.AddComponent<MeshFilter>().mesh = new Mesh();
        Renderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = name, color = color };
        return r;
    }

    public static Renderer Quad(string name, Transform parent) { return Quad(name, parent, 0, 0, 1, 1, Color.white); }

    public static TextMesh Text(string name, Transform parent, float x, float y, string text)
    {
        GameObject go = Node(name, parent, x, y);
        Renderer r = go.AddComponent<MeshRenderer>();
        r.sharedMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = name };
        TextMesh t = go.AddComponent<TextMesh>();
        t.text = text;
        return t;
    }

    /// <summary> A button of the dialog: a box collider to touch, and the pressed and released looks. </summary>
    public static T Button<T>(string name, Transform parent, float x, float y, float w = 1.2f, float h = 0.4f, string label = null) where T : TDialogComponent
    {
        GameObject go = Node(name, parent, x, y);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(w, h, 0.2f);
        T button = go.AddComponent<T>();
        button._Collider = box;
        if (button is TButton b)
        {
            b._GameObjectOnTouchUp = Quad("Up", go.transform, 0, 0, w, h, Color.gray).gameObject;
            b._GameObjectOnTouchDown = Quad("Down", go.transform, 0, 0, w, h, Color.white).gameObject;
            b._GameObjectOnTouchDown.SetActive(false);
        }
        if (label != null) Text("Label", go.transform, 0, 0, label);
        return button;
    }

    /// <summary> The orthographic camera of the interface layer, at depth 10. </summary>
    public static Camera GuiCamera(Transform parent, float size = 3.17f)
    {
        Camera cam = Add<Camera>("GUICamera", parent, 0, 0, -10);
        cam.orthographic = true;
        cam.orthographicSize = size;
        cam.cullingMask = 1 << GUI_LAYER;
        cam.depth = 10;
        cam.clearFlags = CameraClearFlags.Depth;
        cam.gameObject.layer = GUI_LAYER;
        return cam;
    }

    /// <summary>
    /// What Unity's scene loading gives a component's serialized fields, and more: arrays, lists,
    /// strings and [Serializable] classes left null get an empty value, and each public reference
    /// field left unset gets a fresh child object of the field's type (components a child of their
    /// own, filled the same way down to a few levels).
    /// </summary>
    public static T Fill<T>(T c, int depth = 0) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(System.NonSerializedAttribute)) || f.IsInitOnly) continue;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
            object value = f.GetValue(c);
            if (value != null && !(value is Object o && !o)) continue;
            f.SetValue(c, Make(f.FieldType, f.Name, c.transform, depth));
        }
        return c;
    }

    static object Make(System.Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return System.Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return System.Activator.CreateInstance(type);
        if (type == typeof(AnimationCurve)) return AnimationCurve.Linear(0, 0, 1, 1);
        if (type == typeof(Material)) return new Material(Shader.Find("Diffuse")) { name = name };
        if (type == typeof(AudioClip)) return new AudioClip { name = name };
        if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2);
        if (type == typeof(Mesh)) return new Mesh();
        if (type == typeof(GameObject)) return Node(name, parent);
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (depth >= 3) return null;
            System.Type made = type == typeof(Renderer) ? typeof(MeshRenderer) : type == typeof(Collider) ? typeof(BoxCollider) : type;
            if (made.IsAbstract) return null;
            GameObject child = Node(name, parent);
            Component comp = made == typeof(Transform) ? child.transform : child.AddComponent(made);
            if (comp is Renderer r && r.sharedMaterial == null) r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name };
            if (comp is TextMesh) child.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("GUI/Text Shader")) { name = name };
            if (comp is TDialogComponent dc && dc._Collider == null) dc._Collider = child.AddComponent<BoxCollider>();
            if (comp is MonoBehaviour) Fill(comp, depth + 1);
            return comp;
        }
        if (type.IsClass && type.IsDefined(typeof(System.SerializableAttribute), false) && type.GetConstructor(System.Type.EmptyTypes) != null)
        {
            object o = System.Activator.CreateInstance(type);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(o) == null && !f.IsInitOnly) f.SetValue(o, Make(f.FieldType, f.Name, parent, depth + 1));
            return o;
        }
        return null;
    }

    /// <summary>
    /// Lays out a dialog's touchable parts on a grid so that no two overlap, gives each a collider,
    /// adds the named buttons that its ButtonPressed answers, and lists them all in _Components.
    /// </summary>
    public static void Layout(TDialog dialog, params string[] buttons)
    {
        System.Collections.Generic.List<TDialogComponent> parts = new System.Collections.Generic.List<TDialogComponent>(dialog._Components);
        foreach (string name in buttons)
            if (!parts.Exists(p => p.name == name)) parts.Add(Button<TButton>(name, dialog.transform, 0, 0, 0.6f, 0.25f));
        foreach (TDialogComponent c in dialog.GetComponentsInChildren<TDialogComponent>(true))
            if (!parts.Contains(c)) parts.Add(c);
        for (int i = 0; i < parts.Count; i++)
        {
            TDialogComponent c = parts[i];
            if (c._Collider == null) c._Collider = c.gameObject.AddComponent<BoxCollider>();
            if (c._Collider is BoxCollider box) box.size = new Vector3(0.6f, 0.25f, 0.2f);
            Vector3 world = dialog.transform.TransformPoint(new Vector3(-1.4f + 0.7f * (i % 5), 2.9f - 0.3f * (i / 5), 0));
            c.transform.position = world;
        }
        dialog._Components = parts.ToArray();
    }
}
