/*
 * Drives the team, join-request and skin-selector windows through their own buttons and input
 * fields, and uses chat cheat commands to make the game server send team changes and join
 * requests. Cheat only sends a command, so Sync follows it with a coin command and steps frames
 * until the coin count matches, giving the tests a point after which earlier commands have been
 * answered. Rows, Names and Child read the UI by hierarchy path, so the tests depend on the child
 * names "Scroll View/Viewport/Content", "Name", "Join" and "Kick". The skin test rebuilds the
 * scene partway through to check what survives in the saved preferences.
 */
using System.Linq;
using Game.Managers.ChatManager;
using Game.Managers.CoinsManager;
using Game.Managers.TeamManager;
using Game.Systems.GameSettingsSystem;
using Game.UI.Layouts;
using Game.UI.Windows;
using Game.UI.Windows.BuildingWindow;
using Game.UI.Windows.CraftWindow;
using Game.UI.Windows.InventoryWindow.Views;
using Game.UI.Windows.MapWindow;
using Game.UI.Windows.ShopWindow;
using Game.UI.Windows.SkinSelector;
using Game.UI.Windows.TeamWindow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WindowTests : Scene
    {
        /// <summary>
        /// Prefixes the command with "/cmd " and sends it as an ordinary chat message; nothing is
        /// awaited here.
        /// </summary>
        private void Cheat(string command) => Get<ChatManager>().SendTextMessage("/cmd " + command);

        // Waits until the server has answered every message sent before.
        private void Sync(int coins)
        {
            // Each call needs a coin count different from the current one, because StepUntil
            // returns before stepping once GetCoins already equals it, and then nothing is waited
            // for; the tests therefore pass rising values 7, 8, 9 and so on.
            Cheat("coins " + coins);
            StepUntil(() => Get<CoinsManager>().GetCoins() == coins);
        }

        private static Transform[] Rows(Component list)
        {
            // Rows are the children of the list's scroll content in sibling order, so index 0 is
            // the first child.
            var content = list.transform.Find("Scroll View/Viewport/Content");
            return Enumerable.Range(0, content.childCount).Select(content.GetChild).ToArray();
        }

        /// <summary>
        /// Reads each row's "Name" label; a row without that child throws, since Find then returns
        /// null.
        /// </summary>
        private static string[] Names(Component list) =>
            Rows(list).Select(row => row.Find("Name").GetComponent<TextMeshProUGUI>().text).ToArray();

        /// <summary>
        /// The name may be a slash-separated path such as "Content/PrimaryPalette/Colour3", which
        /// Transform.Find follows level by level.
        /// </summary>
        private static Button Child(Component parent, string name) => parent.transform.Find(name).GetComponent<Button>();

        private void CreateTeam(string name)
        {
            // Types the name into the first input field under the team list and clicks Create
            // without stepping, so callers step or Sync afterwards.
            var teams = Get<UITeamList>();
            teams.GetComponentInChildren<TMP_InputField>().text = name;
            Child(teams, "Create").onClick.Invoke();
        }

        [Fact]
        public void TeamButtonTogglesTheWindowAndCreateLeaveJoinSwitchItsPanels()
        {
            Play();
            var windows = Get<WindowManager>();
            var window = Get<TeamWindow>();
            var teams = Get<UITeamList>();
            var members = Get<UIMemberList>();
            var button = Find<Button>("TeamWindowButton");
            // Five other windows are opened first so the click can be shown to close them.
            Assert.False(window.IsShowing());
            windows.Show<InventoryView>();
            windows.Show<BuildingWindow>();
            windows.Show<CraftWindow>();
            windows.Show<ShopWindow>();
            windows.Show<MapWindow>();

            // The button shows the team window and leaves none of the five others showing, with
            // the team list active and the member panel hidden.
            button.onClick.Invoke();
            Assert.True(window.IsShowing());
            Assert.False(windows.GetWindow<InventoryView>().IsShowing() || windows.GetWindow<BuildingWindow>().IsShowing()
                || windows.GetWindow<CraftWindow>().IsShowing() || windows.GetWindow<ShopWindow>().IsShowing()
                || windows.GetWindow<MapWindow>().IsShowing());
            Assert.True(teams.gameObject.activeSelf);
            Assert.False(members.gameObject.activeSelf);

            // A whitespace-only name must add no row: after Sync, only the cheat-made Blue is
            // listed.
            CreateTeam("  ");
            Cheat("team Blue");
            Sync(7);
            Assert.Equal(new[] { "Blue" }, Names(teams));

            // Creating Red switches to the member panel once the player's row arrives; the creator
            // is admin and gets no Kick button on their own row.
            CreateTeam("Red");
            StepUntil(() => Rows(members).Length == 1);
            Assert.True(members.gameObject.activeSelf);
            Assert.False(teams.gameObject.activeSelf);
            Assert.Equal(new[] { "Blue", "Red" }, Names(teams));
            Assert.True(Get<TeamManager>().IsAdmin());
            Assert.Equal(new[] { "Player" }, Names(members));
            Assert.False(Rows(members)[0].Find("Kick").gameObject.activeSelf);

            // Leaving switches back to the team list and empties the member rows.
            Child(members, "Leave").onClick.Invoke();
            StepUntil(() => teams.gameObject.activeSelf);
            Assert.Empty(Rows(members));

            // Joining the first row, Blue, shows the member panel again, this time without admin
            // rights.
            Rows(teams)[0].Find("Join").GetComponent<Button>().onClick.Invoke();
            StepUntil(() => members.gameObject.activeSelf);
            Assert.False(Get<TeamManager>().IsAdmin());

            // A second click on the same button hides the window.
            button.onClick.Invoke();
            Assert.False(window.IsShowing());
        }

        [Fact]
        public void TeamRowsFollowTheServersAddRemoveAndJoinStatus()
        {
            Play();
            var teams = Get<UITeamList>();
            Cheat("team Red");
            Cheat("team Blue");
            // The status and remove commands naming 9 leave both rows in place; after the status
            // commands the first row's Join is disabled and the second's enabled.
            Cheat("team status 2 0");
            Cheat("team status 9 0");
            Cheat("team remove 9");
            Sync(7);
            Assert.Equal(new[] { "Red", "Blue" }, Names(teams));
            Assert.False(Rows(teams)[0].Find("Join").GetComponent<Button>().interactable);
            Assert.True(Rows(teams)[1].Find("Join").GetComponent<Button>().interactable);

            // After these two commands only Red remains, and its Join is enabled again.
            Cheat("team status 2 1");
            Cheat("team remove 3");
            Sync(8);
            Assert.Equal(new[] { "Red" }, Names(teams));
            Assert.True(Rows(teams)[0].Find("Join").GetComponent<Button>().interactable);
        }

        [Fact]
        public void JoinRequestsAreApprovedOrDeclinedInTurnAndAnAdminKicksMembers()
        {
            Play();
            // The search includes inactive objects, so the popup is found while it is hidden.
            var popup = Get<UIGameLayout>().GetComponentInChildren<UIJoinRequestManager>(true);
            var members = Get<UIMemberList>();
            var name = popup.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            Find<Button>("TeamWindowButton").onClick.Invoke();
            CreateTeam("Red");
            // Four requests queue up and the popup shows one at a time, starting with the first to
            // arrive.
            Cheat("joinrequest Ann");
            Cheat("joinrequest Bob");
            Cheat("joinrequest Cid");
            Cheat("joinrequest Dan");
            Cheat("team Blue");
            Sync(7);
            Assert.True(popup.IsShowing());
            Assert.Equal("Ann", name.text);

            // Approve and Decline each move straight to the next request without a frame being
            // stepped.
            Child(popup, "Approve").onClick.Invoke();
            Assert.Equal("Bob", name.text);
            Child(popup, "Decline").onClick.Invoke();
            Assert.Equal("Cid", name.text);
            Child(popup, "Approve").onClick.Invoke();
            // Approved requesters are listed after the player in approval order, declined Bob is
            // absent, and the admin sees Kick on other members' rows.
            Sync(8);
            Assert.Equal(new[] { "Player", "Ann", "Cid" }, Names(members));
            Assert.True(Rows(members)[1].Find("Kick").gameObject.activeSelf);

            // Kicking Ann leaves two rows; after leaving, the member list is empty and the popup
            // is hidden even though Dan's request was never answered.
            Rows(members)[1].Find("Kick").GetComponent<Button>().onClick.Invoke();
            StepUntil(() => Rows(members).Length == 2);
            Child(members, "Leave").onClick.Invoke();
            StepUntil(() => !Get<TeamManager>().IsInTeam());
            Sync(9);
            Assert.False(popup.IsShowing());
            Assert.Empty(Rows(members));

            // Blue has no members but the player; Red kept Cid when the player left it.
            var teams = Get<UITeamList>();
            Rows(teams)[1].Find("Join").GetComponent<Button>().onClick.Invoke();
            Sync(10);
            Assert.Equal(new[] { "Player" }, Names(members));
            // Leave and the next Join are sent back to back with one Sync covering both; rejoining
            // Red lists the player after Cid.
            Child(members, "Leave").onClick.Invoke();
            Rows(teams)[0].Find("Join").GetComponent<Button>().onClick.Invoke();
            Sync(11);
            Assert.Equal(new[] { "Cid", "Player" }, Names(members));
        }

        [Fact]
        public void JoinRequestsShowInArrivalOrder()
        {
            Play();
            var popup = Get<UIGameLayout>().GetComponentInChildren<UIJoinRequestManager>(true);
            var name = popup.transform.Find("Name").GetComponent<TextMeshProUGUI>();
            Cheat("joinrequest Ann");
            Cheat("joinrequest Bob");
            Cheat("joinrequest Cid");
            Sync(7);
            // Ann is approved before Dan's request arrives, so the late request joins the end of
            // the queue: Bob, then Cid, then Dan.
            Child(popup, "Approve").onClick.Invoke();
            Cheat("joinrequest Dan");
            Sync(8);
            Assert.Equal("Bob", name.text);

            Child(popup, "Decline").onClick.Invoke();
            Assert.Equal("Cid", name.text);
            Child(popup, "Decline").onClick.Invoke();
            Assert.Equal("Dan", name.text);
        }

        [Fact]
        public void SkinSelectorCyclesWithWrapAroundPaintsColoursAndRestoresThem()
        {
            // Runs without Play; the selector is reached through the window manager straight after
            // the scene is built.
            var window = Get<WindowManager>().GetWindow<SkinSelectorWindow>();
            var colours = Get<GameSettingsSystem>().SkinColors;
            // Forward from 2 wraps to 0, and two steps back from 0 go to 2 then 1, so 2 is the
            // last skin index.
            window.CurrentSkinIdx = 2;
            window.ForwardButton.onClick.Invoke();
            Assert.Equal(0, window.CurrentSkinIdx);
            window.BackwardButton.onClick.Invoke();
            window.BackwardButton.onClick.Invoke();
            Assert.Equal(1, window.CurrentSkinIdx);
            // Picks primary colour 3 and secondary colour 6, then steps back from skin 1 to skin 0
            // before the rebuild.
            Child(window, "Content/PrimaryPalette/Colour3").onClick.Invoke();
            Child(window, "Content/SecondaryPalette/Colour6").onClick.Invoke();
            window.BackwardButton.onClick.Invoke();

            // Build keeps the preferences file, so the selector must come back with skin 0 and
            // colours 3 and 6, show only Skin0, and paint its Body and Trim from the settings'
            // colour list at those indices.
            Build();
            window = Get<WindowManager>().GetWindow<SkinSelectorWindow>();
            var skin = window.transform.Find("Content/SkinContainer/Skin0");
            Assert.Equal((0, 3, 6), (window.CurrentSkinIdx, window.CurrentPrimaryColorIdx, window.CurrentSecondaryColorIdx));
            Assert.True(skin.gameObject.activeSelf);
            Assert.False(window.transform.Find("Content/SkinContainer/Skin1").gameObject.activeSelf);
            Assert.Equal(colours[3], skin.Find("Body").GetComponent<Image>().color);
            Assert.Equal(colours[6], skin.Find("Trim").GetComponent<Image>().color);
        }
    }
}
