/*
 * Applies the transparency sort mode chosen in the inspector to this object's camera in Awake.
 */
using UnityEngine;

public class CameraSorting : MonoBehaviour 
{
	public TransparencySortMode SortMode;
	public Texture2D TestTexture;
	public Shader OverDrawShader;
	
	void Awake()
	{
		camera.transparencySortMode = SortMode;
	}
}
