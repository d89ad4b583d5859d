/*
 * Keeps a persistent single instance holding a sorted list of Theme objects, tracks the active
 * theme by index and name, and handles unlocking, purchase checks, random draws of bet-only themes
 * and localized prices. Awake sorts the list first, so every index stored or returned afterwards
 * refers to the sorted order. It then unlocks "sunshine" plus the skins LevelManager reports,
 * records the costliest affordable theme and selects the active theme. Start derives a background
 * scale and vertical offset from the screen's height-to-width ratio. LevelManager.Instance is read
 * throughout; some methods check it for null and others use it directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.UI;
using DG.Tweening;

public class ThemeManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first instance to run Awake; any later instance destroys its own GameObject
    /// instead.
    /// </summary>
    public static ThemeManager Instance;

    [SerializeField]
    private List<Theme> themes = new List<Theme>();

    /// <summary>
    /// actTheme, actThemeIndex and actThemeName are changed together by setThemeByName and
    /// setNextTheme; until a name matches they stay null, 0 and empty.
    /// </summary>
    private Theme actTheme;
    private int actThemeIndex;
    private string actThemeName = string.Empty;

    /// <summary>
    /// Reference value compared against height divided by width, so a 1080x1920 portrait screen
    /// gives a deviation of exactly 1.
    /// </summary>
    private const float baseRatio = 16f / 9f;
    private const float baseScale = 0.77f;
    private const float basePosDiff = 0.111f;
    private const float basePosY = 0.5f;

    private float backgroundScale = baseScale;
    private float backgroundVerticalPos = 0;

    /// <summary>
    /// Index from isAnyThemeToBuy at startup, or -1 when nothing qualifies.
    /// </summary>
    private int mostCostlyThemeIdx = -1;

    /// <summary>
    /// Theme most recently unlocked by selectDrawTheme, kept until setEmptyDrawTheme clears it.
    /// </summary>
    private Theme drawTheme;

    private bool pricesInited = false;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
        // Sorting must come before selection so that actThemeIndex matches the sorted positions
        // used by setNextTheme and getThemeByIndex.
        orderThemesByOrderId();
        setUnlockedThemes();

        mostCostlyThemeIdx = isAnyThemeToBuy();

        if (LevelManager.Instance != null)
        {
            // If the saved name matches no theme, nothing is set and actTheme stays null.
            setThemeByName(LevelManager.Instance.getChooseThemeName());
        }
        else
        {
            setThemeByName("sunshine");
        }
    }

	public List<Theme> getThemes() {
		return themes;
	}
	
    void Start()
    {
        checkScreenRatio();
    }

    public int getThemesCount()
    {
        return themes.Count;
    }

    /// <summary>
    /// An unknown name yields the first theme; the first theme itself yields null, so this does not
    /// wrap around.
    /// </summary>
    public Theme getPrevTheme(string baseThemeName)
    {
        int idx = getThemeIndexByName(baseThemeName);
        if (idx == -1)
        {
            return themes[0];
        }

        int newIdx = idx;
        if (newIdx > 0)
        {
            newIdx--;
            return themes[newIdx];
        }

        return null;
    }

    /// <summary>
    /// An unknown name yields the first theme; the last theme yields null, with no wrap to the
    /// start.
    /// </summary>
    public Theme getNextTheme(string baseThemeName)
    {
        int idx = getThemeIndexByName(baseThemeName);
        if (idx == -1)
        {
            return themes[0];
        }

        int newIdx = idx;
        if (newIdx < themes.Count - 1)
        {
            newIdx++;
            return themes[newIdx];
        }

        return null;
    }

    /// <summary>
    /// Unlike getNextTheme this wraps around: with five themes, index 4 moves to 0.
    /// </summary>
    public void setNextTheme()
    {
        int idx = actThemeIndex;
        if (idx < themes.Count - 1)
        {
            idx++;
        }
        else
        {
            idx = 0;
        }

        actTheme = themes[idx];
        actThemeIndex = idx;
        actThemeName = actTheme.getName();
    }

    public Theme getActualTheme()
    {
        return actTheme;
    }

    public void setThemeByName(string themeToSet)
    {
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                // Exact, case-sensitive match; when names repeat, the first one in sorted order
                // wins.
                if (theme.getName().Equals(themeToSet))
                {
                    actThemeName = themeToSet;
                    actTheme = theme;
                    actThemeIndex = i;
                    break;
                }
            }
        }
    }

    public Theme getThemeByName(string themeToCheck)
    {
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if (theme.getName().Equals(themeToCheck))
                {
                    return theme;
                }
            }
        }

        return null;
    }

    public int getThemeIndexByName(string themeToCheck)
    {
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if (theme.getName().Equals(themeToCheck))
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns null when the index is at or beyond the end of the list.
    /// </summary>
    public Theme getThemeByIndex(int themeIdx)
    {
        if (themeIdx < themes.Count)
        {
            return themes[themeIdx];
        }

        return null;
    }

    public float getBackgroundScale()
    {
        return backgroundScale;
    }

    public float getBackgroundVertPos()
    {
        return backgroundVerticalPos;
    }

    private void checkScreenRatio()
    {
        // Example: a 1080x2340 screen gives screenRatio 2.1667, deviation 1.7778 / 2.1667 ≈ 0.8205
        // and scale 0.77 × 0.8205 ≈ 0.632.
        float screenRatio = (float)Screen.height / (float)Screen.width;
        float deviation = baseRatio / screenRatio;
        float scale = baseScale * deviation;

        backgroundScale = scale;

        RatioType type = LevelManager.Instance.getRatioType();
        if (type != RatioType.Ratio_16_9)
        {
            // Continuing the example: (0.8205 - 1) × 0.5 / 0.111 ≈ -0.809, so taller screens give
            // a negative offset.
            float posDiff = (deviation - 1f) * 0.5f / basePosDiff;
            backgroundVerticalPos = posDiff;
        }
        else
        {
            // On 16:9 the computed values are replaced by fixed ones.
            backgroundScale = 0.76f;
            backgroundVerticalPos = 0.0f;
        }
    }

    private void orderThemesByOrderId()
    {
        // The order comes from ThemeComparer.
        themes.Sort(new ThemeComparer());
    }

    private void setUnlockedThemes()
    {
        // "sunshine" is unlocked whatever the saved data says; Awake also falls back to it when
        // LevelManager is absent.
        Theme alwaysUnlk = getThemeByName("sunshine");
        if (alwaysUnlk != null)
        {
            alwaysUnlk.setThemeUnlocked();
        }

        if (LevelManager.Instance != null)
        {
            HashSet<string> unlockedSkins = LevelManager.Instance.getUnlockedSkins();

            foreach (string skin in unlockedSkins)
            {
                Theme unlSkin = getThemeByName(skin);
                if (unlSkin != null)
                {
                    unlSkin.setThemeUnlocked();
                }
            }
        }
    }

    /// <summary>
    /// Finds the index of the dearest locked theme the player can afford, skipping bet-only and
    /// isPivotyRequired themes. Because maxCost starts at 0, free themes are never picked. Example:
    /// with 500 coins and locked costs 300, 600 and 450, the 600 theme is skipped and the 450
    /// theme's index is returned. On equal costs the earlier index is kept.
    /// </summary>
    public int isAnyThemeToBuy()
    {
        int result = -1;

        int maxCost = 0;

        int coins = LevelManager.Instance != null ? LevelManager.Instance.getCoins() : 0;

        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if (!theme.isThemeUnlocked())
                {
                    int cost = theme.coinsToUnlocked();
                    if(cost > coins)
                    {
                        continue;
                    }
                    if (theme.isBetOnly() || theme.isPivotyRequired())
                    {
                        continue;
                    }
                    if (cost > maxCost)
                    {
                        result = i;
                        maxCost = cost;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// True when at least one locked bet-only theme remains, which is the pool selectDrawTheme
    /// draws from.
    /// </summary>
    public bool isAnyThemeToDraw()
    {
        int cnt = 0;
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if (!theme.isThemeUnlocked() && theme.isBetOnly())
                {
                    cnt++;
                }
            }
        }

        return cnt > 0;
    }

    public void selectDrawTheme()
    {
        List<Theme> drawableThemes = new List<Theme>();
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if (!theme.isThemeUnlocked() && theme.isBetOnly())
                {
                    drawableThemes.Add(theme);
                }
            }
        }

        int cnt = drawableThemes.Count;

        if (cnt == 0)
        {
            return;
        }

        // The integer overload excludes its upper bound, so the result is always a valid index
        // from 0 to cnt - 1.
        int rndIdx = UnityEngine.Random.Range(0, cnt);

        Theme themeToDraw = drawableThemes[rndIdx];
        if (themeToDraw != null)
        {
            // The theme is unlocked in memory and, when LevelManager exists, added to its unlocked
            // list as well.
            themeToDraw.setThemeUnlocked();
            drawTheme = themeToDraw;

            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.addSkinToUnlockedList(themeToDraw.getName());
            }
        }
    }

    public void devUnlockAllThemes() {
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                theme.setThemeUnlocked();
                LevelManager.Instance.addSkinToUnlockedList(theme.getName());
            }
        }
    }

    /// <summary>
    /// Relocks every unlocked bet-only theme, both in memory and in LevelManager's unlocked list.
    /// </summary>
    public void clearAllDrawThemes() {
        for (int i = 0; i < themes.Count; i++)
        {
            Theme theme = themes[i];
            if (theme != null)
            {
                if( theme.isThemeUnlocked() && theme.isBetOnly())
                {
                    theme.setThemeLocked();
                    LevelManager.Instance.removeSkinFromUnlockedList(theme.getName());
                }
            }
        }
    }

    public void setEmptyDrawTheme()
    {
        drawTheme = null;
    }

    public Theme getDrawTheme()
    {
        return drawTheme;
    }

    /// <summary>
    /// Runs only once per instance; a later call does nothing even if more themes have become
    /// relevant.
    /// </summary>
    public void initThemesPrices() {
		if (pricesInited) {
			return;
		}
		for(int i = 0;i<themes.Count;i++) { 
			Theme theme= themes[i];
			if(theme != null){
				// Only locked themes with a price above 0.5 ask IAPManager for a localized price,
				// under the key "skin_" plus the theme name.
				if(!theme.isThemeUnlocked() && theme.getPrice() > 0.5f) {
					string key = "skin_"+theme.getName();
					string priceLoc = IAPManager.Instance.getLocalizePriceForPack(key);	
					theme.setRealPrice(priceLoc);
				}
			}
		}
		pricesInited = true;
	}
}
