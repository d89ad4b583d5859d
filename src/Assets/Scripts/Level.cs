/*
 * One puzzle board read from JSON. The short keys size, def, moves, solves and colors map to
 * properties, and Id has no attribute, so it binds by its own name. getColorPattern summarizes how
 * many cells use each color.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class Level {
    public string Id { get; set; }

    [JsonProperty(PropertyName = "size")]
    public int BoardSize { get; set; }

    [JsonProperty(PropertyName = "def")]
    public string BoardDef { get; set; }

    [JsonProperty(PropertyName = "moves")]
    public int AllowedMoves { get; set; }

    [JsonProperty(PropertyName = "solves")]
    public int SolvesQuantity { get; set; }

    [JsonProperty(PropertyName = "colors")]
    public int ColorQuantity { get; set; }


    /// <summary>
    /// BoardDef holds comma-separated colors 1 to 10; the method counts each one and joins the
    /// nonzero counts in color order with "/". Example: "1,2,2,3,1" gives counts 2,2,1 and returns
    /// "2/2/1". A color outside 1 to 10 throws IndexOutOfRangeException, and an empty or
    /// non-numeric field makes int.Parse throw.
    /// </summary>
    public string getColorPattern() {
        string pattern = string.Empty;
        int[] colorCounts = new int[10];
        char[] splitter = { ',' };
        string[] fields = BoardDef.Split(splitter);
        for (int i = 0; i < fields.Length; i++) {
            int color = int.Parse(fields[i]);
            colorCounts[color - 1]++;
        }

        for (int i = 0; i < colorCounts.Length; i++) {
            if (colorCounts[i] > 0) {
                if (pattern.Length == 0) {
                    pattern = string.Empty + colorCounts[i];
                } else {
                    pattern = pattern + "/" + colorCounts[i];
                }
            }
        }
        return pattern;
    }

    public string ToString() {
        return Id + " " + BoardSize + " " + BoardDef + " " + AllowedMoves + " " + SolvesQuantity + " " + ColorQuantity;
    }
}
