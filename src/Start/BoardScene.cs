/*
 * Builds the board-play scene and the parts it shares with the tutorial. boardScene sets up the
 * camera, window manager, canvas, a manager of type T and the board prefabs with dot type TDot,
 * and boardPhysics then adds the panels and windows used by hero boards. Small helpers hide an
 * object inline, make a canvas group shown or hidden, and build a hanging window with a body, a
 * collider and two tagged handles. The shop and studio windows are built once for each screen
 * shape and stored as named prefabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityPlayer;

public static partial class Scenes
{
    /// <summary>
    /// Unity layer index given to every window that hangWindow builds, so all hanging windows share
    /// one layer.
    /// </summary>
    const int HANG_WINDOW_LAYER = 8;

    // "Board_Physics": one board of a hero or a chest
    static void boardPhysics()
    {
        GameObject canvas;
        // The out canvas is the Canvas object that boardScene made, so the panels below sit beside
        // its two canvas groups.
        PlayManagerPhysics play = boardScene<PlayManagerPhysics, Dot>("Dot", out canvas);
        Build.set(play, "adCoinsCanvas", canvasGroup("AdCoinsCanvas", canvas.transform, false));
        Build.set(play, "lowerPanel", inactive(Build.obj("LowerPanel", canvas.transform)));
        Build.set(play, "lowerPanelChest", inactive(Build.obj("LowerPanelChest", canvas.transform)));
        Build.set(play, "noMoveWindow", inactive(Build.obj("NoMoveWindow", canvas.transform)));
        // howToWindow is passed as its Transform, unlike the panels above, which are passed as
        // GameObjects.
        Build.set(play, "howToWindow", inactive(Build.obj("HowToWindow", canvas.transform)).transform);
        Build.set(play, "exitWindow", hangWindow("ExitWindow"));
        Build.set(play, "optionsWindow", hangWindow("OptionsWindow"));
    }

    // what a board scene and the tutorial share: camera, windows, canvases, the board and its prefabs
    static T boardScene<T, TDot>(string dotTag, out GameObject canvas) where T : MonoBehaviour where TDot : Component
    {
        Build.camera();
        Build.comp<WindowsManager>("WindowsManager");
        canvas = Build.obj("Canvas");
        // The manager's object is named after its type, for example "PlayManagerPhysics" or
        // "TutorialManager".
        T manager = Build.comp<T>(typeof(T).Name);
        // Only the gameplay canvas starts shown; the complete-board canvas starts hidden.
        Build.set(manager, "gamePlayCanvas", canvasGroup("GamePlayCanvas", canvas.transform, true));
        Build.set(manager, "completeBoardCanvas", canvasGroup("CompleteBoardCanvas", canvas.transform, false));
        Build.set(manager, "boardContainer", Build.obj("BoardContainer").transform);
        Build.set(manager, "daltoSprites", Build.assets<Sprite>("dalto", 10));
        boardPrefabs<TDot>(manager, dotTag);
        return manager;
    }

    // the prefabs a board is made of: dots, holes, links and their particle effects
    static void boardPrefabs<TDot>(MonoBehaviour manager, string dotTag) where TDot : Component
    {
        GameObject dot = Build.obj("Dot");
        // The tag comes from the caller ("Dot" for play boards, "DotTut" for the tutorial), and
        // the component added below is the matching TDot.
        dot.tag = dotTag;
        dot.AddComponent<SpriteRenderer>();
        dot.AddComponent<CircleCollider2D>().radius = 3;
        Build.comp<_2dxFX_Blur>("DotBlur", dot.transform).gameObject.AddComponent<SpriteRenderer>();
        Build.comp<_2dxFX_Blur>("ShadowBlur", dot.transform).gameObject.AddComponent<SpriteRenderer>();
        Build.comp<SpriteRenderer>("Dalto", dot.transform);
        dot.AddComponent<TDot>();
        // The finished dot, including its blur, shadow and Dalto children, goes through
        // Player.makeAsset, and the result becomes dotPrefab.
        Build.set(manager, "dotPrefab", Player.makeAsset(dot));

        GameObject hole = Build.obj("DotHole");
        hole.AddComponent<SpriteRenderer>();
        Build.set(manager, "dotHolePrefab", Player.makeAsset(hole));

        GameObject link = Build.obj("Link");
        link.AddComponent<SpriteRenderer>();
        link.AddComponent<Link>();
        Build.set(manager, "linkPrefab", Player.makeAsset(link));

        Build.set(manager, "crackEffect", Player.makeAsset(Build.comp<ParticleSystem>("CrackEffect").gameObject));
        Build.set(manager, "undoEffect", Player.makeAsset(Build.comp<ParticleSystem>("UndoEffect").gameObject));
    }

    static GameObject inactive(GameObject go)
    {
        // Returns the same object, so a new object can be hidden inline where it is built and
        // passed on.
        go.SetActive(false);
        return go;
    }

    static GameObject canvasGroup(string name, Transform parent, bool visible)
    {
        CanvasGroup group = Build.comp<CanvasGroup>(name, parent);
        // Alpha and active state are set together: visible true gives alpha 1 and an active
        // object, and false gives alpha 0 and an inactive one.
        group.alpha = visible ? 1 : 0;
        group.gameObject.SetActive(visible);
        return group.gameObject;
    }

    // a window that hangs on two ropes from the beam: a touch on it stays on it
    static GameObject hangWindow(string name)
    {
        // Built with no parent and placed well above the centre; it is switched off at the end, so
        // every hanging window starts closed.
        GameObject w = Build.obj(name, null, 0, 5.4f, -1);
        w.layer = HANG_WINDOW_LAYER;
        w.AddComponent<SpriteRenderer>();
        w.AddComponent<Rigidbody2D>();
        // The Rigidbody2D and the 5 by 4 box collider give the window a physical body and an area
        // that can be touched.
        w.AddComponent<BoxCollider2D>().size = new Vector2(5, 4);
        // The two handles sit 2 units to the left and right of the centre and 2 units up, and each
        // is tagged with its own name.
        Build.obj("LeftHandle", w.transform, -2, 2).tag = "LeftHandle";
        Build.obj("RightHandle", w.transform, 2, 2).tag = "RightHandle";
        w.SetActive(false);
        return w;
    }

    // the studio window prefabs, for tall and for wide screens
    static void belvoRaPrefabs()
    {
        // Two variants, standard and 5:4, each stored as a prefab under its own name.
        foreach (string name in new[] { "BelvoRaWindowStandard", "BelvoRaWindowRatio5_4" })
        {
            GameObject window = Build.obj(name);
            window.AddComponent<BelvoRaWindowController>();
            Build.comp<Button>("BackButton", window.transform);
            Build.comp<Button>("LargeAreaButton", window.transform);
            Player.addPrefab(name, window);
        }
    }

    // the shop window prefabs, one for each screen shape
    static void shopPrefabs()
    {
        foreach (string name in new[] { "ShopWindowStandard", "ShopWindowRatio5_4", "ShopWindowRatio18_5_9" })
        {
            GameObject shop = Build.obj(name);
            shop.AddComponent<ShopWindowController>();
            // All three shop variants get the same six price labels, and each label is tagged
            // "PriceField".
            foreach (string field in new[] { "slot600PriceTMP", "slot3000PriceTMP", "slot10000PriceTMP", "slotMillionPriceTMP", "slotSpinsPriceTMP", "coffeePriceTMP" })
            {
                Build.comp<TextMeshProUGUI>(field, shop.transform).gameObject.tag = "PriceField";
            }
            Build.comp<Button>("BackButton", shop.transform);
            Build.comp<Button>("LargeAreaButton", shop.transform);
            Player.addPrefab(name, shop);
        }
    }
}
