namespace Lanvivia.Ui.UiAdjust {
    /// <summary>
    /// The kinds of display the adjusters hold entries for; UseDefault leaves the choice to the
    /// device.
    /// </summary>
    public enum UiAdjustDisplayType {
        UseDefault,
        iPhoneX
    }
}
