using Lanvivia.Ui;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The canvas scaler of the game's panels: a 1920 by 1080 reference on a 6-inch screen, scaled
    /// by 0.8 at 4 inches and by 1.3 at 10.
    /// </summary>
    public class GameCanvasScaler : NeonCanvasScaler
    {
        public override ScaleValues DefaultScaleValues
        {
            get { return new ScaleValues(4f, 0.8f, 10f, 1.3f, 6f); }
        }

        public override Vector2 DefaultReferenceResolution
        {
            get { return new Vector2(1920f, 1080f); }
        }
    }
}
