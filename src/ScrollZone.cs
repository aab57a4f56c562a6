/*
 * Builds a vertical list of UI rows inside a scrollable board, with optional paged loading from a
 * web endpoint. Rows stack downward from the board's top edge: each attach lowers currentRowY by
 * the row's height and adds it to currentBoardHeight, and updateBoardTransform then resizes the
 * board from those totals. When pagination is set up, onScroll calls fetchNextPage once the board
 * is dragged past its end. The response goes through the projection delegate into populateList,
 * which attaches the new rows and advances the "start" offset. init must run before rows are added
 * or scroll events arrive, and setupPagination must run before any page is fetched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Threading;
[CLSCompliant(false)]
public class ScrollZone : MonoBehaviour
{
	/// <summary>
	/// Board that rows are parented to and that the ScrollRect moves; init gives it a top pivot and
	/// top-stretched anchors, so its height grows downward.
	/// </summary>
	public GameObject scrollPanel;
	/// <summary>
	/// Only its ScrollRect is used, and only by addFirst, which turns scrolling off while the
	/// insert animation runs.
	/// </summary>
	public GameObject scrollbar;

	private BaseSceneController controller;
	/// <summary>
	/// Kept in call order; addFirst appends too, so after an addFirst the list order no longer
	/// matches the on-screen order.
	/// </summary>
	private List<GameObject> attachedRows = new List<GameObject>();

	private float initWidth;
	/// <summary>
	/// The zone's own height: the minimum board height and the visible span used in the end-of-list
	/// test.
	/// </summary>
	private float initHeight;

	/// <summary>
	/// Sum of the heights of the attached rows, without the loading spacer.
	/// </summary>
	private float currentBoardHeight;
	/// <summary>
	/// Y of the lowest row's bottom edge, measured from the board top, so it is zero or negative;
	/// two 100-high rows give -200.
	/// </summary>
	private float currentRowY;
	private int rowCount;

	/// <summary>
	/// Offset sent as "start" with the next page request; populateList raises it to rowCount and
	/// detachRow lowers it by one.
	/// </summary>
	private int pageRecordStart;
	/// <summary>
	/// Used as an in-flight flag: only the Increment that reaches 1 starts a fetch, and the
	/// response callback resets it to 0.
	/// </summary>
	private int fetchingDataAmount;

	private bool isPagination;
	private String paginationUrl;
	private Dictionary<string, object> rqParams;
	private ScrollZoneListProjection scrollZoneListProjection;
	private GameObject loadingObj;

	/// <summary>
	/// Board y from the previous scroll event, used to tell whether the user is still scrolling
	/// toward the end.
	/// </summary>
	private float lastY;
	private DateTime lastFetchTime;

	void Start()
	{
		// Setting this here means the first fetch needs at least 380 ms to have passed since
		// Start.
		lastFetchTime = DateTime.UtcNow;
	}

	public int RowCount
	{
		get{ return rowCount;}
	}

	public int PageRecordStart
	{
		get{ return pageRecordStart; }
		set{ pageRecordStart = value; }
	}

	public List<GameObject> AttachedRows
	{
		get{ return this.attachedRows; }
	}

	/// <summary>
	/// SetParent keeps the world position by default, which can change the anchored position, so
	/// the prefab's anchored position is restored afterwards and then handed to init.
	/// </summary>
	public static ScrollZone Create(BaseSceneController controller, GameObject container)
	{
		GameObject go = CreateScrollZoneGameObject();

		RectTransform rectTransform = go.GetComponent<RectTransform>();
		Vector2 oldTransform = rectTransform.anchoredPosition;

		go.transform.SetParent(container.transform);

		rectTransform.anchoredPosition = oldTransform;

		ScrollZone scrollZone = go.GetComponent<ScrollZone>();
		scrollZone.init(controller);

		return scrollZone;
	}

	public static ScrollZone Create(BaseSceneController controller, GameObject container, float x, float y)
	{
		GameObject go = CreateScrollZoneGameObject();

		ScrollZone scrollZone = go.GetComponent<ScrollZone>();

		go.transform.SetParent(container.transform);
		scrollZone.init(controller, x, y);

		return scrollZone;
	}

	public static ScrollZone Create(BaseSceneController controller, GameObject container, float x, float y, float width, float height)
	{
		GameObject go = CreateScrollZoneGameObject();

		ScrollZone scrollZone = go.GetComponent<ScrollZone>();

		go.transform.SetParent(container.transform);
		scrollZone.init(controller, x, y, width, height);

		return scrollZone;
	}

	private static GameObject CreateScrollZoneGameObject()
	{
		GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/common/ScrollZone"));

		return go;
	}

	/// <summary>
	/// Each shorter init fills in its missing arguments from the current RectTransform and then
	/// calls the five-argument init, which does the work.
	/// </summary>
	public void init(BaseSceneController controller)
	{
		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
		Vector2 pos = rectTransform.anchoredPosition;
		this.init(controller, pos.x, pos.y);
	}

	public void init(BaseSceneController controller, float x, float y)
	{
		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
		Vector2 pos = rectTransform.anchoredPosition;
		Vector2 size = rectTransform.sizeDelta;

		this.init(controller, x, y, size.x, size.y);
	}

	public void init(BaseSceneController controller, float x, float y, float width, float height)
	{
		this.controller = controller;

		initWidth = width;
		initHeight = height;

		RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
		rectTransform.anchoredPosition = new Vector2(x, y);
		rectTransform.sizeDelta = new Vector2(initWidth, initHeight);

		RectTransform boardRect=scrollPanel.GetComponent<RectTransform>();
		// A top pivot with anchors across the top edge keeps the board's top fixed and its width
		// tied to the zone, so resizing only extends it downward.
		boardRect.pivot=new Vector2(0.5f,1f);
		boardRect.anchorMin=new Vector2(0f,1f);
		boardRect.anchorMax=new Vector2(1f,1f);

		// The prefab's ScrollRect scrolls the board and reports each move to onScroll.
		ScrollRect scrollRect = GetComponent<ScrollRect>();
		scrollRect.content = boardRect;
		scrollRect.onValueChanged.AddListener(delegate { onScroll(); });
	}

	public void setupPagination(String url, ScrollZoneListProjection scrollZoneListProjection)
	{
		setupPagination(url, new Dictionary<string, object>(), scrollZoneListProjection);
	}

	/// <summary>
	/// The dictionary is stored, not copied, and fetchNextPage writes "start" into it, so the
	/// caller's dictionary changes too.
	/// </summary>
	public void setupPagination(String url, Dictionary<string, object> rqParams, ScrollZoneListProjection scrollZoneListProjection)
	{
		isPagination = true;
		paginationUrl = url;
		this.rqParams = rqParams;
		this.scrollZoneListProjection = scrollZoneListProjection;

		loadingObj = (GameObject)Instantiate(Resources.Load("Prefabs/common/listItemLoading"));
		loadingObj.transform.SetParent(scrollPanel.transform);
		loadingObj.transform.localPosition = new Vector3(0, 30, 0);
		showLoading(false);
	}
	public void DisablePagination ()
	{
		isPagination = false;
	}

	public void onScroll()
	{
		if(isPagination)
		{
			RectTransform rectTransform = scrollPanel.GetComponent<RectTransform>();
			float posY = rectTransform.anchoredPosition.y;

			// How far the board can scroll before reaching the end of the rows. For example, rows
			// of 1000 in a zone 600 high give 400. The board is also made taller by the loading
			// spacer, so the user can scroll past 400 into the spacer, and that is what starts a
			// fetch.
			float p = currentBoardHeight - initHeight;
			if (posY > p && posY > lastY)
			{
				// The time check comes first, so within 380 ms of the last fetch the counter is
				// not touched; a nonzero counter blocks new fetches until the response resets it.
				if ((DateTime.UtcNow - lastFetchTime).TotalMilliseconds > 380 && Interlocked.Increment(ref fetchingDataAmount) == 1)
				{
					//loadData
					showLoading(true);
					lastFetchTime = DateTime.UtcNow;
					fetchNextPage();				
				}
			}
			lastY = posY;

		}
	}

	public GameObject getRow(int index)
	{
		return this.attachedRows[index];
	}

	public void detachLastRow()
	{
		if(attachedRows.Count > 0)
		{
			GameObject row = attachedRows[attachedRows.Count - 1];
			detachRow(row);			
		}
	}

	public void detachRow(int index)
	{
		GameObject row = this.attachedRows[index];
		detachRow(row);
	}

	/// <summary>
	/// Rows after the removed one in attachedRows move up by its height. For example, rows 100, 80
	/// and 120 high sit at -100, -180 and -300; removing the 80 row moves the last row to -220, and
	/// currentRowY goes from -300 to -220.
	/// </summary>
	public void detachRow(GameObject row)
	{
		RectTransform rectTransform = row.GetComponent<RectTransform>();

		bool looping = false;
		for(int i=0; i<this.attachedRows.Count; i++)
		{
			GameObject tmp = this.attachedRows[i];
			if(looping)
			{
				RectTransform r = tmp.GetComponent<RectTransform>();
				Vector2 v = r.anchoredPosition;
				r.anchoredPosition = new Vector2(v.x, v.y + rectTransform.sizeDelta.y);
			}

			if(tmp == row)
			{
				looping = true;
			}					
		}

		currentRowY += rectTransform.sizeDelta.y;
		currentBoardHeight -= rectTransform.sizeDelta.y;

		this.attachedRows.Remove(row);
		GameObject.Destroy(row);

		this.rowCount--;
		pageRecordStart--;

		updateBoardTransform();
	}

	public void detachAllRows()
	{
		// Goes backward from the end, so each Remove takes the current last entry.
		for(int i=attachedRows.Count; i>0; i--)
		{
			GameObject row = this.attachedRows[i-1];
			this.attachedRows.Remove(row);
			GameObject.Destroy(row);
		}

		rowCount = 0;
		pageRecordStart = 0;

		currentRowY = 0;
		currentBoardHeight = 0;

		updateBoardTransform();
	}	

	/// <summary>
	/// Inserts a row above all the others. The existing rows slide down by its height over 1 s
	/// while it fades in and grows from 10% height. Scrolling is turned off and the board is not
	/// resized until that animation finishes. It then runs the callback, resizes the board and
	/// turns scrolling back on.
	/// </summary>
	public void addFirst(GameObject row, Action callback)
	{
		ScrollRect scrollRect = scrollbar.GetComponent<ScrollRect>();
		scrollRect.enabled = false;

		RectTransform rectTransform = row.GetComponent<RectTransform>();
		// Lowering currentRowY here makes the next attachRow land below every row, including the
		// one moved down.
		currentRowY -= rectTransform.sizeDelta.y;
		currentBoardHeight += rectTransform.sizeDelta.y;
		foreach(GameObject item in this.attachedRows)
		{
			ModifyableBehaviou modifyableBehaviour = item.GetComponent<ModifyableBehaviou>();

			if(modifyableBehaviour == null)
			{
				modifyableBehaviour = item.AddComponent<ModifyableBehaviou>();
			}

			Vector2 oldPosition=UiUtils.GetPosition(item);
			MoveModifier moveModifier =new MoveModifier(oldPosition, 
				new Vector2(oldPosition.x, oldPosition.y - rectTransform.sizeDelta.y), 1f);

			modifyableBehaviour.RegisterModifier(moveModifier);
		}

		this.attachedRows.Add(row);
		row.transform.SetParent(scrollPanel.transform);
		row.transform.SetAsFirstSibling();

		rectTransform.pivot=new Vector2(0.5f,0f);
		rectTransform.anchorMin = new Vector2(0.5f, 1f);
		rectTransform.anchorMax = new Vector2(0.5f, 1f);
		// Bottom pivot at -height puts the row's top edge flush with the board top, where the
		// moved rows made room.
		rectTransform.anchoredPosition = new Vector2(0, -rectTransform.sizeDelta.y);

		rowCount++;

		AlphaModifier alphaModifier=new AlphaModifier(0f,1f,1f);
		ScaleModifier scaleModifier=new ScaleModifier(new Vector2(1f,0.1f),new Vector2(1f,1f),1f);
		ModifierListener listener=new ModifierListener();
		listener.OnModifierStarted=(obj)=> {
		};
		listener.OnModifierFinished=(obj)=> {
			if(callback != null)
			{
				callback();
			}
			updateBoardTransform();
			scrollRect.enabled = true;
		};
		ParallelModifier parallelModifier=new ParallelModifier(listener, alphaModifier, scaleModifier);

		ModifyableBehaviou behaviour=row.GetComponent<ModifyableBehaviou>();
		if(behaviour == null)
		{
			behaviour=row.AddComponent<ModifyableBehaviou>();
		}
		behaviour.RegisterModifier(parallelModifier);
	}

	/// <summary>
	/// Places the row directly under the previous lowest one. On an empty board a 120-high row gets
	/// y -120, so its top touches the board top; the next 80-high row goes to -200.
	/// </summary>
	public void attachRow(GameObject row)
	{
		attachedRows.Add(row);
		row.transform.SetParent(scrollPanel.transform);
		RectTransform rectTransform = row.GetComponent<RectTransform>();

		currentRowY -= rectTransform.sizeDelta.y;
		currentBoardHeight += rectTransform.sizeDelta.y;

		rectTransform.pivot=new Vector2(0.5f,0f);
		rectTransform.anchorMin = new Vector2(0.5f, 1f);
		rectTransform.anchorMax = new Vector2(0.5f, 1f);
		rectTransform.anchoredPosition = new Vector2(0, currentRowY);		

		this.rowCount++;

		updateBoardTransform();
	}

	/// <summary>
	/// Moves the board by y relative to where it is now, not to an absolute position.
	/// </summary>
	public void updatePanelY(float y)
	{
		RectTransform rectTransform = scrollPanel.GetComponent<RectTransform>();
		Vector2 oldPosition = rectTransform.anchoredPosition;

		rectTransform.anchoredPosition = new Vector2(oldPosition.x, oldPosition.y + y);
	}	

	/// <summary>
	/// Board height is the larger of the row total and initHeight, plus a loading spacer when
	/// pagination is on and rows exist. The spacer is half the last entry's height but at least 65:
	/// a 200-high row adds 100, a 90-high row adds 65. The width is left as it is.
	/// </summary>
	private void updateBoardTransform()
	{
		RectTransform rectTransform = scrollPanel.GetComponent<RectTransform>();

		Vector2 fakeHeightPivot=rectTransform.sizeDelta;

		float trueHeightPivot = 0;

		if (currentBoardHeight > initHeight) 
		{
			trueHeightPivot = currentBoardHeight;
		} 
		else
		{
			trueHeightPivot=initHeight;
		}

		if(isPagination && rowCount>0)
		{
			GameObject lastObj=attachedRows[attachedRows.Count-1];
			RectTransform lastRect=lastObj.GetComponent<RectTransform>();

			float loadingHeight=lastRect.sizeDelta.y;
			loadingHeight=loadingHeight*0.5f;
			if(loadingHeight<65.0f)
			{
				loadingHeight=65.0f;
			}
			trueHeightPivot+=loadingHeight;
		}			

		rectTransform.sizeDelta = new Vector2(fakeHeightPivot.x, trueHeightPivot);
	}

	//populate list
	public void populateList(string dataJson)
	{
		// The projection turns the raw response text into row objects. An empty result attaches
		// nothing and leaves the offset as it is.
		List<GameObject> items=scrollZoneListProjection(dataJson);

		foreach(GameObject item in items)
		{
			attachRow(item);
		}

		// Only raises the offset; it never lowers it below its current value.
		if(pageRecordStart < rowCount)
		{
			pageRecordStart=rowCount;
		}				
	}

	//PROTECTED REGION ID(ScrollZone.public_methods) ENABLED START
	public void fetchNextPage()
	{
		// Removing "start" first lets the Add below succeed, since Dictionary.Add throws on an
		// existing key, and keeps "start" from being registered twice.
		rqParams.Remove("start");

		WebRQ webRQ=new WebRQ();
		webRQ.Url=paginationUrl;

		webRQ.AddParamKey("start");
		foreach(string key in rqParams.Keys)
		{
			webRQ.AddParamKey(key);
		}

		rqParams.Add("start", pageRecordStart);

		StartCoroutine(GetText(controller, webRQ, rqParams));
	}

	/// <summary>
	/// Only the Image is toggled; the loading object stays in the board.
	/// </summary>
	private void showLoading(bool isShow)
	{
		GameObject imageObj = loadingObj.GetComponent<Image>().gameObject;
		Image image = imageObj.GetComponent<Image>();
		image.enabled = isShow;
	}

	//PROTECTED REGION END

	IEnumerator GetText(BaseSceneController controller, WebRQ webRQ, Dictionary<string, object> rqParams)
	{
		// The flag is reset before the status is checked, so a later scroll can fetch again even
		// after a failed request. Success appends the page; an expired session shows an alert
		// whose action restarts the game; status -3 and any other failure show an error alert.
		return LomWebHandler.GetText(webRQ, rqParams, delegate (WebRS rs)
		{	
			int code = rs.StatusCode;

			Interlocked.Exchange(ref fetchingDataAmount, 0);
			if(code == WebRS.STATUS_SUCCESS)
			{							
				populateList(rs.Text);	
				showLoading(false);
			}
			else if(code == WebRS.STATUS_SESSION_EXPIRED)
			{
				showLoading(false);
				LomAlert.Show(this.controller, "会话已过期，请重新登录!", delegate {
					LomSceneManager.restartGame();
				},true);
			}
			else if(code == -3)
			{
				showLoading(false);
				this.controller.Alert("服务器错误!");
			}
			else
			{
				showLoading(false);
				this.controller.Alert("网络错误!");
			}
		}
		);				
	}
}
