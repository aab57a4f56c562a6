/*
 * Creates a finger pointer from a prefab and loops a press animation at its position. Create
 * places it either at half its own size or at a given point. updateWithFingerPosition clears the
 * running animation and starts again at the point plus fixed offsets. The press shrinks the glove
 * to 65% in 0.5 s while moving its centre so the top-left corner stays in place, grows back in 0.8
 * s, then pauses 0.2 s.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
/*
 * 新手引导遮罩，带手指一起的，负责手指动画，可以给手指设置新的位置。
 */
[CLSCompliant(false)]
public class UserGuideGlove : MonoBehaviour
{
	private float x;
	private float y;

	public static UserGuideGlove Create(GameObject container)
	{
		GameObject go = CreateGameObject();
		UserGuideGlove mask = go.GetComponent<UserGuideGlove>();

		go.transform.SetParent(container.transform);
		Vector2 v = go.GetComponent<RectTransform>().sizeDelta;
		mask.init(v.x*0.5f,v.y*0.5f);

		return mask;
	}

	public static UserGuideGlove Create(GameObject container, float x, float y)
	{
		GameObject go = CreateGameObject();
		UserGuideGlove mask = go.GetComponent<UserGuideGlove>();

		go.transform.SetParent(container.transform);
		mask.init(x,y);

		return mask;
	}

	public void updateWithFingerPosition(float x, float y)
	{
		// Clearing before init matters because init registers a new loop each time, and loops
		// would otherwise pile up.
		GetComponent<ModifyableBehaviou>().ClearModifiers();
		init(x + 72f, y - 66.5f);
	}

	private static GameObject CreateGameObject()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/common/UserGuideGlove"));
		// Ensures the component exists, because animationGlove and updateWithFingerPosition fetch
		// it without a null check.
		ModifyableBehaviou behaviour = go.GetComponent<ModifyableBehaviou>();
		if(behaviour == null)
		{
			go.AddComponent<ModifyableBehaviou>();
		}
		return go;
	}

	private void init(float x, float y)
	{
		UiUtils.SetPosition(this.gameObject,new Vector2(x, y));
		this.x = x;
		this.y = y;
		animationGlove();
	}

	private void animationGlove()
	{
		RectTransform rectTransform=GetComponent<RectTransform>();
		float oriPicWidth=rectTransform.sizeDelta.x;
		float oriPicHeight=rectTransform.sizeDelta.y;
		float initDeltaX=x-oriPicWidth*0.5f;
		float initDeltaY=y+oriPicHeight*0.5f;

		float scaleValue=0.65f;
		// Centre of the image scaled by 0.65 with its top-left corner kept. For a 200 by 150 glove
		// at (0, 0): left -100, top 75, so the target is (-35, 26.25).
		float oriPivotX=initDeltaX+oriPicWidth*0.5f*scaleValue;
		float oriPivotY=initDeltaY-oriPicHeight*0.5f*scaleValue;
		
		ScaleModifier scaleModifier1=new ScaleModifier(1f, scaleValue, 0.5f);
		MoveModifier moveModifier1=new MoveModifier(new Vector2(x,y), new Vector2(oriPivotX,oriPivotY), 0.5f);

		ScaleModifier scaleModifier2=new ScaleModifier(scaleValue,1f,0.8F);
		MoveModifier moveModifier2=new MoveModifier(new Vector2(oriPivotX,oriPivotY), new Vector2(x,y), 0.8f);

		ParallelModifier p1=new ParallelModifier(null, scaleModifier1, moveModifier1);
		ParallelModifier p2=new ParallelModifier(null, scaleModifier2, moveModifier2);
		
		SequenceModifier sequenceModifier=new SequenceModifier(null, null, p1, p2, new DelayModifier(0.2F));
		LoopModifier loopModifier=new LoopModifier(sequenceModifier);

		ModifyableBehaviou behaviour = GetComponent<ModifyableBehaviou>();
		behaviour.RegisterModifier(loopModifier);
	}
}
