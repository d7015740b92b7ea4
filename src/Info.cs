/*
 * Draws a popup text panel with immediate-mode GUI. SetText stores the message, and OnGUI draws a
 * three-slice background with the text centred at three quarters of the screen height, outlined in
 * dark half-transparent copies. Any tap-begin it receives hides the panel.
 */
using UnityEngine;

public class Info : UIControl {
    /// <summary>
    /// Side margin for the text, in line heights.
    /// </summary>
    private const float leftOffsetInLines = 2f;

    private const int fontSize = 24;

    public Sprite sprite;

    private string text;

    private Color textColor = Color.white;

    public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition) {
        Show(false, true);
        return true;
    }

    public void SetText(string text) {
        this.text = text;
    }

    public void OnGUI() {
        GUIStyle style = GUI.skin.GetStyle("Label");
        style.alignment = TextAnchor.MiddleLeft;
        style.font = Main.ui.GetFont();
        style.fontSize = Main.ui.FindFontSize(fontSize);
        style.wordWrap = true;
        // The line height sets the margins; the wrapped text height sets the size of the
        // background.
        float lineHeight = style.CalcHeight(new GUIContent(string.Empty), 0f);
        float left = lineHeight * leftOffsetInLines;
        float width = Screen.width - left * 2f;
        float height = style.CalcHeight(new GUIContent(text), width);
        // Centres the text block vertically at 75% of the screen height.
        float top = Screen.height * 0.75f - height * 0.5f;
        Color color = Color.white;
        color.a = attenuation;
        GUI.color = color;
        // The background extends 1.5 text heights past the text on each side and one text height
        // above and below, at least twice as wide as it is tall.
        Rect background = new Rect(left - height * 1.5f, top - height * 1f, width + height * 1.5f * 2f, height + height * 2f);
        background.width = Utils.Max(background.width, background.height * 2f);
        Rect leftCap = new Rect(background.x, background.y, background.height, background.height);
        Rect rightCap = new Rect(background.x + background.width - background.height, background.y, background.height, background.height);
        Rect middle = new Rect(background.x + background.height, background.y, background.width - background.height * 2f, background.height);
        Rect spriteUV = Utils.GetSpriteUV(sprite);
        // Square caps come from the ends of the sprite and the middle stretches, as in Dialog.
        Rect leftCapCoords = new Rect(spriteUV.x, spriteUV.y, spriteUV.height, spriteUV.height);
        Rect rightCapCoords = new Rect(spriteUV.x + spriteUV.width - spriteUV.height, spriteUV.y, spriteUV.height, spriteUV.height);
        Rect middleCoords = new Rect(spriteUV.x + spriteUV.height, spriteUV.y, spriteUV.width - spriteUV.height * 2f, spriteUV.height);
        GUI.DrawTextureWithTexCoords(leftCap, sprite.texture, leftCapCoords);
        GUI.DrawTextureWithTexCoords(rightCap, sprite.texture, rightCapCoords);
        GUI.DrawTextureWithTexCoords(middle, sprite.texture, middleCoords);
        color = textColor;
        Rect textRect = new Rect(left, top, width, height);
        // Four copies shifted by one pixel in half-transparent black give the text an outline
        // before the white pass.
        style.normal.textColor = new Color(0f, 0f, 0f, 0.5f);
        GUI.Label(new Rect(textRect.x - 1f, textRect.y, textRect.width, textRect.height), text);
        GUI.Label(new Rect(textRect.x + 1f, textRect.y, textRect.width, textRect.height), text);
        GUI.Label(new Rect(textRect.x, textRect.y - 1f, textRect.width, textRect.height), text);
        GUI.Label(new Rect(textRect.x, textRect.y + 1f, textRect.width, textRect.height), text);
        style.normal.textColor = color;
        GUI.Label(textRect, text);
        // Resets GUI.color so the fade does not affect other GUI drawing.
        GUI.color = Color.white;
    }
}
