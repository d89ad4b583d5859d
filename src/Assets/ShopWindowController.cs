/*
 * Drives the shop panel: it slides the window in and out with DOTween and starts in-app purchases
 * for coin packs, spin packs and a tip. Each success is routed to whichever screen manager is
 * present. In dev test mode the success handler runs directly, with no purchase. Otherwise the
 * handler is assigned to IAPManager's callback before purchase is called, so the most recently
 * started purchase decides which handler runs. Prices are read once from tagged text objects the
 * first time the window is shown.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using System.Collections.Generic;

public class ShopWindowController : MonoBehaviour {

	[SerializeField] TextMeshProUGUI coinsTMP;

	RectTransform windowRectTrans;

	/// <summary>
	/// Normalized canvas height that the tweens animate. showWindow moves it to 0, and
	/// slideOutWindow moves it to 1.25 before hiding the window.
	/// </summary>
	public float windowVertPos
	{
		get { return windowRectTrans.GetPosition(CoordinateSystem.AsChildOfCanvasNormalized).y; }
		set { windowRectTrans.SetPositionY(value,CoordinateSystem.AsChildOfCanvasNormalized); }
	}

	private bool pricesInited;
	/// <summary>
	/// Maps price-label object names to package ids. It is filled only in Awake, and Dictionary.Add
	/// would throw on a repeated name.
	/// </summary>
	private Dictionary<string,string> fieldToPackage = new Dictionary<string, string>();

	RatioType actRatioType = RatioType.Unknown;

	void Awake () 
	{
		windowRectTrans = GetComponent<RectTransform>();
		initFieldToPackageDict();
		
		refreshCoinsQuantity();
		actRatioType = LevelManager.Instance.getRatioType();
	}

	public void showWindow()
	{
		refreshCoinsQuantity();

		// Prices are fetched on the first show only, and later shows keep the labels already set.
		if(!pricesInited)
		{
			initShopPrices();
		}

		DG.Tweening.Tween slideTween =  DOTween.To(() => windowVertPos,x => windowVertPos = x,(float)0f,0.4f).SetEase(Ease.OutCubic);
	}

	public void slideOutWindow()
	{
		// OutBack overshoots before settling. OnComplete deactivates the object only after the
		// slide has finished.
		DG.Tweening.Tween slideTween =  DOTween.To(() => windowVertPos,x => windowVertPos = x,(float)1.25f,0.6f).SetEase(Ease.OutBack).OnComplete(hideWindow);
	}

	void hideWindow()
	{
		gameObject.SetActive(false);
	}

	public void buyCoins(int coinsQuantity)
	{
		MusicController.Instance.playClickClip();

		if(LevelManager.devTestInApps)
		{
			successBuyCoins(coinsQuantity);
			return;
		}

		IAPManager.Instance.afterBuyFuncIntParam = successBuyCoins;
		// The package id is built from the quantity, so 5000 gives coinspack_5000. One million is
		// the exception and maps to coinspack_million.
		string myPackage = "coinspack_" + coinsQuantity;
		if(coinsQuantity == 1000000)
		{
			myPackage = "coinspack_million";
		}

		IAPManager.Instance.purchase(myPackage);
	}

	private void successBuyCoins(int quantity)
	{
		LevelManager.Instance.changeCoinsQuantity(quantity);
		refreshCoinsQuantity();

		// Only the first manager present is notified, checked in the order gameplay, main menu,
		// themes, and the analytics event names that context. If none exists, only the balance and
		// this window's label change.
		if(PlayManagerPhysics.Instance != null)
		{
			PlayManagerPhysics.Instance.afterBuyCoins(quantity);
			AnalyticsManager.sendDesignEvent("buy_coins:gameplay:" + quantity);
		}
		else if(MenuManager.Instance != null)
		{
			MenuManager.Instance.afterBuyCoins(quantity);
			AnalyticsManager.sendDesignEvent("buy_coins:mainmenu:" + quantity);
		}
		else if(ThemesChooser.Instance != null)
		{
			ThemesChooser.Instance.afterBuyCoins(quantity);
			AnalyticsManager.sendDesignEvent("buy_coins:themes:" + quantity);
		}
	}

	private void hideShopWindow()
	{
		if(PlayManagerPhysics.Instance != null)
		{
			PlayManagerPhysics.Instance.closeShopWindow();
		}
		else if(ThemesChooser.Instance != null)
		{
			ThemesChooser.Instance.closeShopWindow();
		}
		else if(MenuManager.Instance != null)
		{
			MenuManager.Instance.closeShopWindow();
		}
	}

	public void buyWheelRotates(int spinsQuantity)
	{
		MusicController.Instance.playClickClip();

		if(LevelManager.devTestInApps)
		{
			successBuySpins(spinsQuantity);
			return;
		}

		IAPManager.Instance.afterBuyFuncIntParam = successBuySpins;
		IAPManager.Instance.purchase("spins_" + spinsQuantity);
	}

	private void successBuySpins(int quantity)
	{
		// add spins quantity

		LevelManager.Instance.changeSpinsQuantity(quantity);

		if(PlayManagerPhysics.Instance != null)
		{
			PlayManagerPhysics.Instance.afterBuySpins(quantity);
			AnalyticsManager.sendDesignEvent("buy_spins:gameplay:" + quantity);
		}
		else if(MenuManager.Instance != null)
		{
			MenuManager.Instance.afterBuySpins(quantity);
			AnalyticsManager.sendDesignEvent("buy_spins:mainmenu:" + quantity);
		}
		else if(ThemesChooser.Instance != null)
		{
			ThemesChooser.Instance.afterBuySpins(quantity);
			AnalyticsManager.sendDesignEvent("buy_spins:themes:" + quantity);
		}
	}

	public void showAdForCoins()
	{
		MusicController.Instance.playClickClip();

		// When a menu exists, the ad source is marked on it before AdManager is asked for a reward
		// ad.
		if(MenuManager.Instance != null)
		{
			MenuManager.Instance.setAdFromShopType();
		}

		if(AdManager.Instance != null)
		{
			AdManager.Instance.mediateRewardAd();
		}
	}

	public void tipUsCoffee()
	{
		MusicController.Instance.playClickClip();
		
		if(LevelManager.devTestInApps)
		{
			successTipUsCoffee();
			return;
		}

		// The tip uses the parameterless callback, while coins and spins use afterBuyFuncIntParam.
		IAPManager.Instance.afterBuyFunc = successTipUsCoffee;
		IAPManager.Instance.purchase("coffee");
	}

	private void successTipUsCoffee()
	{
		if(PlayManagerPhysics.Instance != null)
		{
			PlayManagerPhysics.Instance.afterBuyCoffee();
			AnalyticsManager.sendDesignEvent("buy_coffee:gameplay");
		}
		else if(MenuManager.Instance != null)
		{
			MenuManager.Instance.afterBuyCoffee();
			AnalyticsManager.sendDesignEvent("buy_coffee:mainmenu");
		}
		else if(ThemesChooser.Instance != null)
		{
			ThemesChooser.Instance.afterBuyCoffee();
			AnalyticsManager.sendDesignEvent("buy_coffee:themes");
		}
	}


	private void refreshCoinsQuantity()
	{
		if(coinsTMP!=null)
		{
			coinsTMP.text = LevelManager.Instance.getCoins().ToString();
		}
	}

	private void refreshCoinsQuantityLabels()
	{
		refreshCoinsQuantity();

		if(ThemesChooser.Instance != null)
		{
			ThemesChooser.Instance.refreshCoinsQuantityLabels();
		}
		
		if(PlayManagerPhysics.Instance != null)
		{
			PlayManagerPhysics.Instance.refreshCoinsQuantityLabels();
		}
		
		if(MenuManager.Instance != null)
		{
			MenuManager.Instance.refreshCoinsQuantityLabels();
		}
	}

	private void refreshSpinsQuantityLabels()
	{
		if(MenuManager.Instance != null)
		{
			MenuManager.Instance.refreshSpinsQuantityLabels();
		}
	}

	private void initShopPrices()
	{
		// FindGameObjectsWithTag returns only active objects, so labels under inactive parents
		// keep their design-time text.
		GameObject[] priceFields = GameObject.FindGameObjectsWithTag("PriceField");

		foreach(GameObject myObj in priceFields)
		{
			// Label names missing from the map are skipped, so a renamed label keeps its original
			// text.
			if(fieldToPackage.ContainsKey(myObj.name))
			{
				string myPackage = fieldToPackage[myObj.name];
				string myPrice = IAPManager.Instance.getLocalizePriceForPack(myPackage);

				TextMeshProUGUI myPriceTMP = myObj.GetComponent<TextMeshProUGUI>();
				if(myPriceTMP != null)
				{
					myPriceTMP.text = myPrice;
				}
			}
		}

		pricesInited = true;
	}

	private void initFieldToPackageDict()
	{
		fieldToPackage.Add("slot600PriceTMP","coinspack_1000");
		fieldToPackage.Add("slot3000PriceTMP","coinspack_5000");
		fieldToPackage.Add("slot10000PriceTMP","coinspack_15000");
		fieldToPackage.Add("slotMillionPriceTMP","coinspack_million");
		fieldToPackage.Add("slotSpinsPriceTMP","spins_10");
		fieldToPackage.Add("coffeePriceTMP","coffee");
	}
}
