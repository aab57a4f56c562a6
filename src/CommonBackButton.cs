/*
 * Plays the button-click sound whenever the assigned button is clicked, adding the listener in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CommonBackButton : MonoBehaviour
{

    public Button button;

    void Start()
    {
        button.onClick.AddListener(() => { SoundManager.Instance.play(SoundEnum.BUTTON_CLICK); });
    }
}
