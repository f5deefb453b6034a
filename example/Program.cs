// Does the game's part: records the installed mods and creates the plug-in, as the mod loader does,
// and sends it Awake, Update each frame and OnApplicationQuit, as the engine does. Each line of
// standard input changes one thing, then a frame runs.
using BepInEx;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using System;
using System.Linq;
using UnityEngine;

namespace BetterFpsLimiter.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The options mod must be recorded before the plug-in is created and woken, as the
            // loader does; the options test shows registration happens at Awake only when this
            // GUID is present.
            if (args.Contains("--riskofoptions"))
            {
                Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
            }

            var plugin = new BetterFpsLimiterPlugin();
            plugin.SendMessage("Awake");
            // Without the flag the list stays empty, so the summary line prints only when options
            // were registered.
            if (ModSettingsManager.Options.Count > 0)
            {
                Console.WriteLine($"{ModSettingsManager.Description} ({ModSettingsManager.Options.Count} options)");
            }

            string line;
            // End of input ends the loop just as "quit" does, and OnApplicationQuit still runs
            // after either.
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                // At most two parts, so spaces inside a key survive: "set Pause/Pause FPS
                // Limit=30" gives "set" and "Pause/Pause FPS Limit=30".
                string[] words = line.Split(' ', 2);
                // Only the exact word "on" gives true; "off" or any other word turns the state
                // off, and set and option ignore it.
                bool on = words[1] == "on";
                switch (words[0])
                {
                    case "focus":
                        Application.isFocused = on;
                        break;
                    case "run":
                        Run.instance = on ? new Run() : null;
                        break;
                    case "pause":
                        PauseManager.isPaused = on;
                        break;
                    case "escmenu":
                        // Cleared first, so at most one pause screen is ever counted and "escmenu
                        // off" leaves none.
                        PauseScreenController.instancesList.Clear();
                        if (on)
                        {
                            PauseScreenController.instancesList.Add(new PauseScreenController());
                        }
                        break;
                    case "set":
                        // "Pause/Pause FPS Limit=30" splits into section "Pause", key "Pause FPS
                        // Limit" and text "30".
                        string[] setting = words[1].Split('/', '=');
                        plugin.Config[setting[0], setting[1]].SetSerializedValue(setting[2]);
                        break;
                    case "option":
                        string[] option = words[1].Split(' ');
                        // Input numbers options from 1: "option 2 1000" sets Options[1], and a
                        // slider option clamps the value to its range.
                        ModSettingsManager.Options[int.Parse(option[0]) - 1].SetValue(option[1]);
                        break;
                }
                // A frame runs after every line, unknown commands included, so each printed line
                // shows the state after that change.
                plugin.SendMessage("Update");
                Console.WriteLine($"{line}: targetFrameRate {Application.targetFrameRate}, vSyncCount {QualitySettings.vSyncCount}");
            }

            plugin.SendMessage("OnApplicationQuit");
            Console.WriteLine($"quit: targetFrameRate {Application.targetFrameRate}");
        }
    }
}
