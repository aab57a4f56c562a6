/*
 * Shows the blacksmith's list of gear types. For a chosen type it opens a detail panel that spends
 * gear material to have the server make one gear. The list controller pops its return callback and
 * a preloaded red-envelope web result, fills the currency texts, and builds one grid button per
 * GearType value. A button pushes GearMakeSceneController with the type and a callback that
 * refreshes the material count. That scene checks material, opens a top-up scene if the user is
 * short, then calls GearDao.make and pushes the gear details scene. Parameters travel through
 * LomSceneManager's push/pop pair, so each Start must pop exactly the keys its caller pushed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;


[System.CLSCompliant(false)]
public class GearMakeListSceneController : BaseSceneController
{
    public Canvas canvas;

    /// <summary>
    /// Indexed by the position of each GearType value, so it needs at least as many elements as the
    /// enum has values, or the loop in Start throws.
    /// </summary>
    public Button[]                         gridButtons      = null;
    public Text                             summonCharmText  = null;
    public Text                             summonStoneText  = null;
    public Text                             gearMaterialText = null;
    public Button                           gearButton       = null;
    /// <summary>
    /// Not used here except to be handed on to the make scene, which hands it on again to the
    /// top-up scene.
    /// </summary>
    public RechargeButton                   rechargeSprite   = null;

    /// <summary>
    /// Popped in Start and invoked at the end of SceneBack to notify whichever scene pushed this
    /// one.
    /// </summary>
    private System.Action   callback     = null;
    private GameUserSession session      = null;
    private UserProperties  userProps    = null;
    private UserStoreroom   userStoreroom = null;

    private void Start()
    {
        canvas.sortingOrder   = LayerUtils.LoadingLayerOrder;
        // The caller must have pushed a "callback" key; a missing key throws KeyNotFoundException
        // before anything else is set up.
        System.Collections.Generic.Dictionary<string, object> sceneParams = LomSceneManager.popSceneParams();
        callback              = (System.Action) sceneParams[ "callback" ];

        session        = GameUserSession.Instance;
        userProps      = session.userProperties;
        userStoreroom  = session.userStoreroom;

        summonCharmText.text = userProps.summonCharm.ToString();
        summonStoneText.text = userProps.summonStone.ToString();
        gearMaterialText.text = userStoreroom.gearMaterial.ToString();

        // The "checkRedEnvelope" entry must be present and hold the JSON of a LomResponse<int>.
        Dictionary<string, string> webResult = LomSceneManager.popWebResults();
        string redEnvelopeResult = webResult[ "checkRedEnvelope" ];
        LomResponse<int> response = JsonConvert.DeserializeObject<LomResponse<int>>(redEnvelopeResult);

        // Only status 0 stores the returned id; every other status resets the session's
        // redEnvelopeId to 0.
        if ( response.status == 0 )
        {
            session.redEnvelopeId = response.data;
        }
        else
        {
            session.redEnvelopeId = 0;
        }

        System.Array array = System.Enum.GetValues(typeof(GearType));

        // Buttons follow enum value order, so the third GearType value is wired to gridButtons[2].
        for ( int i = 0; i < array.Length; ++ i )
        {
            // Declared inside the loop body, so each click lambda captures its own copy of
            // gearType rather than the last value of the loop.
            GearType gearType = ( GearType ) array.GetValue(i);
            Button button = gridButtons[ i ];
            // Lower-cases the enum name, so a value named X would load the sprite
            // "gear/gear_make_x".
            string spritePath = string.Format("gear/gear_make_{0}", gearType.ToString().ToLower());
            GameObject container = ImageUtils.UIImageFromSprite(spritePath, button.gameObject, 90, 90);
            RectTransform rect = container.GetComponent <RectTransform>();

            // The image is placed at (90, 90) inside the button and then sized to 180x180.
            rect.sizeDelta = new Vector2 (180, 180);

            button.onClick.AddListener(() => {
                makeGear(gearType);
            });
        }

        gearButton.onClick.AddListener(() => {
            SoundManager.Instance.play (SoundEnum.BUTTON_CLICK);
            // Two requests are chained: the user's gears first, then inside that callback the gear
            // grids, and only then is the equip scene pushed with both results.
            WebTransaction transaction = GearDao.getUserGears(gears => {
                WebTransaction t1 = GearDao.getUserGearGrids(session.sessionUser.id, userGearGrids => {
                    Dictionary<string, object> dict = new Dictionary<string, object>();

                    dict.Add("gears", gears);
                    dict.Add("userGearGrids", userGearGrids);
                    dict.Add("isInBlacksmith", true);

                    // Whatever bool the equip scene passes back, the material text is re-read from
                    // the storeroom.
                    System.Action<bool> callback = delegate(bool param) {
                        gearMaterialText.text = userStoreroom.gearMaterial.ToString();
                    };

                    dict.Add("callback", callback);
                    LomSceneManager.pushScene (this, typeof (GearEquipSceneController), dict, true);
                });
                LomWebHandler.handleWebTransaction (this, t1);
            });
            LomWebHandler.handleWebTransaction (this, transaction);
        });

        SoundManager.Instance.play(SoundEnum.BLACKSMITH);
    }

    private void makeGear(GearType gearType)
    {
        // These keys match what GearMakeSceneController.Start pops.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("gearType", gearType);
        dict.Add("rechargeSprite", rechargeSprite);
        System.Action<bool> callback = delegate(bool isMade) {
            // The list's material text is refreshed only when the make scene reports true.
            if (isMade)
            {
                gearMaterialText.text = userStoreroom.gearMaterial.ToString();
            }
        };
        dict.Add("callback", callback);
        LomSceneManager.pushScene(this, typeof(GearMakeSceneController), dict, true);
    }

    public override void SceneBack()
    {
        SoundManager.Instance.play( SoundEnum.BUTTON_CLICK );
        base.SceneBack();
        // The caller's callback runs after the base back navigation, with no arguments.
        callback.Invoke();
    }

}

/// <summary>
/// Detail panel for one gear type, showing its description, icon and cost and driving the make
/// request.
/// </summary>
[System.CLSCompliant(false)]
public class GearMakeSceneController : BaseSceneController
{
    public Canvas canvas;
    public GearDetailsFrame frame;
    public Button           makeButton;
    public Text             costText;

    /// <summary>
    /// Side length for the grid background, the grid and the gear icon; children are centred at
    /// half of it, (75, 75).
    /// </summary>
    private static readonly float GRID_SIZE = 150;

    private GearType       gearType;
    private RechargeButton rechargeSprite;
    private System.Action<bool>  callback;

    private GameUserSession session;
    private UserStoreroom   storeroom;
    private SessionUser     sessionUser;

    /// <summary>
    /// Read once from config in Start and reused for the text, the sufficiency check and the local
    /// deduction after a successful make.
    /// </summary>
    private int             gearMakeCost;

    private void Start()
    {
        canvas.sortingOrder = LayerUtils.LoadingLayerOrder;

        session      = GameUserSession.Instance;
        storeroom    = session.userStoreroom;
        sessionUser  = session.sessionUser;
        // Must be loaded before the description text below formats it.
        gearMakeCost = ConfigDao.getInt(CostConstants.GEAR_MAKE_COST);

        // Keys pushed by the list scene's makeGear; a missing key throws.
        System.Collections.Generic.Dictionary<string, object> dict = LomSceneManager.popSceneParams();
        gearType        = ( GearType ) dict[ "gearType" ];
        rechargeSprite  = ( RechargeButton ) dict[ "rechargeSprite" ];
        callback        = ( System.Action<bool> ) dict[ "callback" ];

        float width = GearDetailsFrame.WIDTH;
        float y     = 100;
        frame.init( BaseSceneController.cameraCenterX, BaseSceneController.cameraCenterY, y);

        // Layout runs downward from the frame height: description at top-70, grid and explanatory
        // text at top-230.
        float top = frame.height;

        GearTypeAttributes attributes = GearTypeAttributes.For( gearType );
        Text desc = UiUtils.createNormalText( frame.gameObject, width * 0.5f, top - 70, attributes.desc );
        desc.fontSize = 34;
        desc.color    = UiUtils.ColorFromHex(0xfffab103);

        GameObject grid_bg = ImageUtils.UIImageFromSprite("gear/gear_grid_bg", frame.gameObject, 110, top - 230);
        UiUtils.SetSizeDelta( grid_bg, new Vector2( GRID_SIZE, GRID_SIZE ) );
        GameObject grid = ImageUtils.UIImageFromSprite( "gear/gear_grid", grid_bg, GRID_SIZE * 0.5f, GRID_SIZE * 0.5f );
        UiUtils.SetSizeDelta( grid, new Vector2( GRID_SIZE, GRID_SIZE ) );

        string spritePath = string.Format("gear/gear_make_{0}", gearType.ToString().ToLower());
        GameObject gear = ImageUtils.UIImageFromSprite( spritePath, grid, GRID_SIZE * 0.5f, GRID_SIZE * 0.5f );
        UiUtils.SetSizeDelta( gear, new Vector2( GRID_SIZE, GRID_SIZE ) );

        float loweY = top - 230;
        // Placeholder {1} takes the cost and {0} the type description, even though the arguments
        // are given in the opposite order.
        string text = string.Format("花费{1}秘矿，地精工匠愿意为你打造一件{0}！但这些家伙的脾气很古怪，打造出的装备品质完全取决于他们的心情！", attributes.desc, gearMakeCost);
        Text inputText = UiUtils.createNormalText( frame.gameObject, 263, loweY, 325, 30, text );
        inputText.fontSize = 28;
        inputText.color    = UiUtils.ColorFromHex( 0xfff8d874 );
        UiUtils.leftMiddleAlignText(inputText, 205);
        inputText.horizontalOverflow = HorizontalWrapMode.Wrap;
        inputText.alignment = TextAnchor.MiddleLeft;
        
        costText.text = gearMakeCost.ToString();

        makeButton.onClick.AddListener(() => {
            checkMaterialAndMake(gearType);
        });

        frame.closeButton.onClick.AddListener(() => {
            SceneBack();
        });
    }

    /// <summary>
    /// 检查秘矿是否足够铸造装备
    /// </summary>
    /// <param name="gearType">装备类型</param>
    private void checkMaterialAndMake(GearType gearType)
    {
        // With a cost of 100 and 30 material, the top-up scene is pushed with a shortfall of 70;
        // making proceeds only if it returns true.
        if ( storeroom.gearMaterial < gearMakeCost )
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("gearMaterial", gearMakeCost - storeroom.gearMaterial);
            dict.Add("rechargeSprite", rechargeSprite);
            System.Action<bool> callback = delegate(bool isOk) {
                if ( isOk )
                {
                    makeGear( gearType );
                }
            };
            dict.Add("callback", callback);
            LomSceneManager.pushScene( this, typeof(UseGearMaterialSceneController), dict, true );
        }
        else
        {
            makeGear( gearType );
        }
    }

    private void makeGear( GearType gearType )
    {
        // Status 0 shows the new gear, 1 alerts about insufficient material, and any other status
        // shows a generic error alert.
        WebTransaction transaction = GearDao.make(gearType, delegate(LomResponse<Gear> response) {

            int status = response.status;

            if ( status == 0 )
            {
                Gear    gear       = response.data;
                int     userId     = gear.user.id;
                // The returned gear can belong to another user, so ownership is checked against
                // the session user.
                bool    isMyGear   = userId == sessionUser.id;

                // Details open immediately for the user's own gear or when the candidate has no
                // gear set; otherwise the owner's equipped gears are fetched first and recycling
                // is disabled.
                if ( isMyGear || GearSetDao.getGearSet( gear.gearCandidate.id ) == null )
                {
                    Dictionary<string, object> dict = new Dictionary<string, object> ();

                    if ( isMyGear )
                    {
                        // Only the own-gear path adds equipedGears here; a foreign gear without a
                        // gear set gets no such entry.
                        Dictionary<int, Dictionary<int, Gear>> equipedGears = GearDao.getEquipedGears();
                        dict.Add("equipedGears", equipedGears);
                    }

                    dict.Add("gear", gear);
                    dict.Add("recyclable", true);
                    System.Action<bool> recycleCallback = delegate(bool isMade) {
                        callback(true);
                    };
                    dict.Add("recycleCallback", recycleCallback);
                    LomSceneManager.pushScene(this, typeof(GearDetailsSceneController), dict, true);
                }
                else
                {
                    WebTransaction t1 = GearDao.getUserEquipedGears(userId, (equipedGears) => {
                        Dictionary<string, object> dict = new Dictionary<string, object> ();

                        dict.Add("equipedGears", equipedGears);
                        dict.Add("gear", gear);
                        dict.Add("recyclable", false);
                        System.Action<bool> recycleCallback = delegate(bool isMade) {
                            callback(true);
                        };
                        dict.Add("recycleCallback", recycleCallback);
                        LomSceneManager.pushScene(this, typeof(GearDetailsSceneController), dict, true);
                    });
                    LomWebHandler.handleWebTransaction(this, t1);
                }
                // Runs as soon as the details scene is pushed or its request is started, without
                // waiting for it to close.
                SoundManager.Instance.play(SoundEnum.GEAR_MAKE_FINISHED);
 
                // Deducts locally rather than reloading, so the list's refresh callback shows the
                // reduced value.
                storeroom.gearMaterial -= gearMakeCost;
                callback( true );
            }
            else if ( status == 1 )
            {
                Alert("秘矿不够！你可以通过野外探险或者打竞技场获得秘矿。");
            }
            else
            {
                Alert("出错了！");
            }
        });
        LomWebHandler.handleWebTransaction(this, transaction);
    }
}
