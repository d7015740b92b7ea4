using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dialogue choice list drawn with immediate-mode GUI, stacked upward from the bottom of the
/// screen.
/// </summary>
public class Dialog : UIControl {
    private const float leftOffsetInLines = 1f;

    private const float bottomOffsetInLines = 1f;

    private const float addLineOffsetInLines = 0.2f;

    private const int fontSize = 20;

    public Sprite sprite;

    private List<Line> lines;

    private float lineHeight;

    private float lineLeft;

    private float lineWidth;

    private Color textColor = Color.white;

    private Color textColorUnderCursor = new Color(1f, 1f, .5f);

    private bool formatLines;

    private int selectedLine = -1;

    public struct Line {
        public string text;

        public float width;

        public float height;

        public float top;
    }

    public void BeginAddingLines() {
        // Layout is recomputed on the next OnGUI because measuring text needs GUI.skin, which is
        // only usable there.
        lines = null;
        lines = new List<Line>();
        formatLines = true;
        selectedLine = -1;
    }

    public void AddLine(int textId) {
        Line line;
        line = default(Line);
        line.text = "— " + Main.strings.GetString(textId);
        lines.Add(line);
    }

    public int TraceLine(Vector2 pointerPosition) {
        // Converted to top-down GUI coordinates to compare against the line tops.
        Vector3 v = Camera.main.WorldToScreenPoint(new Vector3(pointerPosition.x, pointerPosition.y, 0f));
        v.y = Screen.height - v.y;
        if (null == lines) {
            return -1;
        }
        // Returns the line whose top is at or above the pointer and whose next line starts below
        // it; -1 above all lines.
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
        // The shared Label style is changed in place, so every OnGUI call re-applies its settings.
        GUIStyle gUIStyle = GUI.skin.GetStyle("Label");
        gUIStyle.alignment = TextAnchor.MiddleLeft;
        gUIStyle.font = Main.ui.GetFont();
        gUIStyle.fontSize = Main.ui.FindFontSize(20f);
        gUIStyle.wordWrap = true;
        return gUIStyle;
    }

    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
        // Subtitles align differently while the choices cover the bottom of the screen.
        Main.subtitles.SetAlign(GetVisible());
    }

    public void OnGUI() {
        if (null == lines || lines.Count <= 0) {
            GUIStyle gUIStyle = GUI.skin.GetStyle("Label");
            gUIStyle.alignment = TextAnchor.UpperLeft;
            gUIStyle.fontSize = Main.ui.FindFontSize(20f);
            gUIStyle.wordWrap = false;
            gUIStyle.normal.textColor = Color.yellow;
            gUIStyle.font = Main.ui.GetFont();
            Rect position = new Rect(0f, 0f, 999f, 999f);
            GUI.Label(position, "Warning: no lines assigned to dialog");
            return;
        }
        if (formatLines) {
            formatLines = false;
            GUIStyle style = SelectStyle();
            lineHeight = style.CalcHeight(new GUIContent(string.Empty), 0f);
            // Margins are one line height; lines are spaced by 0.2 line height.
            lineLeft = lineHeight * 1f;
            lineWidth = Screen.width - lineLeft * 2f;
            float num = Screen.height - lineHeight * 1f;
            // Laid out from the last line upward, so the last choice sits just above the bottom
            // margin.
            for (int num2 = lines.Count - 1; num2 >= 0; num2--) {
                Line value = lines[num2];
                value.width = style.CalcSize(new GUIContent(lines[num2].text)).x;
                value.height = style.CalcHeight(new GUIContent(lines[num2].text), lineWidth);
                num -= value.height + lineHeight * 0.2f;
                value.top = num;
                lines[num2] = value;
            }
        }
        Color color = Color.white;
        color.a = attenuation;
        GUI.color = color;
        for (int num3 = lines.Count - 1; num3 >= 0; num3--) {
            // Background is three pieces: square end caps cut from the sprite's ends and a
            // stretched middle, so caps are not distorted.
            Rect position2 = new Rect(lineLeft, lines[num3].top - lines[num3].height, lines[num3].width, lines[num3].height + lines[num3].height * 2f);
            position2.x -= position2.height / 2f;
            position2.width += position2.height;
            // At least two caps wide, so the middle width is never negative.
            position2.width = Mathf.Max(position2.width, position2.height * 2f);
            Rect position3 = new Rect(position2.x, position2.y, position2.height, position2.height);
            Rect position4 = new Rect(position2.x + position2.width - position2.height, position2.y, position2.height, position2.height);
            Rect position5 = new Rect(position2.x + position2.height, position2.y, position2.width - position2.height * 2f, position2.height);
            Rect spriteUV = Utils.GetSpriteUV(sprite);
            Rect texCoords = new Rect(spriteUV.x, spriteUV.y, spriteUV.height, spriteUV.height);
            Rect texCoords2 = new Rect(spriteUV.x + spriteUV.width - spriteUV.height, spriteUV.y, spriteUV.height, spriteUV.height);
            Rect texCoords3 = new Rect(spriteUV.x + spriteUV.height, spriteUV.y, spriteUV.width - spriteUV.height * 2f, spriteUV.height);
            GUI.DrawTextureWithTexCoords(position3, sprite.texture, texCoords);
            GUI.DrawTextureWithTexCoords(position4, sprite.texture, texCoords2);
            GUI.DrawTextureWithTexCoords(position5, sprite.texture, texCoords3);
        }
        for (int num4 = lines.Count - 1; num4 >= 0; num4--) {
            GUIStyle s = SelectStyle();
            color = textColor;
            if (selectedLine == num4) {
                color = textColorUnderCursor;
            }
            s.normal.textColor = color;
            Rect position6 = new Rect(lineLeft, lines[num4].top, lineWidth, lines[num4].height);
            GUI.Label(position6, lines[num4].text);
        }
        GUI.color = Color.white;
    }
}
