/*
 * Unity's part of the start: what the editor's scene and prefab assets hold. Builds the prefabs
 * and the scene objects that the installers and components look up, creates the
 * ScriptableObjectInstallers with their inspector fields and runs the SceneContext with them.
 */
using System;
using System.Reflection;
using Frost;
using Game.Classes.EquipSystem;
using Game.Effects;
using Game.Effects.FXPlayer;
using Game.Helpers;
using Game.Installers;
using Game.Managers.AdManager;
using Game.Managers.AsyncManager;
using Game.Managers.CameraFollowManager;
using Game.Managers.CameraManager;
using Game.Managers.ChatManager;
using Game.Managers.ChildManager;
using Game.Managers.CloseWarningManager;
using Game.Managers.CoinsManager;
using Game.Managers.ConnectionManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Badges;
using Game.UI.BorderWarning;
using Game.UI.BuildingCursor;
using Game.UI.ColdTemperature;
using Game.UI.ConnectionCanvas;
using Game.UI.Consume;
using Game.UI.CriticalDamage;
using Game.UI.GameCanvas;
using Game.UI.Layouts;
using Game.UI.UIChatMessage;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.SkinSelector;
using Game.UI.Windows.TeamWindow;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Zenject;

namespace Example
{
    /// <summary>
    /// Static builder that creates the prefab objects and the scene hierarchy in code, wires their
    /// serialized fields and hands both to a SceneContext.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Parallel to LocalizationValues: the key at index i maps to the value at the same index,
        /// so "menu.title" maps to "Frost". Both arrays are copied into the LocalizationAsset at
        /// the end of Build, so they must keep the same length and order.
        /// </summary>
        public static readonly string[] LocalizationKeys = { "damage.critical", "menu.title" };
        public static readonly string[] LocalizationValues = { "Critical!", "Frost" };

        // Builds the prefabs and the scene, then runs the SceneContext; Initialize runs on the first frame.
        public static SceneContext Build()
        {
            // The flag is raised while the prefab objects are created and cleared at the end of
            // this block. Every node made in between is later handed to an installer or to the
            // EffectsInstaller as a prefab. Scene objects must only be created after the flag is
            // cleared.
            Engine.BuildingAssets = true;
            // Both camera prefabs carry a CameraView and go to CameraManagerInstaller. The main
            // one also gets a LightCamera child camera.
            var mainCamera = Node("MainCamera", null, typeof(Camera), typeof(CameraView));
            Node("LightCamera", mainCamera, typeof(Camera));
            var interfaceCamera = Node("InterfaceCamera", null, typeof(Camera), typeof(CameraView));
            var badgeContainer = Node("BadgeContainer", null, typeof(RectTransform), typeof(UIBadgeContainer));
            var badge = Node("Badge", null, typeof(RectTransform), typeof(Image), typeof(UIBadge));
            var borderWarning = Node("BorderWarning", null, typeof(RectTransform), typeof(BorderWarning));
            var consume = Node("Consume", null, typeof(RectTransform), typeof(UIConsume));
            // The Fill and Icon children are created and assigned to the private fields in one
            // step. The field names must match the declared names exactly, or Set fails.
            Set(consume.GetComponent<UIConsume>(), "_fill", Node("Fill", consume, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            Set(consume.GetComponent<UIConsume>(), "_icon", Node("Icon", consume, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            // The critical-damage prefab holds its own TextMeshProUGUI on the same object, and
            // that text is assigned to its private _text field.
            var critical = Node("CriticalDamage", null, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(UICriticalDamage));
            Set(critical.GetComponent<UICriticalDamage>(), "_text", critical.GetComponent<TextMeshProUGUI>());
            // Built and returned already inactive. See TeamWindowPrefab.
            var teamWindow = TeamWindowPrefab();
            var teamItem = Node("TeamListItem", null, typeof(RectTransform), typeof(UITeamListItem));
            // Each list item prefab gets a button and a name label as children, both wired through
            // private fields. The label starts empty.
            Set(teamItem.GetComponent<UITeamListItem>(), "_joinButton", Button("Join", teamItem));
            Set(teamItem.GetComponent<UITeamListItem>(), "_teamName", Text("Name", teamItem, ""));
            var memberItem = Node("MemberListItem", null, typeof(RectTransform), typeof(UIMemberListItem));
            Set(memberItem.GetComponent<UIMemberListItem>(), "_kickButton", Button("Kick", memberItem));
            Set(memberItem.GetComponent<UIMemberListItem>(), "_memberName", Text("Name", memberItem, ""));
            // The FX prefab pairs an FXPlayable with a ParticleSystem. It is the only element of
            // FXPlayablePrefabs, so it sits at index 0 of that array.
            var fx = Node("FX", null, typeof(FXPlayable), typeof(ParticleSystem));
            Engine.BuildingAssets = false;

            // From here on the objects are scene objects. GameCanvas is the root of the in-game UI
            // and is bound by GameSceneInstaller.
            var canvas = Node("GameCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(UIGameCanvas));
            var worldSpace = Node("WorldSpace", canvas, typeof(RectTransform));
            // UIBadges, UIHealth and Critical are empty RectTransforms under WorldSpace that
            // nothing in this method refers to. They exist for the installers and components that
            // look them up, so their names and parents should stay as they are.
            Node("UIBadges", worldSpace, typeof(RectTransform));
            Node("UIHealth", worldSpace, typeof(RectTransform));
            Node("Critical", worldSpace, typeof(RectTransform));
            Node("BorderWarning", canvas, typeof(RectTransform));
            // The cursor's three buttons are public fields, so they are assigned directly rather
            // than through Set.
            var cursor = Node("UIBuildingCursor", canvas, typeof(RectTransform), typeof(UIBuildingCursor)).GetComponent<UIBuildingCursor>();
            cursor.ButtonClose = Button("ButtonClose", cursor.gameObject);
            cursor.ButtonBuild = Button("ButtonBuild", cursor.gameObject);
            cursor.ButtonBuildAndEnable = Button("ButtonBuildAndEnable", cursor.gameObject);
            Node("SafeArea", canvas, typeof(RectTransform), typeof(SafeAreaHelper));
            // The chat text starts empty. Program prints a text only when it is non-empty and has
            // changed, so nothing is printed for it until a message is shown.
            var chat = Node("Chat", canvas, typeof(RectTransform), typeof(UIChatMessageManager)).GetComponent<UIChatMessageManager>();
            chat.Text = Text("ChatText", chat.gameObject, "");
            var cold = Node("UIColdTemperature", canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(UIColdTemperature)).GetComponent<UIColdTemperature>();
            cold.Fill = Node("Fill", cold.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // Normal is white and warning is opaque red (1, 0, 0, 1). The hot-temperature widget
            // below uses the same pair.
            cold.NormalColor = Color.white;
            cold.WarnColor = new Color(1f, 0f, 0f, 1f);
            var hot = Node("UIHotTemperature", canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(UIHotTemperature)).GetComponent<UIHotTemperature>();
            hot.Fill = Node("Fill", hot.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            hot.NormalColor = Color.white;
            hot.WarnColor = new Color(1f, 0f, 0f, 1f);
            Node("TeamWindowButton", canvas, typeof(RectTransform), typeof(Image), typeof(Button), typeof(TeamWindowButton));
            // The title label starts with the key "menu.title" as its text, not the translated
            // value. The LocalizationComponent added to it sits beside that key.
            Text("Title", canvas, "menu.title").gameObject.AddComponent<LocalizationComponent>();

            // GameLayout is the parent of the join-request panel, the skin selector and every
            // window below. It is bound by GameSceneInstaller.
            var layout = Node("GameLayout", canvas, typeof(RectTransform), typeof(UIGameLayout));
            // The approve and decline buttons and the name label are children of the panel,
            // assigned through its private fields.
            var joinRequests = Node("UIJoinRequestManager", layout, typeof(RectTransform), typeof(UIJoinRequestManager)).GetComponent<UIJoinRequestManager>();
            Set(joinRequests, "_approveButton", Button("Approve", joinRequests.gameObject));
            Set(joinRequests, "_declineButton", Button("Decline", joinRequests.gameObject));
            Set(joinRequests, "_nameText", Text("Name", joinRequests.gameObject, ""));
            SkinSelector(layout);
            Node("InventoryView", layout, typeof(RectTransform), typeof(InventoryView));
            Node("BuildingWindow", layout, typeof(RectTransform), typeof(BuildingWindow));
            Node("CraftWindow", layout, typeof(RectTransform), typeof(CraftWindow));
            Node("ShopWindow", layout, typeof(RectTransform), typeof(ShopWindow));
            Node("MapWindow", layout, typeof(RectTransform), typeof(MapWindow));

            // This root holds a UIConnectionCanvasInstaller that is added to the SceneContext's
            // installers. Its Canvas child carries the UIConnectionCanvas and a status text.
            var connectionCanvas = Node("ConnectionCanvas", null, typeof(UIConnectionCanvasInstaller));
            var connectionCanvasChild = Node("Canvas", connectionCanvas, typeof(RectTransform), typeof(Canvas), typeof(UIConnectionCanvas));
            Text("Status", connectionCanvasChild, "").gameObject.AddComponent<UIConnectionStatusText>();

            // Both volumes are global with full weight. Only the night volume's profile gets the
            // Night settings; the quality volume keeps an empty profile.
            Volume("night").profile.AddSettings<Night>();
            Volume("quality");

            // The localization asset is made in memory with id "en" and the two parallel key/value
            // arrays.
            var localization = ScriptableObject.CreateInstance<LocalizationAsset>();
            localization.Id = "en";
            localization.Keys = LocalizationKeys;
            localization.Values = LocalizationValues;

            var root = new GameObject("SceneContext");
            // Components added to an inactive object do not get Awake until it is activated. This
            // keeps the SceneContext from starting before its installer lists are filled.
            root.SetActive(false);
            var context = root.AddComponent<SceneContext>();
            // The scene installer lives on the same root as the context. Its public fields are
            // filled here as the inspector would fill them.
            var scene = root.AddComponent<GameSceneInstaller>();
            scene.GameCanvas = canvas.GetComponent<UIGameCanvas>();
            scene.GameLayout = layout.GetComponent<UIGameLayout>();
            scene.ChatMessageManager = chat;
            scene.LocalizationAsset = localization;
            scene.BadgeContainerPrefab = badgeContainer;
            scene.BadgePrefab = badge;
            scene.BorderWarningPrefab = borderWarning;
            scene.ConsumePrefab = consume;
            scene.CriticalDamagePrefab = critical;
            scene.TeamWindowPrefab = teamWindow;
            scene.TeamListItemPrefab = teamItem;
            scene.MemberListItemPrefab = memberItem;
            // Two MonoInstallers are registered: the scene installer and the connection canvas
            // installer.
            context.Installers.Add(scene);
            context.Installers.Add(connectionCanvas.GetComponent<UIConnectionCanvasInstaller>());

            // Only the camera and effects installers get fields set. The others are added as they
            // come from CreateInstance.
            var cameras = ScriptableObject.CreateInstance<CameraManagerInstaller>();
            cameras.MainCameraPrefab = mainCamera;
            cameras.InterfaceCameraPrefab = interfaceCamera;
            var effects = ScriptableObject.CreateInstance<EffectsInstaller>();
            effects.FXPlayablePrefabs = new[] { fx };
            context.ScriptableObjectInstallers.AddRange(new ScriptableObjectInstaller[]
            {
                ScriptableObject.CreateInstance<AsyncProcessorInstaller>(),
                ScriptableObject.CreateInstance<AnalyticsManagerInstaller>(),
                ScriptableObject.CreateInstance<AdManagerInstaller>(),
                ScriptableObject.CreateInstance<ConnectionManagerInstaller>(),
                cameras,
                ScriptableObject.CreateInstance<CameraFollowManagerInstaller>(),
                ScriptableObject.CreateInstance<ChatManagerInstaller>(),
                ScriptableObject.CreateInstance<ChildManagerInstaller>(),
                ScriptableObject.CreateInstance<CoinsManagerInstaller>(),
                ScriptableObject.CreateInstance<CloseWarningManagerInstaller>(),
                effects,
            });
            // Activating the root runs the SceneContext with everything assigned above.
            root.SetActive(true);
            return context;
        }

        /// <summary>
        /// Builds the team window prefab. A TeamList holds a create button, a TMP input field and a
        /// scroll chain; a MemberList holds a leave button and a scroll chain. The window is
        /// returned inactive, so copies made from it start hidden.
        /// </summary>
        private static GameObject TeamWindowPrefab()
        {
            var window = Node("TeamWindow", null, typeof(RectTransform), typeof(TeamWindow));
            var teams = Node("TeamList", window, typeof(RectTransform), typeof(UITeamList)).GetComponent<UITeamList>();
            Set(teams, "_createButton", Button("Create", teams.gameObject));
            var input = Node("Input", teams.gameObject, typeof(RectTransform), typeof(TMP_InputField));
            Set(teams, "_inputField", input.GetComponent<TMP_InputField>());
            ScrollContent(teams.gameObject);
            var members = Node("MemberList", window, typeof(RectTransform), typeof(UIMemberList)).GetComponent<UIMemberList>();
            Set(members, "_leaveButton", Button("Leave", members.gameObject));
            ScrollContent(members.gameObject);
            window.SetActive(false);
            return window;
        }

        /// <summary>
        /// Adds a Scroll View &gt; Viewport &gt; Content chain of plain RectTransforms under the
        /// list. No ScrollRect component is added.
        /// </summary>
        private static void ScrollContent(GameObject list)
        {
            var view = Node("Scroll View", list, typeof(RectTransform));
            Node("Content", Node("Viewport", view, typeof(RectTransform)), typeof(RectTransform));
        }

        /// <summary>
        /// Builds the skin selector under the layout. It has forward and backward buttons, a
        /// Content node with a SkinContainer of three skins, and two palettes of eight colour
        /// buttons each, for 16 colour nodes in all.
        /// </summary>
        private static void SkinSelector(GameObject layout)
        {
            var window = Node("SkinSelectorWindow", layout, typeof(RectTransform), typeof(SkinSelectorWindow)).GetComponent<SkinSelectorWindow>();
            window.ForwardButton = Button("Forward", window.gameObject);
            window.BackwardButton = Button("Backward", window.gameObject);
            var content = Node("Content", window.gameObject, typeof(RectTransform));
            var skins = Node("SkinContainer", content, typeof(RectTransform));
            // Each of the three skins gets one Body image as its only primary part and one Trim
            // image as its only secondary part. SetPrimaryColor therefore tints one Image per
            // skin.
            for (int i = 0; i < 3; i++)
            {
                var skin = Node("Skin" + i, skins, typeof(RectTransform), typeof(UISkeletonColorComponent)).GetComponent<UISkeletonColorComponent>();
                skin.PrimaryParts = new[] { Node("Body", skin.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>() };
                skin.SecondaryParts = new[] { Node("Trim", skin.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>() };
            }
            foreach (var name in new[] { "PrimaryPalette", "SecondaryPalette" })
            {
                var palette = Node(name, content, typeof(RectTransform));
                // Each palette's children are named Colour0 to Colour7, and each is an Image with
                // a Button.
                for (int i = 0; i < 8; i++)
                {
                    Node("Colour" + i, palette, typeof(RectTransform), typeof(Image), typeof(Button));
                }
            }
        }

        /// <summary>
        /// Creates a global volume with weight 1 and a fresh, empty profile. Callers add effect
        /// settings to that profile.
        /// </summary>
        private static PostProcessVolume Volume(string name)
        {
            var volume = Node(name, null, typeof(PostProcessVolume)).GetComponent<PostProcessVolume>();
            volume.profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            volume.isGlobal = true;
            volume.weight = 1f;
            return volume;
        }

        /// <summary>
        /// Creates a GameObject with the given components. Passing typeof(RectTransform) gives it a
        /// RectTransform in place of the plain Transform. With a null parent the node stays at the
        /// scene root.
        /// </summary>
        private static GameObject Node(string name, GameObject parent, params Type[] components)
        {
            var node = new GameObject(name, components);
            if (parent != null)
            {
                // Passing false for worldPositionStays keeps the node's local position, rotation
                // and scale as created, instead of adjusting them to hold its world placement.
                node.transform.SetParent(parent.transform, false);
            }
            return node;
        }

        /// <summary>
        /// A button node always carries a RectTransform, an Image and a Button, and its Button is
        /// returned.
        /// </summary>
        private static Button Button(string name, GameObject parent)
        {
            return Node(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        }

        /// <summary>
        /// Creates a text node and sets its starting text. An empty string leaves it unprinted by
        /// Program until the text changes.
        /// </summary>
        private static TextMeshProUGUI Text(string name, GameObject parent, string text)
        {
            var label = Node(name, parent, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        // Sets a private [SerializeField] field, as the inspector does.
        private static void Set(object target, string field, object value)
        {
            // Only fields declared on the runtime type itself are found, not private fields of a
            // base class. If the name is not found, GetField returns null and the SetValue call
            // throws a NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
