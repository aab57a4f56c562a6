/*
 * Shows one notice at a time in a dialog and pages through the user's notice list. Start reads the
 * notice info, the current index, a simple-mode flag, a close callback and the first notice, and
 * places the frame either at the camera centre or beside a side image. The previous and next
 * buttons fetch the neighbouring notice's detail through NoticeDao. The index moves only when that
 * fetch succeeds, and then the notice is shown. Each time a notice is shown, the dialog is
 * rebuilt, the shared button container is moved into the new frame, the current entry is marked
 * read and the unread count is recomputed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.CLSCompliant(false)]
public class NoticeSceneController : BaseSceneController
{
	public Canvas canvas;
	public GameObject buttonContainer;
	public Button previousButton;
	public Button nextButton;
	private float frameX;
	private float frameY;
	private bool simpleMode;
	private UserNoticeInfo userNoticeInfo;
	private int index;
	private System.Action callback;
	private List<Notice> notices;
	private Notice notice;
	private NoticeDialogFrame dialogFrame;

	void Start()
	{
		canvas.sortingOrder = LayerUtils.LoadingLayerOrder;
		Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
		userNoticeInfo = (UserNoticeInfo)sceneParams["userNoticeInfo"];
		index = (int)sceneParams["index"];
		simpleMode = (bool)sceneParams["simpleMode"];
		callback = (System.Action)sceneParams["callback"];
		notice = (Notice)sceneParams["notice"];
		notices = userNoticeInfo.notices;
		if (!simpleMode)
		{
			ImageUtils.UIALBImageFromSprite("main/main_msg", canvas.gameObject, 45f, 0f);
			// Outside simple mode the frame sits at x 715, 45 below the camera centre, beside the
			// image placed at x 45.
			frameX = 715f;
			frameY = cameraCenterY - 45;
		}
		else
		{
			frameX = cameraCenterX;
			frameY = cameraCenterY;
		}
		displayNextNotice(notice);
		previousButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.CARDPACK);
			// At the first notice the previous button does nothing, and at the last one the next
			// button does nothing; with 5 notices, next is ignored at index 4.
			if (index <= 0)
			{
				return;
			}
			asyncGetNextNotice(index - 1);
		});
		nextButton.onClick.AddListener(() =>
		{
			SoundManager.Instance.play(SoundEnum.CARDPACK);
			if (index >= userNoticeInfo.notices.Count - 1)
			{
				return;
			}
			asyncGetNextNotice(index + 1);
		});
	}

	private void asyncGetNextNotice(int updateIndex)
	{
		WebTransaction wt = NoticeDao.get(notices[updateIndex].id, (Notice noticeDetail) =>
		{
			// The index changes only inside the success callback, so a failed fetch leaves the
			// paging as it was.
			index = updateIndex;
			displayNextNotice(noticeDetail);
		});
		LomWebHandler.handleWebTransaction(this, wt);
	}

	private void displayNextNotice(Notice notice)
	{
		if (dialogFrame != null)
		{
			// The button container is moved back to the canvas before the old frame is destroyed,
			// because destroying a GameObject also destroys its children.
			buttonContainer.transform.SetParent(canvas.transform);
			Destroy(dialogFrame.gameObject);
		}
		dialogFrame = NoticeDialogFrame.Create(canvas.gameObject,
			frameX, frameY, notice.title, notice.content);
		dialogFrame.closeButton.onClick.AddListener(() =>
		{
			SceneBack();
			callback();
		});
		buttonContainer.transform.SetParent(dialogFrame.transform);
		UiUtils.SetPosition(buttonContainer, new Vector2(0, 0));
		// The new badge depends on the fetched notice's own read status, checked before
		// updateReadStatus marks the list entry read.
		if (notice.readStatus == UserReadStatus.Unread)
		{
			ImageUtils.UIALBImageFromSprite("common/common_notice_new", dialogFrame.gameObject, y: 313);
		}
		Text time = UiUtils.createNormalText(dialogFrame.gameObject, NoticeDialogFrame.WIDTH * 0.5f, 100, DateUtils.formatTime(notice.date));
		time.color = UiUtils.ColorFromHex(0xFF330504);
		time.fontSize = 26;
		// Paging is shown 1-based: index 0 of 5 notices reads "1/5".
		Text paging = UiUtils.createNormalText(dialogFrame.gameObject, NoticeDialogFrame.WIDTH * 0.5f, 50, string.Format("{0}/{1}", index + 1, notices.Count));
		paging.color = UiUtils.ColorFromHex(0xFF330504);
		paging.fontSize = 28;
		updateReadStatus();
	}

	private void updateReadStatus()
	{
		// Marks the list entry at the current index, not the fetched detail object, then counts
		// the unread entries again across the whole list.
		notices[index].readStatus = UserReadStatus.Read;
		int unreadSize = 0;
		foreach (Notice n in notices)
		{
			if (n.readStatus == UserReadStatus.Unread)
			{
				unreadSize++;
			}
		}
		userNoticeInfo.unreadSize = unreadSize;
	}
}
