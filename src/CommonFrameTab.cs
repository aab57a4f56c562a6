/*
 * Implements one toggle tab of a framed window, whose content panel exists only while the tab is
 * on. Create instantiates the tab, joins its Toggle to a shared ToggleGroup and routes value
 * changes to onValueChange. On selection, onValueChange whitens the text, retitles the frame,
 * instantiates a fresh panel under the container and hands it to the created callback. On
 * deselection it restores the highlight color and destroys the panel. The container and the
 * created callback must be set before the tab first turns on.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.CLSCompliant(false)]
public class CommonFrameTab : MonoBehaviour
{
	public Text tabText;

	private Text frameTitleText;
	private GameObject container;

    private Action<GameObject> onPanelCreatedCallback;
    private Action<GameObject> onPanelDestroyCallback;

    private GameObject framePanel;
	/// <summary>
	/// Last state seen by onValueChange, so repeated notifications with an unchanged value are
	/// ignored.
	/// </summary>
	private bool isOn = false;

	void Start()
	{
	}

	public void setTabTextValue(String value)
	{
		tabText.text = value;
	}

	public Action<GameObject> OnPanelCreatedCallback
	{
		set { onPanelCreatedCallback = value; }

	}

	public Action<GameObject> OnPanelDestroyCallback
	{
		set { onPanelDestroyCallback = value; }
	}

	public GameObject Container
	{
		set { container = value; }
	}

	public void setToggleIsOn(Boolean isOn)
	{
		// Setting Toggle.isOn raises onValueChanged when the value differs, which runs the
		// listener registered in Create.
		Toggle toggle = this.gameObject.GetComponent<Toggle>();
		toggle.isOn = isOn;
	}

	public static CommonFrameTab Create(GameObject container, ToggleGroup tabGroup, Text frameTitleText, String tabTitle, float x, float y)
	{
		GameObject tabView = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/common/CommonFrameTab"));
		tabView.name = tabTitle;
		CommonFrameTab tab = tabView.GetComponent<CommonFrameTab>();
		tab.tabText.text = tabTitle;
		tab.frameTitleText = frameTitleText;
		tab.Container = container;
		tabView.transform.SetParent(container.transform);
		RectTransform tabTransform = tabView.GetComponent<RectTransform>();
		tabTransform.anchoredPosition = new Vector2(x, y);

		Toggle toggle = tabView.GetComponent<Toggle>();
		// Sharing the group means selecting this tab switches the other tabs off, which destroys
		// their panels through the same listener.
		toggle.group = tabGroup;
		toggle.onValueChanged.AddListener((isOn) =>
		{
			tab.onValueChange(isOn);
		});

		return tab;
	}

	private void onValueChange(Boolean isOn)
	{
		if (this.isOn != isOn) // only toggle state change trigger this
		{
			this.isOn = isOn;

			if (isOn)
            {
				tabText.color = Color.white;
				createFramePanel();
                onPanelCreatedCallback(framePanel);
            }
            else
            {
				tabText.color = new Color32(248, 181, 81, 255);//set unselected text color
				destroyFramePanel();
			}
		}
	}

	private void createFramePanel()
	{
		frameTitleText.text = tabText.text;//frame title is tab name
		framePanel = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/common/CommonFramePanel"));
		framePanel.name = tabText.text + "Panel";// name for find onload
		RectTransform framePanelTransform = framePanel.GetComponent<RectTransform>();
		
		Vector2 anchoredPosition = framePanelTransform.anchoredPosition;// keep origin anchoredPosition
		// Reparenting keeps the world position, so the prefab's anchored position is saved before
		// it and restored after it.
		framePanel.transform.SetParent(container.transform);
		framePanelTransform.anchoredPosition = anchoredPosition;
	}

	public void destroyFramePanel()
	{
		if (framePanel != null)
		{
			if (onPanelDestroyCallback != null)
			{
				// The destroy callback receives the panel before it is destroyed.
				onPanelDestroyCallback(framePanel);
			}
			GameObject.Destroy(framePanel);
		}
	}

	/// <summary>
	/// Rebuilds the panel in place: the old one is destroyed without calling the destroy callback,
	/// then a new one is created and passed to the created callback.
	/// </summary>
	public void reloadFramePanel()
	{
		if (framePanel != null)
		{
			GameObject.Destroy(framePanel);
		}
		createFramePanel();
		onPanelCreatedCallback(framePanel);
	}
}
