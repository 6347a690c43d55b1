using TMPro;

namespace Lanvivia
{
    /// <summary>
    /// A TextMeshPro label whose font can be overridden, as in an editor preview.
    /// </summary>
    public class LanviviaTextMeshPro : TextMeshProUGUI
    {
        public TMP_FontAsset overrideFontAsset;
    }
}
