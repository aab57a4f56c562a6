/*
 * Creates a gear icon inside a UI container and, when asked, makes it open a details scene on
 * click. The Create overloads funnel into the longest one, which instantiates the image prefab,
 * sizes and places it, adds a grid frame that stays invisible until the gear texture finishes
 * loading, then attaches this component and calls init. init keeps the creation arguments and, for
 * clickable icons, adds a Button whose handler fetches the gear details and chooses which data the
 * details scene receives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CLSCompliant(false)]
public class GearSprite : MonoBehaviour
{
    public static readonly float GRID_SIZE = 245f;

    private BaseSceneController controller;
    private Gear gear;
    private bool recyclable;
    private Action<GearSprite> recycleCallback;

    public Gear Gear
    {
        get
        {
            return gear;
        }
    }

    /// <summary>
    /// Shortest form: chains to the clickable overload with false, which in turn leaves the name
    /// hidden, recycling off and no recycle callback.
    /// </summary>
    public static GearSprite Create(BaseSceneController controller, GameObject container, float x, float y, float gridSize, Gear gear)
    {
        return Create(controller, container, x, y, gridSize, gear, false);
    }

    public static GearSprite Create(BaseSceneController controller, GameObject container, float x, float y, float gridSize, Gear gear, bool clickable)
    {
        return Create(controller, container, x, y, gridSize, gear, clickable,
            false, false, null);
    }

    public static GearSprite Create(BaseSceneController controller, GameObject container, float x, float y, float gridSize, Gear gear, bool clickable, bool showName, bool recyclable, Action<GearSprite> recycleCallback)
    {
        GameObject lomImageObject = CreateImageGameObject();
        lomImageObject.transform.SetParent(container.transform);
        RectTransform rt = lomImageObject.GetComponent<RectTransform>();
        // gridSize is used for both width and height, so the icon is always square and placed at
        // (x, y) in the container.
        rt.sizeDelta = new Vector2(gridSize, gridSize);
        rt.anchoredPosition = new Vector2(x, y);

        // The frame sits at half the grid size on each axis (122.5 for a 245 grid) and is made 2
        // units larger than the icon in each dimension, e.g. 247.
        GameObject gearGrid = ImageUtils.UIImageFromSprite("gear/gear_grid", lomImageObject, gridSize * 0.5f, gridSize * 0.5f);
        UiUtils.SetSizeDelta(gearGrid, new Vector2(gridSize + 2f, gridSize + 2f));
        UiUtils.SetAlpha(gearGrid, 0f);

        // The texture loads as a coroutine on the controller, so the frame and the optional name
        // label appear only when its completion callback runs, after Create has already returned.
        controller.StartCoroutine(LomWebHandler.GetTexture(gear.image, lomImageObject, false, false, () =>
        {
            UiUtils.SetAlpha(gearGrid, 1f);
            if(showName)
            {
                Text nameLabel = UiUtils.createNormalText(lomImageObject, gridSize * 0.5f, gridSize * 0.5f, gear.name);
                nameLabel.fontSize = 24;
            }
        }));

        GearSprite gearSprite = lomImageObject.AddComponent<GearSprite>();
        gearSprite.init(controller, gridSize, gear, clickable, showName, recyclable, recycleCallback);

        return gearSprite;
    }

    private void init(BaseSceneController controller, float gridSize, Gear gear, bool clickable, bool showName, bool recyclable, Action<GearSprite> recycleCallback)
    {
        this.controller = controller;
        this.gear = gear;
        this.recyclable = recyclable;
        this.recycleCallback = recycleCallback;

        if (clickable)
        {
            Button testButton = this.gameObject.AddComponent<Button>();
            testButton.onClick.AddListener(() =>
            {
                WebTransaction transaction = GearDao.getDetails(gear.id, (LomResponse<Gear> response) =>
                {
                    Gear gearDetails = response.data;
                    int userId = gearDetails.user.id;

                    bool isSelf = userId == GameUserSession.Instance.sessionUser.id;
                    int setName = gearDetails.gearCandidate.id;
                    // A gear counts as selected when its candidate id has a stored gear set; owned
                    // or unselected gear opens details straight away, while selected gear owned by
                    // someone else needs that user's equipped gears fetched first.
                    bool selected = GearSetDao.getGearSet(setName) != null;

                    // 自己的装备可以即可查看
                    if (isSelf || !selected)
                    {
                        Dictionary<string, object> data = new Dictionary<string, object>();

                        if (isSelf)
                        {
                            // Only the owner's view gets equipped gears, read from local data;
                            // recyclable is passed through as given to Create.
                            Dictionary<int, Dictionary<int, Gear>> equipedGears = GearDao.getEquipedGears();
                            data.Add("equipedGears", equipedGears);
                        }

                        data.Add("gear", gearDetails);
                        data.Add("recyclable", recyclable);

                        Action<bool> callback = (isMade) =>
                        {
                            if (isMade)
                            {
                                recycleCallback.Invoke(this);
                            }
        
                        };
                
                        data.Add("recycleCallback", callback);

                        LomSceneManager.pushScene(controller, typeof(GearDetailsSceneController), data, true);
                    }
                    else
                    {
                        //装备分享若selected，需查看对应用户的装备详情
                        WebTransaction temporyTransaction = GearDao.getUserEquipedGears(userId, (Dictionary<int, Dictionary<int, Gear>> equipedGears) =>
                        {
                            Dictionary<string, object> data = new Dictionary<string, object>();

                            data.Add("equipedGears", equipedGears);
                            data.Add("gear", gearDetails);
                            // Another user's gear is always shown as not recyclable, whatever was
                            // passed to Create.
                            data.Add("recyclable", false);

                            // As in the self branch, recycleCallback is invoked only when the
                            // detail scene reports true.
                            Action<bool> callback = (isMade) =>
                            {
                                if (isMade)
                                {
                                    recycleCallback.Invoke(this);
                                }
                            };
                            
                            data.Add("recycleCallback", callback);

                            LomSceneManager.pushScene(controller, typeof(GearDetailsSceneController), data, true);
                        });
                    
                        LomWebHandler.handleWebTransaction(controller, temporyTransaction);
                    }
                });

                LomWebHandler.handleWebTransaction(controller, transaction);
            });
        }
    }

    /// <summary>
    /// Loads the shared image prefab from Resources on each call and returns a new instance; the
    /// caller sets its parent and layout.
    /// </summary>
    private static GameObject CreateImageGameObject(){
        GameObject lomImage = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/common/LomImage"));
        return lomImage;
    }
}
