/*
 * Renders prefabs into textures using one hidden camera and canvas in a dedicated scene on the
 * "RenderTexture" layer. CreateRenderTexture builds that scene on first use. It then adds an
 * inactive target, parented under the canvas for UI targets or under the camera otherwise, and
 * registers it as managed. Render activates one target, copies its camera settings, renders once
 * and deactivates it, so each image contains only that target. Release unregisters a target; when
 * no managed objects remain, Finish unloads the scene and the next creation prepares it again.
 */
using System.Linq;
using Lanvivia.Hierarchy;
using UnityEngine;
using UnityEngine.UI;

namespace Lanvivia.Ui
{
    public sealed class UiRenderTextureManager : Manager
    {
        private const string RenderLayerName = "RenderTexture";
        private SceneManager.IScene scene;
        
        private Camera renderCamera;
        private Canvas renderCanvas;

        private int renderLayer;

        /// <summary>
        /// The scene doubles as the preparation marker, and Finish clears it.
        /// </summary>
        private bool Prepared { get { return scene != null; } }

        private SceneInitialiser SceneInitialiser { get { return (SceneInitialiser) Initialiser; } }
        private SceneManager SceneManager { get { return SceneInitialiser.SceneManager; } }        

        /// <summary>
        /// Clears every prepared reference so that the next CreateRenderTexture runs Prepare again
        /// from scratch.
        /// </summary>
        private void Finish()
        {
            renderCamera.targetTexture = null;

            scene.Unload(false);
            scene = null;

            renderCamera = null;
            renderCanvas = null;
        }

        /// <summary>
        /// Throws when the project has no layer of that name, because NameToLayer returns -1. The
        /// camera is disabled so it renders only on explicit Render calls. It clears to transparent
        /// and culls everything except the render layer.
        /// </summary>
        private void Prepare()
        {
            renderLayer = LayerMask.NameToLayer(RenderLayerName);

            if (renderLayer == -1)
                throw new System.InvalidOperationException(
                    "UiRenderTextureManager requires an assigned layer called \"RenderTexture\"");

            var cameraObject = new GameObject("RenderTexture Camera");

            var canvasObject = new GameObject("RenderTexture Canvas");

            scene = SceneManager.CreateScene("uirendertexturescene", true, cameraObject, canvasObject);

            renderCamera = cameraObject.AddComponent<Camera>();
            renderCanvas = canvasObject.AddComponent<Canvas>();

            canvasObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();

            cameraObject.layer = renderLayer;

            renderCamera.enabled = false;
            renderCamera.clearFlags = CameraClearFlags.SolidColor;
            renderCamera.backgroundColor = Color.clear;
            renderCamera.cullingMask = 1 << renderLayer;

            canvasObject.layer = renderLayer;

            // ScreenSpaceCamera ties the canvas to the render camera, so UI targets stretched over
            // it render into the texture.
            renderCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            renderCanvas.worldCamera = renderCamera;
        }

        /// <summary>
        /// persistDeactivate marks the target through PersistManagedObject. New targets start
        /// inactive and are shown only during Render.
        /// </summary>
        public UiRenderTexture CreateRenderTexture(bool ui, bool persistDeactivate=false)
        {
            if (!Prepared)
                Prepare();

            var newObject = scene.CreateGameObject("RenderTexture Target");

            var target = newObject.AddComponent<UiRenderTexture>();

            if (ui)
            {
                target.ConfigureForUi();

                var rectTransform = newObject.AddComponent<RectTransform>();

                rectTransform.SetParent(renderCanvas.transform, false);

                rectTransform.localScale = Vector3.one;
                rectTransform.localPosition = Vector3.zero;

                rectTransform.anchoredPosition = Vector2.zero;
                // Anchors from 0 to 1 with a zero size delta stretch the target over the whole
                // canvas.
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.pivot = Vector2.one * 0.5f;
                rectTransform.sizeDelta = Vector2.zero;
            }
            else
            {
                newObject.transform.parent = renderCamera.transform;
            }

            newObject.layer = renderLayer;

            newObject.SetActive(false);

            RegisterManagedBehaviour(target);

            if (persistDeactivate)
                PersistManagedObject(target);

            return target;
        }

        /// <summary>
        /// When this leaves ManagedCount at zero, the scene is unloaded.
        /// </summary>
        public void Release(UiRenderTexture renderTexture)
        {
            ReleaseManagedObject(renderTexture);

            if (ManagedCount == 0)
                Finish();
        }

        /// <summary>
        /// Places the instance at the target's position plus its offset. It then moves the instance
        /// and every child, inactive ones included, onto the render layer so the camera's culling
        /// mask includes them.
        /// </summary>
        public GameObject SetupRenderTexture(UiRenderTexture renderTexture)
        {
            var instance = Instantiate(renderTexture.Prefab, renderTexture.transform.position + renderTexture.Offset, renderTexture.Rotation, renderTexture.transform);

            instance.GetComponentsInChildren<Transform>(true).ToList().ForEach(item => item.gameObject.layer = renderLayer);

            return instance;
        }

        /// <summary>
        /// Settings are copied from the target on every call because all targets share one camera.
        /// </summary>
        public void Render(UiRenderTexture target)
        {
            var targetObject = target.gameObject;

            targetObject.SetActive(true);

            renderCamera.nearClipPlane = target.Near;
            renderCamera.farClipPlane = target.Far;

            renderCamera.targetTexture = target.Texture;
            renderCamera.orthographic = target.Orthographic;
            renderCamera.orthographicSize = target.OrthographicSize;
            renderCamera.fieldOfView = target.Fov;

            renderCamera.Render();

            targetObject.SetActive(false);
        }
    }
}
