// The start: does Unity's part on the stand-ins. It starts the stand-in game server, loads the
// first scene (the menu, or the scene named as the argument), seeds Random from the clock, prints
// every log line and reads typed commands from standard input until quit or the end of input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Game
    {
        static List<Tuple<FieldInfo, object>> statics;

        /// <summary>A fresh game, as Unity gives on every play: the game's static fields at their first values, the stand-ins at their start.</summary>
        public static void Start(string prefsPath, string firstScene = "menu")
        {
            if (statics == null)
                statics = typeof(GameSettingsScript).Assembly.GetTypes()
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly && !f.DeclaringType.ContainsGenericParameters)
                    .Select(f => Tuple.Create(f, f.GetValue(null))).ToList();
            foreach (var field in statics)
                field.Item1.SetValue(null, field.Item2);

            Engine.Reset();
            PlayerPrefs.Path = prefsPath;
            PlayerPrefs.Load();
            Environment.SetEnvironmentVariable("http_proxy", GameServer.Start());
            Scenes.Register();
            Engine.LoadScene(firstScene);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            Game.Start(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "game.prefs", args.Length > 0 ? args[0] : "menu");
            UnityEngine.Random.InitState(Environment.TickCount);
            GameServer.Version = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? GameServer.Version;
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                string output = Commands.Run(line);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
