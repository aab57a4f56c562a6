/*
 * Sets the main camera's orthographic size once at start so a 1136x640 design layout fits the
 * screen.
 */
using UnityEngine;

public class ScalableCamera : MonoBehaviour
{
	public ScalableCamera ()
	{
	}
	
	// Use this for initialization
	void Start () {
		float designScreenWidth = 1136.0f;
		float designScreenHeight = 640.0f;
		float screenWidth = Screen.width;
		float screenHeight = Screen.height;
		int designedOrtho = 1;
		float trueScreenRatio = designScreenWidth / designScreenHeight;
		float cameraScreenRatio = screenWidth / screenHeight;
		
		// Wider screens keep size 320, one unit per design pixel; narrower ones scale it up so the
		// full design width stays visible: 4:3 gives 320 * 1.33, about 426.
		if (cameraScreenRatio >= trueScreenRatio) {
			Camera.main.orthographicSize = designScreenHeight / 2.0f / designedOrtho;
		} else {
			float multiple = trueScreenRatio / cameraScreenRatio;
			Camera.main.orthographicSize = designScreenHeight / 2.0f / designedOrtho * multiple;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
