using UnityEngine;
using TMPro;
using UnityPlayer;

public static partial class Scenes
{
    // "Achievs": one card for each achievement, on a container that a drag scrolls
    static void achievs()
    {
        Build.camera();
        AchievsMan man = Build.comp<AchievsMan>("AchievsMan");
        Build.set(man, "slotsContainer", Build.obj("SlotsContainer").transform);
        Build.set(man, "achievElemPrefab", achievCard("AchievCard"));
        Build.set(man, "achievCompleteElemPrefab", achievCard("AchievCompleteCard"));
    }

    static GameObject achievCard(string name)
    {
        GameObject card = Build.obj(name);
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<AchievElem>();
        return Player.makeAsset(card);
    }
}
