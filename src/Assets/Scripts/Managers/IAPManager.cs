/*
 * Singleton wrapper around the Android billing plugin. Start registers the SKUs, subscribes to
 * billing events and connects. A successful setup loads product details, marks the manager
 * initialized and consumes leftover consumables. A purchased skin_ SKU calls the string callback
 * at once, while coinspack_, spins_ and coffee SKUs are consumed first and reward through their
 * callback only when the consume succeeds. Callers assign one of the three callback fields before
 * purchase; failure paths clear them. Prices and restorePurchases work only once initialization
 * has finished.
 */
using UnityEngine;



public delegate void AfterBuyFunc();
public delegate void AfterBuyFuncIntParam(int value);
public delegate void AfterBuyFuncStringParam(string value);

public class IAPManager : MonoBehaviour {
    /// <summary>
    /// The first instance survives scene loads; any later one destroys its own GameObject in Awake.
    /// </summary>
    public static IAPManager Instance;

    /// <summary>
    /// Set only when product details load successfully after billing setup.
    /// </summary>
    bool _isInited = false;

    public AfterBuyFunc afterBuyFunc;
    public AfterBuyFuncIntParam afterBuyFuncIntParam;
    public AfterBuyFuncStringParam afterBuyFuncStringParam;

    bool userOnline = false;

    bool shopPricesInited = false;

    

    void Awake() {
        if (Instance) {
            Destroy(this.gameObject);
        } else {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;
        }
    }


    void Start() {
        initPurchaseItems();

        // Handlers are attached before Connect so the setup result is not missed.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.Client.Connect();
    }

    void checkInternetConnection() {
        userOnline = Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void purchase(string SKU) {
        checkInternetConnection();
        if (userOnline == false) {
            UIManager.Instance.showOfflineMsg();
            return;
        }
        AndroidInAppPurchaseManager.Instance.Purchase(SKU);
    }

    public void consume(string SKU) {
        AndroidInAppPurchaseManager.Instance.Consume(SKU);
    }

    /// <summary>
    /// Strips the "skin_" prefix, so "skin_desert" passes "desert". Consumables get no reward yet;
    /// it comes from OnProcessingConsumeProduct once the consume result arrives.
    /// </summary>
    void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
        string packName = purchase.SKU;
        if (packName.StartsWith("skin_")) {
            string skinName = packName.Substring(5);
            afterBuyFuncStringParam?.Invoke(skinName);
        } else if (packName.StartsWith("coinspack_") || packName.StartsWith("spins_") || packName.StartsWith("coffee")) {
            AndroidInAppPurchaseManager.Instance.Consume(packName);
        }
    }

    void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase) {
        string packName = purchase.SKU;

        // "coinspack_5000" parses the text after the 10-character prefix, giving 5000, while any
        // name containing "million" gives 1,000,000. The text after the prefix must be numeric, or
        // int.Parse throws.
        if (packName.StartsWith("coinspack_")) {
            int value = 0;
            if (packName.Contains("million")) {
                value = 1000000;
            } else {
                string coinsStr = packName.Substring(10);
                value = int.Parse(coinsStr);
            }
            
            // Amounts under 500 drop the int callback and award nothing; spins below 10 are
            // handled the same way further down.
            if (value < 500) {
                afterBuyFuncIntParam = null;
                return;
            }

            afterBuyFuncIntParam?.Invoke(value);

        } else if(packName.StartsWith("spins_")) {
            // "spins_10" yields 10 from the text after the 6-character prefix.
            string spinsStr = packName.Substring(6);
            int spinsQ = int.Parse(spinsStr);

            if (spinsQ < 10) {
                afterBuyFuncIntParam = null;
                return;
            }
            
            afterBuyFuncIntParam?.Invoke(spinsQ);

        } else if (packName.StartsWith("coffee")) {
            afterBuyFunc?.Invoke();
        }
    }

    /// <summary>
    /// A failure clears all three callbacks. The "item already owned" check is case-insensitive and
    /// runs for both outcomes.
    /// </summary>
    void OnProductPurchased(BillingResult result) {
        if (result.isSuccess) {
            OnProcessingPurchasedProduct(result.purchase);
        } else {
            afterBuyFunc = null;
            afterBuyFuncIntParam = null;
            afterBuyFuncStringParam = null;

            UIManager.Instance.somethingGoesWrongMsg();
        }
        
        if (result.message.ToLower().Contains("item already owned")) {
            UIManager.Instance.showAlreadyUnlockedMsg();
        }
    }

    /// <summary>
    /// A failed consume clears only the int callback, the one consumables report through.
    /// </summary>
    void OnProductConsumed(BillingResult result) {
        if (result.isSuccess) {
            OnProcessingConsumeProduct(result.purchase);
        } else {
            afterBuyFuncIntParam = null;
        }
    }
    /// <summary>
    /// Unsubscribes itself, so only the first setup result is handled.
    /// </summary>
    void OnBillingConnected(BillingResult result) {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess) {
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
            AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();
        }
    }
    void OnRetrieveProductsFinished(BillingResult result) {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;

        if (result.isSuccess) {
            _isInited = true;

            restoreConsumable();
        }
    }

    /// <summary>
    /// Results of these consumes go through OnProductConsumed, which uses whatever int or plain
    /// callback is assigned at that moment.
    /// </summary>
    void restoreConsumable() {
        if (_isInited == false) {
            return;
        }
        GooglePurchaseTemplate[] array = AndroidInAppPurchaseManager.Client.Inventory.Purchases;
        foreach (var item in array) {
            if (item.SKU.StartsWith("coinspack_") || item.SKU.StartsWith("spins_") || item.SKU.StartsWith("coffee")) {
                if (item.State == GooglePurchaseState.PURCHASED) {
                    AndroidInAppPurchaseManager.Client.Consume(item.SKU);
                }
            }
        }
    }

    /// <summary>
    /// Consumes owned consumables and unlocks owned skins directly, without the string callback.
    /// Before initialization it shows the not-logged alert instead.
    /// </summary>
    public void restorePurchases() {
        if (_isInited == false) {
            UIManager.Instance.showGameCenterNotLoggedAlert();
            return;
        }

        GooglePurchaseTemplate[] array = AndroidInAppPurchaseManager.Client.Inventory.Purchases;
        foreach (var item in array) {
            if (item.SKU.StartsWith("coinspack_") || item.SKU.StartsWith("spins_") || item.SKU.StartsWith("coffee")) {
                if (item.State == GooglePurchaseState.PURCHASED) {
                    AndroidInAppPurchaseManager.Client.Consume(item.SKU);
                }
            } else if (item.SKU.StartsWith("skin_")) {
                if (item.State == GooglePurchaseState.PURCHASED) {
                    string skinName = item.SKU.Substring(5);
                    unlockSkinByName(skinName);
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 both before initialization and for an unknown SKU, so callers cannot tell the two
    /// apart.
    /// </summary>
    public float getPriceForPack(string packName) {
        if (_isInited == false) {
            return 0;
        }
        GoogleProductTemplate p = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(packName);
        if(p != null) {
            return p.Price;
        }
        return 0;
    }

    /// <summary>
    /// Falls back to "---" in the same two cases.
    /// </summary>
    public string getLocalizePriceForPack(string packName) {
        if (_isInited == false) {
            return "---";
        }
        GoogleProductTemplate p = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(packName);
        if (p != null) {
            return p.LocalizedPrice;
        }
        return "---";
    }

    /// <summary>
    /// Does nothing for an unknown or already unlocked theme; the unlocked-skins list is updated
    /// only when a LevelManager exists.
    /// </summary>
    void unlockSkinByName(string skinName) {
        Theme findTheme = ThemeManager.Instance.getThemeByName(skinName);
        if(findTheme == null) {
            return;
        }
        if (findTheme.isThemeUnlocked()) {
            return;
        }

        findTheme.setThemeUnlocked();

        if(LevelManager.Instance != null) {
            LevelManager.Instance.addSkinToUnlockedList(findTheme.getName());
        }
    }

    /// <summary>
    /// Runs before Connect in Start, so these SKUs are registered when product details are
    /// requested.
    /// </summary>
    void initPurchaseItems() {
        AndroidInAppPurchaseManager.Client.AddProduct("spins_10");

        AndroidInAppPurchaseManager.Client.AddProduct("coinspack_1000");
        AndroidInAppPurchaseManager.Client.AddProduct("coinspack_5000");
        AndroidInAppPurchaseManager.Client.AddProduct("coinspack_15000");
        AndroidInAppPurchaseManager.Client.AddProduct("coinspack_million");


        AndroidInAppPurchaseManager.Client.AddProduct("coffee");

        AndroidInAppPurchaseManager.Client.AddProduct("skin_crystals");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_desert");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_japan");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_mount_grey");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_mount_violet");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_night");
        AndroidInAppPurchaseManager.Client.AddProduct("skin_ruins");
    }
}
