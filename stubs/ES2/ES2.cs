// Replacement for Easy Save 2 (ES2): a real file-backed store. An address "file?tag=name" names a value
// saved under that tag in the file; each file is one JSON object under Application.persistentDataPath
// (Newtonsoft.Json). Saving one tag keeps the others.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class ES2
{
    static void parse(string address, out string file, out string tag)
    {
        int q = address.IndexOf("?tag=");
        file = Path.Combine(Application.persistentDataPath, q < 0 ? address : address.Substring(0, q));
        tag = q < 0 ? null : address.Substring(q + 5);
    }

    static JObject read(string file)
    {
        if (!File.Exists(file)) return null;
        using (JsonTextReader reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
        {
            return JObject.Load(reader);
        }
    }

    public static bool Exists(string address)
    {
        string file, tag;
        parse(address, out file, out tag);
        if (tag == null) return File.Exists(file);
        JObject data = read(file);
        return data != null && data[tag] != null;
    }

    public static void Save<T>(T value, string address) { write(address, JToken.FromObject(value)); }

    public static void Save<T>(HashSet<T> value, string address) { write(address, JToken.FromObject(value)); }

    static void write(string address, JToken value)
    {
        string file, tag;
        parse(address, out file, out tag);
        JObject data = read(file) ?? new JObject();
        data[tag] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, data.ToString(Formatting.Indented));
    }

    public static T Load<T>(string address)
    {
        string file, tag;
        parse(address, out file, out tag);
        JObject data = read(file);
        if (data == null || data[tag] == null) throw new IOException("ES2: no data saved under " + address);
        return data[tag].ToObject<T>();
    }

    public static HashSet<T> LoadHashSet<T>(string address) { return Load<HashSet<T>>(address); }
}
