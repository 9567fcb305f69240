/*
 * Covers interface and support services of the built scene: pooled effects, badge and consume
 * widgets that follow entities, temperature gauges driven by a signal, localization, the startup
 * analytics signal, ad calls, dispatch to the main thread, safe-area fitting and the lifetime of a
 * signal subscription. Positions are checked against the main camera at its default zoom, where
 * one world unit is 72 canvas pixels, using entities placed by EntityNearTheViewCentre.
 */
using System;
using System.Linq;
using System.Threading;
using Example;
using Game.Effects.FXPlayer;
using Game.Helpers;
using Game.Managers.AdManager;
using Game.Managers.AsyncManager;
using Game.Managers.CameraManager;
using Game.Managers.CloseWarningManager;
using Game.Managers.EntityManager.Entities;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.Badges;
using Game.UI.ColdTemperature;
using Game.UI.Consume;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Tests
{
    public class InterfaceTests : Scene
    {
        // An entity whose health position (half a unit below it) lies 2 right of and 1 above the centre of
        // the main camera's view: (144, 72) on the 1920 by 1080 canvas at the default zoom.
        private Entity EntityNearTheViewCentre()
        {
            // The entity is placed relative to the camera rather than the world origin, so the
            // expected canvas offsets do not depend on where the camera stands.
            var entity = new GameObject("Entity", typeof(Entity)).GetComponent<Entity>();
            entity.transform.position = Get<MainCamera>().GetView().transform.position + new Vector3(2f, 1.5f, 0f);
            return entity;
        }

        [Fact]
        public void PlaysPooledEffectsAtAPositionOrFollowingATransformAndReusesFinishedOnes()
        {
            var player = Get<FXPlayer>();
            var target = new GameObject("Target").transform;
            // Effect 0 is played twice: once at a fixed point with a 1 second timeout, and once
            // following a transform with no timeout.
            var timed = player.Play(0, new VectorPositionProvider(new Vector3(1, 2, 0)), null, 1f);
            var following = player.Play(0, new TransformPositionProvider(target));
            Assert.Equal(new Vector3(1, 2, 0), timed.transform.position);

            target.position = new Vector3(5, 3, 0);
            Step();
            // The following effect tracks the target's new position on the next frame.
            Assert.Equal(target.position, following.transform.position);

            // Emission stops at the 1 s timeout and the last particles live 5 s; without a timeout it never stops.
            Step(80, 0.1f);
            // Eight seconds of frames exceed the 1 + 5 s needed, so the timed effect is
            // deactivated and its instance is handed out again by the next Play, while the
            // following one is still running.
            Assert.False(timed.gameObject.activeSelf);
            Assert.True(following.gameObject.activeSelf);
            Assert.Same(timed, player.Play(0, new VectorPositionProvider(Vector3.zero)));
        }

        [Fact]
        public void BadgeContainerFollowsItsEntityAndAddsFadesAndClearsPooledBadges()
        {
            var entity = EntityNearTheViewCentre();
            // The factory places the container under the "UIBadges" object and ties it to the
            // entity.
            var container = Get<UIBadgeContainer.Factory>().Create(entity);
            var rect = container.GetComponent<RectTransform>();
            Assert.Equal("UIBadges", container.transform.parent.name);
            container.AddBadge(Badge.Leader);
            container.AddBadge(Badge.Vip);
            Step();
            // x 144 is 2 units right of the view centre, and y sits 40 pixels below the health
            // position at 72; moving the entity 1 unit right adds 72 pixels, giving 216.
            Near(new Vector2(144, 32), rect.anchoredPosition);
            entity.transform.position += new Vector3(1, 0, 0);
            Step();
            Near(new Vector2(216, 32), rect.anchoredPosition);

            var badges = container.GetComponentsInChildren<UIBadge>();
            // Badges appear in the order they were added, each with its own sprite.
            Assert.Equal(new[] { "leader", "vip" }, badges.Select(b => b.GetComponent<Image>().sprite.name));
            container.SetAlpha(0.3f);
            // SetAlpha reaches every badge image.
            Assert.All(badges, b => Assert.Equal(0.3f, b.GetComponent<Image>().color.a));

            // Clear deactivates the badges instead of destroying them, and the next AddBadge
            // reuses one of them with full alpha restored.
            container.Clear();
            Assert.All(badges, b => Assert.False(b.gameObject.activeSelf));
            container.AddBadge(Badge.Leader);
            var reused = container.GetComponentsInChildren<UIBadge>().Single();
            Assert.Contains(reused, badges);
            Assert.Equal(1f, reused.GetComponent<Image>().color.a);
        }

        [Fact]
        public void ConsumeIconIsPooledFollowsItsTargetAndShowsProgressAndIcon()
        {
            var pool = Get<UIConsume.Pool>();
            var health = Find<RectTransform>("UIHealth");
            // The health layer already holds five children, and the spawned icon joins it.
            Assert.Equal(5, health.childCount);
            var consume = pool.Spawn(EntityNearTheViewCentre());
            Assert.Same(health, consume.transform.parent);
            var icon = consume.transform.Find("Icon").GetComponent<Image>();
            // A fresh icon shows the log sprite until it is told otherwise.
            Assert.Equal("log", icon.sprite.name);
            Step();
            // The icon sits on the entity's health position, 2 units right of and 1 above the view
            // centre.
            Near(new Vector2(144, 72), consume.GetComponent<RectTransform>().anchoredPosition);

            consume.SetProgress(0.25f);
            Assert.Equal(0.25f, consume.transform.Find("Fill").GetComponent<Image>().fillAmount);
            consume.SetIcon(ItemType.Stone);
            Assert.Equal("stone", icon.sprite.name);
            var sprite = new Sprite();
            // SetIcon accepts either an item type, which is mapped to its sprite, or a sprite that
            // is used as given.
            consume.SetIcon(sprite);
            Assert.Same(sprite, icon.sprite);
            pool.Despawn(consume);
            // Despawning returns the icon to the pool deactivated.
            Assert.False(consume.gameObject.activeSelf);
        }

        [Fact]
        public void TemperatureSignalShowsTheColdOrHotGaugeEasesItsFillAndPulsesAWarning()
        {
            var bus = Get<SignalBus>();
            var cold = Find<UIColdTemperature>();
            var hot = Find<UIHotTemperature>();
            // A below-zero temperature shows the cold gauge and hides the hot one at once; the
            // fill then eases, to 0.95 after one 0.1 step and to 0.15 after 3.1 s in total, while
            // its colour has left the normal one to warn.
            bus.Fire(new TemperatureChangedSignal { Temperature = -90 });
            Assert.Equal(1f, cold.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(0f, hot.GetComponent<CanvasGroup>().alpha);
            Step(1, 0.1f);
            Assert.Equal(0.95f, cold.Fill.fillAmount, 3);
            Step(30, 0.1f);
            Assert.Equal(0.15f, cold.Fill.fillAmount, 3);
            Assert.NotEqual(cold.NormalColor, cold.Fill.color);

            // A positive temperature swaps the gauges, and the hot fill settles at 0.4 with its
            // normal colour.
            bus.Fire(new TemperatureChangedSignal { Temperature = 40 });
            Assert.Equal(0f, cold.GetComponent<CanvasGroup>().alpha);
            Assert.Equal(1f, hot.GetComponent<CanvasGroup>().alpha);
            Step(30, 0.1f);
            Assert.Equal(0.4f, hot.Fill.fillAmount, 3);
            Assert.Equal(hot.NormalColor, hot.Fill.color);
        }

        [Fact]
        public void LocalizationComponentTranslatesTextOnInjectionAndKeepsMissingKeys()
        {
            // Scene text is already translated once the scene is built.
            Assert.Equal("Frost", Find<TextMeshProUGUI>("Title").text);
            var legacy = new GameObject("Legacy", typeof(RectTransform), typeof(Text), typeof(LocalizationComponent));
            legacy.GetComponent<Text>().text = "menu.title";
            // Injection triggers the translation, which works on legacy Text as well as on
            // TextMeshPro, and an unknown key is left as the text.
            Container.Inject(legacy.GetComponent<LocalizationComponent>());
            Assert.Equal("Frost", legacy.GetComponent<Text>().text);
            var missing = new GameObject("Missing", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LocalizationComponent));
            missing.GetComponent<TextMeshProUGUI>().text = "no.such.key";
            Container.Inject(missing.GetComponent<LocalizationComponent>());
            Assert.Equal("no.such.key", missing.GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void LocalizationReturnsTheKeyWithoutAValueOrAsset()
        {
            var asset = ScriptableObject.CreateInstance<LocalizationAsset>();
            asset.Keys = new[] { "a", "b" };
            asset.Values = new[] { "A" };
            // A key beyond the end of Values and a missing asset both return the key itself.
            var localization = new LocalizationSystem(asset);
            Assert.Equal("A", localization._("a"));
            Assert.Equal("b", localization._("b"));
            Assert.Equal("a", new LocalizationSystem(null)._("a"));
        }

        [Fact]
        public void FiresGameLoadedAtStartAndTheAdCallsAnswer()
        {
            // The scene is rebuilt so that the subscription exists before the first frame, which
            // is when the game-loaded analytics signal fires.
            Engine.Reset();
            Context = SceneBuilder.Build();
            SimpleAnalyticsSignal fired = null;
            Get<SignalBus>().Subscribe<SimpleAnalyticsSignal>(s => fired = s);
            Step();
            Assert.Equal("game_loaded", fired.Action);
            Assert.Equal("boarding", fired.Category);

            var ads = Get<AdManager>();
            // The ad calls only have to return without error, and no ad blocker is reported.
            ads.ShowAds();
            ads.ShowBottomAds();
            ads.ShowRightAds();
            ads.HideAds();
            Assert.False(ads.IsAdblockDetected());
        }

        [Fact]
        public void InvokeIntoMainThreadFromAnotherThreadRunsOnTheMainThreadOnTheNextFrame()
        {
            var async = Get<AsyncManager>();
            var threads = new System.Collections.Generic.List<int>();
            var other = new Thread(() => async.InvokeIntoMainThread(() => threads.Add(Environment.CurrentManagedThreadId)));
            other.Start();
            // Join makes sure the call has been queued before asserting, and it must not have run
            // on the other thread.
            other.Join();
            Assert.Empty(threads);
            // The call runs during the next frame, on the thread that steps the scene.
            Step();
            Assert.Equal(new[] { Environment.CurrentManagedThreadId }, threads);
        }

        [Fact]
        public void FitsTheSafeAreaAtStartAndAgainOnlyOnOrientationChange()
        {
            var area = Find<RectTransform>("SafeArea");
            Assert.Equal(Vector2.zero, area.anchorMin);
            Assert.Equal(new Vector2(1, 1), area.anchorMax);

            // Changing the screen size and safe area alone leaves the anchors full-screen, and
            // only the change of orientation refits them.
            Screen.width = 1080;
            Screen.height = 2400;
            Screen.safeArea = new Rect(40, 80, 1000, 2240);
            Step();
            Assert.Equal(new Vector2(1, 1), area.anchorMax);
            Screen.orientation = ScreenOrientation.Portrait;
            Step();
            // The anchors are the safe area divided by the screen size: 40/1080 and 80/2400 at the
            // bottom left, (40 + 1000)/1080 and (80 + 2240)/2400 at the top right.
            Assert.Equal(new Vector2(40f / 1080, 80f / 2400), area.anchorMin);
            Assert.Equal(new Vector2(1040f / 1080, 2320f / 2400), area.anchorMax);
        }

        [Fact]
        public void CloseWarningManagerIsSubscribedToGameStateChangesWhileAlive()
        {
            var bus = Get<SignalBus>();
            // The handler is private, so a delegate to it is made by name; SignalBus matches
            // subscriptions by delegate equality, which holds for two delegates to the same method
            // and target.
            var handler = (Action<GameStateChangedSignal>)Delegate.CreateDelegate(
                typeof(Action<GameStateChangedSignal>), Get<CloseWarningManager>(), "OnGameStateChanged");
            // Unsubscribe throws when nothing matches, so getting past it shows that the manager
            // was subscribed, and subscribing again restores that.
            bus.Unsubscribe(handler);
            bus.Subscribe(handler);
            // Destroying the context must remove the subscription, so the second Unsubscribe finds
            // no match and throws.
            UnityEngine.Object.Destroy(Context.gameObject);
            Assert.Throws<ZenjectException>(() => bus.Unsubscribe(handler));
        }
    }
}
