using System.Linq;
using Lanvivia.AssetManagement;
using Lanvivia.Localisation;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Loads panels by name and closes them. A loaded panel's data nodes are set up before the
    /// panel is handed on (animators first, so the nodes they affect can register with them) and
    /// shut down when it closes; both are announced with a NotificationUiPanel.
    /// </summary>
    public class UiManager : Manager
    {
        /// <summary>
        /// One loaded panel: its object and its data.
        /// </summary>
        public class Panel
        {
            public Panel(UiPanel uiPanel)
            {
                UiPanel = uiPanel;
            }

            public UiPanel UiPanel { get; private set; }

            public GameObject GameObject
            {
                get { return UiPanel.gameObject; }
            }

            public UiDataStorageNode[] Nodes
            {
                get { return UiPanel.DataStorage.DataStorage.OfType<UiDataStorageNode>().ToArray(); }
            }

            /// <summary>
            /// The panel's node of the type with the identifier; with a null identifier, the only
            /// node of the type, which throws when there is not exactly one.
            /// </summary>
            public TNode GetPanelData<TNode>(string identifier) where TNode : UiDataStorageNode
            {
                var nodes = Nodes.OfType<TNode>();

                return identifier == null ? nodes.Single() : nodes.FirstOrDefault(node => node.identifier == identifier);
            }
        }

        private AssetManager assetManager;

        /// <summary>
        /// Translates the keys of localised text nodes; the start sets it.
        /// </summary>
        public ILocalisationConverter LocalisationConverter { get; set; }

        public float DeltaTime
        {
            get { return Time.deltaTime; }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            assetManager = Initialiser.AcquireManager<AssetManager>();
        }

        public AssetManager.IHandle Load(string panelName, IAsynchronousOperation<Panel> operation, AssetManager.IHandle parentHandle = null)
        {
            var cloneOperation = new DefaultAsynchronousOperation<GameObject>(instance => Open(instance, operation));
            cloneOperation.failedAction += operation.OnFailed;
            cloneOperation.exceptionAction += operation.OnException;
            cloneOperation.cancelAction += operation.OnCancel;

            return assetManager.CloneAsset(panelName, cloneOperation, parentHandle, null, false);
        }

        private void Open(GameObject instance, IAsynchronousOperation<Panel> operation)
        {
            var panel = new Panel(instance.GetComponent<UiPanel>());
            UiDataStorageAsset data = panel.UiPanel.DataStorage;

            data.Manager = this;

            UiDataStorageNode[] nodes = panel.Nodes.OrderBy(node => node is UiDataStorageNodeAnimate ? 0 : 1).ToArray();

            foreach (UiDataStorageNode node in nodes)
                node.asset = data;

            foreach (UiDataStorageNode node in nodes)
                node.OnInitialise();

            Trigger(new NotificationUiPanel(panel, NotificationUiPanel.State.Opened));

            operation.OnComplete(panel);
        }

        /// <summary>
        /// Shuts the panel's nodes down, in the reverse order of their setup, and destroys the
        /// panel. A panel that never loaded (null) is ignored.
        /// </summary>
        public void Close(Panel panel)
        {
            if (panel == null)
                return;

            foreach (UiDataStorageNode node in panel.Nodes.OrderBy(node => node is UiDataStorageNodeAnimate ? 1 : 0))
                node.OnShutdown();

            Destroy(panel.GameObject);

            Trigger(new NotificationUiPanel(panel, NotificationUiPanel.State.Closed));
        }
    }
}
