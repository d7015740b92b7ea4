using UnityEngine;

/// <summary>
/// Hint pop-up; any tap closes it.
/// </summary>
public class Info : UIControl {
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
        GUIStyle gUIStyle = GUI.skin.GetStyle("Label");
        gUIStyle.alignment = TextAnchor.MiddleLeft;
        gUIStyle.font = Main.ui.GetFont();
        gUIStyle.fontSize = Main.ui.FindFontSize(24f);
        gUIStyle.wordWrap = true;
        // The empty-string height is one line; the margin is two lines on each side.
        float num = gUIStyle.CalcHeight(new GUIContent(string.Empty), 0f);
        float num2 = num * 2f;
        float num3 = Screen.width - num2 * 2f;
        float num4 = gUIStyle.CalcHeight(new GUIContent(text), num3);
        // Text block is centred at three quarters of the screen height.
        float num5 = Screen.height * 0.75f - num4 * 0.5f;
        Color color = Color.white;
        color.a = attenuation;
        GUI.color = color;
        // Background extends 1.5 text heights to the sides and one above and below.
        Rect position = new Rect(num2 - num4 * 1.5f, num5 - num4 * 1f, num3 + num4 * 1.5f * 2f, num4 + num4 * 2f);
        position.width = Utils.Max(position.width, position.height * 2f);
        Rect position2 = new Rect(position.x, position.y, position.height, position.height);
        Rect position3 = new Rect(position.x + position.width - position.height, position.y, position.height, position.height);
        Rect position4 = new Rect(position.x + position.height, position.y, position.width - position.height * 2f, position.height);
        Rect spriteUV = Utils.GetSpriteUV(sprite);
        Rect texCoords = new Rect(spriteUV.x, spriteUV.y, spriteUV.height, spriteUV.height);
        Rect texCoords2 = new Rect(spriteUV.x + spriteUV.width - spriteUV.height, spriteUV.y, spriteUV.height, spriteUV.height);
        Rect texCoords3 = new Rect(spriteUV.x + spriteUV.height, spriteUV.y, spriteUV.width - spriteUV.height * 2f, spriteUV.height);
        GUI.DrawTextureWithTexCoords(position2, sprite.texture, texCoords);
        GUI.DrawTextureWithTexCoords(position3, sprite.texture, texCoords2);
        GUI.DrawTextureWithTexCoords(position4, sprite.texture, texCoords3);
        color = textColor;
        Rect position5 = new Rect(num2, num5, num3, num4);
        // Four one-pixel offset copies in translucent black form an outline behind the text.
        gUIStyle.normal.textColor = new Color(0f, 0f, 0f, 0.5f);
        GUI.Label(new Rect(position5.x - 1f, position5.y, position5.width, position5.height), text);
        GUI.Label(new Rect(position5.x + 1f, position5.y, position5.width, position5.height), text);
        GUI.Label(new Rect(position5.x, position5.y - 1f, position5.width, position5.height), text);
        GUI.Label(new Rect(position5.x, position5.y + 1f, position5.width, position5.height), text);
        gUIStyle.normal.textColor = color;
        GUI.Label(position5, text);
        GUI.color = Color.white;
    }
}
