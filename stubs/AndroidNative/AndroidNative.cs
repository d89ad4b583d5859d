// Stand-ins for Stan's Assets Android Native Plugin: Google Play sign-in and achievements, Google Play billing,
// sharing, saving to the gallery, Instagram and the rate-us pop-up. There is no device and no Google account:
// sign-in answers that the player is not signed in; billing lists the products the game adds (prices from the
// store listing that the start gives) and answers every purchase unpaid; sharing and saving print what they
// would share or save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityPlayer;

namespace SA.Common.Models
{
    public class Result
    {
        internal bool succeeded;
        public bool IsSucceeded { get { return succeeded; } }
    }
}

namespace SA.Common.Pattern
{
    public class Singleton<T> where T : class, new()
    {
        static T instance;
        public static T Instance { get { return instance ?? (instance = new T()); } }
        /// <summary>
        /// Always false in this stub, so a check of it before using Instance never skips.
        /// </summary>
        public static bool IsDestroyed { get { return false; } }
    }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, SIGN_IN_REQUIRED, CANCELED }

public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; internal set; }
    public GP_ConnectionResultCode code { get; internal set; }
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static event Action<GPConnectionState> ActionConnectionStateChanged;

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;
    public bool IsInitialized { get { return true; } }

    /// <summary>No Google account on this machine: the connection fails with "sign-in required".</summary>
    public void Connect()
    {
        Console.WriteLine("Google Play: sign-in asked; no account here, not signed in");
        State = GPConnectionState.STATE_DISCONNECTED;
        if (ActionConnectionStateChanged != null) ActionConnectionStateChanged(State);
        if (ActionConnectionResultReceived != null)
            ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = false, code = GP_ConnectionResultCode.SIGN_IN_REQUIRED });
    }
}

public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GPAchievement
{
    public string Name { get; internal set; }
    public GPAchievementState State { get; internal set; }
}

public class GooglePlayResult : SA.Common.Models.Result { }
public class GP_AchievementResult : SA.Common.Models.Result { }
public class GooglePlayerTemplate { }

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;
    public static event Action<GP_AchievementResult> ActionAchievementUpdated;
    public static event Action<string> ActionOAuthTokenLoaded;

    /// <summary>
    /// Always null here, and Achievements stays empty, since no player ever signs in.
    /// </summary>
    public GooglePlayerTemplate player { get { return null; } }
    public List<GPAchievement> Achievements { get; } = new List<GPAchievement>();

    public void LoadAchievements()
    {
        // The result's IsSucceeded is false, as its succeeded field is never set here, and the
        // Achievements list is not filled.
        if (ActionAchievementsLoaded != null) ActionAchievementsLoaded(new GooglePlayResult());
    }

    public void ShowAchievementsUI() { Console.WriteLine("Google Play: achievements screen (not signed in)"); }
    /// <summary>
    /// Only prints a line in this stub; ActionAchievementUpdated is never raised.
    /// </summary>
    public void UnlockAchievement(string achievementName) { Console.WriteLine("Google Play: unlock " + achievementName); }
    public void RetrieveDeviceGoogleAccounts() { }
}

public enum GooglePurchaseState { PURCHASED, CANCELED, REFUNDED }

public class GooglePurchaseTemplate
{
    public string SKU { get; internal set; }
    public GooglePurchaseState State { get; internal set; }
}

public class GoogleProductTemplate
{
    public float Price { get; internal set; }
    public string LocalizedPrice { get; internal set; }
}

public class BillingResult
{
    public bool isSuccess { get; internal set; }
    public string message { get; internal set; } = string.Empty;
    public GooglePurchaseTemplate purchase { get; internal set; }
}

public class AndroidInventory
{
    internal Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
    internal List<GooglePurchaseTemplate> owned = new List<GooglePurchaseTemplate>();

    public GooglePurchaseTemplate[] Purchases { get { return owned.ToArray(); } }

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        GoogleProductTemplate p;
        return products.TryGetValue(SKU, out p) ? p : null;
    }
}

/// <summary>The billing client. Every purchase is refused unpaid; only a test's own call to payNextPurchase pays one.</summary>
public class AN_InAppClient
{
    List<string> added = new List<string>();
    string paidSku;

    public AndroidInventory Inventory { get; } = new AndroidInventory();

    public void AddProduct(string SKU) { if (!added.Contains(SKU)) added.Add(SKU); }

    public void Connect()
    {
        Player.after(0, () => AndroidInAppPurchaseManager.raise(AndroidInAppPurchaseManager.setupFinished, new BillingResult { isSuccess = true }));
    }

    /// <summary>Lists the added products with the prices of the store listing.</summary>
    public void RetrieveProducDetails()
    {
        foreach (string sku in added)
        {
            float price;
            if (!AndroidInAppPurchaseManager.storeListing.TryGetValue(sku, out price)) continue;
            // A product missing from storeListing is left out of the inventory, so
            // GetProductDetails gives null for it. The price text always has two decimals and a
            // dollar sign and is not localized: 0.99 gives "0.99 $".
            Inventory.products[sku] = new GoogleProductTemplate { Price = price, LocalizedPrice = price.ToString("0.00", CultureInfo.InvariantCulture) + " $" };
        }
        Player.after(0, () => AndroidInAppPurchaseManager.raise(AndroidInAppPurchaseManager.retrieveFinished, new BillingResult { isSuccess = true }));
    }

    public void Purchase(string SKU)
    {
        bool paid = paidSku == SKU;
        paidSku = null;
        Console.WriteLine("Google Play billing: purchase " + SKU + (paid ? ": paid" : ": not paid"));
        BillingResult result = new BillingResult { isSuccess = false, message = "Payment not completed" };
        if (paid)
        {
            GooglePurchaseTemplate purchase = new GooglePurchaseTemplate { SKU = SKU, State = GooglePurchaseState.PURCHASED };
            Inventory.owned.Add(purchase);
            result = new BillingResult { isSuccess = true, message = "OK", purchase = purchase };
        }
        Player.after(0, () => AndroidInAppPurchaseManager.raise(AndroidInAppPurchaseManager.productPurchased, result));
    }

    public void Consume(string SKU)
    {
        GooglePurchaseTemplate purchase = Inventory.owned.FirstOrDefault(p => p.SKU == SKU);
        if (purchase != null) Inventory.owned.Remove(purchase);
        BillingResult result = new BillingResult { isSuccess = purchase != null, message = purchase != null ? "OK" : "Item not owned", purchase = purchase };
        Player.after(0, () => AndroidInAppPurchaseManager.raise(AndroidInAppPurchaseManager.productConsumed, result));
    }

    /// <summary>For tests only: the next purchase of this product is paid.</summary>
    public void payNextPurchase(string SKU) { paidSku = SKU; }
}

public class AndroidInAppPurchaseManager
{
    static AN_InAppClient client = new AN_InAppClient();

    /// <summary>The store listing: the price of each product (the start gives it, as the store console would).</summary>
    public static readonly Dictionary<string, float> storeListing = new Dictionary<string, float>();

    internal static Action<BillingResult> setupFinished;
    internal static Action<BillingResult> retrieveFinished;
    internal static Action<BillingResult> productPurchased;
    internal static Action<BillingResult> productConsumed;

    public static event Action<BillingResult> ActionBillingSetupFinished { add { setupFinished += value; } remove { setupFinished -= value; } }
    public static event Action<BillingResult> ActionRetrieveProducsFinished { add { retrieveFinished += value; } remove { retrieveFinished -= value; } }
    public static event Action<BillingResult> ActionProductPurchased { add { productPurchased += value; } remove { productPurchased -= value; } }
    public static event Action<BillingResult> ActionProductConsumed { add { productConsumed += value; } remove { productConsumed -= value; } }

    public static AN_InAppClient Client { get { return client; } }
    public static AN_InAppClient Instance { get { return client; } }

    internal static void raise(Action<BillingResult> handlers, BillingResult result)
    {
        if (handlers != null) handlers(result);
    }

    /// <summary>A new billing service (a fresh start of the program).</summary>
    public static void reset()
    {
        client = new AN_InAppClient();
    }
}

public enum AndroidDialogResult { RATED, REMIND, DECLINED, CLOSED }

/// <summary>The native rate dialog: shown as an object with three buttons that the player presses with `click`.</summary>
public class AndroidRateUsPopUp
{
    public event Action<AndroidDialogResult> ActionComplete;

    public static AndroidRateUsPopUp Create(string title, string message, string url)
    {
        AndroidRateUsPopUp popup = new AndroidRateUsPopUp();
        GameObject dialog = new GameObject("RateUsPopUp");
        UnityEngine.Object.DontDestroyOnLoad(dialog);
        Console.WriteLine("Rate-us pop-up: " + title + " - " + message + " (RateButton, RemindButton, DeclineButton)");
        popup.answer(dialog, "RateButton", AndroidDialogResult.RATED, () => Application.OpenURL(url));
        popup.answer(dialog, "RemindButton", AndroidDialogResult.REMIND, null);
        popup.answer(dialog, "DeclineButton", AndroidDialogResult.DECLINED, null);
        return popup;
    }

    void answer(GameObject dialog, string name, AndroidDialogResult result, Action then)
    {
        GameObject b = new GameObject(name);
        b.transform.SetParent(dialog.transform);
        b.AddComponent<UnityEngine.UI.Text>().text = result.ToString();
        b.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            UnityEngine.Object.Destroy(dialog);
            if (ActionComplete != null) ActionComplete(result);
            if (then != null) then();
        });
    }
}

public static class AndroidSocialGate
{
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
    {
        // The texture is ignored; only the text is printed.
        Console.WriteLine("Share" + (string.IsNullOrEmpty(packageNamePattern) ? string.Empty : " via " + packageNamePattern) + ": " + caption + " - " + message);
        Player.leaveApp();
    }
}

public enum InstagramPostResult { PostingCompleted, NoApplicationInstalled, UserCancelled }

public class AndroidInstagramManager : SA.Common.Pattern.Singleton<AndroidInstagramManager>
{
    public static event Action<InstagramPostResult> OnPostingCompleteAction;

    public void Share(Texture2D texture, string message)
    {
        // Always answers NoApplicationInstalled in this stub, whatever the texture and message.
        Console.WriteLine("Instagram: not installed, nothing shared");
        if (OnPostingCompleteAction != null) OnPostingCompleteAction(InstagramPostResult.NoApplicationInstalled);
    }
}

public class GallerySaveResult : SA.Common.Models.Result { }

public class AndroidCamera : SA.Common.Pattern.Singleton<AndroidCamera>
{
    public event Action<GallerySaveResult> OnImageSaved;

    public void SaveImageToGallery(Texture2D image, string name)
    {
        Console.WriteLine("Gallery: saved image " + name);
        // The image is not written anywhere, yet the result always reports success.
        if (OnImageSaved != null) OnImageSaved(new GallerySaveResult { succeeded = true });
    }
}
