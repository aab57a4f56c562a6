using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// Area 9: the recharge screen (items, the purchase paths of each platform, the balance refresh)
/// and the gift-pack codes.
/// </summary>
public class RechargeTests
{
    // Logs in, closes the unread notice and opens the recharge screen from the diamond button.
    static string Recharge()
    {
        Game.Login();
        Game.CloseNotice();
        Game.Do("click MainSceneController/rechargeSprite/button");
        return Game.WaitFor("itemPriceText  \"￥648\"");
    }

    // The pack handed to the SDK's buy by the last purchase.
    static JObject LastBuy() => JObject.Parse((string)AndroidLog.Calls.Last(c => c.method == "com/velrivio/sdk/SdkLib.buy").args[0]);

    [Fact]
    public void RechargeListsTheConfiguredItemsAndBuyDoesNothingOnThisPlayer()
    {
        string screen = Recharge();
        string[] items = { "60", "300", "680", "1280", "3280", "6480" };
        string[] prices = { "￥6", "￥30", "￥68", "￥128", "￥328", "￥648" };
        for (int i = 0; i < 6; i++)
        {
            Assert.Contains("itemText  \"" + items[i] + "\"", screen);
            Assert.Contains("itemPriceText  \"" + prices[i] + "\"", screen);
        }
        Assert.Contains("diamondText  \"520\"", screen);
        // the WeChat note is off in the config
        Assert.DoesNotContain("关注官方公众号", screen);

        Game.Do("click RechargeItem(Clone)/button#4");
        Assert.Contains("descItemText  \"1280\"", Host.Screen());
        Game.Do("click RechargeItem(Clone)/button#3");
        Assert.Contains("descItemText  \"680\"", Host.Screen());

        // no purchase path on a desktop player: nothing is sent, nothing opens
        int calls = AndroidLog.Calls.Count;
        string log = Game.Requests;
        Game.Do("click buyButton");
        Host.Wait(1);
        Assert.Equal(calls, AndroidLog.Calls.Count);
        Assert.Equal(log, Game.Requests);
        Assert.Contains("buyButton  [button \"\"]", Host.Screen());

        Game.Do("click RechargeSceneController/closeButton");
        screen = Game.WaitUntilGone("== RechargeSceneController");
        Assert.Contains("MainSceneController/rechargeSprite/text  \"520\"", screen);
    }

    [Fact]
    public void GiftPackCodesShowWhatTheServerAnswers()
    {
        Recharge();
        string[,] cases = {
            { "LOMGIFT2026", "兑换成功，请重新登录！" },
            { "NOSUCHCARD", "卡号不正确！" },
            { "USEDCARD01", "你已经兑换过该礼包！" },
            { "NEWBIE02", "同一种礼包只可以兑换一次！" },
        };
        for (int i = 0; i < cases.GetLength(0); i++)
        {
            Game.Do("click giftpackButton");
            Game.WaitFor("placeholder \"输入礼品卡号\"");
            Game.Do("type InputField " + cases[i, 0]);
            Game.Do("click 确定");
            Game.WaitFor(cases[i, 1]);
            Game.Do("click confirmButton");
            // the code's dialog closes with the message
            string screen = Game.WaitUntilGone("== AlertSceneController");
            Assert.DoesNotContain("输入礼品卡号", screen);
            Assert.Contains("GET /gift-pack-card/deliver?card=" + cases[i, 0] + " -> 200", Game.Requests);
        }

        // closing the dialog sends nothing
        Game.Do("click giftpackButton");
        Game.Do("type InputField NEWBIE02");
        Game.Do("click BaseDialogFrame/closeButton");
        Assert.DoesNotContain("输入礼品卡号", Game.WaitUntilGone("BaseDialogFrame"));
        Assert.Single(Game.Requests.Split('\n'), l => l.Contains("card=NEWBIE02"));
    }

    [Fact]
    public void OnAndroidBuyHandsThePackToTheSdkAndPollsTheBalanceUntilPaid()
    {
        Recharge();
        Host.Platform = RuntimePlatform.Android;
        try
        {
            Game.Do("click RechargeItem(Clone)/button#3");
            Game.Do("click buyButton");
            JObject pack = LastBuy();
            Assert.Equal("d", (string)pack["type"]);
            Assert.Equal(2, (int)pack["item"]);
            Assert.Equal(68f, (float)pack["amount"]);
            Assert.Equal("宝石680套餐", (string)pack["productName"]);
            Assert.Equal("购买本套餐可以获得宝石：680", (string)pack["productDesc"]);
            Assert.Equal(520, (int)pack["balance"]);
            Assert.Equal("林风", (string)pack["userInfo"]["name"]);
            Assert.Equal("u10001", (string)pack["userInfo"]["apiId"]);
            Assert.Equal("苍穹之翼", (string)pack["userInfo"]["guild"]["name"]);
            Assert.Null(pack["sign"]);

            // the billing stand-in leaves it unpaid: the polled balance stays
            int polls = Polls();
            for (int i = 0; i < 40 && Polls() == polls; i++)
            {
                Host.Wait(0.25f);
            }
            Assert.Contains("diamondText  \"520\"", Host.Screen());

            // once the server counts the payment, the next poll shows it here and on the button
            Game.Answer("quest/user-props.json",
                "{\"coin\": 12800, \"diamond\": 1200, \"stamina\": 86, \"guildContrib\": 340, \"summonCharm\": 12, \"summonStone\": 3}");
            string screen = Game.WaitFor("diamondText  \"1200\"");
            Assert.Contains("MainSceneController/rechargeSprite/text  \"1200\"", screen);
            // and the screen closes while the poll runs
            Game.Do("click RechargeSceneController/closeButton");
            Game.WaitUntilGone("== RechargeSceneController");
        }
        finally
        {
            Host.Platform = null;
        }
    }

    static int Polls() => Game.Requests.Split('\n').Count(l => l.StartsWith("GET /quest/user-props"));

    [Fact]
    public void UcAndHuaweiSignInsHaveThePackSignedFirst()
    {
        Recharge();
        Host.Platform = RuntimePlatform.Android;
        try
        {
            // the sign-in channel comes from the Android SDK's sign-in, which doesn't sign in here
            GameUserSession.Instance.sessionUser.loginType = LoginType.UC;
            Game.Do("click RechargeItem(Clone)/button#2");
            Game.Do("click buyButton");
            for (int i = 0; i < 40 && !AndroidLog.Calls.Any(c => c.method.EndsWith(".buy") && ((string)c.args[0]).Contains("9f2c")); i++)
            {
                Host.Wait(0.25f);
            }
            Assert.Equal("9f2c4e7a1b3d5f60", (string)LastBuy()["sign"]);
            Assert.Equal(1, (int)LastBuy()["item"]);
            Assert.Contains("GET /recharge-uc/prepay-sign?itemIndex=1 -> 200", Game.Requests);

            GameUserSession.Instance.sessionUser.loginType = LoginType.HuaWei;
            Game.Do("click RechargeItem(Clone)/button#1");
            Game.Do("click buyButton");
            Game.Received("recharge-huawei");
            Host.Wait(0.5f);
            JObject pack = LastBuy();
            Assert.Equal("MEUCIQDhw2026sign", (string)pack["sign"]);
            // the timestamp sent for the signature is the one in the pack
            Assert.Contains("GET /recharge-huawei/prepay-sign?itemIndex=0&timestamp=" + (long)pack["timestamp"] + " -> 200", Game.Requests);

            // no signature, no purchase
            Game.Answer("recharge-uc/prepay-sign.json", "{\"status\":1}");
            GameUserSession.Instance.sessionUser.loginType = LoginType.UC;
            int buys = AndroidLog.Calls.Count(c => c.method.EndsWith(".buy"));
            Game.Do("click buyButton");
            Game.Received("recharge-uc", 2);
            Host.Wait(0.5f);
            Assert.Equal(buys, AndroidLog.Calls.Count(c => c.method.EndsWith(".buy")));
        }
        finally
        {
            Host.Platform = null;
        }
    }

    [Fact]
    public void OnIosBuyLocksTheScreenWhileTheAppStoreRuns()
    {
        Recharge();
        Host.Platform = RuntimePlatform.IPhonePlayer;
        try
        {
            Game.Do("click RechargeItem(Clone)/button#5");
            int calls = AndroidLog.Calls.Count;
            Game.Do("click buyButton");
            string screen = Host.Screen();
            Assert.Contains("buyButton  [button \"\" disabled]", screen);
            // the item can't change and the screen can't close until the purchase finishes
            Game.Do("click RechargeItem(Clone)/button#1");
            Assert.Contains("descItemText  \"3280\"", Host.Screen());
            Game.Do("click RechargeSceneController/closeButton");
            Game.WaitFor("正在连接至App Store，请稍候！");
            Game.Do("click confirmButton");
            screen = Game.WaitUntilGone("== AlertSceneController");
            Assert.Contains("== RechargeSceneController", screen);
            // no purchase is started in the game's code on iOS
            Assert.Equal(calls, AndroidLog.Calls.Count);
            Assert.DoesNotContain("/recharge", Game.Requests);
        }
        finally
        {
            Host.Platform = null;
        }
    }
}
