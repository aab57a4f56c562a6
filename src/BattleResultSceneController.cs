/*
 * Fills the battle result screen from a BattleResult passed in scene parameters. It overwrites the
 * headline texts only on a loss and shows each might figure. On confirm it hands the selected
 * arena id back and returns to the previous scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class BattleResultSceneController : BaseSceneController
{
    public GameObject frame;
    public Text optionResultText;
    public Text resultText;
    public Text baseMightText;
    public Text aliveMightText;
    public Text cwMightText;
    public Text cwRateText;
    public Text totalMightText;
    public Button confirmButton;

    private BattleResult battleResult; 
	// Use this for initialization
	void Start () 
    {
        Dictionary<string, object> paraDic = LomSceneManager.popSceneParams();

        // The popped parameters must hold a BattleResult under this key; otherwise the lookup or
        // the cast throws.
        battleResult = (BattleResult)paraDic["battleResult"];
        
        // Winner headlines keep whatever text the scene already holds.
        if (!battleResult.isWinner)
        {
            optionResultText.text = "失败";
            resultText.text = "对手已将你击败！";
        }

        baseMightText.text = battleResult.baseMight.ToString();
        aliveMightText.text = battleResult.aliveMight.ToString();
        cwMightText.text = battleResult.cwMight.ToString();
        // A cwRate of 15 displays as "(+15%)".
        cwRateText.text = string.Format("(+{0}%)", battleResult.cwRate);
        totalMightText.text = battleResult.totalMight.ToString();

        confirmButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            // The parameters are pushed before SceneBack so that the scene returned to can read
            // the arena id.
            LomSceneManager.pushSceneParams(new Dictionary<string, object>() {
                { "id", ArenaUtils.getSelectedArenaId() }});
            SceneBack();
        });
    }
}
