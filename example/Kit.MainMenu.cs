// Helpers for the main menu and options scenes: texts in the selected language, the look of a
// switch (selected or not) and the knob of a slider with its value.
using UnityEngine;

public static partial class Kit
{
    /// <summary> A text under the object that shows _TextID in the selected language. </summary>
    public static TextMesh Label(Transform parent, string textID, string name = "Label", float x = 0, float y = 0)
    {
        TextMesh text = Text(name, parent, x, y, textID);
        text.gameObject.AddComponent<LocalizationTextMesh>()._TextID = textID;
        return text;
    }

    /// <summary> A button or check box that shows "[x]" while pressed or selected, "[ ]" otherwise. </summary>
    public static T Switch<T>(string name, Transform parent, string textID) where T : TButton
    {
        T button = Button<T>(name, parent, 0, 0, 0.6f, 0.25f);
        Text("Mark", button._GameObjectOnTouchDown.transform, -0.25f, 0, "[x]");
        Text("Mark", button._GameObjectOnTouchUp.transform, -0.25f, 0, "[ ]");
        Label(button.transform, textID);
        return button;
    }

    /// <summary> A slider from 0 to 1 whose knob shows its value and where it is on the screen. </summary>
    public static SliderHorizontal Slider(string name, Transform parent, string textID)
    {
        GameObject go = Node(name, parent);
        go.AddComponent<BoxCollider>();
        SliderHorizontal slider = go.AddComponent<SliderHorizontal>();
        slider._Collider = go.GetComponent<BoxCollider>();
        slider._MinX = -0.25f;
        slider._MaxX = 0.25f;
        slider._Knob = Node("Knob", go.transform).transform;
        Quad("Art", slider._Knob, 0, 0, 0.05f, 0.2f, Color.white);
        Text("Value", slider._Knob, 0, 0, "").gameObject.AddComponent<SliderKnobText>()._Slider = slider;
        Label(go.transform, textID, "Label", 0, 0.15f);
        return slider;
    }
}

/// <summary> What the knob of a slider shows: the value in per cent and the knob's screen point. </summary>
public class SliderKnobText : MonoBehaviour
{
    public SliderHorizontal _Slider;

    void LateUpdate()
    {
        Camera cam = Host.CameraOf(gameObject);
        Vector3 point = cam ? cam.WorldToScreenPoint(_Slider._Knob.position) : Vector3.zero;
        GetComponent<TextMesh>().text = Mathf.RoundToInt(_Slider.Value * 100) + "% (knob at " + Mathf.RoundToInt(point.x) + "," + Mathf.RoundToInt(point.y) + ")";
    }
}
