/*
 * The scene's installer, run by the SceneContext: binds the scene's objects, the prefabs that the
 * UI installers inject, the managers that no other installer binds and the signals no installer
 * declares, then installs the UI installers.
 */
using Game.Effects;
using Game.Helpers;
using Game.Managers.EntityManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.LogManager;
using Game.Managers.SettingsManager;
using Game.Managers.SpriteAtlasManager;
using Game.Managers.TeamManager;
using Game.Managers.VersionManager;
using Game.Systems.GameSettingsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Badges;
using Game.UI.BorderWarning;
using Game.UI.BuildingCursor;
using Game.UI.ColdTemperature;
using Game.UI.Consume;
using Game.UI.CriticalDamage;
using Game.UI.GameCanvas;
using Game.UI.Layouts;
using Game.UI.UIChatMessage;
using Game.UI.Windows;
using Game.UI.Windows.TeamWindow;
using UnityEngine;
using Zenject;

namespace Game.Installers
{
    /// <summary>
    /// Binds the scene's objects, prefabs, managers and signals into the SceneContext container,
    /// then installs the UI sub-installers into that same container.
    /// </summary>
    public class GameSceneInstaller : MonoInstaller<GameSceneInstaller>
    {
        /// <summary>
        /// These scene objects are bound by type with no id, so each can be injected simply by
        /// asking for its type.
        /// </summary>
        public UIGameCanvas GameCanvas;
        public UIGameLayout GameLayout;
        public UIChatMessageManager ChatMessageManager;
        public LocalizationAsset LocalizationAsset;

        /// <summary>
        /// Prefabs handed in from the scene. Each is bound either under an id or only for one
        /// installer.
        /// </summary>
        public GameObject BadgeContainerPrefab;
        public GameObject BadgePrefab;
        public GameObject BorderWarningPrefab;
        public GameObject ConsumePrefab;
        public GameObject CriticalDamagePrefab;
        public GameObject TeamWindowPrefab;
        public GameObject TeamListItemPrefab;
        public GameObject MemberListItemPrefab;

        public override void InstallBindings()
        {
            // SignalBus requires a signal to be declared before it is fired or subscribed.
            // GameManager fires GameStateChangedSignal and SettingsManager fires
            // SettingsUpdatedSignal, so these declarations must stay.
            Container.DeclareSignal<GameStateChangedSignal>();
            Container.DeclareSignal<TemperatureChangedSignal>();
            Container.DeclareSignal<TeamChangedSignal>();
            Container.DeclareSignal<SettingsUpdatedSignal>();

            Container.BindInstance(GameCanvas);
            Container.BindInstance(GameLayout);
            Container.BindInstance(ChatMessageManager);
            Container.BindInstance(LocalizationAsset);

            // These GameObjects are told apart only by id strings, so each consumer must inject
            // with the identical id.
            Container.BindInstance(BadgeContainerPrefab).WithId("BadgeContainerPrefab");
            Container.BindInstance(BadgePrefab).WithId("BadgePrefab");
            Container.BindInstance(TeamWindowPrefab).WithId("TeamWindowPrefab");
            Container.BindInstance(TeamListItemPrefab).WithId("TeamListItemPrefab");
            Container.BindInstance(MemberListItemPrefab).WithId("MemberListItemPrefab");
            // Three more plain GameObject bindings are each limited to one installer. This keeps
            // them from clashing with each other where a GameObject is injected without an id.
            Container.BindInstance(BorderWarningPrefab).WhenInjectedInto<BorderWarningInstaller>();
            Container.BindInstance(ConsumePrefab).WhenInjectedInto<UIConsumeInstaller>();
            Container.BindInstance(CriticalDamagePrefab).WhenInjectedInto<CriticalDamageInstaller>();

            // Plain AsSingle bindings are created lazily, when first injected, and one instance is
            // shared.
            Container.Bind<LogManager>().AsSingle();
            Container.Bind<VersionManager>().AsSingle();
            Container.Bind<SettingsManager>().AsSingle();
            Container.Bind<SpriteLoader>().AsSingle();
            Container.Bind<LocalizationSystem>().AsSingle();
            Container.Bind<GameSettingsSystem>().AsSingle();
            Container.Bind<WindowManager>().AsSingle();
            // BindInterfacesAndSelfTo also binds IInputManager, so code can ask for the interface.
            Container.BindInterfacesAndSelfTo<InputManager>().AsSingle();
            // NonLazy creates these managers at startup. Binding their interfaces registers their
            // Initialize, Tick and Dispose, so EntityManager subscribes to messages and
            // GameManager starts loading without anyone injecting them.
            Container.BindInterfacesAndSelfTo<EntityManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<TeamManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<GameManager>().AsSingle().NonLazy();

            // The sub-installers share this container, so they can inject the prefab bindings made
            // above.
            SafeAreaManagerInstaller.Install(Container);
            UIBadgeInstaller.Install(Container);
            BorderWarningInstaller.Install(Container);
            UIBuildingCursorInstaller.Install(Container);
            UIConsumeInstaller.Install(Container);
            CriticalDamageInstaller.Install(Container);
            TeamWindowInstaller.Install(Container);
        }
    }
}
