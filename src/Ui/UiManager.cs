using System;
using System.Linq;
using System.Reflection;
using Lanvivia.AssetManagement;
using Lanvivia.Localisation;
using UnityEngine;

namespace Lanvivia.Ui
{
    /// <summary>
    /// Loads panels by name and closes them. Each loaded panel runs on copies of its data's nodes,
    /// set up before the panel is handed on (animators first, so the nodes they affect can register
    /// with them) and shut down when it closes; both are announced with a NotificationUiPanel.
    /// </summary>
    public class UiManager : Manager
    {
        /// <summary>
        /// One loaded panel: its object and its data.
        /// </summary>
        public class Panel
        {
            public Panel(UiPanel uiPanel, UiDataStorageNode[] nodes)
            {
                UiPanel = uiPanel;
                Nodes = nodes;
            }

            public UiPanel UiPanel { get; private set; }

            public GameObject GameObject
            {
                get { return UiPanel.gameObject; }
            }

            public UiDataStorageNode[] Nodes { get; private set; }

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
            UiPanel uiPanel = instance.GetComponent<UiPanel>();
            UiDataStorageAsset data = uiPanel.DataStorage;
            var referenceMap = new UiDataStorageNode.ReferenceMap();

            foreach (UiDataStorageNode node in data.DataStorage.OfType<UiDataStorageNode>())
                referenceMap.AddMapping(node, Instantiate(node));

            foreach (object owner in referenceMap.RemappedNodes.Concat<object>(instance.GetComponentsInChildren<UiPopulator>(true)))
                RemapFields(owner, referenceMap);

            var panel = new Panel(uiPanel, referenceMap.RemappedNodes.ToArray());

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
        /// Points the owner's serialised references to the shared nodes, in the values and arrays
        /// it holds too, at the panel's copies.
        /// </summary>
        private static void RemapFields(object owner, UiDataStorageNode.ReferenceMap referenceMap)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        field.SetValue(owner, Remap(field.GetValue(owner), referenceMap));
        }

        private static object Remap(object value, UiDataStorageNode.ReferenceMap referenceMap)
        {
            var array = value as Array;

            if (value is UiDataStorageNode)
                return referenceMap.Remap((UiDataStorageNode)value);

            if (array != null)
            {
                for (int i = 0; i < array.Length; ++i)
                    array.SetValue(Remap(array.GetValue(i), referenceMap), i);
            }
            else if (value != null && !(value is UnityEngine.Object) && value.GetType().IsDefined(typeof(SerializableAttribute), false))
                RemapFields(value, referenceMap);

            return value;
        }

        /// <summary>
        /// Shuts the panel's nodes down, animators first so that they release the nodes they hold,
        /// and destroys the panel. A panel that never loaded (null) is ignored.
        /// </summary>
        public void Close(Panel panel)
        {
            if (panel == null)
                return;

            foreach (UiDataStorageNode node in panel.Nodes.OrderBy(node => node is UiDataStorageNodeAnimate ? 0 : 1))
                node.OnShutdown();

            Destroy(panel.GameObject);

            Trigger(new NotificationUiPanel(panel, NotificationUiPanel.State.Closed));
        }
    }
}
