using System.Collections.Generic;

/// <summary>
/// An object's scenarios by action: "watch", "use", "give ITEM", "line KEY", "start" ..., in the
/// order they were listed.
/// </summary>
public class SceneObjectActions
{
    List<string> keys = new List<string>();
    Dictionary<string, string> scripts = new Dictionary<string, string>();

    public void Set(string action, string script)
    {
        if (!scripts.ContainsKey(action))
            keys.Add(action);
        scripts[action] = script;
    }

    /// <summary>
    /// The scenario of the action, null where there is none.
    /// </summary>
    public string Get(string action)
    {
        string script;
        return action != null && scripts.TryGetValue(action, out script) ? script : null;
    }

    public List<string> Keys()
    {
        return new List<string>(keys);
    }
}

/// <summary>
/// A type of inventory item: its name (the prefix of its sprites in caseItems) and the actions
/// Texts/preInventory gives it.
/// </summary>
public class InventoryObject
{
    public string name;
    public SceneObjectActions actions;
}
