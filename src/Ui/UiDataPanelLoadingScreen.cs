namespace Lanvivia.Ui
{
    /// <summary>
    /// A loading screen panel's data: its canvas and the transition that shows and hides it.
    /// </summary>
    public class UiDataPanelLoadingScreen : UiDataStorageNode
    {
        public UiDataStorageNodeCanvas canvas;

        public UiDataStorageNodeAnimate mainLoadingTransition;
    }
}
