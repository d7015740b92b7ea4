/// <summary>
/// Lets the player choose the interface style. Classic and Easy store oldschool or kiddy as the
/// interface, save the settings and call MusicSetMusic with null. They then show MAIN, hide this
/// menu and its parent, and show "videoPanel" two levels up. Back only returns to MAIN, and any
/// other tap is consumed with no effect.
/// </summary>
public class ControlMenu : UIControl {
    public override void Show(bool show, bool attenuate = true) {
        base.Show(show, attenuate);
    }

    public override bool OnTapHandler(UIControl reciever, string path, UnityEngine.Vector2 pointerPosition) {
        switch (reciever.name) {
        case "Classic":
            GetControl("../MAIN", false).Show(true, false);
            Show(false, false);
            Main.instance.SettingsSetInterface(UIInterfaceType.oldschool);
            Main.instance.SettingsSave();
            Main.instance.MusicSetMusic(null);
            GetControl("../", false).Show(false, false);
            GetControl("../../videoPanel", false).Show(true, true);
            return true;
        case "Easy":
            GetControl("../MAIN", false).Show(true, false);
            Show(false, false);
            Main.instance.SettingsSetInterface(UIInterfaceType.kiddy);
            Main.instance.SettingsSave();
            Main.instance.MusicSetMusic(null);
            GetControl("../", false).Show(false, false);
            GetControl("../../videoPanel", false).Show(true, true);
            return true;
        case "Back":
            Show(false, false);
            GetControl("../MAIN", false).Show(true, false);
            return true;
        default:
            return true;
        }
    }
}
