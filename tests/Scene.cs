// The tests' host: one game-server stand-in for the run, reached through the HTTP proxy as ./start
// does, and a fresh scene from the example's SceneBuilder for each test, stepped frame by frame.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Example;
using Game.Managers.EntityManager;
using Game.Managers.GameManager;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public abstract class Scene : IDisposable
    {
        protected static readonly GameServer.Server Server = new GameServer.Server();
        private static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");

        static Scene()
        {
            int port = Server.Start();
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port, true);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Prefs);
        }

        protected SceneContext Context;
        protected DiContainer Container => Context.Container;

        protected Scene()
        {
            Engine.Reset();
            File.Delete(Prefs);
            Server.FailAnnouncement = Server.FailMirror = Server.StatusFalse = false;
            Server.Announcement = null;
            Server.Version = "1.0.0";
            Build();
        }

        // Builds the scene again, as the next run of the program would, keeping the saved preferences.
        protected void Build()
        {
            Engine.Reset();
            Application.version = "1.0.0";
            Context = SceneBuilder.Build();
            Engine.Step(1f / 60f);
        }

        protected T Get<T>() => Container.Resolve<T>();

        protected static T Find<T>(string name = null) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().First(c => name == null || c.name == name);

        protected void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            for (var i = 0; i < frames; i++) Engine.Step(deltaTime);
        }

        // Steps frames, a few milliseconds apart, until the condition holds; fails after five seconds.
        protected void StepUntil(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                Engine.Step(1f / 60f);
                Thread.Sleep(2);
            }
        }

        // Compares canvas positions to a thousandth of a unit.
        protected static void Near(Vector2 expected, Vector2 actual)
        {
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
        }

        protected void Play() => StepUntil(() => Get<GameManager>().State == GameState.Gameplay);

        // Plays, puts the spawned player at the position and the mouse the given pixels right of the screen's
        // centre, and steps a frame so the camera follows.
        protected void PlayWithThePlayerAt(Vector3 position, float mouseRight)
        {
            Play();
            StepUntil(() => Get<EntityManager>().PlayerEntity != null);
            Get<EntityManager>().PlayerEntity.GetTransform().position = position;
            Input.mousePosition = new Vector3(Screen.width / 2f + mouseRight, Screen.height / 2f, 0f);
            Step();
        }

        public void Dispose() => Engine.Reset();
    }
}
