/*
 * Checks the camera services of the built scene: zoom steps and whether they persist, following
 * the player under the settings, shake, the night post-processing mask, quality-driven volumes and
 * their weight fades, and projecting world points onto the UI. Each test reads services with Get
 * or scene objects with Find, and advances frames with Step before asserting. Expected canvas
 * positions rest on 72 pixels per world unit at the default orthographic size of 7.5 on a
 * 1080-pixel-high screen (1080 / 15).
 */
using Frost;
using Game.Effects;
using Game.Managers.CameraFollowManager;
using Game.Managers.CameraManager;
using Game.Managers.EntityManager;
using Game.Managers.SettingsManager;
using Game.UI.BuildingCursor;
using Game.UI.ConnectionCanvas;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Tests
{
    public class CameraTests : Scene
    {
        /// <summary>
        /// Evaluated on each access rather than cached.
        /// </summary>
        private Camera MainView => Get<MainCamera>().GetView();

        [Fact]
        public void ZoomStepEasesTheMainCameraAndIsRestoredOnTheNextRun()
        {
            // The default zoom is 7.5, and one step out eases toward 9.5: after one frame the size
            // lies strictly between the two, and after 120 frames it has arrived.
            Assert.Equal(7.5f, MainView.orthographicSize);

            Get<MainCamera>().StepZoomOut();
            Step();
            Assert.InRange(MainView.orthographicSize, 7.6f, 9.4f);
            Step(120);
            Assert.Equal(9.5f, MainView.orthographicSize);

            // Rebuilding the scene keeps 9.5, so the chosen zoom outlives the rebuild rather than
            // going back to 7.5.
            Build();
            Assert.Equal(9.5f, MainView.orthographicSize);
        }

        [Fact]
        public void ZoomStopsAtTheClosestAndFarthestSteps()
        {
            var camera = Get<MainCamera>();
            // At the closest level StepZoomIn does nothing, so in-then-out ends one step out, at
            // 9.5.
            Assert.False(camera.CanZoomIn());
            camera.StepZoomIn();
            camera.StepZoomOut();
            Step(120);
            Assert.Equal(9.5f, MainView.orthographicSize);

            // A second step out reaches the farthest level, so the extra step out is ignored and
            // one step in returns to 9.5, from where both directions are open again.
            camera.StepZoomOut();
            Assert.False(camera.CanZoomOut());
            camera.StepZoomOut();
            camera.StepZoomIn();
            Step(120);
            Assert.Equal(9.5f, MainView.orthographicSize);
            Assert.True(camera.CanZoomIn() && camera.CanZoomOut());
        }

        [Fact]
        public void FollowsThePlayerWithLookAheadCappedAndRoundedCoordinates()
        {
            // With the player at x 1.23456 the expected x is 4.23: a look-ahead of 3, its cap here
            // because 50 is passed (the cursor test passes 20 and gets 2), and a result rounded to
            // two decimals, with z kept at -10.
            PlayWithThePlayerAt(new Vector3(1.23456f, 2.5f, 0f), 50f);
            Assert.Equal(new Vector3(4.23f, 2.5f, -10f), MainView.transform.position);

            // With CameraMovement off the look-ahead is dropped and only the rounded player
            // position 1.23 remains.
            Get<SettingsManager>().CameraMovement = false;
            Step();
            Assert.Equal(new Vector3(1.23f, 2.5f, -10f), MainView.transform.position);
        }

        [Fact]
        public void ShakesOnlyWhenTheCameraShakeSettingIsOn()
        {
            Play();
            StepUntil(() => Get<EntityManager>().PlayerEntity != null);
            // Movement is turned off so that any change in position can only come from the shake.
            Get<SettingsManager>().CameraMovement = false;
            Get<SettingsManager>().CameraShake = false;
            Step();
            var still = MainView.transform.position;

            Get<CameraFollowManager>().Shake();
            Step();
            Assert.Equal(still, MainView.transform.position);

            Get<SettingsManager>().CameraShake = true;
            // Seeding makes the shake offset repeatable.
            Random.InitState(1);
            Get<CameraFollowManager>().Shake();
            Step();
            Assert.NotEqual(still, MainView.transform.position);
        }

        [Fact]
        public void NightMaskIsHalfTheScreenAndRecreatedOnResize()
        {
            var night = Find<PostProcessVolume>("night").profile.GetSetting<Night>();
            // The light camera is the first child of the main camera, and its target texture must
            // be the very mask that the Night effect samples.
            var light = MainView.transform.GetChild(0).GetComponent<Camera>();
            var mask = (RenderTexture)night.MaskTexture.value;
            // The mask is half the default screen size: 1920 by 1080 gives 960 by 540.
            Assert.Equal((960, 540), (mask.width, mask.height));
            Assert.Same(mask, light.targetTexture);
            Assert.False(light.enabled);

            // After a resize and one frame, a new 400 by 300 mask replaces the old one and is
            // bound to the light camera again.
            Screen.width = 800;
            Screen.height = 600;
            Step();
            var resized = (RenderTexture)night.MaskTexture.value;
            Assert.Equal((400, 300), (resized.width, resized.height));
            Assert.Same(resized, light.targetTexture);
            // Unity's == reports a destroyed object as equal to null, so this checks that the
            // previous texture was destroyed.
            Assert.True(mask == null);

            // The night renderer's value is written straight into the Night setting of the volume
            // profile.
            Get<CameraNightRenderer>().SetValue(0.7f);
            Assert.Equal(0.7f, Get<CameraNightRenderer>().GetValue());
            Assert.Equal(0.7f, night.NightValue.value);
        }

        [Fact]
        public void QualityLevelSwitchesTheVolumesButNotTheNightOne()
        {
            var manager = Get<PostProcessingManager>();
            var quality = Find<PostProcessVolume>("quality");
            var night = Find<PostProcessVolume>("night");
            // Volumes are looked up by the Animator.StringToHash of their name, and an unknown
            // hash yields null.
            Assert.Same(quality, manager.GetVolume(Animator.StringToHash("quality")));
            Assert.Null(manager.GetVolume(Animator.StringToHash("missing")));
            Assert.True(quality.enabled);

            // Quality level 0 disables the quality volume while the night volume stays on, and
            // going back to 2 enables it again.
            Get<SettingsManager>().QualityLevel = 0;
            Assert.False(quality.enabled);
            Assert.True(night.enabled);

            Get<SettingsManager>().QualityLevel = 2;
            Assert.True(quality.enabled);
        }

        [Fact]
        public void WeightFadesToTheTarget()
        {
            var manager = Get<PostProcessingManager>();
            var hash = Animator.StringToHash("quality");
            var quality = Find<PostProcessVolume>("quality");

            // Disable fades the weight rather than switching the volume off: partway after 30
            // frames, zero by 70, and the volume itself stays enabled.
            manager.Disable(hash);
            Step(30);
            Assert.InRange(quality.weight, 0.01f, 0.99f);
            Step(40);
            Assert.Equal(0f, quality.weight);
            Assert.True(quality.enabled);

            // Going from 0 up to 0.4 takes longer than the fade down: still below 0.39 after 120
            // frames, and at 0.4 to three decimals after 190.
            manager.SetWeight(hash, 0.4f);
            Step(120);
            Assert.InRange(quality.weight, 0.01f, 0.39f);
            Step(70);
            Assert.Equal(0.4f, quality.weight, 3);

            // Enable fades back to full weight 1 within 70 frames.
            manager.Enable(hash);
            Step(70);
            Assert.Equal(1f, quality.weight);
        }

        [Fact]
        public void BuildingCursorProjectsTheWorldPointOntoTheScreenSizedCanvasAndShowsAndHides()
        {
            PlayWithThePlayerAt(new Vector3(2f, 3f, 0f), 20f);
            // Here the camera sits 2 units ahead of the player, at (4, 3).
            Assert.Equal(new Vector3(4f, 3f, -10f), MainView.transform.position);
            var cursor = Get<UIBuildingCursor>();
            var rect = (RectTransform)cursor.transform;

            // Point (6, 4) is 2 right of and 1 above the camera, giving 2 × 72 = 144 and 1 × 72 =
            // 72 pixels from the canvas centre; point (-1, -2) is 5 left and 5 below, giving -360
            // on both axes.
            cursor.UpdatePosition(new Vector2(6f, 4f));
            Near(new Vector2(144f, 72f), rect.anchoredPosition);
            cursor.UpdatePosition(new Vector2(-1f, -2f));
            Near(new Vector2(-360f, -360f), rect.anchoredPosition);

            // After one frame the cursor's parent canvas takes the new screen size.
            Screen.width = 1280;
            Screen.height = 720;
            Step();
            Assert.Equal(new Vector2(1280f, 720f), ((RectTransform)rect.parent).sizeDelta);

            cursor.Hide();
            Assert.False(cursor.IsShowing());
            cursor.Show();
            Assert.True(cursor.IsShowing());
        }

        [Fact]
        public void ConnectionCanvasRendersThroughTheInterfaceCamera()
        {
            var canvas = Find<UIConnectionCanvas>().GetComponent<Canvas>();
            // The connection canvas must use the interface camera, not the main one, as its world
            // camera.
            Assert.Same(Get<InterfaceCamera>().GetView().GetUnityView(), canvas.worldCamera);
        }
    }
}
