/*
 * Exercises gameplay services over a live connection: chat sending and display, chat prefix
 * routing, the coin and child counters driven by server messages and their signals, the border
 * warning and the critical damage label. The tests call Play, drive the server through "/cmd" chat
 * commands and wait with StepUntil for the effect. The sent and received byte counters of the
 * ConnectionManager show whether anything went over the connection.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Managers.ChatManager;
using Game.Managers.ChildManager;
using Game.Managers.CoinsManager;
using Game.Managers.ConnectionManager;
using Game.Managers.SettingsManager;
using Game.UI.BorderWarning;
using Game.UI.CriticalDamage;
using ServerDefinitions;
using TMPro;
using UnityEngine;
using Xunit;
using Zenject;

namespace Tests
{
    public class GameplayTests : Scene
    {
        /// <summary>
        /// Routes by prefix: plain text is public chat, "/team" is team chat and "/cmd" is a server
        /// command.
        /// </summary>
        private void Send(string text) => Get<ChatManager>().SendTextMessage(text);

        /// <summary>
        /// Byte counter of the connection, so an unchanged value after a send means nothing was
        /// sent.
        /// </summary>
        private int SentBytes => Get<ConnectionManager>().GetSendedBytes();

        [Fact]
        public void IncomingChatIsShownAndPublicChatSentOnlyWhileTheChatSettingIsOn()
        {
            var chat = Find<TextMeshProUGUI>("ChatText");
            Play();
            // Surrounding spaces are trimmed, and the line is shown with the prefix "1: ".
            Send("  hello  ");
            StepUntil(() => chat.text == "1: hello");

            // With the Chat setting off, a public message is not sent at all, so the sent byte
            // count is unchanged three frames later.
            Get<SettingsManager>().Chat = false;
            var sent = SentBytes;
            Send("bye");
            Step(3);
            Assert.Equal(sent, SentBytes);

            // Team chat is sent regardless; the server's echo arrives but is not shown.
            var received = Get<ConnectionManager>().GetReceivedBytes();
            Send("/team hi");
            StepUntil(() => Get<ConnectionManager>().GetReceivedBytes() > received);
            // Three extra frames give the echo time to reach the chat text if it were going to be
            // shown.
            Step(3);
            Assert.Equal("1: hello", chat.text);
        }

        [Fact]
        public void SendTextMessageRoutesByPrefixAndDropsBlankInput()
        {
            var chat = Find<TextMeshProUGUI>("ChatText");
            Play();
            var sent = SentBytes;
            // Blank text and the bare "/cmd" and "/team" prefixes with nothing after them are
            // dropped before sending.
            Send("   ");
            Send("/cmd");
            Send("/team");
            Step(3);
            Assert.Equal(sent, SentBytes);

            Send("/team hi there");
            // Team lines come back tagged "[team]", and "/cmd coins 7" sets the coin balance to 7.
            StepUntil(() => chat.text == "1: [team] hi there");
            Send("/cmd coins 7");
            StepUntil(() => Get<CoinsManager>().GetCoins() == 7);
            // Prefixes count only at the start of the text, so this line goes out unchanged as
            // public chat.
            Send("hi /team /cmd");
            StepUntil(() => chat.text == "1: hi /team /cmd");
        }

        [Fact]
        public void CoinsFollowAuthorizedCoinsUpdatedAndLoggedOut()
        {
            var coins = Get<CoinsManager>();
            var bus = Get<SignalBus>();
            var ready = new List<string>();
            var balances = new List<int>();
            // Each handler reads GetCoins when its signal fires, so the recorded pair shows the
            // balance already in place at that moment.
            bus.Subscribe<CoinsManagerReadySignal>(s => ready.Add(s.Flag + " " + coins.GetCoins()));
            bus.Subscribe<CoinsUpdatedSignal>(s => balances.Add(s.Coins));
            // The manager reports ready even before any connection.
            Assert.True(coins.IsReady());

            Play();
            StepUntil(() => balances.Count == 1);
            // After Play, a ready signal with Flag false and 0 coins comes first, then one with
            // true and the authorized balance of 100.
            Assert.Equal(new[] { "False 0", "True 100" }, ready);
            Assert.Equal(100, coins.GetCoins());

            Send("/cmd coins 50");
            Send("/cmd logout");
            StepUntil(() => balances.Count == 3);
            // Logging out zeroes the balance and fires both a coins update and a ready signal, and
            // the manager stays ready.
            Assert.Equal(new[] { 100, 50, 0 }, balances);
            Assert.Equal(new[] { "False 0", "True 100", "True 50", "True 0" }, ready);
            Assert.Equal(0, coins.GetCoins());
            Assert.True(coins.IsReady());
        }

        [Fact]
        public void ChildrenAreCountedPerTypeAndResetOnPlayerDespawn()
        {
            var children = Get<ChildManager>();
            var bus = Get<SignalBus>();
            var updates = new List<string>();
            var resets = 0;
            bus.Subscribe<ChildCountUpdatedSignal>(s => updates.Add(s.EntityType + " " + s.Count));
            bus.Subscribe<ChildCountResetSignal>(() => resets++);
            Play();

            Send("/cmd child add 1");
            Send("/cmd child add 1");
            Send("/cmd child add 2");
            Send("/cmd child remove 2");
            Send("/cmd child remove 99");
            // Only four updates arrive, because the removal whose id matches no child changes
            // nothing and fires nothing.
            StepUntil(() => updates.Count == 4);
            Assert.Equal(1, children.GetChildCount(EntityType.Animal));
            Assert.Equal(1, children.GetChildCount(EntityType.Building));
            Assert.Equal(0, children.GetChildCount(EntityType.Player));
            Assert.False(children.HasChild(2));
            Assert.True(children.HasChild(3));

            // Despawning the player fires one reset signal and clears counts and children without
            // firing any per-type update signals.
            Send("/cmd despawn");
            StepUntil(() => resets == 1);
            Assert.Equal(new[] { "Animal 1", "Animal 2", "Building 1", "Animal 1" }, updates);
            Assert.Equal(0, children.GetChildCount(EntityType.Animal));
            Assert.False(children.HasChild(3));
        }

        [Fact]
        public void BorderWarningFollowsReplicationAndHidesWhenGameplayEnds()
        {
            var warning = Get<BorderWarning>().gameObject;
            Play();
            Assert.False(warning.activeSelf);
            Send("/cmd border out");
            // The warning follows the server's border state both ways, and a disconnect hides it
            // even though the last state was outside.
            StepUntil(() => warning.activeSelf);
            Send("/cmd border in");
            StepUntil(() => !warning.activeSelf);
            Send("/cmd border out");
            StepUntil(() => warning.activeSelf);

            Get<ConnectionManager>().Disconnect();
            StepUntil(() => !warning.activeSelf);
        }

        [Fact]
        public void CriticalDamageShowsALocalizedLabelThatRisesAndIsDespawned()
        {
            PlayWithThePlayerAt(new Vector3(2f, 3f, 0f), 20f);
            Send("/cmd crit");
            StepUntil(() => Object.FindObjectsOfType<UICriticalDamage>().Any());
            var label = Find<UICriticalDamage>();
            var rect = label.GetRectTransform();
            var start = rect.anchoredPosition.y;
            // The label starts over the player, 2 units left of the camera: -2 × 72 = -144 pixels
            // from the canvas centre.
            Near(new Vector2(-144f, 0f), rect.anchoredPosition);
            // The text is localized, and the label is parented under an object named "Critical".
            Assert.Equal("Critical!", label.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("Critical", label.transform.parent.name);

            // The label rises over time: partway after 30 frames, and after 65 it has risen
            // exactly 100 pixels and has been deactivated.
            Step(30);
            Assert.InRange(rect.anchoredPosition.y, start + 1, start + 99);
            Step(35);
            Assert.False(label.gameObject.activeSelf);
            Assert.Equal(start + 100, rect.anchoredPosition.y, 3);
        }
    }
}
