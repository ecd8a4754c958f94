/*
 * Debug GUI that shows the sign-in root's own and hierarchy active states and toggles its active
 * flag with a button.
 */
using UnityEngine;

public class TestDialogs : MonoBehaviour
{
    public GameObject _RootSignInToFB;

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 400, 50), "Login -> " + _RootSignInToFB.activeSelf + " -> " + _RootSignInToFB.activeInHierarchy);
        if (GUI.Button(new Rect(0, 60, 100, 50), "Enabled = " + _RootSignInToFB.activeSelf))
        {
            _RootSignInToFB.SetActive(!_RootSignInToFB.activeSelf);
        }

    }
}
