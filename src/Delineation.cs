using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Base.Scene.Delineation
{
    /// <summary>
    /// Reads an action list: "[name]" starts an object's section, an unindented line names an
    /// action (watch, use, take, speak, walk, vasly, give ITEM, line KEY, start) and the indented
    /// lines under it are that action's scenario. '#' starts a comment.
    /// </summary>
    public class Delineation
    {
        Dictionary<string, SceneObjectActions> sections = new Dictionary<string, SceneObjectActions>();

        public void LoadList2(string path)
        {
            sections.Clear();
            TextAsset asset = Resources.Load<TextAsset>(path);
            if (asset == null)
                return;

            SceneObjectActions section = null;
            string action = null;
            StringBuilder script = new StringBuilder();
            foreach (string raw in asset.text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed[0] == '#')
                    continue;
                if (char.IsWhiteSpace(line[0]))
                {
                    script.Append(trimmed).Append('\n');
                    continue;
                }
                if (section != null && action != null)
                    section.Set(action, script.ToString());
                script.Length = 0;
                action = null;
                if (trimmed[0] == '[' && trimmed.EndsWith("]"))
                {
                    string name = trimmed.Substring(1, trimmed.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new SceneObjectActions();
                        sections[name] = section;
                    }
                }
                else
                {
                    action = string.Join(" ", trimmed.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries));
                }
            }
            if (section != null && action != null)
                section.Set(action, script.ToString());
        }

        public List<string> Sections()
        {
            return new List<string>(sections.Keys);
        }

        /// <summary>
        /// Gives actions every entry of the section name.
        /// </summary>
        public void SetDefault(SceneObjectActions actions, string name)
        {
            SceneObjectActions section;
            if (actions == null || !sections.TryGetValue(name, out section))
                return;
            foreach (string key in section.Keys())
                actions.Set(key, section.Get(key));
        }
    }
}
