/*
 * Runs a radial action menu that opens at the tap point for a scene object. UseCircle builds a
 * list of action names from fixed rules plus Main.scene.GatherActions. It gives each name an icon
 * in the children item0, item1 and so on, then shows the menu. While the menu fades in, Attenuate
 * lays the items out on an arc, revealing them in a shuffled order. OnTapHandler turns the chosen
 * icon's label into a scenario action on the stored selectedSceneObjectName, then closes the menu.
 * Show locks the UI focus while the menu is open.
 */
using System;
using System.Collections.Generic;
using static UI;
using UnityEngine;

public class Circle : UIControl {
    /// <summary>
    /// Optional background sprites assigned to the items in turn, by item index modulo the array
    /// length.
    /// </summary>
    public Sprite[] circleSprites;

    /// <summary>
    /// Count of items that got an icon in the last UseCircle; every loop in this class runs up to
    /// it.
    /// </summary>
    private int numCircles;

    /// <summary>
    /// Increases on each opening and feeds the random seeds, so the reveal order changes between
    /// openings but stays the same through one fade.
    /// </summary>
    private int showCount;

    private float startAngle;

    /// <summary>
    /// Largest angular gap, in degrees, between neighbouring items.
    /// </summary>
    private float maxAngle = 45f;

    /// <summary>
    /// Distance of the items from the centre when fully shown; UseCircle also uses it to work out
    /// the placement margin.
    /// </summary>
    private float endRadius = 0.7f;

    /// <summary>
    /// Enlarges the hovered icon to full size; OnMouseLeaveHandler shrinks it back to 0.75.
    /// </summary>
    public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl("item"+i+"/icon", false);
            if (control == reciever) {
                control.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                return true;
            }
        }
        return true;
    }

    public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl("item"+i+"/icon", false);
            if (control == reciever) {
                control.gameObject.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                return true;
            }
        }
        return true;
    }

    /// <summary>
    /// The angle step is 360/numCircles capped at maxAngle: 3 items give 120, capped to 45, while
    /// 10 items give 36. With no items the step stays 0.
    /// </summary>
    public override void Attenuate(float attenuation) {
        float angleStep = 0f;
        if (numCircles > 0) {
            angleStep = 360f / numCircles;
        }
        angleStep = Utils.Min(angleStep, maxAngle);
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl("item"+i, false);
            // Each item gets a rank from a fixed random value seeded by its index and showCount,
            // then reduced modulo numCircles.
            int rank = Utils.ConstRandom(numCircles, i + showCount * numCircles);
            rank %= numCircles;
            // The item with rank r starts to appear once attenuation passes r/numCircles. With 4
            // items at attenuation 0.5, rank 1 gets 2-1=1 and rank 3 gets -1, which is saturated
            // to 0.
            float alpha = attenuation * numCircles - rank;
            alpha = Utils.Saturate(alpha);
            alpha = Utils.Lerp(alpha, attenuation, .625f);
            alpha = Utils.ShakeTwice(alpha, Utils.ConstRandomFloat(.4f, i + showCount * numCircles));
            alpha = Utils.Delinearize(alpha);
            control.SetAttenuationAlpha(alpha);
            // Scale is alpha squared and the radius is endRadius*alpha, so each item grows outward
            // from the centre along its own angle.
            float scale = alpha * alpha;
            control.transform.localScale = new Vector3(scale, scale, scale);
            // Item 0 sits at startAngle measured from straight up (0, radius), and each later item
            // steps by -angleStep about the z axis.
            float angle = startAngle + i * -angleStep;
            float radius = endRadius * alpha;
            Vector3 position = new Vector3(0f, radius, 0f);
            position = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f)) * position;
            // The existing z is kept so that only the x/y placement changes.
            position.z = control.transform.localPosition.z;
            control.transform.localPosition = position;
        }
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        // On mobile the focus is cleared on every tap.
        if (Main.isMobile) {
            Main.ui.SetFocusedObject();
        }
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl<UISpeedButton>("item"+i+"/icon");
            if (reciever == control) {
                switch (control.label) {
                case "move":
                    // "move" first tries the object's walk scenario and falls back to walking to
                    // the tap point if the scenario reports false.
                    if (!Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName)) {
                        Main.scene.MoveToPoint(pointerPosition);
                    }
                    break;
                case "watch":
                    // Objects whose names start with 'i' show an info popup keyed by the hash of
                    // "INFO_"+name instead of running a watch scenario.
                    if (selectedSceneObjectName[0] == 'i') {
                        Main.ui.ShowInfo(("INFO_" + selectedSceneObjectName).GetHashCode());
                    } else {
                        Main.scene.ExecuteScenario(Action.toWatch, selectedSceneObjectName);
                    }
                    break;
                case "take":
                    Main.scene.ExecuteScenario(Action.toTake, selectedSceneObjectName);
                    break;
                case "use":
                    Main.scene.ExecuteScenario(Action.toUse, selectedSceneObjectName);
                    break;
                case "speak":
                    Main.scene.ExecuteScenario(Action.toSpeak, selectedSceneObjectName);
                    break;
                case "vasly":
                    Main.scene.ExecuteScenario(Action.toVich, selectedSceneObjectName, "vasly");
                    break;
                // Any other label is an item name, passed as the extra argument of a toGive
                // scenario on the selected object.
                default:
                    Main.scene.ExecuteScenario(Action.toGive, selectedSceneObjectName, control.label);
                    break;
                }
                break;
            }
        }
        // The menu closes after any tap, including one that hits no icon.
        Show(false, false);
        return true;
    }
    /// <summary>
    /// Set by UseCircle and read by OnTapHandler once an icon is tapped.
    /// </summary>
    private string selectedSceneObjectName;

    /// <summary>
    /// Returns true only when the menu opens. Every other path either moves the player, switches
    /// the action or does nothing further.
    /// </summary>
    public bool UseCircle(string selectedSceneObjectName, Vector2 pointerPosition) {
        // On mobile devices that are not iPads and whose GetRealSizeScreen value is 6 or less, the
        // menu is doubled in x and y.
        if (Main.isMobile && !SystemInfo.deviceModel.Contains("iPad") && Utils.GetRealSizeScreen() <= 6) {
            this.gameObject.transform.localScale = new Vector3(2, 2, 1);
        }
        this.selectedSceneObjectName = selectedSceneObjectName;
        // With no object under the pointer, the player just walks to the tap point.
        if (selectedSceneObjectName == null) {
            Main.scene.MoveToPoint(pointerPosition);
            return false;
        }

        // Tapping "petka" while in toVich mode only switches back to toWalk.
        if ("petka" == selectedSceneObjectName) {
            if (Main.ui.GetAction() == Action.toVich) {
                Main.ui.SetAction(Action.toWalk);
                return false;
            }
        }

        List<string> list = new List<string>();
        // Names starting with 'i' always offer "watch", and names that CompareN matches against
        // "TRANSITION" offer "move" before the scene adds its own actions.
        if (selectedSceneObjectName[0] == 'i') {
            list.Add("watch");
        } else if (Utils.CompareN(selectedSceneObjectName, "TRANSITION")) {
            list.Add("move");
        }
        Main.scene.GatherActions(selectedSceneObjectName, ref list);
        // No menu opens for no actions or for "move" alone. Non-'i' objects then try the walk
        // scenario and fall back to walking to the point.
        if (null == list || 0 >= list.Count || 1 == list.Count && "move" == list[0]) {
            if (selectedSceneObjectName[0] != 'i' && !Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName)) {
                Main.scene.MoveToPoint(pointerPosition);
            }
            return false;
        }
        // The margin is 1.5 radii at the current scale; on an enlarged mobile menu that is
        // 0.7*1.5*2 = 2.1, passed doubled as both dimensions.
        float margin = endRadius * 1.5f * gameObject.transform.localScale.x;
        SetPosition(pointerPosition, true, true, new Vector2(margin * 2f, margin * 2f));
        numCircles = 0;
        // One child is made for each list entry so every index has a control; the count is trimmed
        // to numCircles afterwards.
        SetNumChildren(list.Count);
        for (int i = 0; i < list.Count; i++) {
            // A left-out entry's control is filled again by the next one.
            UIControl control = GetControl("item"+numCircles, false);
            UISpeedButton icon = control.GetControl<UISpeedButton>("icon");
            if (circleSprites != null && circleSprites.Length > 0) {
                control.gameObject.GetComponent<SpriteRenderer>().sprite = circleSprites[numCircles % circleSprites.Length];
            }
            Cursor2 cursor = null;
            // Known action names map to cursor sprite sets; any other name is looked up among the
            // inventory item sprites.
            switch (list[i]) {
            case "move":
                cursor = Main.ui.FindCursor("Run");
                break;
            case "watch":
                cursor = Main.ui.FindCursor("Eyes");
                break;
            case "use":
                cursor = Main.ui.FindCursor("Hand1");
                break;
            case "take":
                cursor = Main.ui.FindCursor("Hand2");
                break;
            case "speak":
                cursor = Main.ui.FindCursor("Rot");
                break;
            case "vasly":
                cursor = Main.ui.FindCursor("Chip");
                break;
            }
            bool assigned = true;
            if (cursor != null) {
                icon.AssignSprites(cursor.sprites, null, 0, true);
            } else {
                // If the item sprite cannot be assigned, the entry is not counted, and the next
                // entry reuses its control.
                assigned = icon.AssignSprites(Main.ui.Case().GetItemSprites(), list[i], 0, false);
            }
            icon.label = list[i];
            if (assigned) {
                numCircles++;
            }
        }
        SetNumChildren(numCircles);
        // Changes the Attenuate seeds so this opening gets a new reveal order.
        showCount++;
        Show(true, true);
        return true;
    }

    public override void Show(bool show, bool attenuate = true) {
        // Focus is locked while the menu shows and released when it hides.
        Main.ui.LockFocusedObject(show);
        base.Show(show, attenuate);
    }
}
