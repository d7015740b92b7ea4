using UnityEngine;

/// <summary>
/// The line spoken now, written at the bottom of the screen while subtitles are on, or above the
/// dialog's lines while the dialog is shown.
/// </summary>
public class Subtitles : MonoBehaviour, SubtitlesInterface
{
    string text;
    float hideTime;
    bool aboveDialog;

    public void Initialize()
    {
        text = null;
    }

    public void SetAlign(bool dialogShown)
    {
        aboveDialog = dialogShown;
    }

    public void ShowText(string text, float duration)
    {
        this.text = text;
        hideTime = Main.instance.TimeSinceAppStart() + duration;
    }

    void OnGUI()
    {
        if (string.IsNullOrEmpty(text) || Main.instance.TimeSinceAppStart() >= hideTime || !Main.instance.SettingsGetSubtitles())
            return;
        GUIStyle style = GUI.skin.GetStyle("Label");
        style.alignment = TextAnchor.LowerCenter;
        style.fontSize = Main.ui.FindFontSize(24f);
        style.wordWrap = true;
        style.font = Main.ui.GetFont();
        style.normal.textColor = Color.white;
        float h = style.CalcHeight(new GUIContent(text), Screen.width * 0.8f);
        // Over the dialog the text stands in the upper half, clear of the lines listed from the
        // bottom.
        float bottom = aboveDialog ? Screen.height * 0.4f : Screen.height - h * 0.5f;
        GUI.Label(new Rect(Screen.width * 0.1f, bottom - h, Screen.width * 0.8f, h), text);
    }
}

/// <summary>
/// Says a line: its voice clip Speech/LANGUAGE/KEY where there is one, and its subtitle, for the
/// clip's length or a length from the text.
/// </summary>
public class Speak : MonoBehaviour, SpeakInterface
{
    AudioSource source;
    float endTime;

    public void Initialize()
    {
        if (null == source)
            source = gameObject.AddComponent<AudioSource>();
        ApplyVolume();
    }

    public float Say(string character, string key)
    {
        string text = Main.strings.GetString(key.GetHashCode());
        AudioClip clip = Resources.Load<AudioClip>("Speech/" + Main.instance.language + "/" + key);
        float length = null != clip ? clip.length : 1f + 0.06f * text.Length;
        source.Stop();
        source.clip = clip;
        if (null != clip)
            source.Play();
        Main.subtitles.ShowText(text, length);
        endTime = Main.instance.TimeSinceAppStart() + length;
        return length;
    }

    public bool IsPlay()
    {
        return Main.instance.TimeSinceAppStart() < endTime;
    }

    public void Skip()
    {
        endTime = 0f;
        source.Stop();
        Main.subtitles.ShowText(null, 0f);
    }

    public void ApplyVolume()
    {
        if (null != source)
            source.volume = Main.instance.SettingsGetVolume();
    }

    public void Remove()
    {
        Skip();
    }
}

/// <summary>
/// Plays the sound effects Sounds/NAME at the volume setting.
/// </summary>
public class Audio : MonoBehaviour, AudioInterface
{
    AudioSource source;

    public void Initialize()
    {
        if (null == source)
            source = gameObject.AddComponent<AudioSource>();
        ApplyVolume();
    }

    public void PlaySound(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sounds/" + name);
        if (null == clip)
        {
            Debug.LogWarning("Audio::PlaySound: no sound " + name);
            return;
        }
        source.clip = clip;
        source.Play();
    }

    public void ApplyVolume()
    {
        if (null != source)
            source.volume = Main.instance.SettingsGetVolume();
    }

    public void Remove()
    {
        source.Stop();
        source.clip = null;
    }
}
