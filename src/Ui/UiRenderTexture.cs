/*
 * Describes one off-screen render: a prefab instantiated under this object, the camera settings to
 * use, and the RenderTexture that receives the image. The owning UiRenderTextureManager creates
 * the target and calls ConfigureForUi on UI targets before any setup. During setup the manager
 * instantiates the prefab through SetupRenderTexture, and Render copies the stored settings onto
 * the manager's shared camera. A UI target accepts only SetupUi, and other targets only Setup or
 * SetupOrthographic; the exceptions enforce that split.
 */
using UnityEngine;

namespace Lanvivia.Ui
{
    public class UiRenderTexture : ManagedBehaviour<UiRenderTextureManager>
    {
        public GameObject Prefab { get; private set; }

        public Vector3 Offset { get; private set; }

        public Quaternion Rotation { get; private set; }

        public bool Orthographic { get; private set; }

        public float OrthographicSize { get; private set; }

        public float Near { get; private set; }

        public float Far { get; private set; }

        public float Fov { get; private set; }

        public GameObject PrefabInstance { get; private set; }

        public RenderTexture Texture { get; private set; }

        public bool Ui { get; private set; }

        /// <summary>
        /// Setup step shared by all variants. It allocates a new texture with a 16-bit depth
        /// buffer, stores the placement and replaces any earlier prefab instance. Prefab, Offset
        /// and Rotation must be set before SetupRenderTexture, because the manager reads them
        /// there.
        /// </summary>
        private void Setup(int width, int height, GameObject targetPrefab, Vector3 targetOffset, Quaternion targetRotation, float nearClip, float farClip)
        {
            Texture = new RenderTexture(width, height, 16);

            Prefab = targetPrefab;
            Offset = targetOffset;
            Rotation = targetRotation;
            Near = nearClip;
            Far = farClip;

            if (PrefabInstance != null)
                Destroy(PrefabInstance);

            PrefabInstance = Manager.SetupRenderTexture(this);
        }

        public void ConfigureForUi()
        {
            this.Ui = true;
        }

        /// <summary>
        /// Orthographic and Fov are set after the shared step, which does not read them; the
        /// manager uses them at Render time.
        /// </summary>
        public void Setup(int width, int height, GameObject targetPrefab, Vector3 targetOffset, Quaternion targetRotation, float cameraNearClip, float cameraFarClip, float cameraFov)
        {
            if (Ui)
                throw new System.InvalidOperationException("Cannot call Setup() on a UI render texture");

            Setup(width, height, targetPrefab, targetOffset, targetRotation, cameraNearClip, cameraFarClip);
            
            Orthographic = false;
            Fov = cameraFov;
        }

        /// <summary>
        /// Same as Setup, but makes the camera orthographic with cameraSize as its half-height.
        /// </summary>
        public void SetupOrthographic(int width, int height, GameObject targetPrefab, Vector3 targetOffset, Quaternion targetRotation, float cameraNearClip, float cameraFarClip, float cameraSize)
        {
            if (Ui)
                throw new System.InvalidOperationException("Cannot call SetupOrthographic() on a UI render texture");

            Setup(width, height, targetPrefab, targetOffset, targetRotation, cameraNearClip, cameraFarClip);
            
            Orthographic = true;
            OrthographicSize = cameraSize;
        }

        public void SetupUi(int width, int height, GameObject uiPrefabTarget)
        {
            if (!Ui)
                throw new System.InvalidOperationException("Cannot call SetupUi() on a non-UI render texture");

            // UI targets use fixed values: no offset or rotation, clip planes 50 to 150 and a 45
            // degree field of view; Orthographic stays false.
            Setup(width, height, uiPrefabTarget, Vector3.zero, Quaternion.identity, 50f, 150f);

            Fov = 45f;
        }

        public void Render()
        {
            Manager.Render(this);
        }

        /// <summary>
        /// The texture reference is taken before Release, which may unload the manager's scene when
        /// this is the last managed target.
        /// </summary>
        public RenderTexture RenderAndRelease()
        {
            Manager.Render(this);

            var result = Texture;

            Manager.Release(this);

            return result;
        }

        /// <summary>
        /// Destroys the whole target object, including the prefab instance parented under it.
        /// </summary>
        public override void OnShutdown()
        {
            Destroy(gameObject);

            base.OnShutdown();
        }
    }
}
