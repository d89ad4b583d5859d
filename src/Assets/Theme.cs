/*
 * Describes one theme configured in the inspector: its order, prefab, coin cost and real price.
 * realPrice and isUnlocked are not serialized, so they exist only in memory and must be set again
 * at runtime.
 */
using UnityEngine;

[System.Serializable]
public class Theme
{
	[SerializeField] string name;  // name of theme in csv. file
	[SerializeField] int orderId;
	[SerializeField] GameObject prefabResource;   // name of theme prefab resource
	[SerializeField] int coinsToUnlock;
	[SerializeField] float priceToUnlock;
	string realPrice = string.Empty;
	bool isUnlocked = false;
	[SerializeField] bool betOnly;
	[SerializeField] bool pivotyRequired;
	[SerializeField] string wallpaperFile;

	public string getName()
	{
		return name;
	}

	public int getOrderId()
	{
		return orderId;
	}

	public GameObject getPrefabResource()
	{
		return prefabResource;
	}

	public void setThemeUnlocked()
	{
		isUnlocked = true;
	}

	public void setThemeLocked()
	{
		isUnlocked = false;
	}

	public bool isThemeUnlocked()
	{
		return isUnlocked;
	}

	public bool isBetOnly()
	{
		return betOnly;
	}

	public bool isPivotyRequired()
	{
		return pivotyRequired;
	}

	public int coinsToUnlocked()
	{
		return coinsToUnlock;
	}

	public void setRealPrice(string realPrice)
	{
		this.realPrice = realPrice;
	}

	public string getRealPrice()
	{
		// Until a store price is set, a price above 0.5 is formatted from the inspector value, so
		// 1.99 gives "1.99$". Once setRealPrice stores a non-empty string, that string is returned
		// instead.
		if(priceToUnlock > 0.5f && realPrice.Equals(string.Empty))
		{
			return string.Empty + priceToUnlock + "$";
		}
		else
		{
			return realPrice;
		}
	}

	public float getPrice()
	{
		return priceToUnlock;
	}

	public string getWallpaperFile()
	{
		return wallpaperFile;
	}
}
