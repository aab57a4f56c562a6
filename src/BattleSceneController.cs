/*
 * Plays back a precomputed battle as a chain of UI animations, then passes the outcome back to
 * whoever opened the scene. Start reads the battle type, the result and an int callback from the
 * scene parameters. init builds up to three party frames per side and queues each battle record
 * with a matching continuation, and Update starts the chain after a short wait. Each record runs
 * prepareAttack, handleSeckill, the optional skill and its operations, attack, and revertParties
 * in turn, and each step continues only from a modifier listener. When the queue empties or skip
 * is pressed, showBattleResult fades a win or lose image and routes the result by battle type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class BattleSceneController : BaseSceneController
{
	public Canvas bgCanvas;
	public Canvas canvas;
	/// <summary>
	/// Red overlay flashed only when the opponent lands a normal hit on one of the viewer's
	/// parties; it must carry a ModifyableBehaviou component to run the alpha sequence.
	/// </summary>
	public GameObject hitRedEffect;
	/// <summary>
	/// One popup shared by secret kill, avoidance and revival text; each use rewrites its text and
	/// moves it next to the frame concerned.
	/// </summary>
	public BattleRevivalFrame revivalSkillFrame;
	public Button skipButton;
	/// <summary>
	/// A single hit animation, moved onto whichever defending frame is struck before its trigger
	/// fires.
	/// </summary>
	public GameObject attackEffect;

	private BattleType battleType;
	private BattleResult battleResult;
	/// <summary>
	/// Slots 0 to 2 follow the order of the result's party arrays. A slot stays null when that
	/// party's fullHp is 0 or less, so every loop over these arrays skips nulls.
	/// </summary>
	private BattlePartyFrame [] myPartyFrames = new BattlePartyFrame[3];
	private BattlePartyFrame [] opponentPartyFrames = new BattlePartyFrame[3];
	/// <summary>
	/// Receives the final status; showBattleResult invokes it directly or wraps it, depending on
	/// the battle type.
	/// </summary>
	private Action<int> callback;
	/// <summary>
	/// Layout constants in canvas units: frames start 90 from the left with a gap of 10, and the
	/// opponent row sits at y 491.5 while the viewer's row sits at 0.
	/// </summary>
	private static float FRAME_START_X = 90;
	private static float PARTY_GAP = 10f;
	private static float TOP_PARTY_FRAME_Y = 491.5f;
	/// <summary>
	/// Records and continuations are enqueued in pairs, one of each per record, and are always
	/// dequeued together so they stay aligned.
	/// </summary>
	private Queue<BattleRecord> battleRecordQueue = new Queue<BattleRecord>();
	private Queue<Action> battleFinishedCallbackQueue = new Queue<Action>();
	/// <summary>
	/// Format strings whose {0} is filled with the record's percentage point; AVOIDANCE_STR has no
	/// placeholder.
	/// </summary>
	private static string REVIVAL_STR = "团队死亡时有机会以{0}%的生命值复活。";
	private static string AVOIDANCE_STR = "该次攻击已被闪躲";
	private static string SECKILL_STR = "减少敌方团队总生命值的{0}%。";
	private BattleSkillFrame skillFrame;
	/// <summary>
	/// Read only when the next continuation runs, so a press lets the current record finish before
	/// the result is shown.
	/// </summary>
	private bool isSkipped;
	private bool isChildScene;
	/// <summary>
	/// One instance per party slot, chosen by partyNumber - 1. The same slot number on either side
	/// shares one instance, so at most three of each effect can play at once.
	/// </summary>
	private GameObject[] cureEffects = new GameObject[3];
	private GameObject[] confuseEffects = new GameObject[3];
	private GameObject[] magicEffects = new GameObject[3];
	private GameObject[] goodEffects = new GameObject[3];

	private bool battleStarted;
	/// <summary>
	/// Counts Update calls until the battle starts; see Update.
	/// </summary>
	private int updateTimes;

	void Start()
	{
		// A child scene draws at the loading layer order over the scene beneath it, while a
		// standalone scene uses order 0 and needs its own camera.
		SceneBreadcrumb breadcrumb = LomSceneManager.GetCurrentBreadcrumb();
		isChildScene = breadcrumb.IsChildScene;
		int layerOrder = 0;
		if (isChildScene)
		{
			layerOrder = LayerUtils.LoadingLayerOrder;
		}
		else
		{
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/MainCamera"));
		}
		canvas.sortingOrder = layerOrder;
		bgCanvas.sortingOrder = layerOrder;
		// Effects sit one sorting order above the canvases so they draw over the party frames.
		attackEffect.GetComponent<SpriteRenderer>().sortingOrder = layerOrder + 1;
		for (int i = 0; i < 3; i++)
		{
			cureEffects[i] = CreateEffect ("Prefabs/battle/CureEffect");
			cureEffects[i].GetComponent<SpriteRenderer> ().sortingOrder = layerOrder + 1;
			confuseEffects[i] = CreateEffect ("Prefabs/battle/ConfuseEffect");
			confuseEffects[i].GetComponent<SpriteRenderer> ().sortingOrder = layerOrder + 1;
			magicEffects[i] = CreateEffect ("Prefabs/battle/MagicAttackEffect");
			magicEffects[i].GetComponent<SpriteRenderer> ().sortingOrder = layerOrder + 1;
			goodEffects[i] = CreateEffect ("Prefabs/battle/BattleSkillGood");
			goodEffects[i].GetComponent<SpriteRenderer> ().sortingOrder = layerOrder + 1;
		}
		// The three keys must be present; the Dictionary indexer throws KeyNotFoundException on a
		// missing key, and the casts throw on a wrong type.
		Dictionary<string, object> paramDict = LomSceneManager.popSceneParams();
		this.battleType = (BattleType) paramDict["battleType"];
		this.battleResult = (BattleResult)paramDict["battleResult"];
		this.callback = (Action<int>)paramDict["callback"];
		this.init();
	}

	private void init()
	{
		// Mine battles get the arena background and every other type gets the quest background.
		string bgImg = battleType == BattleType.Mine ? "battle/battle_arena_backgroud" : "battle/battle_quest_backgroud";
		ImageUtils.UIImageFromSprite(bgImg, bgCanvas.gameObject, cameraCenterX, cameraCenterY);

		skillFrame = BattleSkillFrame.Create (canvas.gameObject);
		UiUtils.SetAlpha (skillFrame.gameObject, 0f);

		float frameWidth = BattlePartyFrame.WIDTH;
		Party[] attackerParties = battleResult.attackerParties;
		for (int i = 0; i < attackerParties.Length; i++)
		{
			Party party = attackerParties[i];
			// A party with no HP gets no frame, so its slot stays null and every later lookup must
			// skip it.
			if (party.fullHp <= 0)
			{
				continue;
			}
			// Attacker frames go on the bottom row at X = 90 + (WIDTH + 10) * i; the slot keeps
			// index i even when an earlier party was skipped.
			BattlePartyFrame frame = BattlePartyFrame.Create(this, canvas.gameObject, FRAME_START_X + (frameWidth + PARTY_GAP) * i, 0f, party, false);
			myPartyFrames[i] = frame;
		}
		Party[] defenderParties = battleResult.defenderParties;
		for (int j = 0; j < defenderParties.Length; j++)
		{
			Party party = defenderParties[j];
			if (party.fullHp <= 0)
			{
				continue;
			}
			// Defender frames use the same X formula on the top row; the final argument is true
			// here and false for the attacker frames.
			BattlePartyFrame frame = BattlePartyFrame.Create(this, canvas.gameObject, FRAME_START_X + (frameWidth + PARTY_GAP) * j, TOP_PARTY_FRAME_Y, party, true);
			opponentPartyFrames[j] = frame;
		}
		// 跳过功能
		this.skipButton.onClick.AddListener(() => {
			this.isSkipped = true;
			UiUtils.SetAlpha(this.skipButton.gameObject, 0f);
			this.skipButton.interactable = false;
		});
		// Moves the button to the end of the sibling list so it draws above the frames created
		// earlier.
		this.skipButton.transform.SetAsLastSibling ();
		if (!battleResult.canSkip)
		{
			UiUtils.SetAlpha(this.skipButton.gameObject, 0f);
			this.skipButton.interactable = false;
		}

		List<BattleRecord> battleRecord = battleResult.battleRecord;
		foreach (BattleRecord record in battleRecord)
		{
			this.battleRecordQueue.Enqueue(record);
			// Continuation k runs when record k has finished. It starts record k+1 with
			// continuation k+1, or shows the result when no records remain or skip was pressed.
			// Example with 2 records: Update starts record 1 with c1; c1 starts record 2 with c2;
			// c2 finds the queue empty and shows the result.
			this.battleFinishedCallbackQueue.Enqueue(() =>
				{
					if (this.battleRecordQueue.Count > 0 && !this.isSkipped)
					{
						BattleRecord battleRec = this.battleRecordQueue.Dequeue();
						this.handleBattleRecord(battleRec, this.battleFinishedCallbackQueue.Dequeue());
					}
					else
					{
						this.showBattleResult();
					}
				});
		}
	}

	void Update()
	{
		// The chain starts on the 12th Update call: calls 1 to 11 raise the counter from 0 to 11,
		// and the next call sees 11 > 10. The wait gives the newly created frames time to settle.
		// With no records, the result is shown at once.
		if(this.updateTimes > 10)
		{
			if (!this.battleStarted)
			{
				battleStarted = true;
				if (this.battleRecordQueue.Count > 0 && !this.isSkipped)
				{
					handleBattleRecord (this.battleRecordQueue.Dequeue (), this.battleFinishedCallbackQueue.Dequeue ());
				}
				else
				{
					showBattleResult ();
				}
			}
		}
		else
		{
			this.updateTimes++;
		}
	}

	/// <summary>
	/// Builds the callbacks for one record from the inside out, then fires prepareAttack. The
	/// runtime order is enlarge the acting frame, secret kill, the skill and its operations if any,
	/// the normal attack, then revert. battleFinishedCallback is the queued continuation that
	/// starts the next record.
	/// </summary>
	private void handleBattleRecord(BattleRecord battleRecord, Action battleFinishedCallback)
	{
		int actionPartyIndex = battleRecord.atkParty;
		int defencePartyIndex = battleRecord.defenceParty;
		int attackPoint = battleRecord.atk;
		SkillRecord skill = battleRecord.skill;
		ActionPlayer actionPlayer = battleRecord.actionPlayer;
		bool isMyAction = actionPlayer == ActionPlayer.You;
		BattlePartyFrame[] actionPartyFrames = isMyAction ? myPartyFrames : opponentPartyFrames;
		BattlePartyFrame[] defencePartyFrames = isMyAction ? opponentPartyFrames : myPartyFrames;
		// atkParty and defenceParty are used directly as 0-based slot indices, unlike partyNumber,
		// which is 1-based elsewhere.
		BattlePartyFrame actionPartyFrame = actionPartyFrames[actionPartyIndex];
		BattlePartyFrame defencePartyFrame = defencePartyFrames[defencePartyIndex];
		// 攻击回调
		Action attackFinishedCallback = () =>
		{
			// For a double-hit combo the frames are not reverted and Prepared stays true, so if
			// the same frame acts in the next record prepareAttack skips its move and only waits.
			if (battleRecord.doubleHitComboId != null)
			{
				actionPartyFrame.flashCombo (battleRecord.doubleHitComboId.Value);
				battleFinishedCallback ();
			}
			else
			{
				this.revertParties (actionPartyFrames, actionPartyIndex, battleFinishedCallback);
			}
		};
		// 击中回调
		Action attackHitCallback = () => {
			SoundManager.Instance.play(SoundEnum.BATTLE_HIT);
			var currHpBar = defencePartyFrame.getHpBar();
			var currHp = (int) currHpBar.getValue();
			var currDefenceValue = defencePartyFrame.getDefence();
			// Defence absorbs the attack first. Example: defence 30, attack 50, HP 100 gives -20,
			// so defence becomes 0 and HP 80. With defence 80 the result is 30 and HP is
			// untouched.
			var tmpDefenceValue = currDefenceValue - attackPoint;

			if (tmpDefenceValue > 0)
			{
				defencePartyFrame.setDefence(tmpDefenceValue);
			}
			else
			{
				defencePartyFrame.setDefence(0);
				// The HP comes from the bar's current value and is clamped at 0; the death sound
				// plays only on the first transition to dead.
				var tempHp = currHp + tmpDefenceValue;
				currHpBar.setValue(tempHp < 0 ? 0 : tempHp);
				if (!defencePartyFrame.IsDead && defencePartyFrame.getHp() <= 0)
				{
					// 当主角死亡的时候
					SoundManager.Instance.play (SoundEnum.BATTLE_DEATH);
					defencePartyFrame.IsDead = true;
				}
			}

			// 挨打反彈效果
			if (!isMyAction)
			{
				AlphaModifier hitRedAlpha1 = new AlphaModifier (0.0f, 1f, 0.05f);
				AlphaModifier hitRedAlpha2 = new AlphaModifier (1, 0.5f, 0.1f);
				AlphaModifier hitRedAlpha3 = new AlphaModifier (0.5f, 1f, 0.14f);
				AlphaModifier hitRedAlpha4 = new AlphaModifier (1, 0.0f, 0.03f);
				IModifier[] modifiers2 = new IModifier[5] { hitRedAlpha1, new DelayModifier(0.08f), hitRedAlpha2, hitRedAlpha3, hitRedAlpha4 };
				SequenceModifier sequence2 = new SequenceModifier(null, null, modifiers2);
				this.hitRedEffect.GetComponent<ModifyableBehaviou>().RegisterModifier(sequence2);
			}

			defencePartyFrame.beenHit ();

			float skillX = BattlePartyFrame.WIDTH * 0.5f;
			// The hit animation is centred horizontally on the defending frame and placed 65 below
			// its centre when the top frame is struck, or 5 above it when the bottom frame is
			// struck.
			float skillY = isMyAction ? BattlePartyFrame.HEIGHT * 0.5f - 65 : BattlePartyFrame.HEIGHT * 0.5f + 5;
			Vector2 framePos = UiUtils.GetPosition (defencePartyFrame.gameObject);
			UiUtils.SetPosition (this.attackEffect, new Vector2(framePos.x + skillX, framePos.y + skillY));
			PlayAnimation(this.attackEffect);
		};
		// 密技结束回调
		Action seckillFinishedCallback = () => {
			// Runs after the secret kill step. With a skill, the chain is useSkill, then
			// handleSkillOperations, then attack; without one, attack runs directly.
			if (skill != null)
			{
				int cardIndex = skill.cardIndex;
				// 技能显示回调
				Action skillShowCallback = () => {
					skillFrame.skillText.text = skill.name;
					skillFrame.skillEffectText.text = skill.effect;
					AlphaModifier showAlpha = new AlphaModifier (0.0f, 1.0f, 0.5f, true);
					AlphaModifier hideAlpha = new AlphaModifier (1.0f, 0.0f, 0.5f, true);
					DelayModifier middleDelay = new DelayModifier (1.2f);
					IModifier[] modifiers = new IModifier[] { showAlpha, middleDelay, hideAlpha };
					SequenceModifier sequence = new SequenceModifier (null, null, modifiers);
					this.skillFrame.RegisterModifier (sequence);
				};

				// 技能操作回调（加血，扣血，攻击等）
				Action skillOpFinishedCallback = () => {
					attack (actionPartyFrame, defencePartyFrame, attackHitCallback, attackFinishedCallback, isMyAction, battleRecord);
				};

				// 技能闪光回调
				Action skillFlashCallback = () => {
					handleSkillOperations(actionPartyFrame, skill, isMyAction, skillOpFinishedCallback, battleRecord);
				};

				// 按顺序执行技能
				actionPartyFrame.useSkill (cardIndex - 1, skillShowCallback, skillFlashCallback);
			} else
			{
				attack (actionPartyFrame, defencePartyFrame, attackHitCallback, attackFinishedCallback, isMyAction, battleRecord);
			}
		};

		// Runs once the acting frame is in position; the secret kill step always calls on, even
		// when there are no kill records.
		Action onFinishedCallback = () =>
		{
			handleSeckill (actionPartyFrame, battleRecord, isMyAction, seckillFinishedCallback);
		};

		// 准备攻击
		prepareAttack(actionPartyFrames, actionPartyIndex, defencePartyIndex, onFinishedCallback);
	}

	/// <summary>
	/// Instantiates a prefab from Resources and parents it to the main canvas so it moves with the
	/// UI.
	/// </summary>
	GameObject CreateEffect(string path)
	{
		GameObject unit = (GameObject)UnityEngine.Object.Instantiate (Resources.Load (path));
		unit.transform.SetParent (this.canvas.transform);
		return unit;
	}

	/// <summary>
	/// Plays an effect by setting its Animator's "Play" trigger; the prefab must have an Animator.
	/// </summary>
	void PlayAnimation(GameObject animationGameObject)
	{
		Animator animator = animationGameObject.GetComponent<Animator>();
		animator.SetTrigger("Play");
	}

	/// <summary>
	/// Places the shared magic-hit effect for the target's slot over its frame, 50 below the centre
	/// when the viewer acts and 50 above it otherwise.
	/// </summary>
	void animateSkillMagicAttack(BattlePartyFrame applyParty, bool isMyAction)
	{
		GameObject magicAttack = magicEffects [applyParty.getParty ().partyNumber - 1];

		// 准备显示动画效果
		float effectX = BattlePartyFrame.WIDTH * 0.5f;
		float effectY = isMyAction ? BattlePartyFrame.HEIGHT * 0.5f - 50f : BattlePartyFrame.HEIGHT * 0.5f + 50f;
		Vector2 framePos = UiUtils.GetPosition (applyParty.gameObject);
		UiUtils.SetPosition (magicAttack, new Vector2(framePos.x + effectX, framePos.y + effectY));
		PlayAnimation(magicAttack);
	}

	void animateSkillGoodMagic(BattlePartyFrame applyParty, bool isMyAction)
	{
		GameObject magicGood = goodEffects [applyParty.getParty ().partyNumber - 1];

		// 准备显示动画效果
		float effectX = BattlePartyFrame.WIDTH * 0.5f;
		// Vertical offsets in this and the next two methods differ per effect and flip sign with
		// the acting side.
		float effectY = isMyAction ? BattlePartyFrame.HEIGHT * 0.5f + 50f : BattlePartyFrame.HEIGHT * 0.5f - 55f;
		Vector2 framePos = UiUtils.GetPosition (applyParty.gameObject);
		UiUtils.SetPosition (magicGood, new Vector2(framePos.x + effectX, framePos.y + effectY));
		PlayAnimation(magicGood);
	}

	void animateSkillCure(BattlePartyFrame applyParty, bool isMyAction)
	{
		GameObject cureObject = cureEffects [applyParty.getParty ().partyNumber - 1];

		float effectX = BattlePartyFrame.WIDTH * 0.5f;
		float effectY = isMyAction ? BattlePartyFrame.HEIGHT * 0.5f + 50f : BattlePartyFrame.HEIGHT * 0.5f - 33f;
		Vector2 framePos = UiUtils.GetPosition (applyParty.gameObject);
		UiUtils.SetPosition (cureObject, new Vector2(framePos.x + effectX, framePos.y + effectY));
		PlayAnimation(cureObject);
	}

	void animateSkillConfuse(BattlePartyFrame applyParty, bool isMyAction)
	{
		GameObject confuseObject = confuseEffects [applyParty.getParty ().partyNumber - 1];
		float effectX = BattlePartyFrame.WIDTH * 0.5f;
		float effectY = isMyAction ? BattlePartyFrame.HEIGHT * 0.5f - 55f : BattlePartyFrame.HEIGHT * 0.5f + 45f;
		Vector2 framePos = UiUtils.GetPosition (applyParty.gameObject);
		UiUtils.SetPosition (confuseObject, new Vector2(framePos.x + effectX, framePos.y + effectY));
		PlayAnimation(confuseObject);
	}

	/// <summary>
	/// Grows the acting frame to 1.3x and shrinks its neighbours so the row keeps its total width,
	/// moving every frame from its initial position in 0.2 s. onFinishedCallback fires once, from
	/// the acting frame's move or from its delay.
	/// </summary>
	public void prepareAttack(BattlePartyFrame[] actionPartyFrames, int actionPartyFrameIndex, int defencePartyFrameIndex, Action onFinishedCallback)
	{
		// HEIGHT is used as the base height here despite the variable's name.
		float normalWidth = BattlePartyFrame.HEIGHT;
		float actionScale = 1.3f;
		// (3 - 1.3) / 2 = 0.85, so 1.3W + 2 × 0.85W = 3W and the row keeps its original width.
		float defenceScale = (3 - actionScale) / 2f;
		float actionWidth = BattlePartyFrame.WIDTH * actionScale;
		float defenceWidth = BattlePartyFrame.WIDTH * defenceScale;

		float actionHeight = normalWidth * actionScale;
		float defenceHeight = normalWidth * defenceScale;

		// The acting frame's left edge has the shrunken frames before it. Index 0 gives 0, index 1
		// gives 0.85W + 10, and index 2 gives 2 × (0.85W + 10).
		float actionStartX = 0f;
		if(actionPartyFrameIndex == 0)
		{
			actionStartX = 0f;
		}
		else if(actionPartyFrameIndex == 1)
		{
			actionStartX = defenceWidth + PARTY_GAP;
		}
		else 
		{
			actionStartX = (defenceWidth + PARTY_GAP) * 2f;
		}

		for (int i = 0; i < 3; i++)
		{
			BattlePartyFrame partyFrame = actionPartyFrames [i];
			if (partyFrame == null)
			{
				continue;
			}
			float xOffset = 0f;
			float yOffset = 0f;
			float moveScaleRatio = 0f;
			if(i < actionPartyFrameIndex)
			{
				// Frames before the actor are packed leftward from its edge. Example with actor 2:
				// frame 1 lands at 0.85W + 10 and frame 0 at 0.
				xOffset = actionStartX - (PARTY_GAP + defenceWidth) * (actionPartyFrameIndex - i - 1) - PARTY_GAP - defenceWidth;
				yOffset = defenceHeight;
				moveScaleRatio = defenceScale;
			}
			else if(i == actionPartyFrameIndex)
			{
				xOffset = actionStartX;
				yOffset = actionHeight;
				moveScaleRatio = actionScale;
			}
			else
			{
				// Frames after the actor follow its enlarged width. Example with actor 0: frame 1
				// lands at 1.3W + 10 and frame 2 at 1.3W + 0.85W + 20.
				xOffset = actionStartX + actionWidth + (PARTY_GAP + defenceWidth) * (i - actionPartyFrameIndex - 1) + PARTY_GAP;
				yOffset = defenceHeight;
				moveScaleRatio = defenceScale;
			}
			// Bottom frames keep y 0. Top frames shift by the height change, so the actor moves
			// 0.3·HEIGHT down and the others 0.15·HEIGHT up from 491.5.
			if(partyFrame.IsBottom)
			{
				yOffset = 0f;
			}
			else
			{
				yOffset = TOP_PARTY_FRAME_Y - (yOffset - normalWidth);
			}
			float scaleDuration = 0.2f;
			ScaleModifier scale = new ScaleModifier (1, moveScaleRatio, scaleDuration);
			// The move always starts from the frame's initial position rather than its current
			// one.
			MoveModifier move = new MoveModifier (new Vector2(partyFrame.getInitX(), partyFrame.getInitY()), new Vector2(FRAME_START_X + xOffset, yOffset), scaleDuration);

			// Prepared marks an actor already laid out; it is set when the move ends and cleared
			// only by revertParties.
			if (i == actionPartyFrameIndex)
			{
				ModifierListener moveListener = new ModifierListener 
				{ 
					OnModifierStarted = (modifier) => {}, 
					OnModifierFinished = (modifier) => {
						partyFrame.Prepared = true;
						onFinishedCallback();
					}
				};
				move.AddModifierListener(moveListener);
			}

			ParallelModifier parallel = new ParallelModifier (null, new IModifier[]{ scale, move });

			// An already prepared actor is not moved again. It waits 1.6 s and then continues, and
			// the other frames are left as they are.
			if (partyFrame.Prepared)
			{
				if (i == actionPartyFrameIndex)
				{
					DelayModifier delay = new DelayModifier (1.6f);

					ModifierListener animateListener = new ModifierListener 
					{ 
						OnModifierStarted = (obj) => {}, 
						OnModifierFinished = (obj) => {
							onFinishedCallback();
						}
					};
					delay.AddModifierListener(animateListener);
					partyFrame.RegisterModifier(delay);
				}
			}
			else
			{
				partyFrame.RegisterModifier(parallel);
			}
		}
	}

	/// <summary>
	/// Shows the secret kill popup beside the acting frame and plays the combo. Damage is applied
	/// to the listed enemy parties when the 2 s hold ends, and the caller continues after the 0.6 s
	/// fade-out and a further 1.2 s.
	/// </summary>
	private void handleSeckill(BattlePartyFrame actionParty, BattleRecord battleRecord, bool isMyAction, Action onFinishedCallback)
	{
		List<SeckillRecord> seckillRecords = battleRecord.seckillRecords;
		// With no kill records, the next step runs immediately.
		if (seckillRecords == null || seckillRecords.Count == 0)
		{
			if (onFinishedCallback != null)
			{
				onFinishedCallback ();
			}
			return;
		}
		// The combo and the percentage come from the first record only; the other records only
		// select further target parties.
		SeckillRecord seckill = seckillRecords[0];

		int comboId = seckill.comboId;
		int point = seckill.point;

		actionParty.useCombo (comboId);
		revivalSkillFrame.skillText.text = string.Format(SECKILL_STR, point);
		// The popup goes 253 above the acting frame when the viewer acts and 40 below it
		// otherwise, centred on the 1.3x enlarged width.
		float skillY = isMyAction ? 253f : -40f;
		RectTransform actionRect = actionParty.GetComponent<RectTransform> ();
		Vector2 framePos = actionRect.anchoredPosition;
		RectTransform skillFrameRect = revivalSkillFrame.GetComponent<RectTransform> ();
		skillFrameRect.anchoredPosition = new Vector2(framePos.x + BattlePartyFrame.WIDTH * 1.3f * 0.5f, framePos.y + skillY);

		AlphaModifier showAlpha = new AlphaModifier (0.0f, 1.0f, 0.6f, true);
		AlphaModifier hideAlpha = new AlphaModifier (1.0f, 0.0f, 0.6f, true);
		DelayModifier middleDelay = new DelayModifier (2f);

		ModifierListener flashListener = new ModifierListener 
		{ 
			OnModifierStarted = (obj) => {}, 
			OnModifierFinished = (obj) => {
				BattlePartyFrame[] defencePartyFrames = isMyAction ? this.opponentPartyFrames : this.myPartyFrames;
				SoundManager.Instance.play (SoundEnum.BATTLE_SKILL_ATTACK);
				foreach (SeckillRecord record in seckillRecords)
				{
					BattlePartyFrame frame = defencePartyFrames [record.partyNumber - 1];
					decimal fullHpVal = new decimal(frame.getHpBar().getFullValue());
					// Damage is a rounded share of the full HP, truncated to int. Example: fullHp
					// 1234 and point 15 give 185.1, so 185 is removed and HP is clamped at 0.
					decimal multi = Math.Round(new decimal(point) / new decimal(100), 6);
					int attackValue = (int)(fullHpVal * multi);
					var tempHp = frame.getHp() - attackValue;
					frame.setHp(tempHp < 0 ? 0 : tempHp);
					if (!frame.IsDead && frame.getHp() <= 0)
					{
						// 当主角死亡的时候
						SoundManager.Instance.play (SoundEnum.BATTLE_DEATH);
						frame.IsDead = true;
					}
					animateSkillMagicAttack(frame, isMyAction);
				}

			}
		};
		middleDelay.AddModifierListener(flashListener);

		DelayModifier completeDelay = new DelayModifier (1.2f);

		ModifierListener completeListener = new ModifierListener 
		{ 
			OnModifierStarted = (obj) => {}, 
			OnModifierFinished = (obj) => {
				if (onFinishedCallback != null)
				{
					onFinishedCallback();
				}
			}
		};
		completeDelay.AddModifierListener(completeListener);
		// Runs as show 0.6 s, hold 2 s (damage applied at its end), hide 0.6 s, then wait 1.2 s
		// and continue.
		IModifier[] modifiers = new IModifier[] { showAlpha, middleDelay, hideAlpha, completeDelay };
		SequenceModifier sequence = new SequenceModifier (null, null, modifiers);
		revivalSkillFrame.RegisterModifier (sequence);
	}

	/// <summary>
	/// Applies every operation of the skill to its target frames at once, plays one sound per
	/// operation, then continues after the avoidance popups or a 0.75 s delay. Only AfterSkill
	/// revivals are handled here; AfterAttack revivals belong to attack.
	/// </summary>
	private void handleSkillOperations(BattlePartyFrame actionParty, SkillRecord skill, bool isMyAction, Action onFinishedCallback, BattleRecord battleRecord)
	{
		List<RevivalRecord> revivalRecords = new List<RevivalRecord>(3);
		if (battleRecord.revivalRecords != null)
		{
			foreach (RevivalRecord record in battleRecord.revivalRecords)
			{
				if (record.type == RevivalRecord.RevivalType.AfterSkill)
				{
					revivalRecords.Add (record);
				}
			}
		}

		List<BattlePartyFrame> avoidanceFrames = new List<BattlePartyFrame>();
		List<AvoidanceRecord> avoidanceRecords = new List<AvoidanceRecord>();
		List<SkillOperation> operations = skill.operations;
		foreach (SkillOperation operation in operations)
		{
			SkillType opType = operation.skillType;
			int sign = operation.sign;
			// sign sets the direction: a negative HP change is damage and a positive one heals;
			// the same split chooses confuse or buff for ATK.
			int changePoint = operation.point * sign;
			// Targets are resolved for each operation against current HP, so an earlier operation
			// that kills a party can remove it from a later operation's targets.
			List<BattlePartyFrame> applyParties = this.getApplyParties (actionParty, operation.skillApplyParty, isMyAction);

			bool cured = false;
			bool attacked = false;
			bool confused = false;
			bool gooded = false;

			foreach (BattlePartyFrame applyParty in applyParties)
			{
				switch (opType)
				{
				case SkillType.HP:
					if (changePoint < 0)
					{
						bool getAvoid = false;
						// A Skill-type avoidance record for this party number cancels the damage,
						// but the hit animation and sound still play.
						if(battleRecord.avoidanceRecords != null)
						{
							foreach(AvoidanceRecord record in battleRecord.avoidanceRecords)
							{
								if(record.type == AvoidanceType.Skill && record.partyNumber == applyParty.getParty().partyNumber)
								{
									getAvoid = true;
									avoidanceFrames.Add(applyParty);
									avoidanceRecords.Add(record);
									break;
								}
							}
						}

						if(!getAvoid)
						{
							// Protection and gear protection are percentages applied one after the
							// other to the negative change. Example: defence 100, change -200,
							// protection 20 gives -160, gear 10 then -144, so defence becomes 0 and
							// HP drops by 44. Integer division truncates toward zero.
							int tempDefenceValue = applyParty.getDefence () + changePoint * (100 - applyParty.getProtection ()) / 100 * (100 - applyParty.getGearProtection ()) / 100;
							if (tempDefenceValue > 0)
							{
								applyParty.setDefence (tempDefenceValue);
							} else
							{
								applyParty.setDefence (0);
								var tempHp = applyParty.getHp () + tempDefenceValue;
								applyParty.setHp (tempHp < 0 ? 0 : tempHp);
							}
							if (!applyParty.IsDead && applyParty.getHp () <= 0)
							{
								// 当主角死亡的时候
								SoundManager.Instance.play (SoundEnum.BATTLE_DEATH);
								applyParty.IsDead = true;
							}
						}
						animateSkillMagicAttack (applyParty, isMyAction);
						attacked = true;
					} 
					else
					{
						// Healing adds the change to HP without any clamp in this method.
						applyParty.setHp (applyParty.getHp () + changePoint);
						cured = true;
						animateSkillCure (applyParty, isMyAction);
					}
					break;
				case SkillType.ATK:
					// ATK is clamped at 0; Defence below is not clamped.
					var tempAtkPoint = applyParty.getAtk () + changePoint;
					applyParty.setAtk (tempAtkPoint < 0 ? 0 : tempAtkPoint);
					if (changePoint < 0)
					{
						animateSkillConfuse (applyParty, isMyAction);
						confused = true;
					} 
					else
					{
						animateSkillGoodMagic (applyParty, isMyAction);
						gooded = true;
					}
					break;
				case SkillType.Defence:
					applyParty.setDefence (applyParty.getDefence () + changePoint);
					applyParty.showIcon (BattlePartyFrame.IconType.Defence);
					break;
				// These types change nothing at this point.
				case SkillType.Skip:
					break;
				case SkillType.Revival:
					break;
				case SkillType.SkillEffect:
					break;
				default:
					break;
				}
			}

			// Only one sound per operation, with priority cure, then attack, then confuse, then
			// buff; a Defence-only operation is silent.
			if (cured)
			{
				SoundManager.Instance.play (SoundEnum.BATTLE_CURE);
			} 
			else if (attacked)
			{
				SoundManager.Instance.play (SoundEnum.BATTLE_SKILL_ATTACK);
			}
			else if (confused)
			{
				SoundManager.Instance.play (SoundEnum.BATTLE_SKILL_CONFUSE);
			}
			else if (gooded)
			{
				SoundManager.Instance.play (SoundEnum.BATTLE_SKILL_GOOD);
			}
		}

		// When there are no AfterSkill revivals this is onFinishedCallback itself.
		Action preReviveFinishCallback = this.createPreReviveCallback(actionParty, isMyAction, onFinishedCallback, revivalRecords);

		DelayModifier delay = new DelayModifier(0.75f);

		ModifierListener delayListener = new ModifierListener 
		{ 
			OnModifierStarted = (obj) => {}, 
			OnModifierFinished = (obj) => {
				preReviveFinishCallback();
			}
		};
		delay.AddModifierListener(delayListener);

		if (avoidanceFrames.Count > 0)
		{
			for(int i = 0; i < avoidanceFrames.Count; i++)
			{
				BattlePartyFrame frame = avoidanceFrames[i];
				AvoidanceRecord record = avoidanceRecords[i];
				// Only the first avoidance carries the continuation, so the chain advances once
				// however many parties dodged.
				if(i == 0)
				{
					handleAvoidance(frame, record, isMyAction, preReviveFinishCallback);
				}
				else
				{
					handleAvoidance(frame, record, isMyAction, null);
				}
			}
		}
		else
		{
			actionParty.RegisterModifier(delay);
		}
	}

	/// <summary>
	/// Resolves a target rule to frames. Opponent picks the first living defender by slot order,
	/// and the leader rules pick slot 0 even when it is dead. The All rules pick every living
	/// frame, and any other value falls back to the actor.
	/// </summary>
	private List<BattlePartyFrame> getApplyParties(BattlePartyFrame selfParty, SkillApplyParty skillApplyParty, bool isMyAction)
	{
		BattlePartyFrame[] attackers = isMyAction ? myPartyFrames : opponentPartyFrames;
		BattlePartyFrame[] defenders = isMyAction ? opponentPartyFrames : myPartyFrames;
		List<BattlePartyFrame> applyParties = new List<BattlePartyFrame>();
		switch (skillApplyParty)
		{
		case SkillApplyParty.Self:
			applyParties.Add (selfParty);
			break;
		case SkillApplyParty.Opponent:
			foreach (BattlePartyFrame frame in defenders)
			{
				if (frame == null)
				{
					continue;
				}
				if (frame.getHp () > 0)
				{
					applyParties.Add (frame);
					break;
				}
			}
			break;
		// Only a null slot is excluded here, so a dead leader can still be targeted.
		case SkillApplyParty.Leader:
			BattlePartyFrame leader = attackers [0];
			if (leader != null)
			{
				applyParties.Add (leader);
			}
			break;
		case SkillApplyParty.OpponentLeader:
			BattlePartyFrame opponentLeader = defenders [0];
			if (opponentLeader != null)
			{
				applyParties.Add (opponentLeader);
			}
			break;
		case SkillApplyParty.SelfAll:
			foreach (BattlePartyFrame frame in attackers)
			{
				if (frame == null)
				{
					continue;
				}
				if (frame.getHp () > 0)
				{
					applyParties.Add (frame);
				}
			}
			break;
		case SkillApplyParty.OpponentAll:
			foreach (BattlePartyFrame frame in defenders)
			{
				if (frame == null)
				{
					continue;
				}
				if (frame.getHp () > 0)
				{
					applyParties.Add (frame);
				}
			}
			break;
		default:
			applyParties.Add (selfParty);
			break;
		}
		return applyParties;
	}

	/// <summary>
	/// Plays the actor's attack against one defender. An Attack-type avoidance record for the
	/// defender's party number turns it into a dodge, and otherwise the hit callback runs and
	/// AfterAttack revivals follow.
	/// </summary>
	private void attack (BattlePartyFrame actionPartyFrame, BattlePartyFrame defencePartyFrame, Action onHitCallback, Action onFinishedCallback, bool isMyAction, BattleRecord battleRecord)
	{
		List<RevivalRecord> revivalRecords = new List<RevivalRecord>();
		if (battleRecord.revivalRecords != null)
		{
			foreach (RevivalRecord record in battleRecord.revivalRecords)
			{
				if (record.type == RevivalRecord.RevivalType.AfterAttack)
				{
					revivalRecords.Add (record);
				}
			}
		}
		Action preReviveFinishCallback = createPreReviveCallback(actionParty:actionPartyFrame, isMyAction:isMyAction, onFinishedCallback:onFinishedCallback, revivalRecords:revivalRecords);

		// 闪避判定
		bool getAvoid = false;
		AvoidanceRecord avoidanceRecord = null;
		if(battleRecord.avoidanceRecords != null)
		{
			foreach(AvoidanceRecord record in battleRecord.avoidanceRecords)
			{
				if(record.type == AvoidanceType.Attack && record.partyNumber == defencePartyFrame.getParty().partyNumber)
				{
					getAvoid = true;
					avoidanceRecord = record;
					break;
				}
			}
		}
		// On a dodge the attack animation plays with no callbacks, revivals are skipped, and the
		// chain continues when the avoidance popup's hold ends.
		if(getAvoid)
		{
			handleAvoidance (defencePartyFrame, avoidanceRecord, isMyAction, () => {
				onFinishedCallback();
			});
			actionPartyFrame.attack (null, null);
		}
		else
		{
			actionPartyFrame.attack (onHitCallback, preReviveFinishCallback);
		}
	}

	/// <summary>
	/// Wraps the continuation so queued revivals play first. With no revival records the
	/// continuation is returned unchanged, so callers can use the result either way.
	/// </summary>
	private Action createPreReviveCallback(BattlePartyFrame actionParty, bool isMyAction, Action onFinishedCallback, List<RevivalRecord> revivalRecords)
	{
		// Revivals always target the side that was attacked, found by partyNumber - 1.
		BattlePartyFrame[] defencePartyFrames = isMyAction ? this.opponentPartyFrames : this.myPartyFrames;
		if (revivalRecords.Count > 0)
		{
			Action preReviveFinishCallback = () => {
				for (int i = 0; i < revivalRecords.Count; i++)
				{
					RevivalRecord record = revivalRecords [i];
					BattlePartyFrame applyParty = defencePartyFrames [record.partyNumber - 1];
					// Only the first revival carries the continuation; the others share the popup
					// and end silently.
					if (i == 0)
					{
						handleRevival (applyParty, record, isMyAction, onFinishedCallback);

					}
					else
					{
						handleRevival (applyParty, record, isMyAction, null);
					}
				}
			};
			return preReviveFinishCallback;
		}
		else
		{
			return onFinishedCallback;
		}
	}

	/// <summary>
	/// Flashes the dodging party's combo and shows the avoidance popup for 0.3 + 1.9 + 0.3 s; the
	/// continuation, if any, fires when the 1.9 s hold ends, before the fade-out.
	/// </summary>
	private void handleAvoidance(BattlePartyFrame applyParty, AvoidanceRecord skill, bool isMyAction, Action onFinishedCallback)
	{
		applyParty.flashCombo(skill.comboId);

		revivalSkillFrame.skillText.text = AVOIDANCE_STR;
		// The popup goes 35.5 below the target when the viewer acts and 200.5 above it otherwise.
		float skillY = isMyAction ? -35.5f : 200.5f;
		RectTransform actionRect = applyParty.GetComponent<RectTransform> ();
		Vector2 framePos = actionRect.anchoredPosition;
		RectTransform skillFrameRect = revivalSkillFrame.GetComponent<RectTransform> ();
		skillFrameRect.anchoredPosition = new Vector2(framePos.x + BattlePartyFrame.WIDTH * 0.5f, framePos.y + skillY);

		AlphaModifier showAlpha = new AlphaModifier (0.0f, 1.0f, 0.3f, true);
		AlphaModifier hideAlpha = new AlphaModifier (1.0f, 0.0f, 0.3f, true);
		DelayModifier middleDelay = new DelayModifier (1.9f);
		ModifierListener delayListener = new ModifierListener 
		{ 
			OnModifierStarted = (modifier) => {}, 
			OnModifierFinished = (modifier) => {
				if (onFinishedCallback != null)
				{
					onFinishedCallback();
				}
			}
		};
		middleDelay.AddModifierListener(delayListener);

		// Clears whatever sequence the shared popup was running before starting this one.
		revivalSkillFrame.ClearModifiers ();
		IModifier[] modifiers = new IModifier[] { showAlpha, middleDelay, hideAlpha };
		SequenceModifier sequence = new SequenceModifier (null, null, modifiers);
		revivalSkillFrame.RegisterModifier (sequence);
	}

	/// <summary>
	/// Plays a revival combo and popup. HP is restored on the party frame after 2.5 s, before the
	/// popup's 4.4 s sequence ends and calls the continuation.
	/// </summary>
	private void handleRevival(BattlePartyFrame applyParty, RevivalRecord skill, bool isMyAction, Action onFinishedCallback)
	{
		int revivalPoint = skill.point;
		// Restored HP is a percentage of the bar's full value, truncated. Example: point 30 and
		// full 500 give 150.
		int changePoint = (int)(revivalPoint * applyParty.getHpBar().getFullValue() / 100f);
		ModifierListener listener = new ModifierListener 
		{ 
			OnModifierStarted = (modifier) => {}, 
			OnModifierFinished = (modifier) => {
				// 复活
				applyParty.setHp(changePoint);
				// 解除死亡标志
				applyParty.IsDead = false;
			}
		};
		DelayModifier extra = new DelayModifier (2.5f);
		extra.AddModifierListener (listener);

		applyParty.useCombo (skill.comboId);

		revivalSkillFrame.skillText.text = string.Format(REVIVAL_STR, revivalPoint);
		float skillY = isMyAction ? -35.5f : 200.5f;
		RectTransform actionRect = applyParty.GetComponent<RectTransform> ();
		Vector2 framePos = actionRect.anchoredPosition;
		RectTransform skillFrameRect = revivalSkillFrame.GetComponent<RectTransform> ();
		skillFrameRect.anchoredPosition = new Vector2(framePos.x + BattlePartyFrame.WIDTH * 0.5f, framePos.y + skillY);

		AlphaModifier showAlpha = new AlphaModifier (0.0f, 1.0f, 0.6f, true);
		AlphaModifier hideAlpha = new AlphaModifier (1.0f, 0.0f, 0.6f, true);
		DelayModifier middleDelay = new DelayModifier (2f);

		DelayModifier completeDelay = new DelayModifier (1.2f);
		ModifierListener completeListener = new ModifierListener 
		{ 
			OnModifierStarted = (modifier) => {}, 
			OnModifierFinished = (modifier) => {
				if (onFinishedCallback != null)
				{
					onFinishedCallback();
				}
			}
		};
		completeDelay.AddModifierListener (completeListener);

		IModifier[] modifiers = new IModifier[] { showAlpha, middleDelay, hideAlpha, completeDelay };
		SequenceModifier sequence = new SequenceModifier (null, null, modifiers);
		revivalSkillFrame.RegisterModifier(sequence);
		applyParty.RegisterModifier (extra);
	}

	/// <summary>
	/// Waits 1 s, then returns every frame on the acting side to scale 1 and its initial position
	/// in 0.2 s. The actor's listener clears Prepared and continues to the next record.
	/// </summary>
	private void revertParties(BattlePartyFrame[] actionPartyFrames, int actionPartyIndex, Action onFinishedCallback)
	{
		float moveDuration = 0.2f;
		for (int i = 0; i < 3; i++)
		{
			BattlePartyFrame partyFrame = actionPartyFrames [i];
			if (partyFrame == null)
			{
				continue;
			}
			RectTransform partyRect = partyFrame.GetComponent<RectTransform> ();
			Vector3 scale = partyRect.localScale;
			Vector2 currPosition = partyRect.anchoredPosition;
			DelayModifier idleDelay = new DelayModifier(1.0f);
			// Scales back from the frame's current x scale, which covers both the 1.3x actor and
			// the 0.85x neighbours.
			ScaleModifier scaleBack = new ScaleModifier (scale.x, 1, moveDuration);
			MoveModifier moveBack = new MoveModifier (currPosition, new Vector2(partyFrame.getInitX(), partyFrame.getInitY()), moveDuration);
			ParallelModifier parallel = new ParallelModifier (null, new IModifier[]{ scaleBack, moveBack });
			SequenceModifier sequence = new SequenceModifier (null, null, new IModifier[]{ idleDelay, parallel });

			if (i == actionPartyIndex)
			{
				ModifierListener scaleListener = new ModifierListener 
				{ 
					OnModifierStarted = (modifier) => {}, 
					OnModifierFinished = (modifier) => {
						partyFrame.Prepared = false;
						onFinishedCallback();
					}
				};
				moveBack.AddModifierListener(scaleListener);
			}
			partyFrame.RegisterModifier(sequence);
		}
	}

	/// <summary>
	/// Ends playback: hides the skip button and skill popup, stops the music, and plays the win or
	/// lose sound. It then fades the result image in for 0.8 s, holds it 1 s, fades it out for 0.8
	/// s, and dispatches by battle type when the fade-out ends.
	/// </summary>
	private void showBattleResult()
	{
		UiUtils.SetAlpha(this.skipButton.gameObject, 0f);

		// Clearing first stops a skill popup still running from the last record, including when
		// skip was pressed.
		skillFrame.ClearModifiers ();
		UiUtils.SetAlpha (skillFrame.gameObject, 0f);

		MusicManager.Instance.stopMusic();
		SoundManager.Instance.play (battleResult.isWinner ? SoundEnum.BATTLE_WIN : SoundEnum.BATTLE_LOSE);

		ModifierListener flashListener = new ModifierListener 
		{ 
			OnModifierStarted = (obj) => {}, 
			OnModifierFinished = (obj) => {
				// 图像结束之后的处理
				if (battleType == BattleType.Task)
				{
					// Send to main.
					callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
				} else if (battleType == BattleType.Mine) {
					// Mine battles replace this scene with the arena result scene, which receives
					// a wrapper that forwards its status to the original callback.
					Dictionary<string, object> paramDict = new Dictionary<string, object>();
					paramDict.Add ("battleResult", battleResult);

					// 竞技场的回调
					Action<int> executeCallback = (resultSatus) => {
						callback(resultSatus);
					};
					paramDict.Add("callback", executeCallback);

					LomSceneManager.replaceScene(this, typeof(MineBattleResultSceneController), paramDict, true);
				} else if (battleType == BattleType.Quest || battleType == BattleType.Dungeon)
				{
					// Quest and Dungeon battles push the result scene; its callback first leaves
					// the scene and then reports the status to the original callback.
					Dictionary<string, object> paramDict = new Dictionary<string, object>();
					paramDict.Add ("battleType", this.battleType);
					paramDict.Add ("battleResult", battleResult);

					// Quest/DungeonSelect页面的回调
					Action<int> executeCallback = (resultSatus) => {
						SceneBack ();
						callback (resultSatus);
					};

					paramDict.Add("callback", executeCallback);

					LomSceneManager.pushScene(this, typeof(QuestBattleResultSceneController), paramDict, true);
				} else if (battleType == BattleType.Story) {

				} else if (battleType == BattleType.MineDespoil) {
					// MineDespoil hands the original callback straight to its result scene.
					Dictionary<string, object> paramDict = new Dictionary<string, object>();
					paramDict.Add ("battleResult", battleResult);
					paramDict.Add("callback", callback);

					LomSceneManager.replaceScene(this, typeof(QuestMineDespoilBattleResultSceneController), paramDict, true);
				} else if (battleType == BattleType.GuildBattle) {
					if (callback != null) {
						callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
					}
				} else if (battleType == BattleType.CommonReplay) {
					// Replays leave the scene first and then report win or lose if a callback was
					// given.
					SceneBack();
					if (callback != null) {
						callback(battleResult.isWinner ? BattleResult.STATUS_WIN : BattleResult.STATUS_LOSE);
					}
				} else {
					// Any other battle type replaces this scene with the generic result scene, and
					// the callback is not passed on.
					Dictionary<string, object> paramDict = new Dictionary<string, object>();
					paramDict.Add ("battleResult", battleResult);

					LomSceneManager.replaceScene(this, typeof(BattleResultSceneController), paramDict);
				}
			}
		};


		string resultImgePath = battleResult.isWinner ? "battle/battle_win" : "battle/battle_lose";
		GameObject gameObject = ImageUtils.UIImageFromSprite (resultImgePath, canvas.gameObject, cameraCenterX, cameraCenterY);
		UiUtils.SetAlpha (gameObject, 0f);
		AlphaModifier showAlpha = new AlphaModifier (0.0f, 1.0f, 0.8f);
		AlphaModifier hideAlpha = new AlphaModifier (1.0f, 0.0f, 0.8f);
		// Dispatch is tied to the end of the fade-out, so the result image is gone before any
		// scene change.
		hideAlpha.AddModifierListener (flashListener);
		DelayModifier delay = new DelayModifier (1f);
		SequenceModifier sequence = new SequenceModifier (null, null, new IModifier[]{ showAlpha, delay, hideAlpha });
		// The image is created at runtime, so it gets its own ModifyableBehaviou to run the
		// sequence.
		ModifyableBehaviou behaviour = gameObject.AddComponent<ModifyableBehaviou> ();
		behaviour.RegisterModifier (sequence);
	}
}
