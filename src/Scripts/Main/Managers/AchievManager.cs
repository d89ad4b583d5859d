/*
 * Tracks a fixed set of achievements in five categories and reports completions to Google Play
 * through PlayStoreManager. Awake builds the list, binds each entry to the percent check of its
 * category, then runs a silent first pass. Each pass copies counters from LevelManager into
 * private fields, then calls every unfinished entry's checkFunc, which reads those fields. A
 * result of 100 marks the entry completed, and anything lower is stored as its Counter. The full
 * pass refreshes every counter and, after the first pass, counts and reports new completions,
 * while the group pass refreshes and checks a single category.
 */
using UnityEngine;
using System.Collections.Generic;



public class AchievManager : MonoBehaviour
{
    // instance
    public static AchievManager Instance;


    /// <summary>
    /// Keeps one instance alive across scene loads: a later copy destroys its own object and
    /// returns before touching the list. The order of the three calls matters, since
    /// initCheckFunctions walks the list that initAchievmentsList creates, and the first pass reads
    /// LevelManager.Instance, which must already be assigned.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);

            return;
        }
        DontDestroyOnLoad(this.gameObject);

		Instance = this;

        initAchievmentsList();
        initCheckFunctions();

        // With initLoop true, goals that are already met are marked completed quietly, without
        // counting them or calling PlayStoreManager.
        actualizeAchievments(true);
    }

    #region Achievments state loops functions
    // Achievs list
    private List<Achievment> achievs;
    public List<Achievment> getAchievmentsList() {
        return achievs;
    }

    private void showAchievments() {
        for (int i = 0; i < achievs.Count; i++) {
            Achievment item = achievs[i];
        }
    }

    // Variables that maintains states
    private int passedHeroes;
    private int passedBoards;

    private int unlockedSkins;
    private int unlockedChests;

    private int gainCoins;

    /// <summary>
    /// Snapshots all five counters at once; the check functions read only these fields, so a check
    /// is only as current as the last refresh.
    /// </summary>
    private void actualizeStates() {
        passedHeroes = LevelManager.Instance.getPassedHeroesQuantity();
        passedBoards = LevelManager.Instance.countPassedLevels();
        gainCoins = LevelManager.Instance.getGainCoins();
        unlockedSkins = LevelManager.Instance.getUnlockedSkinsQuantity();
        unlockedChests = LevelManager.Instance.getUnlockedChestsQuantity();
    }

    /// <summary>
    /// Actualize achievments under conditions. This functions update progresses in achievments . Also send data about increased progress to Google Play. Return the number of Newly Complated achievments
    /// </summary>
    /// <returns>The achievments.</returns> Return the number of Newly Complated achievments
    /// <param name="initLoop">If set to <c>true</c> init loop.</param>
    public int actualizeAchievments(bool initLoop) {

        // Newly Completed achievments
        int newCompletedAchievs = 0;

        actualizeStates();

        // Completed entries are skipped, so each entry is reported at most once while this list
        // lives.
        for (int i = 0; i < achievs.Count; i++) {

            Achievment item = achievs[i];

            if ( !(item.Completed) && item.checkFunc != null  ) {

                // Example: 1 hero passed against range 2 returns 50, which is stored as Counter; 2
                // or more returns 100.
                int numberOfCompletedSteps = item.checkFunc(item.RangeForComplete);


                if (numberOfCompletedSteps == 100) {
                    item.Completed = true;

                    // check if we must show achiev unlock notifier
                    if (!initLoop)
                    {
                        newCompletedAchievs++;
                        PlayStoreManager.Instance.unlockAchievement(item.AchievNameGP);
                    }

                } else { // If not completed then succesfully complete certain steps value
                    item.Counter = numberOfCompletedSteps;
                }

            }


        }
        // Always 0 when initLoop is true, since nothing is counted on that pass.
        return newCompletedAchievs;
    }


    /// <summary>
    /// Refreshes and checks only one category, ids 1 to 5, and returns at once for any other id.
    /// The other categories' fields keep their older values. Unlike the full pass, it reports each
    /// completion to Google Play right away and returns no count.
    /// </summary>
    public void actualizeAchievmentsByGroupId(int groupId) {
        if (groupId > 5 || groupId < 1) {
            return;
        }

        actualizeStates(groupId);

        for (int i = 0; i < achievs.Count; i++) {

            Achievment item = achievs[i];

            if (item.CategoryID != groupId ) {
                continue;
            }

            if (!(item.Completed) && item.checkFunc != null) {

                int numberOfCompletedSteps = item.checkFunc(item.RangeForComplete);

                if (numberOfCompletedSteps == 100) {
                    item.Completed = true;

                        PlayStoreManager.Instance.unlockAchievement(item.AchievNameGP);

                }
                else { // If not completed then succesfully complete certain steps value
                    item.Counter = numberOfCompletedSteps;
                }

            }
        }
    }


    /// <summary>
    /// Example: groupId 4 re-reads only gainCoins from LevelManager; any id outside 1 to 5 changes
    /// nothing.
    /// </summary>
    private void actualizeStates(int groupId) {
        switch (groupId) {
            // heroes
            case 1:
                passedHeroes = LevelManager.Instance.getPassedHeroesQuantity();
                break;
            // board states
            case 2:
                passedBoards = LevelManager.Instance.countPassedLevels();
                break;
            // unlocked skins
            case 3:
                unlockedSkins = LevelManager.Instance.getUnlockedSkinsQuantity();
                break;
            // coins wining
            case 4:
                gainCoins = LevelManager.Instance.getGainCoins();
                break;
            // chest states
            case 5:
                unlockedChests = LevelManager.Instance.getUnlockedChestsQuantity();
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Counts every completed entry, including those marked during the silent first pass.
    /// </summary>
    public int countAllCompleted() {

        int allCounter = 0;

        for (int i = 0; i < achievs.Count; i++) {

            Achievment item = achievs[i];
            if (item.Completed) {
                allCounter++;
            }

        }

        return allCounter;
    }
    #endregion


    #region Achievments check functions

    // Mam całą listę achievmentów.
    // Mam ich kategorie.
    // Muszę sprawdzać realizację określonych achievmentów ( niezakooczone achievmenty) tylko dla tych kategorii w ramach których aktywny jest jakiś achievment. Czyli przypisaæ do grupy achievmentów określoną funkcję checkFunc.
    // Dla tego achievmentu sprawdzam realizację kryterium. Jeœli achievment ukoñczony to musi siê odblokować w Google Play. Jeœli nie jest to ma zostać wyœwietlone w aktualnym progresie postêpu.

    public int totalPassedHeroes(int range) {
        // A count at or above range returns 100 even when it overshoots, and the passes treat 100
        // as completion. Below it the ratio is floored: 1 of 4 gives 25, 3 of 4 gives 75.
        if (passedHeroes >= range) {
            return 100;
        }

        int percent = (int)Mathf.Floor(((float)passedHeroes / (float)range) * 100);
        return percent;
    }

    /// <summary>
    /// Same rule as totalPassedHeroes, applied to passedBoards.
    /// </summary>
    public int totalPassedBoards(int range) {
        if (passedBoards >= range) {
            return 100;
        }

        int percent = (int)Mathf.Floor(((float)passedBoards / (float)range) * 100);
        return percent;
    }

    /// <summary>
    /// Same rule, applied to unlockedChests.
    /// </summary>
    public int totalUnlockedChests(int range) {

        if (unlockedChests >= range) {
            return 100;
        }

        int percent = (int)Mathf.Floor(((float)unlockedChests / (float)range) * 100);
        return percent;
    }

    /// <summary>
    /// Same rule, applied to unlockedSkins.
    /// </summary>
    public int totalUnlockedSkins(int range) {

        if (unlockedSkins >= range) {
            return 100;
        }

        int percent = (int)Mathf.Floor(((float)unlockedSkins / (float)range) * 100);
        return percent;
    }

    /// <summary>
    /// Same rule, applied to gainCoins; for example, 250 against 1000 gives 25.
    /// </summary>
    public int totalGainCoins(int range) {

        if (gainCoins >= range) {
            return 100;
        }

        int percent = (int)Mathf.Floor(((float)gainCoins / (float)range) * 100);
        return percent;
    }


    // Set check functions
    // function init
    private void initCheckFunctions() {

        // Binds each entry's delegate by CategoryID, using the same ids as actualizeStates(int).
        // An entry with any other id keeps a null checkFunc, and both passes skip it. Handlers are
        // combined with +=, so each run of this loop adds one more handler per entry; Awake runs
        // it once.
        for (int i = 0; i < achievs.Count; i++) {

            Achievment item = achievs[i];

            switch (item.CategoryID) {

                case 1:
                    item.checkFunc += totalPassedHeroes;
                    break;

                case 2:
                    item.checkFunc += totalPassedBoards;
                    break;

                case 3:
                    item.checkFunc += totalUnlockedSkins;
                    break;

                case 4:
                    item.checkFunc += totalGainCoins;
                    break;

                case 5:
                    item.checkFunc += totalUnlockedChests;
                    break;

                default:

                    break;
            }

        }
    }
    #endregion


    /// <summary>
    /// Init basic list of achievemnts for the game.
    /// </summary>
    private void initAchievmentsList() {

        // Arguments are category id, name, description, target range, a name string and coin
        // award. The Google Play id is built from the second argument, so ICE CREAM becomes
        // ice_cream. Within each category the targets rise from smallest to largest.
        achievs = new List<Achievment>();

        // passed heroes ach
        achievs.Add(new Achievment(1, "SUSHI", "UNLOCK 2 HEROES", 2, string.Empty, 20));
        achievs.Add(new Achievment(1, "DUCKY", "UNLOCK 5 HEROES", 5, string.Empty, 50));
        achievs.Add(new Achievment(1, "CROISSANT", "UNLOCK 10 HEROES", 10, string.Empty, 100));
        achievs.Add(new Achievment(1, "CARROT", "UNLOCK 15 HEROES", 15, string.Empty, 200));
        achievs.Add(new Achievment(1, "ROCKET", "UNLOCK 20 HEROES", 20, string.Empty, 500));

        // passed levels
        achievs.Add(new Achievment(2, "NOVICE", "COMPLETE 10 BOARDS", 10, string.Empty, 50));
        achievs.Add(new Achievment(2, "BEGINNER", "COMPLETE 25 BOARDS", 25, string.Empty, 50));
        achievs.Add(new Achievment(2, "CAPTAIN", "COMPLETE 50 BOARDS", 50, string.Empty, 50));
        achievs.Add(new Achievment(2, "EXPERT", "COMPLETE 100 BOARDS", 100, string.Empty, 50));
        achievs.Add(new Achievment(2, "VETERAN", "COMPLETE 175 BOARDS", 175, string.Empty, 50));
        achievs.Add(new Achievment(2, "MASTER", "COMPLETE 250 BOARDS", 250, string.Empty, 50));

        // unlocked skins
        achievs.Add(new Achievment(3, "ICE CREAM", "UNLOCK 1 SKIN", 1, string.Empty, 50));
        achievs.Add(new Achievment(3, "DIAMOND", "UNLOCK 3 SKINS", 3, string.Empty, 50));
        achievs.Add(new Achievment(3, "CUPCAKE", "UNLOCK 6 SKINS", 6, string.Empty, 50));
        achievs.Add(new Achievment(3, "BONE", "UNLOCK 10 SKINS", 10, string.Empty, 50));
        achievs.Add(new Achievment(3, "DONUT", "UNLOCK 15 SKINS", 15, string.Empty, 50));
        achievs.Add(new Achievment(3, "PARROT", "UNLOCK 20 SKINS", 20, string.Empty, 50));

        // gain coins
        achievs.Add(new Achievment(4, "BRAIN", "EARN 1000 COINS", 1000, string.Empty, 50));
        achievs.Add(new Achievment(4, "BRAINVATAR", "EARN 2500 COINS", 2500, string.Empty, 50));
        achievs.Add(new Achievment(4, "BRAINNATOR", "EARN 5000 COINS", 5000, string.Empty, 50));
        achievs.Add(new Achievment(4, "BRAVEBRAIN", "EARN 10000 COINS", 10000, string.Empty, 50));
        achievs.Add(new Achievment(4, "BRAINFATHER", "EARN 25000 COINS", 25000, string.Empty, 50));
        achievs.Add(new Achievment(4, "BRAINSTER", "EARN 50000 COINS", 50000, string.Empty, 50));
        achievs.Add(new Achievment(4, "MILIONAIRE", "EARN 100000 COINS", 100000, string.Empty, 50));

        // chests ach
        achievs.Add(new Achievment(5, "LINK", "UNLOCK 1 CHEST", 1, string.Empty, 50));
        achievs.Add(new Achievment(5, "ISAAC", "UNLOCK 4 CHESTS", 4, string.Empty, 50));
    }

}
