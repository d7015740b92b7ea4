/*
 * Runs the inventory panel. It shows up to six item buttons taken from
 * Main.instance.InventoryGetNames, and a page moves two items per scroll step. It also has buttons
 * to close, open settings, open the map, show a hint, open the console and toggle the "Chipper"
 * action. Show refreshes the items and decides which optional buttons appear. Both scroll methods
 * only move scrollOffset and leave the clamping to UpdateItems. OnTapHandler picks its response
 * from the tapped child's name.
 */
using System.Collections.Generic;
using UnityEngine;

public class Case : UIControl {
    /// <summary>
    /// Number of item slots; the slot controls are named Item1 through Item6.
    /// </summary>
    private const int numItems = 6;

    /// <summary>
    /// Sprite cache filled on first use; Circle also reads it through GetItemSprites to draw item
    /// icons.
    /// </summary>
    private Sprite[] itemSprites;

    /// <summary>
    /// Counts scroll steps of two items each; UpdateItems clamps it to 0..maxScrollOffset before
    /// use.
    /// </summary>
    private int scrollOffset;

    public Sprite[] GetItemSprites() {
        // Loads the "caseItems" resource folder once; later calls return the same cached array.
        if (itemSprites == null) {
            itemSprites = Resources.LoadAll<Sprite>("caseItems");
        }
        return itemSprites;
    }

    public void ScrollItemsToEnd() {
        // Any value past the end works because UpdateItems clamps it down to the last page.
        scrollOffset = 9999;
        UpdateItems();
    }

    public void UpdateItems() {
        List<string> list;
        if (Main.scene != null) {
            list = Main.instance.InventoryGetNames();
        } else {
            list = new List<string>();
        }
        // Last valid offset, rounded up so the final odd item still fits: with 9 items (9-6)/2 is
        // 1, and 1*2+6=8 is less than 9, so it becomes 2 and shows items 4..8.
        int maxScrollOffset = (list.Count-numItems) / 2;
        if (maxScrollOffset * 2 + numItems < list.Count) {
            maxScrollOffset++;
        }
        // Min runs before Max, so a list of six or fewer items gives offset 0. With 3 items the
        // integer division gives -1, and the Max raises it to 0.
        scrollOffset = Mathf.Min(scrollOffset, maxScrollOffset);
        scrollOffset = Mathf.Max(scrollOffset, 0);
        int firstItem = scrollOffset * 2;
        for (int i = 0; i < numItems; i++) {
            UISpeedButton control = GetControl<UISpeedButton>("Item"+(i+1));
            // Slots past the end of the list are hidden rather than left showing a stale item.
            if (i + firstItem >= list.Count) {
                control.Show(false, false);
            } else {
                // The item name is both the sprite key and the label, and the hover and tap
                // handlers later read that label.
                control.AssignSprites(GetItemSprites(), list[i + firstItem], 1, false);
                control.label = list[i + firstItem];
                control.Show(true, false);
            }
        }
        // The Chipper animation is set on every refresh, so the toggle in OnTapHandler shows at
        // once: ON while the current UI action is toVich, OFF otherwise.
        GetControl<UISpeedButton>("Chipper").enableSpeed = false;
        if (Main.ui.GetAction() == Action.toVich) {
            GetControl<UISpeedButton>("Chipper").PlayAnimation("ON".GetHashCode());
        } else {
            GetControl<UISpeedButton>("Chipper").PlayAnimation("OFF".GetHashCode());
        }
    }

    /// <summary>
    /// Each time the panel becomes visible, the items are refreshed and the optional buttons are
    /// reevaluated. Chipper needs a scene controller named "vasly", Map needs a current map other
    /// than noneMap, and Hint needs the kiddy interface.
    /// </summary>
    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
        if (Visible) {
            UpdateItems();
            bool showChipper = Main.scene != null && Main.scene.FindController("vasly");
            GetControl<UISpeedButton>("Chipper").Show(showChipper, false);
            bool showMap = Main.scene != null && MapPart.noneMap != Main.scene.GetCurrentMap();
            GetControl<UISpeedButton>("Map").Show(showMap, false);
            bool showHint = UIInterfaceType.kiddy == Main.instance.SettingsGetInterface();
            GetControl<UISpeedButton>("Hint").Show(showHint, false);
        }
    }

    /// <summary>
    /// Right-button presses are not handled here and are reported as unhandled.
    /// </summary>
    public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        return false;
    }

    /// <summary>
    /// A child whose name gives a string entry under "Case"+name gets that key as the focus text.
    /// Otherwise an item slot focuses its item label, and anything else clears the focus.
    /// </summary>
    public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        if (Main.strings.GetFirstStringIndex(("Case"+reciever.name).GetHashCode()) >= 0) {
            Main.ui.SetFocusedObject("Case"+reciever.name);
            return true;
        }
        for (int i = 0; i < numItems; i++) {
            UISpeedButton control = GetControl<UISpeedButton>("Item"+(i+1));
            if (reciever.name == control.name) {
                Main.ui.SetFocusedObject(control.label);
                return true;
            }
        }
        Main.ui.SetFocusedObject(null);
        return true;
    }

    /// <summary>
    /// SetFocusedObject with no argument on leave, unlike the explicit null set on enter.
    /// </summary>
    public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        Main.ui.SetFocusedObject();
        return true;
    }

    /// <summary>
    /// No lower bound here; UpdateItems clamps negative offsets to 0.
    /// </summary>
    public void ScrollLeft() {
        scrollOffset--;
        UpdateItems();
    }

    public void ScrollRight() {
        scrollOffset++;
        UpdateItems();
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        // Only taps on this panel's own children are dispatched by name.
        if (HaveChild(reciever)) {
            switch (reciever.name) {
            case "Close":
                Show(false, true);
                return true;
            case "Disketa":
                Show(false, true);
                GetControl("../SettingsMenu", false).Show(true, false);
                return true;
            case "Map":
                // The map opens only if the scene has a current map; this panel and the Star
                // control hide first.
                if (MapPart.noneMap != Main.scene.GetCurrentMap()) {
                    Main.ui.Case().Show(false, true);
                    Main.ui.Star().Show(false, true);
                    Main.ui.Map().Show(true, true);
                }
                return true;
            case "ScrollR":
                ScrollRight();
                return true;
            case "ScrollL":
                ScrollLeft();
                return true;
            case "Chipper":
                // Tapping Chipper turns toVich back to toWalk. Otherwise it enters toVich only if
                // the scene has the "vasly" controller. The UpdateItems call that follows
                // refreshes the button animation.
                if (Main.ui.GetAction() == Action.toVich) {
                    Main.ui.SetAction(Action.toWalk);
                } else {
                    if (Main.scene.FindController("vasly")) {
                        Main.ui.SetAction(Action.toVich);
                    }
                }
                UpdateItems();
                return true;
            case "Hint":
                // The Info sibling is looked up by relative path and is used only if found.
                Info info = GetControl<Info>("../Info");
                if (null != info) {
                    info.SetText(Main.instance.HintsRead());
                    info.Show(true, true);
                }
                return true;
            case "HideConsole":
                Show(false, true);
                GetControl("../Console", false).Show(true, false);
                return true;
            }
            // A tapped item slot hands its label and the tap position to Main.ui.SelectItem.
            for (int i = 0; i < numItems; i++) {
                UISpeedButton control = GetControl<UISpeedButton>("Item"+(i+1));
                if (reciever.name == control.name) {
                    Main.ui.SelectItem(control.label, pointerPosition);
                    return true;
                }
            }
        }
        // When Trace returns false for the tap position, the panel hides itself.
        if (!Trace(pointerPosition)) {
            Show(false, true);
        }
        return true;
    }
}
