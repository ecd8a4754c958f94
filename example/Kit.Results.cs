// Scene parts of the stage results: a plain material, and the events of an animation clip.
using UnityEngine;

public static partial class Kit
{
    public static Material Mat(string name) { return new Material(Shader.Find("Diffuse")) { name = name }; }
}

/// <summary>
/// The events of an animation clip, as Unity keeps them with the clip: while the object's Animation
/// plays _Clip, each message of _Messages is sent to the object at its time of _Times (seconds
/// from the start of the clip).
/// </summary>
public class ClipEvents : MonoBehaviour
{
    public string _Clip;
    public float[] _Times = new float[0];
    public string[] _Messages = new string[0];

    private float m_fTime = -1;

    void Update()
    {
        if (!animation.IsPlaying(_Clip))
        {
            m_fTime = -1;
            return;
        }
        float fBefore = Mathf.Max(m_fTime, 0);
        m_fTime = fBefore + Time.deltaTime;
        for (int i = 0; i < _Times.Length && animation.IsPlaying(_Clip); i++)
        {
            if (_Times[i] > fBefore && _Times[i] <= m_fTime)
            {
                SendMessage(_Messages[i]);
            }
        }
    }
}
