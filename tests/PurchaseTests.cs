/*
 * Tests the in-app purchase flow in two ways. The first class drives a separate host process with
 * command scripts and asserts on its log, screen dumps and dialog stacks. The second class runs
 * the game's purchase and subscription classes directly in the test process. Host runs that reuse
 * one HostRun share its data folder, so prefs, served content and stored receipts written by one
 * run or by setup are read by the next. The engine tests sit in the "engine" xunit collection, so
 * they do not run in parallel with one another while they touch singletons, the static store flag,
 * Debug.Logged and the data-path environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Store = UnityEngine.Purchasing.StandIn;
using Xunit;

// J22-J25 through the host as a user runs them: store and prices, welcome offer, buy and restore, privacy/help.
public class PurchaseTests
{
    /// <summary>
    /// Paths of the cloned dialogs under UIManager. Click commands and screen-dump lines address UI
    /// nodes by these paths.
    /// </summary>
    const string Welcome = "UIManager/Main_IAP_Welcome_Dialog(Clone)";
    const string Failed = "UIManager/Main_Welcome_Failed_Dialog(Clone)";
    const string Policy = "UIManager/Main_Privacy_Policy(Clone)";
    const string Prompt = "UIManager/Main_Prompt_Purchase(Clone)";

    [Fact]
    public void StoreStartsFromTheTableAndPricesFallBackToTheTableDollarPrice()
    {
        // A fresh HostRun with the single command "screen" boots the game once and returns
        // everything it printed: the store initialization log and the UI dump.
        string output = new HostRun().Run("screen");
        Assert.Contains("IAP OnInitialized", output);
        // One product definition per subscription period, each built from the shared id prefix
        // plus the period.
        foreach (string period in new[] { "1week", "1month", "1year" })
            Assert.Contains("Definition:com.elsadex.pixelcolor.ios.unlimitaccess." + period, output);
        // the store gives no price, so the label refreshed on IAP_PurchaseInitialized keeps the table's price_dollar
        Assert.Contains(Welcome + "/Price text=\"then $4.99 per week\"", output);
        Assert.Contains(Welcome + "/Buy/Text text=\"Start 3-day free trial\"", output);
    }

    [Fact]
    public void WelcomeOfferShowsOncePerUserAndGameConfigPicksIt()
    {
        // One HostRun is reused so that all three runs below share its DataDir, and the prefs
        // saved by the first run are read by the second.
        HostRun host = new HostRun();
        Directory.CreateDirectory(host.DataDir);
        string content = Path.Combine(host.DataDir, "server.json");
        host.Env["STANDIN_LOGIN_CONTENT"] = content;
        // The served game_config is the bundled table with iap_welcome changed from 1 to 4. The
        // Replace only takes effect if the table holds exactly that text, with one space after the
        // colon.
        string config = File.ReadAllText("Resources/Tables/0/game_config.json").Replace("\"iap_welcome\": 1", "\"iap_welcome\": 4");
        File.WriteAllText(content, "{\"dynVersion\":2,\"config\":{\"game_config\":" + config + "}}");

        // LastStack returns the dialog stack from the last screen dump, with the topmost dialog
        // last.
        Assert.Equal("Main_Home_New_Dialog > Main_IAP_Welcome_Dialog", HostRun.LastStack(host.Run("screen")));
        string prefs = Path.Combine(host.DataDir, "playerprefs.json");
        // Showing the offer stores Purchase_Welcome=1, so the second boot shows home alone.
        Assert.Contains("\"Purchase_Welcome\":1", File.ReadAllText(prefs));
        Assert.Equal("Main_Home_New_Dialog", HostRun.LastStack(host.Run("screen")));

        // without the flag (another user on this device) the served iap_welcome 4 picks the week/month/year offer
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"Purchase_Welcome\":1", "\"other\":1"));
        string output = host.Run("screen");
        Assert.Equal("Main_Home_New_Dialog > Main_IAP_Welcome3_Dialog", HostRun.LastStack(output));
        Assert.Contains("Welcome3_Dialog(Clone)/Month/Text text=\"1 month: $9.99\"", output);
        Assert.Contains("Welcome3_Dialog(Clone)/Year/Discount text=\"Save 60%\"", output);
        Assert.Contains("Welcome3_Dialog(Clone)/Sale text=\"$9.99\"", output);
    }

    [Fact]
    public void UnpaidBuyFailsWithTheWelcomeFailureOrAMessageAndRestoreFindsNothing()
    {
        HostRun host = new HostRun();
        string output = host.Run("click " + Welcome + "/Buy", "screen", "click " + Failed + "/Retry", "screen",
            "click " + Failed + "/Restore", "screen", "click UIManager/Common_Message_Dialog(Clone)/One", "screen");
        // Splitting on "dialogs: " puts the log before the first dump in screens[0]. The dumps
        // after Buy, Retry, Restore and the message's One button land in screens[1] to screens[4].
        string[] screens = output.Split("dialogs: ");
        Assert.Contains("reason:UserCancelled", screens[0]);
        Assert.StartsWith("Main_Home_New_Dialog > Main_Welcome_Failed_Dialog\n", screens[1]); // the offer closed on IAP_PurchaseFailed
        Assert.Contains("reason:UserCancelled", screens[1]);
        // Retry fails the same way and leaves the failure dialog on top.
        Assert.StartsWith("Main_Home_New_Dialog > Main_Welcome_Failed_Dialog\n", screens[2]);
        // Restore finds no purchase and replaces the failure dialog with the common message, which
        // One then closes.
        Assert.StartsWith("Main_Home_New_Dialog > Common_Message_Dialog\n", screens[3]);
        Assert.Contains("Common_Message_Dialog(Clone)/Message text=\"No purchase found to restore.\"", screens[3]);
        Assert.StartsWith("Main_Home_New_Dialog\n", screens[4]);

        // a paid picture's prompt (the home list) answers a failure with the common message
        output = host.Run("click UIManager/Main_Home_New_Dialog(Clone)/Pages/Main/contentNode/List/Viewport/Content/ItemPrefab1(Clone)/Right",
            "click " + Prompt + "/Buy", "screen");
        // Unlike the welcome offer, the prompt stays open beneath the failure message.
        Assert.Equal("Main_Home_New_Dialog > Main_Prompt_Purchase > Common_Message_Dialog", HostRun.LastStack(output));
        Assert.Contains(Prompt + "/Price text=\"then $4.99 per week\"", output);
        Assert.Contains("Common_Message_Dialog(Clone)/Message text=\"The purchase could not be completed.\"", output);
    }

    [Fact]
    public void HelpAndTermsShowTheirTextsAndPriceAndOpenTheLinks()
    {
        // Help opens the policy dialog as the help page. Privacy and Terms each log an OpenURL,
        // and Continue closes the dialog. The offer's Terms then reopens the same dialog as the
        // terms page.
        string output = new HostRun().Run("click " + Welcome + "/Help", "screen", "click " + Policy + "/Buttons/Privacy",
            "click " + Policy + "/Buttons/Terms", "click " + Policy + "/Continue", "click " + Welcome + "/Terms", "screen");
        // screens[1] is the dump after Help and screens[2] the dump after the offer's Terms.
        string[] screens = output.Split("dialogs: ");
        Assert.Contains(Policy + "/Title text=\"Help\"", screens[1]);
        Assert.Contains(Policy + "/Content text=\"After a 3-day free trial the subscription costs $4.99 per week.", screens[1]);
        // Each OpenURL line directly follows the echoed click, so each button opens its link at
        // once.
        Assert.Contains("OpenURL: https://res.example/privacy/policy.html\n> click " + Policy + "/Buttons/Terms\nOpenURL: https://res.example/privacy/terms.html", output);
        Assert.StartsWith("Main_Home_New_Dialog > Main_IAP_Welcome_Dialog > Main_Privacy_Policy\n", screens[2]);
        Assert.Contains(Policy + "/Title text=\"Terms of Use\"", screens[2]);
        Assert.Contains(Policy + "/Content text=\"By using this app you agree to these terms.", screens[2]);
        Assert.DoesNotContain(Policy + "/Buttons", screens[2]); // the links show with the help page only
    }
}

// J24 (a paying store, a stored receipt) and J26 (subscription data): the game's own code in this process.
[Collection("engine")]
public class PurchaseEngineTests
{
    /// <summary>
    /// Weekly subscription product id, used below in payouts, receipts and subscription records.
    /// </summary>
    const string Week = "com.elsadex.pixelcolor.ios.unlimitaccess.1week";

    /// <summary>
    /// An empty ZComponentBase subclass, so a test GameObject gets an event component to listen and
    /// send on.
    /// </summary>
    class Owner : ZComponentBase { }

    /// <summary>Runs the game's file code against another data folder.</summary>
    internal static void InDataDir(string dir, Action action)
    {
        // The previous value is restored in finally even if the action throws; if it was unset,
        // setting null removes the variable again.
        string old = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        try { action(); }
        finally { Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", old); }
    }

    [Fact]
    public void APaidPurchaseReachesTheGameAndItsReceiptIsRefused()
    {
        // Product tables load before the purchase logic reads them.
        ZTableManager.Instance.LoadTables("Tables/0/");
        List<string> log = new List<string>();
        Action<LogType, string> keep = (type, text) => log.Add(text);
        // Every Debug log line is collected while subscribed. The handler is removed in finally so
        // later tests do not add to this list.
        Debug.Logged += keep;
        Owner listener = new GameObject("listener").AddComponent<Owner>();
        bool verified = false;
        // verified becomes true only if IAP_PurchaseVerified reaches the listener.
        listener.GetEventComp().Listen<GameEvents.IAP_PurchaseVerified>(e => verified = true);
        GameObject logicGo = new GameObject("ZPurchaseLogic");
        logicGo.AddComponent<ZPurchaseLogic>();
        logicGo.SetActive(false); // registered; its Update would read the booted runtime, which this process has not
        Store.TestPaying = true;
        try
        {
            EngineLoop.Frame();
            listener.GetEventComp().Send(GameEvents.IAP_Purchase.Create(1, ZPurchaseLogic.PurchaseCondition.COMMON));
            // The waiting overlay is already active right after Send, before the next frame runs.
            Assert.True(Singleton<ZUIManager>.Instance.transform.Find("Main_Waiting_Dialog(Clone)").gameObject.activeSelf);
            EngineLoop.Frame();
        }
        finally
        {
            Store.TestPaying = false;
            Debug.Logged -= keep;
        }
        // The success line's transaction id starts with "GPA.". The refusal line then shows the
        // content was not unlocked.
        string transaction = log.Find(l => l.StartsWith("IAP Success transactionID: GPA."));
        Assert.NotNull(transaction);
        Assert.Contains(log, l => l.StartsWith("Invalid receipt, not unlocking content:"));
        // Substring strips the fixed prefix, leaving only the id to look up among the confirmed
        // transactions.
        Assert.DoesNotContain(transaction.Substring("IAP Success transactionID: ".Length), Store.ConfirmedTransactions); // left pending
        Assert.False(verified);
    }

    [Fact]
    public void TwoPayoutsOfOneProductFinishOneAfterTheOtherAndCompleteTheSession()
    {
        // A RESTORE session holding two payouts of the same product.
        ZIAP.ZPayoutCollection session = new ZIAP.ZPayoutCollection(ZIAP.ZIAPEntrance.RESTORE);
        session.AddPayout(Week, null, UnityEngine.Purchasing.ProductType.Consumable);
        session.AddPayout(Week, null, UnityEngine.Purchasing.ProductType.Consumable);
        // Each call finishes one open payout of that product. The first call takes the first
        // payout (all[0].data is "a"), and the session is finished only after both calls.
        session.FinishPayoutByProductId(Week, ZIAP.ZIAPError.NONE, "a");
        Assert.False(session.isFinished());
        session.FinishPayoutByProductId(Week, ZIAP.ZIAPError.NONE, "b");
        Assert.True(session.isFinished());
        Assert.Equal("a", session.all[0].data);
    }

    [Fact]
    public void TheVerifyServerRefusesAStoredReceiptAndNothingUnlocks()
    {
        HostRun host = new HostRun();
        host.Env["UNITY_URL_REWRITE"] = "http://127.0.0.1:=>http://127.0.0.1:1/"; // no setting sends the verification elsewhere
        // The receipt nests JSON as strings: the purchase data in the payload's json field, and
        // the payload inside the receipt. Each level is serialized separately.
        string data = JsonSerializer.Serialize(new { orderId = "GPA.0001", productId = Week, purchaseToken = "t" });
        string receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = "GPA.0001",
            Payload = JsonSerializer.Serialize(new { json = data, signature = "" }) });
        // The record is written into the host's folder before the run, so the boot finds a stored
        // receipt and sends it for verification.
        InDataDir(host.DataDir, () => new ZUserIAPData().UpdateLastVerifiedIAPRecord("GPA.0001", "", Week, receipt));

        string output = host.Run("screen");
        Assert.Contains("Server verify transaction: GPA.0001 product: " + Week + " failed with error: receipt refused (/iap/verify)", output);
        // The refused receipt still consumes the product, and the product is found among the
        // store's products.
        Assert.Contains("IAP Consume product " + Week, output);
        Assert.DoesNotContain("not found in products", output);
        Assert.Equal("Main_Home_New_Dialog > Common_Message_Dialog", HostRun.LastStack(output));
        Assert.Contains("Common_Message_Dialog(Clone)/Message text=\"The purchase could not be completed.\"", output);
        Assert.DoesNotContain("Server verify transaction", host.Run("screen")); // the record is not asked again
    }

    /// <summary>
    /// Builds one active Week record with the given transaction id and its expiry as Unix seconds
    /// in a string.
    /// </summary>
    static JSONObject Record(string tx, int expire) => new JSONObject("{\"product_id\":\"" + Week
        + "\",\"original_transaction_id\":\"" + tx + "\",\"expire_time\":\"" + expire + "\",\"is_active\":true}");

    static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

    [Fact]
    public void SubscriptionLoadedAtBootGatesTheHolidayPictures()
    {
        ZTableManager.Instance.LoadTables("Tables/0/");
        // Loads the user data the host saved in its folder and reports whether the running
        // festival event counts every image unlocked.
        bool AllUnlocked(HostRun host)
        {
            ZUserData user = new ZUserData();
            InDataDir(host.DataDir, () => Assert.True(user.LoadFromFile()));
            Assert.Equal(2, user.festivalEvent.eventId); // the winter event running now
            return user.festivalEvent.IsAllImageUnlocked();
        }

        HostRun none = new HostRun();
        // With no subscription file the boot still logs the load path, and the pictures stay
        // locked.
        Assert.Contains("Load user subscription data from file: " + none.DataDir + "/user_subscription_data", none.Run("quit"));
        Assert.False(AllUnlocked(none));

        HostRun subscribed = new HostRun();
        // A record expiring an hour after now, written before the boot, unlocks every holiday
        // picture.
        InDataDir(subscribed.DataDir, () => new ZUserSubscriptionData().InsertRecord(Record("T1", Now + 3600)));
        subscribed.Run("quit");
        Assert.True(AllUnlocked(subscribed));
    }

    [Fact]
    public void SubscriptionDataIsSavedWhenChangedAndCountsOnlyWhileActive()
    {
        // A fresh temporary folder per run, so no earlier subscription file exists.
        string dir = Path.Combine(Path.GetTempPath(), "pixel-test-" + Guid.NewGuid().ToString("N"));
        // now is read once, so both records measure from the same instant.
        int now = Now;
        List<string> statuses = new List<string>();
        Owner listener = new GameObject("listener").AddComponent<Owner>();
        // Each status event appends its products joined by commas; an empty product list appends
        // "".
        listener.GetEventComp().Listen<GameEvents.IAP_SubscriptionStatus>(e => statuses.Add(string.Join(",", e.products)));

        InDataDir(dir, () =>
        {
            string file = Path.Combine(dir, "user_subscription_data");
            ZUserSubscriptionData data = new ZUserSubscriptionData();
            data.InsertRecord(Record("T1", now - 60)); // expired: dropped, nothing saved
            Assert.False(File.Exists(file));
            Assert.False(data.HasActiveSubscription());
            // An expiry one hour ahead is active, so the file is written and exactly one status
            // event carries Week. The expired insert sent none.
            data.InsertRecord(Record("T1", now + 3600));
            Assert.True(File.Exists(file));
            Assert.Equal(new[] { Week }, statuses);

            // A new instance loading the saved file sees the active record.
            ZUserSubscriptionData loaded = new ZUserSubscriptionData();
            Assert.True(loaded.Load());
            Assert.True(loaded.HasActiveSubscription());

            // Replacing all records with an empty array clears the subscription, sends an empty
            // status and saves it, as the reload confirms.
            loaded.UpdateAll(JSONObject.Create("[]"));
            Assert.False(loaded.HasActiveSubscription());
            Assert.Equal("", statuses[^1]);
            ZUserSubscriptionData reloaded = new ZUserSubscriptionData();
            Assert.True(reloaded.Load());
            Assert.False(reloaded.HasActiveSubscription());
        });
    }
}
