/*
 * Runs the launch screen. It authenticates with Game Center, loads config, sends earlier crash
 * reports and fills the server dropdown, then waits for the enter button. Choosing a server makes
 * it the web target and logs in: through the Android SDK first on Android, or directly with the
 * stored token elsewhere. The account login then loads game resources. Update drives a progress
 * bar, and once both the bar and the loading are done it opens the scene that matches the user's
 * guide and quest state; the callbacks and Update share progress only through the private flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

using Newtonsoft.Json;

[CLSCompliant(false)]
public class SplashSceneController : BaseSceneController
{
    public Dropdown dropdown;
    public Button enterButton;            // 进入按钮
    public Image progressImage;           // 进度条

    /// <summary>
    /// isLoadingCompleted is set at the end of login's resource loading, and isProgressCompleted
    /// when the bar reaches 1. Update leaves the scene only when both are true.
    /// </summary>
    private bool isLoadingCompleted;      // 加载是否完成
	private bool isProgressCompleted;	  // 进度是否完成
    /// <summary>
    /// isServerSelected starts the progress bar. isSdkLogined marks a successful Android SDK login
    /// whose loginType and token wait for Update to use them.
    /// </summary>
    private bool isServerSelected;
    private bool isSdkLogined;

    /// <summary>
    /// Keeps Update from starting the account login more than once after an SDK login.
    /// </summary>
    private bool isLoginStarted;
    private bool isDevBuild = false;
    private string loginType;
    private string token;

    /// <summary>
    /// Set when the scene manager is preparing a restart, so the next Update presses the enter
    /// button without user input.
    /// </summary>
    private bool shouldClickLoginButton = false;

	void Start () {
        GameCenterManager.GetInstance().Authenticate();

        LomConfigFactory.Instance.init();
        LomSceneManager.init();

        // Error logs are recorded from here on; those of an earlier launch are sent first.
        CrashReportHelper.GetInstance(this).report((crashReportRs) =>
        ServerUtils.init(this, (servers) =>
        {
            List<String> names = new List<string>();

            foreach (LomServer server in servers) {
                names.Add(server.name);
            }

            dropdown.AddOptions(names);
            // The enter button only becomes usable once the server list has arrived, so the click
            // handler has servers to match.
            enterButton.interactable = true;
        }));

        if (Application.platform == RuntimePlatform.Android) {
            AndroidSdkUtils.init();
        }

        // Both controls stay locked during login. Only a failed SDK login turns them back on.
        var action = new UnityEngine.Events.UnityAction(() => {

            enterButton.interactable = false;
            dropdown.interactable = false;
            foreach(LomServer server in ServerUtils.servers) {

                // The server is matched by the dropdown's visible caption, so server names act as
                // keys.
                if(server.name == dropdown.captionText.text) {
                    Debug.Log("*** Server selected");
                    if (server.game == null || !server.game.StartsWith("http://")) {
                        server.game = String.Format("http://{0}{1}", server.game, server.context);
                    }
                    LomWebHandler.lomEnv = server;

                    selectServer();

                    LomConfigFactory.Instance.setValue(ServerUtils.LAST_LOGIN_SERVER_NAME, server.name);
                }
            }
        });
        enterButton.onClick.AddListener(action);

        if (LomSceneManager.isRestartPreparing) {
            shouldClickLoginButton = true;
        }
	}

    private void selectServer()
    {
        // login in
        if (Application.platform == RuntimePlatform.Android && !isDevBuild) {
            // The SDK replies with a JSON object holding status, loginType and token. Status 0
            // stores them for Update; any other status unlocks the controls so the player can
            // choose again.
            AndroidSdkUtils.login((data) =>
            {
                IDictionary<string, object> m = JsonConvert.DeserializeObject<IDictionary<string, object>>(data);
                int status = int.Parse(m["status"].ToString());
                string loginType = m["loginType"].ToString();
                string token = m["token"].ToString();

                if (status == 0) {
                    this.isServerSelected = true;
                    this.loginType = loginType;
                    this.token = token;
                    this.isSdkLogined = true;
                } else {
                    enterButton.interactable = true;
                    dropdown.interactable = true;
                }
            });
        }else {
            // 登录状态转换为进度条
            isServerSelected = true;
            // Sends the token saved under UserDao.USER_TOKEN_KEY with login type "Apple", or
            // "NoToken" when none is stored.
            string bakToken = LomConfigFactory.Instance.getValue(UserDao.USER_TOKEN_KEY, "NoToken");
            login("Apple", bakToken);
        }
    }
	
	void Update() {

        if (shouldClickLoginButton) {
            shouldClickLoginButton = false;
            // The press goes through the scene manager's main-thread runner, and the restart flag
            // is cleared after it.
            LomSceneManager.RunOnTheMainThread(() => {
                enterButton.onClick.Invoke();
                LomSceneManager.isRestartPreparing = false;
            });
        }

        if (isSdkLogined && !isLoginStarted) {
            isLoginStarted = true;
            login(loginType, token);
        }

        // 进度条
        if (isServerSelected && progressImage.fillAmount < 1) {
            Vector3 anchor_v = progressImage.rectTransform.anchoredPosition;
			// 每秒填充25%
            float delta = 0.25f  * Time.deltaTime;
            float x = delta * 868;

            if (progressImage.fillAmount + delta >= 1) {
                progressImage.rectTransform.anchoredPosition = new Vector3(0, anchor_v.y, anchor_v.z);
                progressImage.fillAmount = 1;
                isProgressCompleted = true;
            } else {
                progressImage.fillAmount += delta;
                progressImage.rectTransform.anchoredPosition = new Vector3(anchor_v.x + x, anchor_v.y, anchor_v.z);
            }
        }

        // Guide index 0 means the guide has not started and leads to the preface scene. Otherwise
        // breadcrumbs are pushed before the target scene so going back passes through them, last
        // pushed first: from a dungeon back to the quest scene and then to the main scene.
        if (isProgressCompleted && isLoadingCompleted) {
            GameUserSession session = GameUserSession.Instance;
            SessionUser sessionUser = session.sessionUser;

            if (Application.platform == RuntimePlatform.Android) {
                AndroidSdkUtils.postLogin();
            }

			// 如果新手指导已经开始
            if (sessionUser.userGuideIndex != 0) {
                Stack<SceneBreadcrumb> breadcrumbs = LomSceneManager.Breadcrumbs;

                if (sessionUser.questMode == QuestMode.Dungeon) {
                    SceneBreadcrumb mainSceneBreadcrumb = new SceneBreadcrumb(typeof(MainSceneController), false);
                    SceneBreadcrumb questSceneBreadcrumb = new SceneBreadcrumb(typeof(QuestSceneController), false);
                    breadcrumbs.Push(mainSceneBreadcrumb);
                    breadcrumbs.Push(questSceneBreadcrumb);

                    LomSceneManager.pushScene(this, typeof(DungeonSceneController));
                }else {
                    QuestStatus questStatus = sessionUser.questStatus;

                    if (questStatus == QuestStatus.Quest ||
                        questStatus == QuestStatus.MineShipping) {
                        SceneBreadcrumb mainSceneBreadcrumb = new SceneBreadcrumb(typeof(MainSceneController), false);
                        breadcrumbs.Push(mainSceneBreadcrumb);

                        LomSceneManager.pushScene(this, typeof(QuestSceneController));
                    } else if (questStatus == QuestStatus.Guild) {
                        SceneBreadcrumb mainSceneBreadcrumb = new SceneBreadcrumb(typeof(MainSceneController), false);
                        breadcrumbs.Push(mainSceneBreadcrumb);

                        SceneBreadcrumb guildSceneBreadcrumb = new SceneBreadcrumb(typeof(GuildSceneController), false);
                        breadcrumbs.Push(guildSceneBreadcrumb);

                        LomSceneManager.pushScene(this, typeof(GuildBuildingSceneController));
                        MusicManager.Instance.stopMusic();
                        MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
                    } else {
                        LomSceneManager.pushScene(this, typeof(MainSceneController));
                        MusicManager.Instance.stopMusic();
                        MusicManager.Instance.playMusic(MusicEnum.MAIN_BG);
                    }
                }
            } else {            // 新手指导尚未开始
				// 跳转到指引界面
                LomSceneManager.pushScene(this, typeof(PrefaceSceneController));
            }

            LomSceneManager.isGameStarted = true;
        }
    }

    // 登录，从后台登录
	private void login(string loginType, string token)
    {
        MusicManager.Instance.prepare();
        SoundManager.Instance.prepare();
        MusicManager.Instance.playMusic(MusicEnum.LOADING);

        Debug.Log("AccountUtils.login");

        // After the account login, a banned user gets an alert with the unban time and the game
        // quits once it is dismissed. Resources are then never loaded, so the scene does not move
        // on.
        AccountUtils.login(this, loginType, token, new Action(() => {

            GameUserSession session = GameUserSession.Instance;
			UserBanInfo userBanInfo = session.userBanInfo;
			// 判断用户是否被禁止了
			if (userBanInfo != null && userBanInfo.isBanned) {
				DateTime banToTime = DateUtils.FromUnixTime((long)userBanInfo.banToTimeLong);
				Alert(String.Format("你已被禁止登陆，解封时间{0}！", DateUtils.formatTime(banToTime)), () => 
				{
					Application.Quit();
				});
				return;
			}

            LomResourceManager.loadGameResource(this, new Action(() =>
            {
                // On iPhone with pending Game Center data, loading completes only after the
                // account is bound to that data. The data is cleared right after the bind starts,
                // so a later login does not bind it again.
                if (Application.platform == RuntimePlatform.IPhonePlayer) {
                    if (GameCenterManager.GetInstance().appleGameCenterData == null) {
                        isLoadingCompleted = true;
                    } else {
                        AccountUtils.bindGameCenter(this,
                                                    GameCenterManager.GetInstance().appleGameCenterData, () =>
                                                    {
                                                        isLoadingCompleted = true;
                                                    });
                        GameCenterManager.GetInstance().appleGameCenterData = null;
                    }
                } else {
                    isLoadingCompleted = true;
                }
            }));
        }));
    }
}
