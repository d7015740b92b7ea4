using System;
using System.Collections.Generic;
using static UI;
using UnityEngine;

/// <summary>
/// Radial action menu built around the tapped scene object, one icon per available action or
/// giveable item.
/// </summary>
public class Circle : UIControl {
    public Sprite[] circleSprites;

    private int numCircles;

    private int showCount;

    private float startAngle;

    private float maxAngle = 45f;

    private float endRadius = 0.7f;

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

    public override void Attenuate(float attenuation) {
        float num = 0f;
        if (numCircles > 0) {
            num = 360f / numCircles;
        }
        num = Utils.Min(num, maxAngle);
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl("item"+i, false);
            // Pseudo-random ordering per show, seeded by showCount, so icons pop in staggered and
            // the order changes each time the menu opens.
            int num2 = Utils.ConstRandom(numCircles, i + showCount * numCircles);
            num2 %= numCircles;
            // Each icon fades in during its own slice of the overall attenuation; e.g. with 4
            // icons, the icon ranked 2 starts when attenuation reaches 0.5.
            float num3 = attenuation * numCircles - num2;
            num3 = Utils.Saturate(num3);
            num3 = Utils.Lerp(num3, attenuation, .625f);
            num3 = Utils.ShakeTwice(num3, Utils.ConstRandomFloat(.4f, i + showCount * numCircles));
            num3 = Utils.Delinearize(num3);
            control.SetAttenuationAlpha(num3);
            float num4 = num3 * num3;
            control.transform.localScale = new Vector3(num4, num4, num4);
            // Icons are spaced clockwise by 360/n degrees but never more than maxAngle apart; e.g.
            // 3 icons give 45 degrees, not 120.
            float num5 = startAngle + i * -num;
            float num6 = endRadius * num3;
            Vector3 vector = new Vector3(0f, num6, 0f);
            vector = Quaternion.AngleAxis(num5, new Vector3(0f, 0f, 1f)) * vector;
            // Keep the existing depth so only the x/y layout changes.
            vector.z = control.transform.localPosition.z;
            control.transform.localPosition = vector;
        }
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        if (Main.isMobile) {
            Main.ui.SetFocusedObject();
        }
        for (int i = 0; i < numCircles; i++) {
            UIControl control = GetControl<UISpeedButton>("item"+i+"/icon");
            if (reciever == control) {
                switch (control.label) {
                case "move":
                    if (!Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName)) {
                        Main.scene.MoveToPoint(pointerPosition);
                    }
                    break;
                case "watch":
                    // Names starting with 'i' denote inventory items, whose "watch" shows an info
                    // text instead of running a scenario.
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
                // Any other label is an item name, handed over as the thing to give.
                default:
                    Main.scene.ExecuteScenario(Action.toGive, selectedSceneObjectName, control.label);
                    break;
                }
                break;
            }
        }
        Show(false, false);
        return true;
    }
    private string selectedSceneObjectName;

    public bool UseCircle(string selectedSceneObjectName, Vector2 pointerPosition) {
        // Small phone screens get the menu doubled in size; iPads are excluded.
        if (Main.isMobile && !SystemInfo.deviceModel.Contains("iPad") && Utils.GetRealSizeScreen() <= 6) {
            this.gameObject.transform.localScale = new Vector3(2, 2, 1);
        }
        this.selectedSceneObjectName = selectedSceneObjectName;
        if (selectedSceneObjectName == null) {
            Main.scene.MoveToPoint(pointerPosition);
            return false;
        }

        // Tapping petka while in the toVich action just cancels that action.
        if ("petka" == selectedSceneObjectName) {
            if (Main.ui.GetAction() == Action.toVich) {
                Main.ui.SetAction(Action.toWalk);
                return false;
            }
        }

        List<string> list = new List<string>();
        if (selectedSceneObjectName[0] == 'i') {
            list.Add("watch");
        } else if (Utils.CompareN(selectedSceneObjectName, "TRANSITION")) {
            list.Add("move");
        }
        Main.scene.GatherActions(selectedSceneObjectName, ref list);
        // With no actions, or only "move", no menu opens; the tap becomes a walk instead.
        if (null == list || 0 >= list.Count || 1 == list.Count && "move" == list[0]) {
            if (selectedSceneObjectName[0] != 'i' && !Main.scene.ExecuteScenario(Action.toWalk, selectedSceneObjectName)) {
                Main.scene.MoveToPoint(pointerPosition);
            }
            return false;
        }
        // Screen margin for positioning is the menu's full radius with headroom, scaled by the
        // enlargement applied above.
        float num = endRadius * 1.5f * (base.gameObject.transform.localScale.x);
        SetPosition(pointerPosition, true, true, new Vector2(num * 2f, num * 2f));
        numCircles = 0;
        SetNumChildren(list.Count);
        for (int i = 0; i < list.Count; i++) {
            // A left-out entry's control is filled again by the next one.
            UIControl control = GetControl("item"+numCircles, false);
            UISpeedButton control2 = control.GetControl<UISpeedButton>("icon");
            if (circleSprites != null && circleSprites.Length > 0) {
                control.gameObject.GetComponent<SpriteRenderer>().sprite = circleSprites[numCircles % circleSprites.Length];
            }
            Cursor2 cursor = null;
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
            // Items with no matching sprite are left out of the count, and the menu is trimmed to
            // numCircles below.
            bool flag = true;
            if (cursor != null) {
                control2.AssignSprites(cursor.sprites, null, 0, true);
            } else {
                flag = control2.AssignSprites(Main.ui.Case().GetItemSprites(), list[i], 0, false);
            }
            control2.label = list[i];
            if (flag) {
                numCircles++;
            }
        }
        SetNumChildren(numCircles);
        // Advancing showCount reseeds the pop-in order for the next opening.
        showCount++;
        Show(true, true);
        return true;
    }

    public override void Show(bool show, bool attenuate = true) {
        // Focus stays locked on the chosen object while the menu is open.
        Main.ui.LockFocusedObject(show);
        base.Show(show, attenuate);
    }
}
