using System.Collections.Generic;
using Base.Scene.Delineation;

/// <summary>
/// A location's dialogs: a section of its action list with "line KEY" entries is a dialog, each
/// entry a line whose scenario runs when the player picks it. Lines can be enabled and disabled;
/// the enabled ones are kept with the location's state.
/// </summary>
public class Dialogs
{
    Dictionary<string, List<int>> dialogLines = new Dictionary<string, List<int>>();
    Dictionary<int, string> lineScripts = new Dictionary<int, string>();
    List<int> enabled = new List<int>();
    List<int> shownLines;
    bool playingLine;

    public void Initialize(Delineation d)
    {
        dialogLines.Clear();
        lineScripts.Clear();
        enabled.Clear();
        shownLines = null;
        playingLine = false;
        foreach (string name in d.Sections())
        {
            SceneObjectActions actions = new SceneObjectActions();
            d.SetDefault(actions, name);
            List<int> lines = new List<int>();
            foreach (string key in actions.Keys())
            {
                if (!Utils.CompareN(key, "line "))
                    continue;
                int id = key.Substring(5).Trim().GetHashCode();
                lines.Add(id);
                lineScripts[id] = actions.Get(key);
                enabled.Add(id);
            }
            if (lines.Count > 0)
                dialogLines[name] = lines;
        }
    }

    /// <summary>
    /// Shows the dialog's enabled lines; false when it has none.
    /// </summary>
    public bool Open(string name)
    {
        List<int> lines;
        if (!dialogLines.TryGetValue(name, out lines))
            return false;
        shownLines = lines.FindAll((int id) => enabled.Contains(id));
        if (shownLines.Count == 0)
        {
            shownLines = null;
            return false;
        }
        Main.ui.OpenDialog(shownLines);
        return true;
    }

    public void Click(int index)
    {
        if (null == shownLines || index < 0 || index >= shownLines.Count)
            return;
        string script = lineScripts[shownLines[index]];
        shownLines = null;
        playingLine = Main.scenario.Load(script);
    }

    public void SetEnabled(int lineId, bool enable)
    {
        enabled.Remove(lineId);
        if (enable && lineScripts.ContainsKey(lineId))
            enabled.Add(lineId);
    }

    /// <summary>
    /// True while a dialog is shown or one of its lines plays.
    /// </summary>
    public bool IsPlay()
    {
        if (playingLine && !Main.scenario.IsPlay())
            playingLine = false;
        return null != shownLines || playingLine;
    }

    public void Export(ref List<int> values)
    {
        if (null == values)
            values = new List<int>();
        values.Clear();
        values.AddRange(enabled);
    }

    /// <summary>
    /// Only a state that the location itself stored holds its lines; a record made from another
    /// location leaves them as they are.
    /// </summary>
    public void Import(List<int> values)
    {
        if (null == values || !Main.instance.StatesFindCompletelyStoredLocationState(null))
            return;
        enabled.Clear();
        foreach (int id in values)
        {
            if (lineScripts.ContainsKey(id))
                enabled.Add(id);
        }
    }
}
