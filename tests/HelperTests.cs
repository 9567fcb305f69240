/*
 * Unit tests for small helpers and behaviours: the repeating Timer, query parsing of the page
 * address, the Remap and ForEach extensions, SSL detection, the flickering LightSource,
 * LowResolutionFitter on a CanvasScaler, RotateTransform, PressHandler and
 * SpeedControllerBehaviour. Most tests build bare GameObjects and advance them with Step, passing
 * a frame time where the expected values depend on elapsed time.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HelperTests : Scene
    {
        [Fact]
        public void TimerCarriesTheOvershootIntoTheNextPeriodAndCountsItsRepeats()
        {
            // With a period of 0.2, ticks of 0.1 + 0.15 = 0.25 fire once and carry 0.05 over, so
            // 0.15 remains; the next firing then needs 0.1 + 0.06 ≥ 0.15.
            var timer = new Timer(0.2f, 2);
            Assert.False(timer.Tick(0.1f));
            Assert.True(timer.Tick(0.15f));
            Assert.Equal(0.15f, timer.GetRest(), 4);
            Assert.False(timer.Tick(0.1f));
            Assert.True(timer.Tick(0.06f));
            // After its second firing the timer keeps reporting true, even on a zero tick.
            Assert.True(timer.Tick(0f));

            // Restart sets a new period of 1 with no elapsed time carried over, so a tick of 0.25
            // gives a progress of 0.25.
            timer.Restart(1f);
            Assert.False(timer.Tick(0.25f));
            Assert.Equal(0.25f, timer.Progress(), 4);
        }

        [Theory]
        [InlineData("https://game.example/", "https://game.example/=")]
        [InlineData("", "=")]
        [InlineData("https://game.example/?a=1&a=2&b=&c", "a=1,2&b=&c=")]
        [InlineData("https://game.example/?a=b=c&d=x%20y", "a=&d=x%20y")]
        [InlineData("https://game.example/?a=1?b&c=2#top", "a=1?b&c=2#top")]
        public void QueryParserSplitsTheQueryOfThePageAddress(string url, string pairs)
        {
            // Without a "?" the whole address becomes one key with an empty value; repeated keys
            // join their values with commas; a key without "=" gets an empty value; a value
            // holding a second "=" comes back empty; escapes stay encoded; and a later "?" or a
            // "#" stays inside the value.
            Application.absoluteURL = url;
            var query = QueryParser.ParseQueryString(Application.absoluteURL);
            Assert.Equal(pairs, string.Join("&", query.AllKeys.Select(key => key + "=" + query[key])));
        }

        [Fact]
        public void RemapForEachAndSslDetectionFollowThePageAddress()
        {
            // Remap maps linearly without clamping: 5 of 0..10 is 150 of 100..200, 20 lies past
            // the range and gives 300, and a reversed target range works too (12.5 of 10..20 is 75
            // of 100..0).
            Assert.Equal(150f, 5f.Remap(0f, 10f, 100f, 200f));
            Assert.Equal(300f, 20f.Remap(0f, 10f, 100f, 200f));
            Assert.Equal(75f, 12.5f.Remap(10f, 20f, 100f, 0f));

            var seen = new List<int>();
            // ForEach runs the action on each item of any sequence, here the odd numbers 1, 3 and
            // 5.
            Enumerable.Range(1, 5).Where(i => i % 2 == 1).ForEach(seen.Add);
            Assert.Equal(new[] { 1, 3, 5 }, seen);

            // Only an https page address counts as secure, while the default address and an http
            // one do not.
            Assert.False(SslDetector.IsSecureConnection());
            Application.absoluteURL = "http://game.example/";
            Assert.False(SslDetector.IsSecureConnection());
            Application.absoluteURL = "https://game.example/?a=1";
            Assert.True(SslDetector.IsSecureConnection());
        }

        [Fact]
        public void LightSourceFlickersEveryFifthOfASecondAndBreathesAroundItsSize()
        {
            // The seed fixes the flicker values for the range checks below.
            Random.InitState(1);
            var light = new GameObject("Light");
            light.transform.localScale = new Vector3(2f, 2f, 2f);
            var sprite = light.AddComponent<SpriteRenderer>();
            var original = sprite.color = new Color(1f, 0.5f, 0.25f, 0.8f);
            light.AddComponent<LightSource>().SetAlpha(0.5f);

            // No change after 0.125 s but a change after 0.25 s, so the first flicker falls
            // between the two.
            Step(1, 0.125f);
            Assert.True(sprite.color == original);
            Step(1, 0.125f);
            Assert.False(sprite.color == original);
            // The flicker keeps green near its 0.5 and alpha within 0.008 of 0.4.
            Assert.InRange(sprite.color.g, 0.49f, 0.51f);
            Assert.InRange(sprite.color.a, 0.392f, 0.408f);

            Step(1, 0.25f);
            Step(2, 0.5f);
            // The light breathes around its own scale of 2: a little above it after 1.5 s in
            // total, and 1 to 2 percent below it after 2.5 s.
            Assert.InRange(light.transform.localScale.x, 2.0001f, 2.04f);
            Step(2, 0.5f);
            Assert.InRange(light.transform.localScale.x, 1.959f, 1.981f);
        }

        [Fact]
        public void LowResolutionFitterScalesOutsideTheBoundsAndRestoresTheScalerWithin()
        {
            var scaler = new GameObject("Canvas").AddComponent<CanvasScaler>();
            scaler.matchWidthOrHeight = 0.5f;
            scaler.gameObject.AddComponent<LowResolutionFitter>();

            // At the default screen size the fitter switches the scaler to scale with screen size
            // against a 1600 by 1200 reference, matching height.
            Step();
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, scaler.uiScaleMode);
            Assert.Equal(new Vector2(1600f, 1200f), scaler.referenceResolution);
            Assert.Equal(1f, scaler.matchWidthOrHeight);

            // At 1280 by 800 it restores the scaler's constant pixel mode, its 800 by 600
            // reference and its own 0.5 match.
            Screen.width = 1280;
            Screen.height = 800;
            Step();
            Assert.Equal(CanvasScaler.ScaleMode.ConstantPixelSize, scaler.uiScaleMode);
            Assert.Equal(new Vector2(800f, 600f), scaler.referenceResolution);
            Assert.Equal(0.5f, scaler.matchWidthOrHeight);

            // At 900 by 1300 it scales again, this time against 1024 by 768.
            Screen.width = 900;
            Screen.height = 1300;
            Step();
            Assert.Equal(new Vector2(1024f, 768f), scaler.referenceResolution);

            // Without a CanvasScaler on its object the fitter disables itself.
            Assert.False(new GameObject("Plain").AddComponent<LowResolutionFitter>().enabled);
        }

        [Fact]
        public void RotatePressAndAnimatorSpeedBehaviours()
        {
            var rotate = new GameObject("Spinner").AddComponent<RotateTransform>();
            rotate.Speed = 90f;
            // Speed 90 over two steps of 0.5 turns the object 90 degrees about the z axis.
            Step(2, 0.5f);
            Assert.True(rotate.transform.rotation == Quaternion.AngleAxis(90f, Vector3.forward));

            var presses = 0;
            var press = new GameObject("Button").AddComponent<PressHandler>();
            press.OnPress.AddListener(() => presses++);
            // A pointer down invokes OnPress once.
            press.OnPointerDown(new PointerEventData());
            Assert.Equal(1, presses);

            var animator = new GameObject("Animated").AddComponent<Animator>();
            var speed = ScriptableObject.CreateInstance<SpeedControllerBehaviour>();
            var state = new AnimatorStateInfo { length = 2f };
            // Without a summary time the animator plays at speed 1; with 0.5 it plays the 2-second
            // state at 2 / 0.5 = 4; leaving the state sets it back to 1.
            speed.OnStateEnter(animator, state, 0);
            Assert.Equal(1f, animator.speed);
            speed.SetSummaryTime(0.5f);
            speed.OnStateEnter(animator, state, 0);
            Assert.Equal(4f, animator.speed);
            speed.OnStateExit(animator, state, 0);
            Assert.Equal(1f, animator.speed);
        }
    }
}
