/*
 * Gathers every SceneObject under the location root, reads the location's actions from Texts/ plus
 * the root's name through Delineation, and keeps one action table per object, one for the location
 * itself and the dialogs. Initialize must run before anything else: it builds the tables, runs
 * initialize and then setup on every object, imports states, picks the active controller and loads
 * a pending or start scenario. Each frame Update ticks the active objects and moves walkers toward
 * their targets. Objects are found by the hash of their name, so where two share a name the first
 * one gathered wins.
 */
using System.Collections.Generic;
using UnityEngine;
using Base.Scene.Delineation;

/// <summary>
/// The root of a location prefab: its objects with their actions from Texts/LOCATION, the
/// characters the player walks (the controllers), its dialogs, music and map part.
/// </summary>
public class Scene : MonoBehaviour, SceneInterface
{
    public bool FloatingCamera = false;
    public AudioClip music;
    public AudioClip soundEffect;
    public MapPart mapPart = MapPart.noneMap;
    /// <summary>
    /// Characters the player may walk, in the order SetupActiveController tries them.
    /// </summary>
    public string[] controllers = new string[] { "petka" };
    public float walkSpeed = 3f;

    List<SceneObject> sceneObjects = new List<SceneObject>();
    Dictionary<SceneObject, SceneObjectActions> objectActions = new Dictionary<SceneObject, SceneObjectActions>();
    SceneObjectActions locationActions = new SceneObjectActions();
    Dialogs dialogs = new Dialogs();
    string activeController;
    /// <summary>
    /// Walker to target point; an entry is dropped on arrival, and IsWalking stays true while any
    /// remain.
    /// </summary>
    Dictionary<SceneObject, Vector2> walkTargets = new Dictionary<SceneObject, Vector2>();
    SceneObject shape;

    public void Initialize()
    {
        // Cleared so a second Initialize does not list objects twice.
        sceneObjects.Clear();
        GatherObjects(transform);

        Delineation d = new Delineation();
        d.LoadList2("Texts/" + GetLocationName());
        foreach (SceneObject sceneObject in sceneObjects)
        {
            // Each object gets its own table, filled from the one loaded list under the object's
            // name.
            SceneObjectActions actions = new SceneObjectActions();
            d.SetDefault(actions, sceneObject.name);
            objectActions[sceneObject] = actions;
        }
        // The location-level table, filled under the location's own name, is where "start" is
        // looked up.
        d.SetDefault(locationActions, GetLocationName());
        dialogs.Initialize(d);

        // Every object is initialized before any is set up, so setup can rely on the other objects
        // having initialized.
        foreach (SceneObject sceneObject in sceneObjects)
            sceneObject.SceneObjectInitialize();
        foreach (SceneObject sceneObject in sceneObjects)
            sceneObject.SceneObjectSetup();

        // Runs before the controller is chosen; FindController requires the controller to be
        // active, so that choice sees the objects as they stand after this call.
        Main.instance.StatesImportScene();
        SetupActiveController();

        if (!string.IsNullOrEmpty(Main.instance.storedEndScenario))
        {
            string rest = Main.instance.storedEndScenario;
            // Cleared before loading so the stored scenario runs once; it takes precedence over
            // the location's start scenario.
            Main.instance.storedEndScenario = null;
            Main.scenario.Load(rest);
        }
        else if (Main.instance.StartScenarios() && null != locationActions.Get("start"))
        {
            Main.scenario.Load(locationActions.Get("start"));
        }
    }

    void GatherObjects(Transform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            SceneObject sceneObject = child.GetComponent<SceneObject>();
            if (null != sceneObject)
                sceneObjects.Add(sceneObject);
            // Recursion is depth-first: a child is listed, then everything below it, then its next
            // sibling.
            GatherObjects(child);
        }
    }

    void Update()
    {
        foreach (SceneObject sceneObject in sceneObjects)
        {
            if (sceneObject.gameObject.activeInHierarchy)
                sceneObject.SceneObjectUpdate();
        }

        // A copy of the keys is walked because arrived walkers are removed from the dictionary
        // inside the loop.
        foreach (SceneObject walker in new List<SceneObject>(walkTargets.Keys))
        {
            Vector3 position = walker.transform.position;
            Vector2 target = walkTargets[walker];
            Vector2 delta = target - (Vector2)position;
            // With walkSpeed 3 and a 0.02 s frame the step is 0.06 units; once 0.06 or less
            // remains the walker snaps onto the target and stops.
            float step = walkSpeed * Time.deltaTime;
            if (delta.magnitude <= step)
            {
                position.x = target.x;
                position.y = target.y;
                walkTargets.Remove(walker);
            }
            else
            {
                // Only x and y change, since the 2D delta has no z; depth is kept.
                position += (Vector3)(delta.normalized * step);
            }
            walker.transform.position = position;
        }
    }

    public string GetLocationName()
    {
        return gameObject.name;
    }

    public AudioClip GetMusic()
    {
        return music;
    }

    public AudioClip GetSoundEffect()
    {
        return soundEffect;
    }

    public MapPart GetCurrentMap()
    {
        return mapPart;
    }

    public Dialogs Dialogs()
    {
        return dialogs;
    }

    /// <summary>
    /// Four values an object: its id, 1 or 0 for shown, its animation or -1, and 0.
    /// </summary>
    public void Export(ref List<int> values)
    {
        // Values are appended, not replaced, so one list can gather several exports.
        if (null == values)
            values = new List<int>();
        foreach (SceneObject sceneObject in sceneObjects)
        {
            BaseAnimatedSceneObject animated = sceneObject as BaseAnimatedSceneObject;
            // An object named "door", shown with no animation, writes the hash of "door", then 1,
            // -1 and 0.
            values.Add(sceneObject.name.GetHashCode());
            values.Add(sceneObject.gameObject.activeSelf ? 1 : 0);
            values.Add(null != animated ? animated.GetCurrentAnimation() : -1);
            values.Add(0);
        }
    }

    /// <summary>
    /// Applies what Export wrote; a shown value of -1 or an animation of -1 leaves that part as
    /// the prefab has it.
    /// </summary>
    public void Import(List<int> values)
    {
        if (null == values)
            return;
        // Only whole records of numExportValues ints are read; a shorter tail is ignored.
        for (int i = 0; i + (int)Main.Consts.numExportValues <= values.Count; i += (int)Main.Consts.numExportValues)
        {
            SceneObject sceneObject = FindSceneObject(values[i]);
            if (null == sceneObject)
                continue;
            // A negative shown value keeps the object's current active state; 1 shows it and any
            // other non-negative value hides it.
            if (values[i + 1] >= 0)
                sceneObject.gameObject.SetActive(1 == values[i + 1]);
            if (-1 != values[i + 2])
            {
                // Playing and then skipping puts the object straight into the animation's end
                // state.
                sceneObject.PlayAnimation(values[i + 2]);
                sceneObject.SkipAnimation();
            }
        }
    }

    public SceneObject FindSceneObject(int objectId)
    {
        foreach (SceneObject sceneObject in sceneObjects)
        {
            if (sceneObject.name.GetHashCode() == objectId)
                return sceneObject;
        }
        return null;
    }

    /// <summary>
    /// The topmost shown object under the point: its collider, else its sprite's bounds (grown
    /// by a quarter when extended).
    /// </summary>
    public SceneObject TraceScene(Vector2 pointInWorld, bool extended)
    {
        SceneObject best = null;
        int bestOrder = int.MinValue;
        foreach (SceneObject sceneObject in sceneObjects)
        {
            if (!sceneObject.gameObject.activeInHierarchy)
                continue;
            Collider2D collider = sceneObject.GetComponent<Collider2D>();
            Renderer renderer = sceneObject.GetComponent<Renderer>();
            bool hit = false;
            // A collider takes precedence over the sprite bounds.
            if (null != collider)
            {
                hit = collider.OverlapPoint(pointInWorld);
            }
            else if (null != renderer)
            {
                Bounds bounds = renderer.bounds;
                // With extended, extents of 2 by 1 grow to 2.5 by 1.25.
                Vector3 extents = bounds.extents * (extended ? 1.25f : 1f);
                hit = Mathf.Abs(pointInWorld.x - bounds.center.x) <= extents.x && Mathf.Abs(pointInWorld.y - bounds.center.y) <= extents.y;
            }
            // Objects without a renderer count as sorting order 0.
            int order = null != renderer ? renderer.sortingOrder : 0;
            // Because of >=, the object gathered later wins among equal orders.
            if (hit && order >= bestOrder)
            {
                best = sceneObject;
                bestOrder = order;
            }
        }
        return best;
    }

    SceneObjectActions FindActions(string name)
    {
        // A scene object's table is used first; otherwise the inventory item type with the same
        // name hash, or null when there is neither.
        SceneObject sceneObject = FindSceneObject(name.GetHashCode());
        SceneObjectActions actions;
        if (null != sceneObject && objectActions.TryGetValue(sceneObject, out actions))
            return actions;
        InventoryObject item = Main.instance.InventoryFindType(name.GetHashCode());
        return null != item ? item.actions : null;
    }

    /// <summary>
    /// Adds the actions the object has a scenario for, and the held items it takes.
    /// </summary>
    public void GatherActions(string name, ref List<string> list)
    {
        SceneObjectActions actions = FindActions(name);
        if (null == actions)
            return;
        // The action keys offered, in this order; one already in the list is not added twice.
        foreach (string action in new string[] { "watch", "use", "take", "speak", "vasly" })
        {
            if (null != actions.Get(action) && !list.Contains(action))
                list.Add(action);
        }
        foreach (string item in Main.instance.InventoryGetNames())
        {
            // For an item the item's name is added, not the "give" key, and the object is never
            // offered to itself.
            if (item != name && null != actions.Get("give " + item) && !list.Contains(item))
                list.Add(item);
        }
    }

    /// <summary>
    /// Maps an Action to the key in the actions table; any value not handled yields "walk".
    /// </summary>
    static string ActionKey(Action action, string item)
    {
        switch (action)
        {
        case Action.toWatch:
            return "watch";
        case Action.toUse:
            return "use";
        case Action.toTake:
            return "take";
        case Action.toSpeak:
            return "speak";
        case Action.toGive:
            return "give " + item;
        case Action.toVich:
            return "vasly";
        default:
            return "walk";
        }
    }

    /// <summary>
    /// Starts the object's scenario for the action (and item); false where it has none.
    /// </summary>
    public bool ExecuteScenario(Action action, string name, string item = null)
    {
        if (string.IsNullOrEmpty(name))
            return false;
        SceneObjectActions actions = FindActions(name);
        if (null == actions)
            return false;
        // With a null item a give looks up "give " alone.
        string script = actions.Get(ActionKey(action, item));
        if (null == script)
            return false;
        // The result is whatever the scenario's Load reports.
        return Main.scenario.Load(script);
    }

    public bool IsPlayScenario()
    {
        return null != Main.scenario && Main.scenario.IsPlay();
    }

    public void MoveToPoint(Vector2 pointInWorld)
    {
        WalkTo(activeController, pointInWorld);
    }

    /// <summary>
    /// The character walks to the point at walkSpeed units a second.
    /// </summary>
    public bool WalkTo(string character, Vector2 pointInWorld)
    {
        // The character must be listed in controllers and be active; a walker already moving just
        // gets the new target.
        if (!FindController(character))
            return false;
        walkTargets[FindSceneObject(character.GetHashCode())] = pointInWorld;
        return true;
    }

    public bool IsWalking()
    {
        return walkTargets.Count > 0;
    }

    public bool FindController(string name)
    {
        // Being listed is not enough: the object must also be found and active.
        if (null == name || System.Array.IndexOf(controllers, name) < 0)
            return false;
        SceneObject controller = FindSceneObject(name.GetHashCode());
        return null != controller && controller.gameObject.activeSelf;
    }

    public string GetActiveController()
    {
        return activeController;
    }

    public bool SetActiveController(string name)
    {
        if (!FindController(name))
            return false;
        // A name that fails FindController leaves the previous active controller in place.
        activeController = name;
        return true;
    }

    /// <summary>
    /// The first controller that is there becomes the active one.
    /// </summary>
    public void SetupActiveController()
    {
        // The first listed controller that passes FindController becomes active; when none passes,
        // the previous one is kept.
        foreach (string name in controllers)
        {
            if (SetActiveController(name))
                return;
        }
    }

    /// <summary>
    /// Marks the object whose collider outline is highlighted; null clears it.
    /// </summary>
    public void GenerateShape(SceneObject sceneObject, Texture2D shapeTexture)
    {
        // Objects without colliderHighlight clear the shape as null does.
        shape = null != sceneObject && sceneObject.colliderHighlight ? sceneObject : null;
    }

    public SceneObject GetShape()
    {
        return shape;
    }

    public void OnUserClicksDialog(int index)
    {
        dialogs.Click(index);
    }

    public void ApplyVolume()
    {
        // GetComponentsInChildren skips inactive objects by default, so sources hidden now keep
        // their old volume.
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
            source.volume = Main.instance.SettingsGetVolume();
    }

    public void ApplyInterface()
    {
        // The active controller is chosen again, as at the end of Initialize.
        SetupActiveController();
    }
}
