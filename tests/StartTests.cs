/*
 * Checks the first run: the scene starts in Loading with the status "Disconnected", then after
 * gameplay and one more frame the best server is "local-1", the connection is Connected and the
 * status text follows.
 */
using Game.Managers.ConnectionManager;
using Game.Managers.GameManager;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : Scene
    {
        [Fact]
        public void FetchesTheServersConnectsAndReachesGameplayWithTheStatusText()
        {
            var status = Find<TextMeshProUGUI>("Status");
            Assert.Equal(GameState.Loading, Get<GameManager>().State);
            Assert.Equal("Disconnected", status.text);

            Play();
            Step();

            Assert.Equal("local-1", Get<ServerList>().GetBestServer().Label);
            Assert.Equal(ConnectionManager.EState.Connected, Get<ConnectionManager>().GetState());
            Assert.Equal("Connected", status.text);
        }
    }
}
