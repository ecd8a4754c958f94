// Prints what the screen shows: the scene, the dialogs shown (the one on top first) with their
// visible texts and buttons, and the other texts in view.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class ScreenPrinter
{
    public static string Print()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("[screen] " + Application.loadedLevelName);
        StagePrinter.Print(sb);
        // Texts already listed under a dialog go into this set so the scene-wide pass skips them.
        // Add runs before Shown, so a hidden text inside a dialog is also marked and never printed
        // later.
        HashSet<TextMesh> printed = new HashSet<TextMesh>();
        DialogManager dm = TSingleton<DialogManager>.singleton;
        // Only live dialogs that are active in the hierarchy and Visible are printed, and Reverse
        // lists the last entry of _Dialogs first.
        if (dm)
            foreach (TDialog d in dm._Dialogs.Where(d => d && d.gameObject.activeInHierarchy && d.Visible).Reverse())
            {
                sb.AppendLine("dialog " + d.name + Buttons(d));
                // Paths are relative to the dialog's transform, and line breaks in a text are
                // printed as " / ".
                foreach (TextMesh t in d.GetComponentsInChildren<TextMesh>())
                    if (printed.Add(t) && Shown(t)) sb.AppendLine("  " + Path(t.transform, d.transform) + ": " + t.text.Replace("\n", " / "));
            }
        foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>())
            if (!printed.Contains(t) && Shown(t)) sb.AppendLine(Path(t.transform, null) + ": " + t.text.Replace("\n", " / "));
        return sb.ToString();
    }

    static string Buttons(TDialog d)
    {
        // Only components that exist, are active and are enabled are named. With none, the suffix
        // is empty.
        string[] names = d._Components.Where(c => c && c.IsActive && c.Enabled).Select(c => c.name).ToArray();
        return names.Length > 0 ? " [" + string.Join(", ", names) + "]" : "";
    }

    /// <summary> A text shows when it is active, not transparent, not scaled away, and in a camera's view. </summary>
    public static bool Shown(TextMesh t)
    {
        // An alpha below 0.05 counts as transparent, and a null or empty text is never shown.
        if (!t.gameObject.activeInHierarchy || t.color.a < 0.05f || string.IsNullOrEmpty(t.text)) return false;
        Renderer r = t.GetComponent<Renderer>();
        if (r != null && !r.enabled) return false;
        Vector3 s = t.transform.lossyScale;
        // The x and y scales are multiplied, so a scale of (0.01, 0.005) gives 5e-5 and counts as
        // scaled away.
        if (Mathf.Abs(s.x * s.y) < 1e-4f) return false;
        return InView(t.gameObject);
    }

    public static bool InView(GameObject go)
    {
        foreach (Camera cam in Camera.allCameras)
        {
            // A camera whose culling mask excludes the object's layer cannot draw it and is
            // skipped.
            if ((cam.cullingMask & (1 << go.layer)) == 0) continue;
            Vector3 v = cam.WorldToViewportPoint(go.transform.position);
            // Only the object's pivot is tested, with a 0.01 margin around the viewport and its
            // distance kept between the near and far clip planes.
            if (v.x >= -0.01f && v.x <= 1.01f && v.y >= -0.01f && v.y <= 1.01f && v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane) return true;
        }
        return false;
    }

    static string Path(Transform t, Transform root)
    {
        List<string> names = new List<string>();
        // The walk stops below root. With a null root, or a root that is not an ancestor, it
        // climbs to the top of the hierarchy.
        for (; t != null && t != root; t = t.parent) names.Insert(0, t.gameObject.name);
        return string.Join("/", names);
    }
}
