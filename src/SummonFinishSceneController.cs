/*
 * Shows newly summoned cards one at a time above the loading layer. The card list comes from the
 * scene parameters, each released touch replaces the shown card with the next one, and after the
 * last card the scene goes back. Each card starts at the camera centre at a third of its size,
 * turned 90 degrees, and after a 0.25 delay grows to full size and turns upright over 0.15.
 */
using System.Collections.Generic;
using UnityEngine;

[System.CLSCompliant(false)]
public class SummonFinishSceneController :BaseSceneController {
	
	public Canvas canvas;		// 画布

	private static float CARD_WIDTH = 289.5f;
	/// <summary>
	/// 289.5 times 1.5 gives a height of 434.25.
	/// </summary>
	private static float CARD_HEIGHT = CARD_WIDTH * 1.5f;
	private static float SCALE = 0.3333f;

    private CardFrame cardFrame;

    private List<Card> cards;
	/// <summary>
	/// Index of the next card to show. playAnimation advances it after each use.
	/// </summary>
	private int i = 0;

	void Start() {

        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        cards = (List<Card>) sceneParams["cards"];

		// 播放动画
        playAnimation();
    }

	void Update() {
        Touch[] touches = InputHelper.GetTouches();
        if (touches != null && touches.Length > 0) {
            Touch touch = touches[0];
            if (!touch.Equals(new Touch())) {
				// 如果卡片结束了（动画），则点击下一个卡片
				if (touch.phase == TouchPhase.Ended) {
					playAnimation();
				}
            }
        }
    }

	// 依次播放每个卡片
	private void playAnimation() {
		// 播放动画就是将每个卡片轮番显示
		if (cards != null && i < cards.Count) {
			animateCard(cards [i++]);	// 播放一个卡片的动画
		} else {
			// A null list or a used-up index goes straight back, so an empty list closes the scene
			// from Start.
			SceneBack();
		}
	}

	private void animateCard(Card card) {
        // The previous card is destroyed first so only one card is on screen at a time.
        if (cardFrame != null) {
            Object.Destroy(cardFrame.gameObject);
        }

		// 停止音效的播放
		SoundManager.Instance.stop ();
		SoundManager.Instance.play (SoundEnum.SUMMON);

		// 创建并设置卡片(CardFrame)
		// 设定为在canvas卡片画布上
		// 设定为了中心位置
		// 设定了宽高
		// 设定图片为卡片图片
		// 设定为不可点击
		// 创建
		cardFrame = CardFrame.Builder()
			.setController(this)
			.setContainer(canvas.gameObject)
			.setX(cameraCenterX)
			.setY(cameraCenterY)
			.setWidth(CARD_WIDTH)
			.setHeight(CARD_HEIGHT)
			.setCard(card)
			.setClickable(false)
			.build();

		// 设定卡片的缩放
		UiUtils.SetScale(cardFrame.gameObject, SCALE);
		UiUtils.SetRotation(cardFrame.gameObject, 90);

		SequenceModifier notify = new SequenceModifier(null, null, new IModifier[] {
			new DelayModifier(0.25F),
			new ParallelModifier(null, new IModifier[] {
				new ScaleModifier(SCALE, 1, 0.15F),
				new RotationModifier(90, 0, 0.15F)
			})
		});

		cardFrame.RegisterModifier(notify);
    }
}
