/*
 * Each frame, tilts the object about its local z axis in proportion to its smoothed x velocity,
 * clamped to plus or minus MaxPrzechyl degrees.
 */
using UnityEngine;

public class GlobalPositionPrzechyl : MonoBehaviour {
    public float Przechyl = 50;
    public float MaxPrzechyl = 15;
    Vector3 delta;
    Vector3 prev_pos;
	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
        // Skips frames with a near-zero time step, such as a zero time scale, so the velocity
        // never divides by it.
        if(Time.deltaTime > 0.001f)
        {
            Vector3 cur = (prev_pos - transform.position) * (1.0f / Time.deltaTime);
            delta = Vector3.Lerp(delta, cur, 1.0f * Time.deltaTime);
            transform.localRotation = Quaternion.AngleAxis(Mathf.Clamp(delta.x * Przechyl, -MaxPrzechyl, MaxPrzechyl), Vector3.forward);
            prev_pos = transform.position;
        }
    }
}
