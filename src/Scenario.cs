/*
 * Parses a script into lines whose argument counts, numbers and if/else/end blocks are checked up
 * front, then runs it from Update, executing lines within one frame until one starts a wait. Each
 * wait (time, speech, walk, animation, fader, credits) is polled every frame by StillWaiting, and
 * SkipCommand can end it early. Names in scripts reach Main as their hash codes. Commands that
 * change or unload the location stop the script and carry its remaining lines on as new script
 * text.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the scripts of the locations, their dialog lines and the console: one command a line,
/// '#' starts a comment, "if COND" ... "else" ... "end" blocks; the commands call what Main and
/// the ui offer.
/// </summary>
public class Scenario : MonoBehaviour, ScenarioInterface
{
    /// <summary>
    /// One script line, with its command word split from its arguments.
    /// </summary>
    class Line
    {
        public string command;
        public string[] args;
        // if: the line to go to when the condition fails (after its else, or its end);
        // else: its end, where the then-branch jumps over the else-branch
        public int jump;
    }

    enum Wait
    {
        none,
        time,
        speech,
        walk,
        anim,
        listen,
        fader,
        credits
    }

    // argument count range of each command
    static readonly Dictionary<string, int[]> commands = new Dictionary<string, int[]>
    {
        { "if", new int[] { 1, 5 } }, { "else", new int[] { 0, 0 } }, { "end", new int[] { 0, 0 } },
        { "say", new int[] { 2, 2 } }, { "walk", new int[] { 3, 3 } }, { "wait", new int[] { 1, 1 } },
        { "show", new int[] { 1, 2 } }, { "hide", new int[] { 1, 2 } }, { "anim", new int[] { 2, 4 } },
        { "skipanim", new int[] { 1, 1 } }, { "listenanim", new int[] { 1, 1 } },
        { "take", new int[] { 1, 1 } }, { "remove", new int[] { 1, 1 } },
        { "set", new int[] { 1, 1 } }, { "unset", new int[] { 1, 1 } },
        { "hint", new int[] { 1, 1 } }, { "achieve", new int[] { 1, 1 } },
        { "location", new int[] { 1, 1 } }, { "dialog", new int[] { 1, 1 } },
        { "enable", new int[] { 1, 1 } }, { "disable", new int[] { 1, 1 } },
        { "info", new int[] { 1, 1 } }, { "uianim", new int[] { 1, 1 } },
        { "video", new int[] { 1, 1 } }, { "stopvideo", new int[] { 0, 0 } },
        { "fader", new int[] { 2, 2 } }, { "nofader", new int[] { 0, 0 } },
        { "credits", new int[] { 0, 0 } }, { "skipcredits", new int[] { 0, 0 } },
        { "intro", new int[] { 0, 0 } }, { "music", new int[] { 1, 1 } }, { "volume", new int[] { 1, 1 } },
        { "sound", new int[] { 1, 1 } }, { "cursor", new int[] { 1, 1 } }, { "select", new int[] { 1, 1 } },
        { "control", new int[] { 1, 1 } }, { "flicker", new int[] { 1, 1 } },
        { "screenshot", new int[] { 0, 0 } }, { "invalidate", new int[] { 0, 0 } }, { "unload", new int[] { 0, 0 } }
    };

    // argument count range of each condition, after the optional "not"
    static readonly Dictionary<string, int[]> conditions = new Dictionary<string, int[]>
    {
        { "var", new int[] { 1, 1 } }, { "item", new int[] { 1, 1 } }, { "visible", new int[] { 1, 2 } },
        { "anim", new int[] { 2, 3 } }, { "stored", new int[] { 1, 1 } }, { "from", new int[] { 1, 1 } }
    };

    /// <summary>
    /// The running script, null after Stop; current is the index of the next line to run.
    /// </summary>
    List<Line> lines;
    int current;
    bool playing;
    Wait waiting = Wait.none;
    /// <summary>
    /// Time on Now()'s clock before which time and anim waits hold.
    /// </summary>
    float waitEnd;
    /// <summary>
    /// Hash code of the object whose animation the anim and listenanim waits poll.
    /// </summary>
    int waitObject;

    public void Initialize()
    {
        Stop();
    }

    public bool IsPlay()
    {
        return playing;
    }

    /// <summary>
    /// Parses the whole script; on an error nothing changes and false is returned. Else the
    /// script replaces the one running and starts on the next Update.
    /// </summary>
    public bool Load(string text)
    {
        // Parsing the whole text first keeps a script that does not parse from running any of its
        // lines.
        List<Line> parsed = Parse(text);
        if (null == parsed)
        {
            Debug.LogWarning("Scenario::Load: bad script");
            return false;
        }
        lines = parsed;
        current = 0;
        waiting = Wait.none;
        // A script of only blanks and comments loads with true but does not play.
        playing = parsed.Count > 0;
        return true;
    }

    /// <summary>
    /// A tap ends the command waiting now; a double tap (fast) does the same.
    /// </summary>
    public void SkipCommand(bool fast)
    {
        // Time and walk waits are simply dropped, so the next line runs on the next Update.
        switch (waiting)
        {
        case Wait.speech:
            Main.speak.Skip();
            break;
        case Wait.anim:
        case Wait.listen:
            // Asks the states to skip the awaited object's animation; the wait itself is then
            // dropped below.
            if (null != Main.scene)
                Main.instance.StatesSkipAnimation(waitObject);
            break;
        case Wait.credits:
            // the tap the credits would have had: the next screen; the wait goes on while shown
            Main.ui.SkipCredits();
            return;
        case Wait.fader:
            // the fader posts its event when it has faded in; it is not cut short
            return;
        }
        waiting = Wait.none;
    }

    void Update()
    {
        // Runs as many lines as it can in one frame; only a wait, the end of the script or a new
        // script stops it.
        while (playing)
        {
            if (waiting != Wait.none)
            {
                if (StillWaiting())
                    return;
                waiting = Wait.none;
            }
            if (current >= lines.Count)
            {
                // Running past the last line ends the script, and IsPlay turns false.
                Stop();
                return;
            }
            List<Line> script = lines;
            Execute(lines[current++]);
            // a command may stop the script or load another one (location)
            if (script != lines)
                return;
        }
    }

    void Stop()
    {
        lines = null;
        current = 0;
        playing = false;
        waiting = Wait.none;
    }

    static List<Line> Parse(string text)
    {
        List<Line> result = new List<Line>();
        // Stack of open blocks: the index of each if, replaced by its else's index once one is
        // read.
        List<int> blocks = new List<int>();
        if (null == text)
            text = string.Empty;
        foreach (string raw in text.Split('\n'))
        {
            string line = raw;
            // A '#' anywhere cuts off the rest of the line, so no argument can hold one.
            int comment = line.IndexOf('#');
            if (comment >= 0)
                line = line.Substring(0, comment);
            string[] words = line.Split(new char[] { ' ', '\t', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;

            Line parsed = new Line();
            parsed.command = words[0];
            parsed.args = new string[words.Length - 1];
            System.Array.Copy(words, 1, parsed.args, 0, parsed.args.Length);
            // An unknown command or a wrong argument count rejects the whole script.
            if (!CheckArgs(commands, parsed.command, parsed.args.Length))
                return null;

            int index = result.Count;
            int top = blocks.Count - 1;
            switch (parsed.command)
            {
            case "if":
                // E.g. "if not var door" gives n = 1 and the condition "var" with 1 argument.
                int n = parsed.args[0] == "not" ? 1 : 0;
                // A bare "if not" fails here before args[n] is read past the end.
                if (parsed.args.Length <= n || !CheckArgs(conditions, parsed.args[n], parsed.args.Length - n - 1))
                    return null;
                blocks.Add(index);
                break;
            case "else":
                if (top < 0 || result[blocks[top]].command != "if")
                    return null;
                // A false condition then starts at the line after the else. E.g. for if, say,
                // else, say, end at indexes 0 to 4, the if jumps to 3 and the else, set by the
                // end, to 4.
                result[blocks[top]].jump = index + 1;
                blocks[top] = index;
                break;
            case "end":
                if (top < 0)
                    return null;
                // Sets the jump of the if, or of the else that replaced it, to the end itself,
                // which runs as a no-op.
                result[blocks[top]].jump = index;
                blocks.RemoveAt(top);
                break;
            case "walk":
                // Coordinates are checked here, so Execute's Number cannot throw on them.
                if (!IsNumber(parsed.args[1]) || !IsNumber(parsed.args[2]))
                    return null;
                break;
            case "wait":
            case "volume":
                if (!IsNumber(parsed.args[0]))
                    return null;
                break;
            case "cursor":
                if (parsed.args[0] != "on" && parsed.args[0] != "off")
                    return null;
                break;
            }
            result.Add(parsed);
        }
        // An if without its end rejects the script.
        if (blocks.Count != 0)
            return null;
        return result;
    }

    static bool CheckArgs(Dictionary<string, int[]> table, string word, int count)
    {
        int[] range;
        if (!table.TryGetValue(word, out range))
            return false;
        return count >= range[0] && count <= range[1];
    }

    static bool IsNumber(string word)
    {
        float value;
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    static float Number(string word)
    {
        return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static float Now()
    {
        return Main.instance.TimeSinceAppStart();
    }

    static bool Listen(int objectId)
    {
        // Without a scene this is false, so such a wait ends.
        return null != Main.scene && Main.instance.StatesListenAnimation(objectId);
    }

    bool StillWaiting()
    {
        switch (waiting)
        {
        case Wait.time:
            return Now() < waitEnd;
        case Wait.speech:
            return Main.speak.IsPlay();
        case Wait.walk:
            Scene scene = Main.scene as Scene;
            return null != scene && scene.IsWalking();
        case Wait.anim:
            // An anim wait lasts at least the returned length, and after that for as long as
            // StatesListenAnimation still reports the object.
            return Now() < waitEnd || Listen(waitObject);
        case Wait.listen:
            return Listen(waitObject);
        case Wait.fader:
            // Waits until the fader reports that it has finished.
            return !Main.ui.CheckFader();
        case Wait.credits:
            return Main.ui.CheckCredits();
        }
        return false;
    }

    void WaitFor(Wait wait, float seconds)
    {
        waiting = wait;
        waitEnd = Now() + seconds;
    }

    /// <summary>
    /// The condition of an if line: args are [not] KIND ARGS.
    /// </summary>
    static bool Check(string[] args)
    {
        // E.g. "not visible hall door" gives n = 1, count = 2, a = "hall" and the object "door".
        int n = args[0] == "not" ? 1 : 0;
        int count = args.Length - n - 1;
        string a = args[n + 1];
        bool result = false;
        switch (args[n])
        {
        case "var":
            result = Main.instance.VariablesFind(a.GetHashCode());
            break;
        case "item":
            result = null != Main.instance.InventoryFind(a.GetHashCode());
            break;
        case "visible":
            if (null != Main.scene)
                result = Main.instance.StatesGetToggleObject(count == 2 ? a : null, args[args.Length - 1].GetHashCode());
            break;
        case "anim":
            if (null != Main.scene)
                result = Main.instance.StatesGetAnimation(count == 3 ? a : null, args[args.Length - 2].GetHashCode(), args[args.Length - 1].GetHashCode());
            break;
        case "stored":
            result = Main.instance.StatesFindCompletelyStoredLocationState(a);
            break;
        case "from":
            result = Main.instance.GetPreviousLocationName() == a;
            break;
        }
        // Without a scene, visible and anim stay false, so their "not" forms are true.
        return n == 1 ? !result : result;
    }

    /// <summary>
    /// The lines after the current one as a script of its own: the blocks open here lose their
    /// else-branch (when in the then-branch) and their end.
    /// </summary>
    string Rest()
    {
        System.Text.StringBuilder rest = new System.Text.StringBuilder();
        // Depth counts the ifs opened inside the rest, which are copied whole with their else and
        // end.
        int depth = 0;
        for (int i = current; i < lines.Count; i++)
        {
            Line line = lines[i];
            if (line.command == "if")
            {
                depth++;
            }
            else if (line.command == "else" && depth == 0)
            {
                // An else at depth 0 means the current line is in an enclosing then-branch:
                // jumping to its end and letting the increment step past it drops both the
                // else-branch and that end.
                i = line.jump;
                continue;
            }
            else if (line.command == "end")
            {
                // An end at depth 0 closes a block opened before the current line and is dropped.
                if (depth == 0)
                    continue;
                depth--;
            }
            rest.Append(line.command);
            foreach (string arg in line.args)
                rest.Append(' ').Append(arg);
            rest.Append('\n');
        }
        // E.g. for if var a, say x y, location b, say p q, end, say r s, running location leaves
        // "say p q" and "say r s". Null when nothing is left.
        return rest.Length > 0 ? rest.ToString() : null;
    }

    void Execute(Line line)
    {
        string[] a = line.args;
        Scene scene = Main.scene as Scene;
        switch (line.command)
        {
        case "if":
            // A false condition jumps past the then-branch; a true one falls into it.
            if (!Check(a))
                current = line.jump;
            break;
        case "else":
            // Reached only from the then-branch, so it skips to the block's end.
            current = line.jump;
            break;
        case "end":
            break;
        case "say":
            Main.speak.Say(a[0], a[1]);
            // The next line waits until the speech stops or is skipped.
            waiting = Wait.speech;
            break;
        case "walk":
            // Waits only when WalkTo accepts the walk; otherwise the script goes on.
            if (null != scene && scene.WalkTo(a[0], new Vector2(Number(a[1]), Number(a[2]))))
                waiting = Wait.walk;
            break;
        case "wait":
            WaitFor(Wait.time, Number(a[0]));
            break;
        case "show":
        case "hide":
            if (null != scene)
                Main.instance.StatesToggleObject(a.Length == 2 ? a[0] : null, a[a.Length - 1].GetHashCode(), line.command == "show");
            break;
        case "anim":
            if (null != scene)
                Anim(scene, a);
            break;
        case "skipanim":
            if (null != scene)
                Main.instance.StatesSkipAnimation(a[0].GetHashCode());
            break;
        case "listenanim":
            // Waits while the animation plays, with no minimum time, unlike anim.
            waitObject = a[0].GetHashCode();
            waiting = Wait.listen;
            break;
        case "take":
            // Items, variables, hints and achievements are passed on as hash codes of their script
            // names.
            Main.instance.InventoryAdd(a[0].GetHashCode());
            break;
        case "remove":
            Main.instance.InventoryRemove(a[0].GetHashCode());
            break;
        case "set":
            Main.instance.VariablesAdd(a[0].GetHashCode());
            break;
        case "unset":
            Main.instance.VariablesRemove(a[0].GetHashCode());
            break;
        case "hint":
            Main.instance.HintsClose(a[0].GetHashCode());
            break;
        case "achieve":
            Main.instance.UnlockAchievement(a[0].GetHashCode());
            break;
        case "location":
            // the rest runs when the new location starts (Scene.Initialize loads it)
            Main.instance.storedEndScenario = Rest();
            // Stop sets lines to null, so Update returns right after this command; the rest was
            // taken first because Stop clears lines.
            Stop();
            Main.instance.LoadLocation(a[0]);
            break;
        case "dialog":
            if (null != scene)
                scene.Dialogs().Open(a[0]);
            break;
        case "enable":
        case "disable":
            if (null != scene)
                scene.Dialogs().SetEnabled(a[0].GetHashCode(), line.command == "enable");
            break;
        case "info":
            Main.ui.ShowInfo(a[0].GetHashCode());
            break;
        case "uianim":
            WaitFor(Wait.time, Main.ui.ShowAnim(a[0].GetHashCode()));
            break;
        case "video":
            WaitFor(Wait.time, Main.ui.ShowVideo(a[0]));
            break;
        case "stopvideo":
            Main.ui.StopVideo();
            break;
        case "fader":
            Main.ui.SetFader(a[0].GetHashCode(), a[1]);
            // Waits until the fader finishes; SkipCommand does not end this wait.
            waiting = Wait.fader;
            break;
        case "nofader":
            Main.ui.RemoveFader();
            break;
        case "credits":
            Main.ui.SetCredits();
            // Waits while the credits show; a tap moves them on through SkipCommand.
            waiting = Wait.credits;
            break;
        case "skipcredits":
            Main.ui.SkipCredits();
            break;
        case "intro":
            // as Settings' Quit Game: the game is unloaded and stored before the menus show
            Stop();
            Main.instance.UnloadGame();
            Main.instance.StatesSave(0);
            Main.ui.ShowIntroMenu();
            break;
        case "music":
            Main.instance.MusicSetMusic(a[0] == "none" ? null : Resources.Load<AudioClip>("Music/" + a[0]));
            break;
        case "volume":
            Main.instance.MusicSetVolume(Number(a[0]));
            break;
        case "sound":
            Main.audio.PlaySound(a[0]);
            break;
        case "cursor":
            Main.ui.SetShowCursor(a[0] == "on");
            break;
        case "select":
            Main.ui.SelectItem(a[0].GetHashCode());
            break;
        case "control":
            if (null != scene)
                scene.SetActiveController(a[0]);
            break;
        case "flicker":
            Map2 map2 = ((UI)Main.ui).GetControl<Map2>("Map2");
            if (null != map2)
                map2.setFlicker(a[0].GetHashCode());
            break;
        case "screenshot":
            Main.instance.StoreScreenshot();
            break;
        case "invalidate":
            Main.instance.InvalidateGame();
            break;
        case "unload":
            // ended first, as before "location", so that the location's state can be stored; the
            // rest then runs on its own
            string rest = Rest();
            Stop();
            Main.instance.UnloadLocation();
            // Loading the rest replaces lines, so Update stops after this command and the rest
            // starts on the next Update.
            if (null != rest)
                Load(rest);
            break;
        }
    }

    /// <summary>
    /// anim [LOCATION] OBJECT ANIM [ORDEROBJECT]. With three words the first is the object when
    /// the current location has an object of that name, else it is the location.
    /// </summary>
    void Anim(Scene scene, string[] a)
    {
        // E.g. "anim door open" uses the current location; "anim hall door open" takes hall as the
        // location when no object hall is here; four words always start with the location.
        bool withLocation = a.Length == 4 || (a.Length == 3 && null == scene.FindSceneObject(a[0].GetHashCode()));
        string location = withLocation ? a[0] : null;
        int n = withLocation ? 1 : 0;
        // The order object is the word after the animation, 0 when absent.
        int order = a.Length > n + 2 ? a[n + 2].GetHashCode() : 0;
        int objectId = a[n].GetHashCode();
        // Returns the animation's length, which the wait below uses.
        float length = Main.instance.StatesSetAnimation(location, objectId, a[n + 1].GetHashCode(), order);
        // another location's animation is only stored: nothing to wait for here
        if (null == location || location == scene.GetLocationName())
        {
            waitObject = objectId;
            WaitFor(Wait.anim, length);
        }
    }
}
