/*
 * Renders a light mask for the night post-processing effect. A secondary camera, the first child
 * of the main camera, is disabled so it draws only when LateUpdate calls Render, after copying the
 * main camera's position and orthographic size. Its output goes to a half-resolution temporary
 * render texture that is handed to the Night setting as its mask. That texture is recreated when
 * the screen size changes and released on destroy. GetValue and SetValue read and write the
 * effect's night strength.
 */
using Frost;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Zenject;
using Game.Effects;

namespace Game.Managers.CameraManager
{
    public class CameraNightRenderer : MonoBehaviour
    {
        private Camera _lightCamera;
        private Camera _mainCamera;

        private Night _nightEffect;

        private PostProcessingManager _postProcessingManager;
        private int _previousHeight;

        private int _previousWidth;
        private RenderTexture _renderTexture;

        [Inject]
        public void Construct(MainCamera mainCamera, PostProcessingManager postProcessingManager)
        {
            _postProcessingManager = postProcessingManager;
            // The Night setting comes from the volume registered under the hash of "night"; if the
            // volume or setting is missing it stays null, GetValue returns 0 and SetValue does
            // nothing.
            _nightEffect = _postProcessingManager.GetVolume(Animator.StringToHash("night"))?.profile?.GetSetting<Night>();
            _lightCamera = mainCamera.GetView().transform.GetChild(0).GetComponent<Camera>();
            _mainCamera = mainCamera.GetView();
            _lightCamera.enabled = false;
        }

        public float GetValue()
        {
            return _nightEffect?.NightValue.value ?? 0f;
        }

        public void SetValue(float value)
        {
            if (_nightEffect != null) _nightEffect.NightValue.value = value;
        }

        private void OnDestroy()
        {
            if (_renderTexture != null)
            {
                RenderTexture.ReleaseTemporary(_renderTexture);
                _renderTexture = null;
            }
        }

        public void LateUpdate()
        {
            OnRenderImageLate();
        }

        public void OnRenderImageLate()
        {
            // Screens of 10 pixels or fewer in either dimension skip rendering entirely.
            if (Screen.width > 10 && Screen.height > 10 && _lightCamera != null && _mainCamera != null)
            {
                if (_renderTexture == null)
                {
                    // Half resolution with no depth buffer: a 1920x1080 screen gives a 960x540
                    // ARGB32 mask; recording the size here keeps the resize block below from
                    // firing in the same frame.
                    _renderTexture = RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0,
                        RenderTextureFormat.ARGB32);
                    _lightCamera.targetTexture = _renderTexture;
                    _previousWidth = Screen.width;
                    _previousHeight = Screen.height;
                    if (_nightEffect != null) _nightEffect.MaskTexture.value = _renderTexture;
                }

                if (_previousWidth != Screen.width || _previousHeight != Screen.height)
                {
                    // The old texture goes back to the temporary pool before a new one of the new
                    // size is assigned to both the light camera and the effect.
                    RenderTexture.ReleaseTemporary(_renderTexture);
                    _renderTexture = RenderTexture.GetTemporary(Screen.width / 2, Screen.height / 2, 0,
                        RenderTextureFormat.ARGB32);
                    _lightCamera.targetTexture = _renderTexture;
                    _previousWidth = Screen.width;
                    _previousHeight = Screen.height;
                    if (_nightEffect != null) _nightEffect.MaskTexture.value = _renderTexture;
                }

                _lightCamera.transform.position = _mainCamera.transform.position;
                _lightCamera.orthographicSize = _mainCamera.orthographicSize;
                _lightCamera.Render();
            }
        }
    }
}
