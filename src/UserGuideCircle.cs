/*
 * Makes a guide circle from a prefab and places it at a given point in a container.
 * animationCircle hides it, waits the given delay, then shows it and loops a pulse forever: scale
 * 1 to 0.9 in 0.5 s, back to 1 in 0.5 s, then a 0.1 s pause. TileX and TileY are only stored for
 * other code to read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/*
 * 新手引导圆，独立出来，用于生成新手引导圆和圆内的动画。
 */
[CLSCompliant(false)]
public class UserGuideCircle : MonoBehaviour
{
	private int tileX;
	private int tileY;
	public int TileX
	{
		get{ return tileX; }
		set{ tileX = value; }
	}
	public int TileY
	{
		get{ return tileY; }
		set{ tileY = value; }
	}

	public static UserGuideCircle Create(GameObject container, float x, float y)
	{
		GameObject go = CreateGameObject();
		UserGuideCircle circle=go.GetComponent<UserGuideCircle>();

		go.transform.SetParent(container.transform);
		UiUtils.SetPosition(go, new Vector2 (x,y)); 

		return circle;
	}
	
	private static GameObject CreateGameObject()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/common/UserGuideCircle"));
		
		return go;
	}

	public void animationCircle(float delay)
	{
		ModifyableBehaviou behaviour = gameObject.GetComponent<ModifyableBehaviou>();
		if(behaviour == null)
		{
			behaviour = gameObject.AddComponent<ModifyableBehaviou>();
		}

		float scaleValue=0.90F;
		ScaleModifier m1=new ScaleModifier(1f,scaleValue,0.5f);
		ScaleModifier m2=new ScaleModifier(scaleValue,1f,0.5f);
		LoopModifier loopModifier=new LoopModifier(new SequenceModifier(null, null, m1, m2, new DelayModifier(0.1F)));
		
		// Clearing first makes a repeated call replace the running pulse instead of adding a
		// second one.
		behaviour.ClearModifiers();
		// Stays invisible until the delay ends; the delay's finish listener sets alpha back to 1.
		UiUtils.SetAlpha(this.gameObject, 0.0f);
		ModifierListener listener = new ModifierListener();
		listener.OnModifierStarted=delegate(IModifier obj) {
			
		};
		listener.OnModifierFinished=delegate(IModifier obj) {
			UiUtils.SetAlpha(this.gameObject, 1.0f);
		};	
		var delayModifier = new DelayModifier(delay);
		delayModifier.AddModifierListener(listener);
		behaviour.RegisterModifier(new SequenceModifier(null, null, delayModifier, loopModifier));
	}
}
