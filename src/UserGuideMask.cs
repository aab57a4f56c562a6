/*
 * Creates the guide overlay from a prefab and puts it at a fixed position in the container.
 * RaycastTarget switches whether its image catches touches, so clicks can be blocked or let
 * through. TouchSprite is only stored for other code to use.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/*
 * 引导层
 */
[CLSCompliant(false)]
public class UserGuideMask : MonoBehaviour
{
	public Image image;
	private GameObject touchSprite;
	public GameObject TouchSprite
	{
		get{ return touchSprite; }
		set{ touchSprite = value; }
	}
	public void RaycastTarget(bool raycastTarget)
	{
		image.raycastTarget = raycastTarget;
	}

	public static UserGuideMask Create(GameObject container)
	{
		GameObject go = CreateGameObject();
		UserGuideMask mask=go.GetComponent<UserGuideMask>();

		go.transform.SetParent(container.transform);
		UiUtils.SetPosition(go, new Vector2 (568f,320f)); 
		
		return mask;
	}
	
	private static GameObject CreateGameObject()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/common/UserGuideMask"));
		return go;
	}
}
