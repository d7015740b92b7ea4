/// <summary>
/// Per-screen settings read by Credits: content scroll amount and advance rate.
/// </summary>
public class CreditsScreen : UIControl {
    public float scroll;

    public float frameRate = 0.5f;
}
