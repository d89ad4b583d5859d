/*
 * Builds the themes scene: a ThemesChooser linked to its carousel container, the four panels it
 * can show for the centred theme, and the slot and surprise-slot prefabs it is given.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityPlayer;

public static partial class Scenes
{
    // "Themes": the carousel of backgrounds, the panel of the centred one, the shop
    static void themesScene()
    {
        Build.camera();
        Build.comp<WindowsManager>("WindowsManager");
        GameObject canvas = Build.obj("Canvas");

        ThemesChooser chooser = Build.comp<ThemesChooser>("ThemesChooser");
        // The carousel container sits 0.2 above the centre.
        Build.set(chooser, "carouselContainer", Build.obj("CarouselContainer", null, 0, 0.2f).transform);
        Build.set(chooser, "adCoinsCanvas", canvasGroup("AdCoinsCanvas", canvas.transform, false));
        // All four panels start inactive, and the chooser's price and limit texts are children of
        // their panels.
        Build.set(chooser, "setThemePanel", inactive(Build.obj("SetThemePanel", canvas.transform)));
        GameObject cash = inactive(Build.obj("CoinsCashPanel", canvas.transform));
        Build.set(chooser, "coinsCashPanel", cash);
        Build.set(chooser, "coinsLimitText", Build.comp<TextMeshProUGUI>("coinsLimitText", cash.transform));
        Build.set(chooser, "priceText", Build.comp<TextMeshProUGUI>("priceText", cash.transform));
        GameObject coinsOnly = inactive(Build.obj("CoinsOnlyPanel", canvas.transform));
        Build.set(chooser, "coinsOnlyPanel", coinsOnly);
        Build.set(chooser, "coinsOnlyLimitText", Build.comp<TextMeshProUGUI>("coinsOnlyLimitText", coinsOnly.transform));
        GameObject pivoty = inactive(Build.obj("PivotyPanel", canvas.transform));
        // The Pivoty panel's text is set here and is not passed to the chooser.
        Build.comp<TextMeshProUGUI>("PivotyInfo", pivoty.transform).text = "Needs the Pivoty app";
        Build.set(chooser, "pivotyPanel", pivoty);

        GameObject slot = Build.obj("ThemeSlot");
        slot.AddComponent<SpriteRenderer>();
        Build.comp<SpriteRenderer>("Shadow", slot.transform);
        Build.comp<SpriteRenderer>("Padlock", slot.transform);
        // A slot prefab has a Shadow and a Padlock child renderer; the surprise slot has only its
        // own renderer.
        Build.set(chooser, "slotPrefab", Player.makeAsset(slot));
        GameObject surprise = Build.obj("SurpriseSlot");
        surprise.AddComponent<SpriteRenderer>();
        Build.set(chooser, "surprisePrefab", Player.makeAsset(surprise));
    }
}
