/*
 * Holds one achievement's fixed definition and its progress, kept as a 0 to 100 percent Counter
 * plus a Completed flag, and builds a Google Play id from the category name.
 */
using System.Text.RegularExpressions;


/// <summary>
/// Takes the target range and returns progress in percent, where 100 means the goal is met.
/// </summary>
public delegate int AchievCheckFunction(int range);

public class Achievment
{
    private bool completed;
    private int categoryID;
    private string categoryName;
    private string desc;
    private string achievNameGP;
    private int coinsAward;
    private int counter;
    private int rangeForComplete;

    // Function that returns progress of achievment in percent
    public AchievCheckFunction checkFunc;

    public Achievment(int catID, string catName, string desc, int range, string achievName, int coinsAward)
    {
        completed = false;
        counter = 0;
        categoryID = catID;
        categoryName = catName;
        this.desc = desc;
        rangeForComplete = range;
        this.coinsAward = coinsAward;

        // Runs after categoryName is set, because the id is derived from it.
        prepareAchievNameForGooglePlay();
    }

    // Build Google Play achievment name from category name
    private void prepareAchievNameForGooglePlay()
    {
        // Lower-cases, strips whatever the regex matches, then turns spaces into underscores; for
        // example, ICE CREAM becomes ice_cream.
        string name = categoryName.ToLower();
        name = RemoveSpecialCharacters(name);
        name = name.Replace(" ", "_");
        achievNameGP = name;
    }

    private static string RemoveSpecialCharacters(string input)
    {
        // Matches any character that is not a letter, digit or space, and also an s right after a
        // quote, so an apostrophe-s is dropped as a whole.
        Regex regex = new Regex("(?:[^a-zA-Z0-9 ]|(?<=['\"])s)", RegexOptions.IgnoreCase);
        return regex.Replace(input, string.Empty);
    }

    public bool Completed
    {
        get { return completed; }
        // Any assignment also sets counter to 100, even when the value is false.
        set
        {
            completed = value;
            counter = 100;
        }
    }

    public int Counter
    {
        get { return counter; }
        set { counter = value; }
    }

    public int RangeForComplete
    {
        get { return rangeForComplete; }
    }

    public int CategoryID
    {
        get { return categoryID; }
    }

    public string CategoryName
    {
        get { return categoryName; }
    }

    public int CoinsAward
    {
        get { return coinsAward; }
    }

    public string Description
    {
        get { return desc; }
    }

    public string AchievNameGP
    {
        get { return achievNameGP; }
    }
}
