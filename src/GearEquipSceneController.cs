using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equips gear by drag and drop: the equip slots ("Player" tag, one per grid number, two for
/// rings) on the left and the unequipped gears in a scroll list on the right. GearSlot,
/// GearDragHandler and GearChangeHandler do the moves; closing saves the grids and reports to the
/// caller. In the blacksmith, list gears can also be recycled from their details.
/// </summary>
[CLSCompliant(false)]
public class GearEquipSceneController : BaseSceneController
{
    public Canvas canvas;

    private static readonly float FRAME_WIDTH = 800f;
    private static readonly float FRAME_HEIGHT = 600f;
    private static readonly float SLOT_SIZE = 90f;

    private List<Gear> gears;
    private List<UserGearGrid> userGearGrids;
    private bool isInBlacksmith;
    private Action<bool> callback;

    private GearChangeHandler gearChangeHandler;
    /// <summary>
    /// The equip slots by grid number.
    /// </summary>
    private Dictionary<int, GearSlot> slots = new Dictionary<int, GearSlot>();

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        gears = (List<Gear>)sceneParams["gears"];
        userGearGrids = (List<UserGearGrid>)sceneParams["userGearGrids"];
        isInBlacksmith = (bool)sceneParams["isInBlacksmith"];
        callback = (Action<bool>)sceneParams["callback"];

        BaseDialogFrame frame = BaseDialogFrame.Create(canvas.gameObject, cameraCenterX, cameraCenterY, FRAME_WIDTH, FRAME_HEIGHT);
        frame.closeButton.onClick.AddListener(() =>
        {
            SoundManager.Instance.play(SoundEnum.BUTTON_CLICK);
            save();
        });

        // The handler sits above every slot, so the slots' IGearHasChanged events reach it.
        gearChangeHandler = canvas.gameObject.AddComponent<GearChangeHandler>();
        gearChangeHandler.controller = this;
        gearChangeHandler.isInBlacksmith = isInBlacksmith;
        gearChangeHandler.scrollZone = ScrollZone.Create(this, frame.gameObject, 600, FRAME_HEIGHT * 0.5f, 320, FRAME_HEIGHT - 120);

        createEquipSlots(frame.gameObject);

        HashSet<int> equipedIds = new HashSet<int>();
        foreach (UserGearGrid userGearGrid in userGearGrids)
        {
            if (userGearGrid.gear != null)
            {
                equipedIds.Add(userGearGrid.gear.id);
            }
        }
        foreach (Gear gear in gears)
        {
            if (!equipedIds.Contains(gear.id))
            {
                gearChangeHandler.AddGearToScrollZone(gear);
            }
        }
        gearChangeHandler.SortSlots();
    }

    /// <summary>
    /// Lays the grids out as the player info gear frame does and fills GearChangeHandler.gearGridMap,
    /// whose grids light up while a gear of their type is dragged.
    /// </summary>
    private void createEquipSlots(GameObject container)
    {
        GearChangeHandler.gearGridMap = new Dictionary<GearType, GearGrid[]>();
        foreach (GearType gearType in Enum.GetValues(typeof(GearType)))
        {
            GearTypeAttributes attribute = GearTypeAttributes.For(gearType);
            int gridCount = gearType == GearType.Ring ? 2 : 1;
            GearGrid[] gearGrids = new GearGrid[gridCount];
            for (int i = 0; i < gridCount; i++)
            {
                float gridX = attribute.gridX;
                float gridY = attribute.gridY;
                int gridNumber = attribute.gridNumber;
                // the second ring grid
                if (gearType == GearType.Ring && i == 1)
                {
                    gridX = 92;
                    gridY = 454;
                    gridNumber = 10;
                }

                GearGrid gearGrid = GearGrid.Create(container, gridX, gridY, gridNumber);
                gearGrid.transform.SetAsFirstSibling();
                gearGrids[i] = gearGrid;

                GearSlot slot = createSlot(container, gridX, gridY);
                slot.tag = "Player";
                slot.GridNumber = gridNumber;
                slot.GearType = gearType;
                slot.controller = this;
                slots.Add(gridNumber, slot);
            }
            GearChangeHandler.gearGridMap.Add(gearType, gearGrids);
        }

        foreach (UserGearGrid userGearGrid in userGearGrids)
        {
            Gear gear = userGearGrid.gear;
            if (gear != null)
            {
                GearSlot slot = slots[userGearGrid.gridNumber];
                slot.Gear = gear;
                // Equipped gear is drawn at slot size, as GearSlot redraws it after a move.
                GearSprite.Create(this, slot.slotGrid, SLOT_SIZE * 0.5f, SLOT_SIZE * 0.5f, SLOT_SIZE, gear, true);
            }
        }
    }

    /// <summary>
    /// Equip slots use the list's slot prefab, since the two kinds swap their grid children on a
    /// drop.
    /// </summary>
    private GearSlot createSlot(GameObject container, float x, float y)
    {
        GameObject view = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/gear/GearAlbumSlot"));
        view.transform.SetParent(container.transform);
        RectTransform rect = view.GetComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(SLOT_SIZE, SLOT_SIZE);
        return view.GetComponent<GearSlot>();
    }

    /// <summary>
    /// Saves every equip slot, empty ones with a null gear, then closes and reports whether the
    /// server took it.
    /// </summary>
    private void save()
    {
        List<UserGearGrid> saveUserGearGrids = new List<UserGearGrid>();
        foreach (GearSlot slot in slots.Values)
        {
            UserGearGrid userGearGrid = new UserGearGrid();
            userGearGrid.gridNumber = slot.GridNumber;
            userGearGrid.gear = slot.Gear;
            saveUserGearGrids.Add(userGearGrid);
        }
        WebTransaction transaction = GearDao.saveUserGearGrids(saveUserGearGrids, (bool isServerOk) =>
        {
            SceneBack();
            callback(isServerOk);
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
