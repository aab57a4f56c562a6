/*
 * Shows a combo skill passed in scene params: its name, effect text, icon and the avatars of its
 * cards laid out in a row. Choosing a card closes the scene and hands that card to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[CLSCompliant(false)]
public class ComboSkillSceneController : BaseSceneController
{
    // Editor variables
    public Canvas canvas;
    public Text nameText;
    public Text descText;
    public Button backButton;

    // Variables
    private ComboSkill combo;
    private Action<Card> callback;

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
        Dictionary<string, object> comboParams = LomSceneManager.popSceneParams();
        combo = (ComboSkill)comboParams["combo"];
        callback = (Action<Card>)comboParams["callback"];

        backButton.onClick.AddListener(delegate { SceneBackButtonClick(); });

        nameText.text = combo.name;
        descText.text = SkillUtils.getEffect(combo.operations);
        LomImage.Create(this, canvas.gameObject, cameraCenterX, 420, 60, 60, combo.icon);

        List<Card> cards = combo.cards;
        // Avatars start at x 390 and step by 130, so three cards sit at 390, 520 and 650.
        float cardX = 390;
        foreach (Card card in cards)
        {
            CardAvatar avatar = CardAvatar.Create(this, canvas.gameObject, cardX, 245, 110, 110, card);
            displayCardInfo(card, avatar);

            cardX += 130;
        }
    }

    private void displayCardInfo(Card card, CardAvatar avatar)
    {
        // Existing listeners on the avatar button are removed, so a click only goes back and
        // reports this card.
        avatar.button.onClick.RemoveAllListeners();
        avatar.button.onClick.AddListener(delegate {
            // The scene is closed before the callback runs.
            SceneBack();
            callback(card);
            });
    }
}
