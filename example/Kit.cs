// Builds the scene objects the game's scripts expect, as Unity's editor would hold them: named
// nodes, blank placeholder art (a renderer with a plain material), texts, buttons with colliders.
using System.Reflection;
using UnityEngine;

public static class Kit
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
    /// Gives each public reference field left unset a fresh child object of the field's type, as
    /// the objects of Unity's scenes hold them (components get a child of their own).
    /// </summary>
    public static void FillUnset(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.GetValue(c) is Object o && o) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(c, Node(f.Name, c.transform));
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
            {
                GameObject child = Node(f.Name, c.transform);
                Component added = f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType);
                if (added is Renderer r && r.sharedMaterial == null) r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = f.Name };
                f.SetValue(c, added);
            }
            else if (f.FieldType == typeof(Material)) f.SetValue(c, new Material(Shader.Find("Diffuse")) { name = f.Name });
            else if (f.FieldType == typeof(AnimationCurve) && f.GetValue(c) == null) f.SetValue(c, AnimationCurve.Linear(0, 0, 1, 1));
        }
    }
}
