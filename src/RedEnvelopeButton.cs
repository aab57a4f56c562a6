/*
 * Shows a red-envelope button only when the session holds a non-zero envelope id. A click sends a
 * grab request, and the reply status decides whether to open the red-envelope scene or show an
 * alert. The object also shakes sideways in a repeating cycle driven by FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ui;

[System.CLSCompliant(false)]
public class RedEnvelopeButton : MonoBehaviour
{
    public Button redEnvelopebutton;
    public RechargeButton rechargebutton;
    bool leftRightShaking;
    int shakingCycle;

    // Use this for initialization
    void Start()
    {
        GameUserSession session = GameUserSession.Instance;
        
        redEnvelopebutton.gameObject.SetActive(false);

        if (session.redEnvelopeId != 0)
            redEnvelopebutton.gameObject.SetActive(true);

        redEnvelopebutton.onClick.AddListener(delegate
        {
            BaseSceneController controller = LomSceneManager.getCurrentController();
            // Hidden right away so it can't be pressed again while the request is pending; no
            // branch below shows it again.
            redEnvelopebutton.gameObject.SetActive(false);

            WebTransaction transc = RedEnvelopeDao.grab(session.redEnvelopeId,
                (LomResponse<RedEnvelope> response) =>
            {
                switch (response.status)
                {
                    // Status 0 opens the red-envelope scene, passing the returned envelope data
                    // and the linked recharge button.
                    case 0:
                        Dictionary<string, object> dic = new Dictionary<string, object>();
                        dic.Add("rechargeSprite", rechargebutton);
                        dic.Add("redEnvelope", response.data);
                        LomSceneManager.pushScene(controller, typeof(RedEnvelopeSceneController), dic, true);
                        break;

                    // Statuses 2 and 3 show fixed alerts, the first including the session's guild
                    // name; any other status falls through to the default alert.
                    case 2:
                        LomAlert.Show(controller, string.Format("您非公会:{0} 成员, 无法领取红包", session.guild.name), null);
                        break;

                    case 3:
                        LomAlert.Show(controller, "您已经领取红包了", null);
                        break;

                    default:
                        LomAlert.Show(controller, "手慢了", null);
                        break;
                }
            });

            LomWebHandler.handleWebTransaction(controller, transc);
        });
    }

    /// <summary>
    /// Each cycle has 5 steps of alternating 5-unit moves, 5 idle steps and a reset step, 11 fixed
    /// steps in all. The first cycle moves -5, +5, -5, +5, -5 and ends 5 to the left. Because the
    /// toggle is left true after that cycle, the next one starts with +5 and ends back at the
    /// start, so the button never drifts.
    /// </summary>
    void FixedUpdate()
    {
        if (shakingCycle >= 5 && shakingCycle < 10)
        {
            shakingCycle++;
        }
        else if (shakingCycle < 5)
        {
            if (leftRightShaking)
            {
                transform.Translate(5.0f, 0.0f, 0.0f);
                leftRightShaking = false;
            }
            else
            {
                transform.Translate(-5.0f, 0.0f, 0.0f);
                leftRightShaking = true;
            }
            shakingCycle++;
        }
        else if (shakingCycle >= 10)
        {
            shakingCycle = 0;
        }
    }
}
