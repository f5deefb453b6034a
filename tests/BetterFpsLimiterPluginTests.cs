/*
 * Drives the plug-in the way the host would: Load creates it and sends Awake, and Frame sends
 * Update and reads back the frame-rate target it wrote. Between frames each test changes static
 * game state (run, pause, Esc menu, focus) or rewrites config entries by section and key, then
 * checks targetFrameRate and vSyncCount. The plug-in's config lives on its own instance, but every
 * other piece of state here is static, so the constructor puts it back to the engine's starting
 * values.
 */
using BepInEx;
using BepInEx.Bootstrap;
using RiskOfOptions;
using RoR2;
using RoR2.UI;
using UnityEngine;
using Xunit;

namespace BetterFpsLimiter.Tests
{
    // One class: the stand-ins' state is static, and tests in one class never run at once.
    public class BetterFpsLimiterPluginTests
    {
        public BetterFpsLimiterPluginTests()
        {
            Chainloader.PluginInfos.Clear();
            ModSettingsManager.Description = null;
            ModSettingsManager.Options.Clear();
            Application.targetFrameRate = -1;
            Application.isFocused = true;
            QualitySettings.vSyncCount = 1;
            Run.instance = null;
            PauseManager.isPaused = false;
            PauseScreenController.instancesList.Clear();
        }

        private static BetterFpsLimiterPlugin Load()
        {
            var plugin = new BetterFpsLimiterPlugin();
            plugin.SendMessage("Awake");
            return plugin;
        }

        private static int Frame(BetterFpsLimiterPlugin plugin)
        {
            plugin.SendMessage("Update");
            return Application.targetFrameRate;
        }

        [Fact]
        public void LoadedWithNoRun_CapsAtMenuLimitWithVSyncOff()
        {
            // With no run, the menu limit of 60 applies, and VSync is forced off by default.
            Assert.Equal(60, Frame(Load()));
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void States_ApplyInOrder()
        {
            var plugin = Load();
            Run.instance = new Run();
            Assert.Equal(240, Frame(plugin));
            // The pause limit is set to 30 so that the pause case can be told apart from the
            // gameplay cap of 240.
            plugin.Config["Pause", "Pause FPS Limit"].SetSerializedValue("30");
            PauseManager.isPaused = true;
            Assert.Equal(30, Frame(plugin));
            PauseManager.isPaused = false;
            PauseScreenController.instancesList.Add(new PauseScreenController());
            // The pause flag is off, but an open Esc menu still gives the pause limit.
            Assert.Equal(30, Frame(plugin));
            plugin.Config["Alt-Tab", "Unfocused FPS Limit"].SetSerializedValue("10");
            Application.isFocused = false;
            // Losing focus takes priority over the Esc menu, which is still open.
            Assert.Equal(10, Frame(plugin));
            Application.isFocused = true;
            Run.instance = null;
            // The Esc menu is still listed, yet with no run the menu limit of 60 applies.
            Assert.Equal(60, Frame(plugin));
        }

        [Fact]
        public void LimitsOff_UncapsAndVSyncIsLeftUnlessForcedOrCapped()
        {
            var plugin = Load();
            plugin.Config["Gameplay", "Force Disable VSync"].SetSerializedValue("false");
            Assert.Equal(60, Frame(plugin));
            // Forcing is off, yet VSync still drops to 0 while the menu cap is in force.
            Assert.Equal(0, QualitySettings.vSyncCount);

            QualitySettings.vSyncCount = 1;
            plugin.Config["Menu & Logbook", "Limit FPS in Menu"].SetSerializedValue("false");
            plugin.Config["Pause", "Limit FPS on Pause"].SetSerializedValue("false");
            plugin.Config["Gameplay", "Enable Custom Gameplay FPS"].SetSerializedValue("false");
            PauseManager.isPaused = true;
            // -1 is the engine's uncapped value; with every limit off, VSync keeps the 1 set
            // above.
            Assert.Equal(-1, Frame(plugin));
            Assert.Equal(1, QualitySettings.vSyncCount);

            plugin.Config["Gameplay", "Force Disable VSync"].SetSerializedValue("true");
            Assert.Equal(-1, Frame(plugin));
            Assert.Equal(0, QualitySettings.vSyncCount);
        }

        [Fact]
        public void Quit_LeavesGameplayCap()
        {
            var plugin = Load();
            Assert.Equal(60, Frame(plugin));
            plugin.SendMessage("OnApplicationQuit");
            // Quit leaves the gameplay cap of 240 rather than the menu's 60; with gameplay
            // limiting off it leaves -1.
            Assert.Equal(240, Application.targetFrameRate);

            plugin.Config["Gameplay", "Enable Custom Gameplay FPS"].SetSerializedValue("false");
            plugin.SendMessage("OnApplicationQuit");
            Assert.Equal(-1, Application.targetFrameRate);
        }

        [Fact]
        public void Options_RegisteredOnlyWhenOptionsModIsLoaded()
        {
            Load();
            Assert.Empty(ModSettingsManager.Options);
            Assert.Null(ModSettingsManager.Description);

            Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
            var plugin = Load();
            Assert.Equal(9, ModSettingsManager.Options.Count);
            Assert.NotNull(ModSettingsManager.Description);
            // 1000 is clamped by IntSliderOption.SetValue; the expected 540 below shows the second
            // option drives the gameplay cap and its slider tops out there.
            ModSettingsManager.Options[1].SetValue("1000");
            Run.instance = new Run();
            Assert.Equal(540, Frame(plugin));
        }
    }
}
