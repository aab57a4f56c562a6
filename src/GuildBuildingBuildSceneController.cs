/*
 * Lists the guild buildings the guild has not built yet and lets the user build one. Start pops
 * "buildings" and "callback" and records the built types in a set. For each GuildBuildingType
 * other than NotSet, built or special types, it attaches a row and a spacer to the scroll zone. A
 * row's build button pushes a confirmation scene with costs read from config. Confirming sends
 * GuildBuildingDao.build; on success the caller's callback receives the type and the scene closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[System.CLSCompliant(false)]
public class GuildBuildingBuildSceneController : BaseSceneController
{
    public Canvas canvas;

    public Button       closeButton      = null;
    public ScrollZone   scrollZone       = null;

    private System.Action<GuildBuildingType>                    callback             = null;
    /// <summary>
    /// A set, so duplicate building types in the popped list collapse to one entry and lookups in
    /// the loop are constant time.
    /// </summary>
    private HashSet   <GuildBuildingType>                       builtBuildings       = new HashSet<GuildBuildingType>();

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        System.Collections.Generic.Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        System.Collections.Generic.List<Building>            buildings   = (System.Collections.Generic.List<Building>) sceneParams[ "buildings" ];

        foreach (Building building in buildings)
        {
            builtBuildings.Add(building.buildingType);
        }

        callback = ( System.Action<GuildBuildingType> ) sceneParams[ "callback" ];
        // Initialised before any attachRow call below.
        scrollZone.init(this);

        foreach (GuildBuildingType building in System.Enum.GetValues(typeof (GuildBuildingType)))
        {
            if (building == GuildBuildingType.NotSet) continue;

            GuildBuildingTypeAttributes attributes = GuildBuildingTypeAttributes.For( building );

            // Built and special types get no row, so every listed type is one the guild can still
            // build.
            if ( builtBuildings.Contains( building ) || attributes.isSpecial ) continue;

            GameObject row = ImageUtils.UIImageFromSprite( "common/common_info_grid" );
            scrollZone.attachRow( row );
            insertItem( building, row );

            // A 582x3 empty spacer follows each row.
            GameObject space = new GameObject("space");
            RectTransform rectTransform = space.AddComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(582, 3);

            scrollZone.attachRow(space);
        }

        closeButton.onClick.AddListener(() => {
            SceneBack();
        });
    }

    private static string getBuildingPath( GuildBuildingType buildingType, int level )
    {
        // No separator and the enum's case is kept, so a type named X at level 1 gives
        // "building/X1".
        return string.Format("building/{0}{1}", buildingType.ToString(), level);
    }

    private void insertItem( GuildBuildingType guildBuildingType, GameObject row )
    {
        GuildBuildingTypeAttributes attributes = GuildBuildingTypeAttributes.For(guildBuildingType);
        // Always the level-1 icon, since only unbuilt buildings are listed.
        string                      path       = getBuildingPath(guildBuildingType, 1);
        GameObject buildingIcon = ImageUtils.UIImageFromSprite(path, row, 125, 120);
        
        UiUtils.SetScale(buildingIcon, 0.7f);

        Text name = UiUtils.createNormalText( row, 125, 200, attributes.buildingName );
        name.fontSize = 30;

        Text desc = UiUtils.createNormalText(row, 400, 170, 320, 100, attributes.buildingDesc);
        desc.fontSize = 26;
        desc.alignment = TextAnchor.UpperLeft;
        desc.horizontalOverflow = HorizontalWrapMode.Wrap;

        Button buildButton = UiUtils.createButton(row, 400, 45, "建造");

        buildButton.onClick.AddListener(() => {
            SoundManager.Instance.play( SoundEnum.BUTTON_CLICK2 );
            Dictionary<string, object> sceneParams = new Dictionary<string, object>();
            sceneParams.Add("msg", "建筑该建筑需要花费如下资源");
            sceneParams.Add("resourceCostPack", getBuildResourceCost(guildBuildingType));
            // Building is requested only when the confirmation scene returns true.
            System.Action<bool> buildCallback = delegate(bool confirmed) {
                if (confirmed)
                {
                    build(guildBuildingType);
                }
            };
            sceneParams.Add("callback", buildCallback);
            LomSceneManager.pushScene(this, typeof(GuildResourceUseSceneController), sceneParams, true);
        });
    }

    private void build( GuildBuildingType guildBuildingType )
    {
        WebTransaction transaction = GuildBuildingDao.build( guildBuildingType, delegate ( LomResponse<Building> response ) {
            int status = response.status;

            // Status 0 notifies the caller and then closes; 1 alerts that only the guild leader
            // can build; 2 alerts that guild resources are insufficient; any other status does
            // nothing here.
            if ( status == 0 )
            {
                callback( guildBuildingType );
                SceneBack();
            }
            else if ( status == 1 )
            {
                Alert( "只有会长才能建造！" );
            }
            else if ( status == 2 )
            {
                Alert( "公会资源不足！" );
            }
        });
        LomWebHandler.handleWebTransaction( this, transaction );
    }

    private GuildStoreroom getBuildResourceCost( GuildBuildingType guildBuildingType )
    {
        // Each of the four amounts comes from a config key made by formatting the enum name into
        // the matching constant.
        GuildStoreroom cost = new GuildStoreroom();
        string         name = guildBuildingType.ToString();
        string formatWood    = string.Format(GuildBuildingConstants.BUILD_WOOD   , name);
        string formatMineral = string.Format(GuildBuildingConstants.BUILD_MINERAL, name);
        string formatCrystal = string.Format(GuildBuildingConstants.BUILD_CRYSTAL, name);
        string formatDiamond = string.Format(GuildBuildingConstants.BUILD_DIAMOND, name);

        int wood    = ConfigDao.getInt(formatWood);
        int mineral = ConfigDao.getInt(formatMineral);
        int crystal = ConfigDao.getInt(formatCrystal);
        int diamond = ConfigDao.getInt(formatDiamond);

        cost.wood     = wood;
        cost.mineral  = mineral;
        cost.crystal  = crystal;
        cost.diamond  = diamond;

        return cost;
    }
}
