/*
 * Unity's part of the start: builds the scene, runs it at 60 frames a second and prints the log
 * and each text that changes on screen. Each line typed on standard input is sent as the chat box
 * sends it; the run ends a few seconds after standard input closes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Game.Managers.ChatManager;
using Game.Managers.CoinsManager;
using TMPro;
using UnityEngine;
using Zenject;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Application.version = "1.0.0";
            var context = SceneBuilder.Build();
            context.Container.Resolve<SignalBus>().Subscribe<CoinsUpdatedSignal>(s => Console.WriteLine("Coins: " + s.Coins));

            var chat = context.Container.Resolve<ChatManager>();
            // Standard input is read on its own thread; a null line marks its end.
            var lines = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                string line;
                do
                {
                    line = Console.ReadLine();
                    lines.Enqueue(line);
                } while (line != null);
            }) { IsBackground = true }.Start();

            var shown = new Dictionary<TextMeshProUGUI, string>();
            var clock = Stopwatch.StartNew();
            var closedAt = -1.0;
            for (var frame = 1; closedAt < 0 || clock.Elapsed.TotalSeconds < closedAt + 3; frame++)
            {
                while (lines.TryDequeue(out var line))
                {
                    if (line == null)
                    {
                        closedAt = clock.Elapsed.TotalSeconds;
                    }
                    else
                    {
                        chat.SendTextMessage(line);
                    }
                }
                Engine.Step(1f / 60f);
                foreach (var text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
                {
                    if (!string.IsNullOrEmpty(text.text) && (!shown.TryGetValue(text, out var old) || old != text.text))
                    {
                        Console.WriteLine($"[{text.name}] {text.text}");
                    }
                    shown[text] = text.text;
                }
                var wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            UnityEngine.Object.Destroy(context.gameObject);
        }
    }
}
