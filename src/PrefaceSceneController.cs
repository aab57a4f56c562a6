/*
 * Plays the opening text sequence once: four texts fade in one after another, then all fade out
 * together, and then the main scene and its music start. Everything is scheduled at once, from the
 * first Update, through modifiers registered on each text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CLSCompliant(false)]
public class PrefaceSceneController : BaseSceneController {
  public GameObject text1;
  public GameObject text2;
  public GameObject text3;
  public GameObject text4;

  /// <summary>
  /// Set after the first Update, so PlayAnimation runs only once.
  /// </summary>
  private bool animationPlayed;

  // Use this for initialization
  void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
    if (!animationPlayed) {
      PlayAnimation();
    }
    animationPlayed = true;
	}

  /// <summary>
  /// Each text's sequence puts a delay before its fade-in, so the texts show in turn. text1 starts
  /// at once and text2 after 3.5; text3 waits 7.5 and fades for 2.0. text4 waits 10.5 (8.5 + 2),
  /// fades for 2.0, then runs delay4.
  /// </summary>
  private void PlayAnimation() {
    List<GameObject> textObjs = new List<GameObject>();
    textObjs.Add(text1);
    textObjs.Add(text2);
    textObjs.Add(text3);
    textObjs.Add(text4);

    AlphaModifier alpha1 = new AlphaModifier(0.0f, 1.0f, 1.5f, true);
    text1.GetComponent<ModifyableBehaviou>().RegisterModifier(alpha1);

    AlphaModifier alpha2 = new AlphaModifier(0.0f, 1.0f, 1.5f, true);
    IModifier delay2 = new DelayModifier(3.5f);
    IModifier alphaSeq2 = new SequenceModifier(null, null, new IModifier[] { delay2, alpha2 });
    text2.GetComponent<ModifyableBehaviou>().RegisterModifier(alphaSeq2);

    AlphaModifier alpha3 = new AlphaModifier(0.0f, 1.0f, 2.0f, true);
    IModifier delay3 = new DelayModifier(7.5f);
    IModifier alphaSeq3 = new SequenceModifier(null, null, new IModifier[] { delay3, alpha3 });
    text3.GetComponent<ModifyableBehaviou>().RegisterModifier(alphaSeq3);

    AlphaModifier alpha4 = new AlphaModifier(0.0f, 1.0f, 2.0f, true);
    // When delay4 starts, all four texts fade out over 3.0, the same length as delay4. So the main
    // scene opens as the fade-out ends.
    ModifierListener delay4Listener = new ModifierListener()
    {
      OnModifierStarted = (IModifier obj) =>
      {
        foreach (GameObject textObj in textObjs) {
          AlphaModifier alphaModifier = new AlphaModifier(1.0f, 0.0f, 3.0f, true);
          textObj.GetComponent<ModifyableBehaviou>().RegisterModifier(alphaModifier);
        }
      },

      OnModifierFinished = (IModifier obj) =>
      {
        LomSceneManager.pushScene(this, typeof(MainSceneController));
        MusicManager.Instance.stopMusic();
        MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
      }
    };
    DelayModifier delay4 = new DelayModifier(3f);
    delay4.AddModifierListener(delay4Listener);
    IModifier alphaSeq4 = new SequenceModifier(null, null, new IModifier[] { new DelayModifier(8.5f + 2f), alpha4, delay4 });
    text4.GetComponent<ModifyableBehaviou>().RegisterModifier(alphaSeq4);
  }
}
