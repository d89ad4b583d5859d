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

    // a card prefab at the base scale that AchievsMan sizes the cards from
    static GameObject achievCard(string name)
    {
        GameObject card = Build.obj(name);
        card.transform.localScale = new Vector3(0.4f, 0.4f, 1);
        card.AddComponent<SpriteRenderer>();
        card.AddComponent<AchievElem>();
        return Player.makeAsset(card);
    }
}
