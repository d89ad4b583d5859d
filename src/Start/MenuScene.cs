/*
 * Builds the main menu scene: a heroes bar of BRAIN_HEROES heroes with chests placed between them,
 * a levels bar of MAX_BOARDS_PER_HERO sub-boards that starts hidden, and the canvases, panels and
 * hanging windows that MenuManager works with. Each hero, sub-board and chest gets a handle on a
 * pack and a body at the same x in a brains container, and the handle and body arrays go to
 * BarManager in matching index order. MenuManager also gets the award panels with their timed
 * animation events, the locked wheel's count-down clock and the fortune wheel window.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityPlayer;

public static partial class Scenes
{
    /// <summary>
    /// Both bars hang at y 3.2 and their bodies sit at y 1.6. Each pack starts at x -2.38, and each
    /// slot is 1.3 to the right of the one before it.
    /// </summary>
    const float BAR_Y = 3.2f;
    const float BRAIN_Y = 1.6f;
    const float PACK_X = -2.38f;
    const float HANDLE_STEP = 1.3f;

    // "MainMenuHero": the bar of brain heroes and chests, the boards of the chosen one, the fortune wheel and the windows
    static void mainMenuHero()
    {
        Build.camera();
        GameObject canvas = Build.obj("MenuCanvas");

        // BarManager reads the bars in its Awake, MenuManager reads BarManager in its own: BarManager first
        BarManager bar = Build.comp<BarManager>("BarManager");
        MenuManager menu = Build.comp<MenuManager>("MenuManager");

        GameObject heroesBar = Build.obj("HeroesBar", null, 0, BAR_Y);
        // The pack sits at PACK_X inside a bar at x 0, so a handle at local x HANDLE_STEP*i lines
        // up with a body placed at PACK_X + HANDLE_STEP*i.
        Transform pack = Build.obj("MainHandlesPack", heroesBar.transform, PACK_X).transform;
        GameObject heroesBrains = Build.obj("HeroesBrainsContainer");
        // The levels bar and its container start inactive, so only the heroes bar is shown at
        // first.
        GameObject levelsBar = inactive(Build.obj("LevelsBar", null, 0, BAR_Y));
        Transform subPack = Build.obj("SubHandlesPack", levelsBar.transform, PACK_X).transform;
        GameObject levelsBrains = inactive(Build.obj("LevelsBrainsContainer"));

        Transform[] handles = new Transform[LevelManager.BRAIN_HEROES];
        Transform[] brains = new Transform[LevelManager.BRAIN_HEROES];
        BrainHero[] heroes = new BrainHero[LevelManager.BRAIN_HEROES];
        Transform[] handlesSub = new Transform[LevelManager.MAX_BOARDS_PER_HERO];
        Transform[] brainsSub = new Transform[LevelManager.MAX_BOARDS_PER_HERO];
        SubBrain[] subBrains = new SubBrain[LevelManager.MAX_BOARDS_PER_HERO];
        for (int i = 0; i < LevelManager.BRAIN_HEROES; i++)
        {
            // For i = 2, Handle3 sits at 2.6 in the pack, and BrainHero3 (id 3) sits at x -2.38 +
            // 2.6 = 0.22.
            handles[i] = Build.obj("Handle" + (i + 1), pack, HANDLE_STEP * i).transform;
            heroes[i] = Build.set(Build.comp<BrainHero>("BrainHero" + (i + 1), heroesBrains.transform, PACK_X + HANDLE_STEP * i, BRAIN_Y), "id", i + 1);
            heroes[i].gameObject.AddComponent<SpriteRenderer>();
            heroes[i].gameObject.AddComponent<Rigidbody2D>();
            brains[i] = heroes[i].transform;
        }
        for (int i = 0; i < LevelManager.MAX_BOARDS_PER_HERO; i++)
        {
            handlesSub[i] = Build.obj("SubHandle" + (i + 1), subPack, HANDLE_STEP * i).transform;
            // Sub-boards get a 1-based num instead of an id, and a Rigidbody2D but no
            // SpriteRenderer here.
            subBrains[i] = Build.set(Build.comp<SubBrain>("SubBrain" + (i + 1), levelsBrains.transform, PACK_X + HANDLE_STEP * i, BRAIN_Y), "num", i + 1);
            subBrains[i].gameObject.AddComponent<Rigidbody2D>();
            brainsSub[i] = subBrains[i].transform;
        }
        // four chests hang after their heroes; the fifth closes the bar at its right end
        Transform[] handlesChest = new Transform[LevelManager.CHESTS_QUANTITY];
        Transform[] chestTransforms = new Transform[LevelManager.CHESTS_QUANTITY];
        Chest[] chests = new Chest[LevelManager.CHESTS_QUANTITY];
        for (int i = 0; i < LevelManager.CHESTS_QUANTITY; i++)
        {
            // Each chest sits half a step to the right of its hero's handle. For i = 0, hero 3
            // gives x = 1.3*2 + 0.65 = 3.25, halfway between hero 3 at 2.6 and hero 4 at 3.9.
            int afterHero = i < CHESTS_AFTER_HEROES.Length ? CHESTS_AFTER_HEROES[i] : LevelManager.BRAIN_HEROES + 1;
            float x = HANDLE_STEP * (afterHero - 1) + HANDLE_STEP / 2;
            handlesChest[i] = Build.obj("ChestHandle" + (i + 1), pack, x).transform;
            chests[i] = Build.set(Build.comp<Chest>("Chest" + (i + 1), heroesBrains.transform, PACK_X + x, BRAIN_Y), "id", i + 1);
            chests[i].gameObject.AddComponent<SpriteRenderer>();
            chestTransforms[i] = chests[i].transform;
        }
        // Each pair of arrays (handles and brains, handlesSub and brainsSub, handlesChest and
        // chests) shares one index order, so entry i of a handle array belongs to entry i of its
        // body array.
        Build.set(bar, "mainHandlesPack", pack);
        Build.set(bar, "subHandlesPack", subPack);
        Build.set(bar, "handles", handles);
        Build.set(bar, "brains", brains);
        Build.set(bar, "handlesSub", handlesSub);
        Build.set(bar, "brainsSub", brainsSub);
        Build.set(bar, "handlesChest", handlesChest);
        Build.set(bar, "chests", chestTransforms);

        Build.set(menu, "heroesBar", heroesBar);
        Build.set(menu, "heroesBrainsContainer", heroesBrains);
        Build.set(menu, "levelsBar", levelsBar);
        Build.set(menu, "levelsBrainsContainer", levelsBrains);
        Build.set(menu, "brainHeroes", heroes);
        Build.set(menu, "subBrains", subBrains);
        Build.set(menu, "chests", chests);
        // The images Key1 to Key5 from the canvas, in that order.
        Build.set(menu, "keysImages", new[] { 1, 2, 3, 4, 5 }.Select(k => Build.comp<Image>("Key" + k, canvas.transform)).ToArray());

        // Each event pairs a time within the 2-second state with a name; both award panels share
        // the last two events, at 1.2 and 1.6.
        GameObject avatarPanel = awardPanel("AvatarPanel", canvas.transform, "AvatarPanelAnim", "0.6:showHappyBrain", "1.2:showOpenEffect", "1.6:fadeOutSubBrains");
        Build.set(menu, "avatarPanel", avatarPanel);
        Build.set(menu, "passedText", Build.comp<TextMeshProUGUI>("passedText", avatarPanel.transform));
        Build.set(menu, "chestPanel", awardPanel("ChestPanel", canvas.transform, "ChestPanelAnim", "0.6:showOpenChest", "1.2:showOpenEffect", "1.6:fadeOutSubBrains"));
        Build.set(menu, "chestHowToWindow", inactive(Build.obj("ChestHowToWindow", canvas.transform)).transform);
        Build.set(menu, "swingTipWindow", inactive(Build.obj("SwingTipWindow", canvas.transform)).transform);
        Build.set(menu, "afterSwingTipWindow", inactive(Build.obj("AfterSwingTipWindow", canvas.transform)).transform);
        Build.set(menu, "tmpResetWindow", inactive(Build.obj("TmpResetWindow", canvas.transform)));
        // The two award texts are children of this canvas group, so they start hidden with it.
        GameObject coinsCanvas = canvasGroup("FortuneCoinsCanvas", canvas.transform, false);
        Build.set(menu, "fortuneCoinsCanvas", coinsCanvas);
        Build.set(menu, "fortuneCoinsAwardText", Build.comp<TextMeshProUGUI>("fortuneCoinsAwardText", coinsCanvas.transform));
        Build.set(menu, "doubleAwardCounterText", Build.comp<TextMeshProUGUI>("doubleAwardCounterText", coinsCanvas.transform));
        Build.set(menu, "fortuneDoubleCoinsButton", inactive(Build.obj("FortuneDoubleCoinsButton", canvas.transform)));
        Build.set(menu, "fortuneBoostAwardWindow", inactive(Build.obj("FortuneBoostAwardWindow", canvas.transform)));
        Build.set(menu, "fortuneSurpriseCanvas", surpriseCanvas(canvas.transform));
        Build.set(menu, "themesAdPanel", inactive(Build.obj("ThemesAdPanel", canvas.transform)).transform);
        GameObject boostPanel = inactive(Build.obj("CoinsBoostPanel", canvas.transform));
        Build.set(menu, "coinsBoostPanel", boostPanel);
        Build.set(menu, "coinsBoostClockLabel", Build.comp<TextMeshProUGUI>("coinsBoostClockLabel", boostPanel.transform));
        Build.set(menu, "swipeToSpinInfo", inactive(Build.obj("SwipeToSpinInfo", canvas.transform)));
        Build.set(menu, "backFromSubBrainsButton", inactive(Build.obj("BackFromSubBrainsButton", canvas.transform)));
        Build.set(menu, "preventClickPanel", inactive(Build.obj("PreventClickPanel", canvas.transform)));
        Build.set(menu, "exitWindow", hangWindow("ExitWindow"));
        Build.set(menu, "optionsWindow", hangWindow("OptionsWindow"));
        // The clock is a child of the locked wheel window, so it is shown and hidden together with
        // the window.
        GameObject locked = hangWindow("LockedWheelWindow");
        Build.set(menu, "lockedWheelWindow", locked);
        Build.set(menu, "reverseClock", reverseClock(locked.transform));
        Build.set(menu, "brainArrowSelector", Build.comp<ArrowSelector>("BrainArrowSelector").transform);
        Build.set(menu, "subBrainArrowSelector", Build.comp<ArrowSelector>("SubBrainArrowSelector").transform);
        // myTransform points at the finger's own transform. The finger is then switched off, and
        // because inactive returns the object, GetComponent can follow and hand the component to
        // MenuManager.
        FingerEffect finger = Build.comp<FingerEffect>("Finger", canvas.transform);
        Build.set(finger, "myTransform", finger.transform);
        Build.set(menu, "myFinger", inactive(finger.gameObject).GetComponent<FingerEffect>());
        fortuneWheel(menu);
    }

    static GameObject awardPanel(string name, Transform parent, string anim, params string[] events)
    {
        // Starts in Idle; the transition named after the animation, for example
        // "AvatarPanelAnim=true", leads to the 2-second state.
        Animator animator = Build.animator(name, parent, "Idle", 1f);
        animator.defineState(anim, 2f, events);
        animator.defineTransition(anim + "=true", anim);
        // Both the animator and its object start off, so nothing plays until they are switched on.
        animator.enabled = false;
        animator.gameObject.AddComponent<ChestPanelFuncRef>();
        return inactive(animator.gameObject);
    }

    static GameObject surpriseCanvas(Transform parent)
    {
        GameObject surprise = canvasGroup("FortuneSurpriseCanvas", parent, false);
        // SkinPack gets a 1.5-second SkinSurprise state beside Idle; this method adds no
        // transition to it.
        Build.animator("SkinPack", surprise.transform, "Idle", 1f).defineState("SkinSurprise", 1.5f);
        Build.comp<Image>("DrawSkinImage", surprise.transform);
        Build.obj("SkinUnlockPanel", surprise.transform);
        Build.obj("SurprisePack", surprise.transform);
        Build.comp<Image>("HeroImage", surprise.transform);
        return surprise;
    }

    // the count-down clock of the locked wheel: six digits, each an animator with a state for every digit,
    // reached when the clock sets its TransitionTo
    static ClockManager reverseClock(Transform parent)
    {
        ClockManager clock = Build.comp<ClockManager>("ReverseClock", parent);
        ClockController[] digits = new ClockController[6];
        for (int i = 0; i < digits.Length; i++)
        {
            // Each digit's animator starts in Idle0, and the loop below adds Idle1 to Idle9, so
            // each digit from 0 to 9 has a state.
            Animator a = Build.animator("Digit" + (i + 1), clock.transform, "Idle0", 1f);
            for (int d = 1; d <= 9; d++) a.defineState("Idle" + d, 1f);
            // The transitions start at 0, so a digit can return to Idle0 after it has left it; for
            // example, TransitionTo=7 reaches Idle7.
            for (int d = 0; d <= 9; d++) a.defineTransition("TransitionTo=" + d, "Idle" + d);
            digits[i] = a.gameObject.AddComponent<ClockController>();
        }
        Build.set(clock, "digitsArray", digits);
        return clock;
    }

    // the fortune wheel window: the wheel, its base sprite and the stopper that ticks on its pins
    static void fortuneWheel(MenuManager menu)
    {
        GameObject window = hangWindow("FortuneWheel");
        FortuneManager fortune = window.AddComponent<FortuneManager>();
        // FortuneManager's wheelTransform, stopper and stopperRB are assigned directly instead of
        // through Build.set.
        fortune.wheelTransform = Build.obj("Wheel", window.transform).transform;
        SpriteRenderer wheelBase = Build.comp<SpriteRenderer>("WheelBase", fortune.wheelTransform);
        wheelBase.size = new Vector2(2.6f, 2.6f);
        Stopper stopper = Build.comp<Stopper>("Stopper", window.transform, 0, 2.4f);
        stopper.gameObject.AddComponent<HingeJoint2D>();
        fortune.stopper = stopper.transform;
        // One Rigidbody2D is shared by FortuneManager and the Stopper, so both work on the same
        // body, which is hinged by the HingeJoint2D.
        fortune.stopperRB = stopper.gameObject.AddComponent<Rigidbody2D>();
        stopper.stopperRB = fortune.stopperRB;
        Build.set(menu, "fortuneWheel", window);
        Build.set(menu, "fortuneWheelBase", wheelBase);
    }
}
