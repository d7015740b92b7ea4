using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of the current language, from Texts/strings_RU or Texts/strings_EN: one KEY, a tab
/// and the text a line, "\n" for a line break. A key repeated on following lines makes a range.
/// Strings are found by the hash of their key.
/// </summary>
public class Strings : MonoBehaviour, StringsInterface
{
    List<int> ids = new List<int>();
    List<string> texts = new List<string>();
    int firstString = 0;

    public void Initialize()
    {
        ids.Clear();
        texts.Clear();
        firstString = 0;

        TextAsset asset = Resources.Load<TextAsset>("Texts/strings_" + Main.instance.language);
        if (asset == null)
        {
            Debug.LogError("Strings::Initialize: no texts for " + Main.instance.language);
            return;
        }

        foreach (string line in asset.text.Split('\n'))
        {
            string entry = line.TrimEnd('\r');
            if (entry.Length == 0 || entry[0] == '#')
                continue;
            int tab = entry.IndexOf('\t');
            string key = tab < 0 ? entry : entry.Substring(0, tab);
            string text = tab < 0 ? string.Empty : entry.Substring(tab + 1).Replace("\\n", "\n");
            ids.Add(key.GetHashCode());
            texts.Add(text);
        }
    }

    /// <summary>
    /// The text of the first entry of id, searched from the first string on and then from the
    /// top; empty where there is none.
    /// </summary>
    public string GetString(int id)
    {
        for (int n = 0; n < ids.Count; n++)
        {
            int i = (firstString + n) % ids.Count;
            if (ids[i] == id)
                return texts[i];
        }
        return string.Empty;
    }

    public string GetStringByIndex(int index)
    {
        if (index < 0 || index >= texts.Count)
            return null;
        return texts[index];
    }

    /// <summary>
    /// The text of key, or the key itself where it has none.
    /// </summary>
    public string TranslateString(string key)
    {
        int i = GetFirstStringIndex(key.GetHashCode());
        return i < 0 ? key : texts[i];
    }

    public int GetFirstStringIndex(int id)
    {
        return ids.IndexOf(id);
    }

    public int GetLastStringIndex(int id)
    {
        int i = ids.IndexOf(id);
        if (i < 0)
            return -1;
        while (i + 1 < ids.Count && ids[i + 1] == id)
            i++;
        return i;
    }

    /// <summary>
    /// Later lookups start at the first entry of id, so a location's own block wins over the same
    /// key elsewhere.
    /// </summary>
    public void SetFirstString(int id)
    {
        firstString = Mathf.Max(0, ids.IndexOf(id));
    }
}
