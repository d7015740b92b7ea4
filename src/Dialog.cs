/*
 * Draws a list of dialog choices at the bottom of the screen with immediate-mode GUI.
 * BeginAddingLines resets the list, and AddLine appends localized text with a dash prefix. The
 * first OnGUI afterwards lays the lines out from the bottom upward and stores each line's top.
 * TraceLine uses those tops to find the line under the pointer. A tap sends that index to
 * Main.scene.OnUserClicksDialog and closes the dialog, and mouse movement highlights the line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Dialog : UIControl {
    /// <summary>
    /// Layout constants are measured in line heights.
    /// </summary>
    private const float leftOffsetInLines = 1f;

    private const float bottomOffsetInLines = 1f;

    private const float addLineOffsetInLines = 0.2f;

    /// <summary>
    /// Base size, passed through Main.ui.FindFontSize before use.
    /// </summary>
    private const int fontSize = 20;

    public Sprite sprite;

    private List<Line> lines;

    private float lineHeight;

    private float lineLeft;

    private float lineWidth;

    private Color textColor = Color.white;

    private Color textColorUnderCursor = new Color(1f, 1f, .5f);

    /// <summary>
    /// Layout is deferred to OnGUI, where GUI.skin and style measurement are available;
    /// BeginAddingLines sets this flag.
    /// </summary>
    private bool formatLines;

    /// <summary>
    /// Line under the pointer, or -1 for none.
    /// </summary>
    private int selectedLine = -1;

    public struct Line {
        public string text;

        /// <summary>
        /// Unwrapped text width; used only to size the background.
        /// </summary>
        public float width;

        /// <summary>
        /// Text height when wrapped to lineWidth.
        /// </summary>
        public float height;

        /// <summary>
        /// Y coordinate in GUI space, which counts down from the top of the screen.
        /// </summary>
        public float top;
    }

    public void BeginAddingLines() {
        lines = new List<Line>();
        formatLines = true;
        selectedLine = -1;
    }

    /// <summary>
    /// Needs BeginAddingLines first, because `lines` starts out null.
    /// </summary>
    public void AddLine(int textId) {
        Line line = default(Line);
        line.text = "— " + Main.strings.GetString(textId);
        lines.Add(line);
    }

    public int TraceLine(Vector2 pointerPosition) {
        Vector3 v = Camera.main.WorldToScreenPoint(new Vector3(pointerPosition.x, pointerPosition.y, 0f));
        // Flips y because screen points count up from the bottom while the stored tops count down
        // from the top.
        v.y = Screen.height - v.y;
        if (null == lines) {
            return -1;
        }
        for (int i = lines.Count - 1; i >= 0; i--) {
            if (v.y >= lines[i].top) {
                if (i + 1 < lines.Count) {
                    if (v.y >= lines[i + 1].top) {
                        continue;
                    }
                }
                return i;
            }
        }
        return -1;
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        selectedLine = TraceLine(pointerPosition);
        // Taps outside every line, or with no scene loaded, leave the dialog open.
        if (-1 != selectedLine && null != Main.scene) {
            Main.scene.OnUserClicksDialog(selectedLine);
            Show(false, true);
        }
        return true;
    }

    public override bool OnMouseMoveHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        selectedLine = TraceLine(pointerPosition);
        return true;
    }

    private GUIStyle SelectStyle() {
        // GetStyle returns the skin's shared Label style, which is changed in place; OnGUI then
        // sets the text colour on top.
        GUIStyle style = GUI.skin.GetStyle("Label");
        style.alignment = TextAnchor.MiddleLeft;
        style.font = Main.ui.GetFont();
        style.fontSize = Main.ui.FindFontSize(fontSize);
        style.wordWrap = true;
        return style;
    }

    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
        Main.subtitles.SetAlign(GetVisible());
    }

    public void OnGUI() {
        // With no lines, only a yellow warning is drawn.
        if (null == lines || lines.Count <= 0) {
            GUIStyle style = GUI.skin.GetStyle("Label");
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = Main.ui.FindFontSize(fontSize);
            style.wordWrap = false;
            style.normal.textColor = Color.yellow;
            style.font = Main.ui.GetFont();
            Rect position = new Rect(0f, 0f, 999f, 999f);
            GUI.Label(position, "Warning: no lines assigned to dialog");
            return;
        }
        if (formatLines) {
            formatLines = false;
            GUIStyle style = SelectStyle();
            // Line height is measured from empty content, and it scales the margins and spacing.
            lineHeight = style.CalcHeight(new GUIContent(string.Empty), 0f);
            lineLeft = lineHeight * leftOffsetInLines;
            lineWidth = Screen.width - lineLeft * 2f;
            float top = Screen.height - lineHeight * bottomOffsetInLines;
            for (int i = lines.Count - 1; i >= 0; i--) {
                Line value = lines[i];
                value.width = style.CalcSize(new GUIContent(lines[i].text)).x;
                value.height = style.CalcHeight(new GUIContent(lines[i].text), lineWidth);
                top -= value.height + lineHeight * addLineOffsetInLines;
                value.top = top;
                lines[i] = value;
            }
        }
        Color color = Color.white;
        // Alpha follows `attenuation`, so the whole dialog fades in and out with Show.
        color.a = attenuation;
        GUI.color = color;
        for (int i = lines.Count - 1; i >= 0; i--) {
            // The background is three text heights tall and starts one height above the text. It
            // then grows by half its height on each side and is at least twice its height wide, so
            // the two square caps always fit.
            Rect background = new Rect(lineLeft, lines[i].top - lines[i].height, lines[i].width, lines[i].height + lines[i].height * 2f);
            background.x -= background.height / 2f;
            background.width += background.height;
            background.width = Mathf.Max(background.width, background.height * 2f);
            // Three-slice drawing: square end caps come from the sprite's left and right ends, and
            // the middle stretches.
            Rect leftCap = new Rect(background.x, background.y, background.height, background.height);
            Rect rightCap = new Rect(background.x + background.width - background.height, background.y, background.height, background.height);
            Rect middle = new Rect(background.x + background.height, background.y, background.width - background.height * 2f, background.height);
            Rect spriteUV = Utils.GetSpriteUV(sprite);
            Rect leftCapCoords = new Rect(spriteUV.x, spriteUV.y, spriteUV.height, spriteUV.height);
            Rect rightCapCoords = new Rect(spriteUV.x + spriteUV.width - spriteUV.height, spriteUV.y, spriteUV.height, spriteUV.height);
            Rect middleCoords = new Rect(spriteUV.x + spriteUV.height, spriteUV.y, spriteUV.width - spriteUV.height * 2f, spriteUV.height);
            GUI.DrawTextureWithTexCoords(leftCap, sprite.texture, leftCapCoords);
            GUI.DrawTextureWithTexCoords(rightCap, sprite.texture, rightCapCoords);
            GUI.DrawTextureWithTexCoords(middle, sprite.texture, middleCoords);
        }
        // Text is drawn after every background, so no background covers a neighbouring line's
        // text.
        for (int i = lines.Count - 1; i >= 0; i--) {
            GUIStyle style = SelectStyle();
            color = textColor;
            if (selectedLine == i) {
                color = textColorUnderCursor;
            }
            style.normal.textColor = color;
            Rect position = new Rect(lineLeft, lines[i].top, lineWidth, lines[i].height);
            GUI.Label(position, lines[i].text);
        }
        // Resets GUI.color so the fade does not affect other GUI drawing.
        GUI.color = Color.white;
    }
}
