/*
 * Chooses a frame-rate cap every frame from the game's state and applies it to Unity, with
 * optional sliders in the in-game settings menu. Awake binds all config entries first, then
 * registers them as menu options only when the options plugin is loaded. Each Update asks
 * CalculateDesiredFps for a limit, where the first matching state wins: unfocused, no run, paused,
 * then gameplay, else -1 for uncapped. Update then turns VSync off when needed and writes the
 * target only when it differs. On quit the gameplay value is written back.
 */
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using RoR2;
using RoR2.UI;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace BetterFpsLimiter
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(RiskOfOptionsGUID, BepInDependency.DependencyFlags.SoftDependency)]
    public class BetterFpsLimiterPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.LANMETO.betterfpslimiter";
        public const string PluginName = "Better FPS Limiter";
        public const string PluginVersion = "1.0.0";
        private const string RiskOfOptionsGUID = "com.rune580.riskofoptions";

        // Config Bindings
        private ConfigEntry<bool> _enableCustomGameplayFps;
        private ConfigEntry<int> _gameplayFpsLimit;
        private ConfigEntry<bool> _forceDisableVSync;

        private ConfigEntry<bool> _limitInMenu;
        private ConfigEntry<int> _menuFpsLimit;

        private ConfigEntry<bool> _limitOnPause;
        private ConfigEntry<int> _pauseFpsLimit;

        private ConfigEntry<bool> _limitWhenUnfocused;
        private ConfigEntry<int> _unfocusedFpsLimit;

        /// <summary>
        /// InitConfig must run before SetupRiskOfOptions, because every option widget wraps one of
        /// the entries and would otherwise receive null. The presence check keeps the soft
        /// dependency's types from being touched when that plugin is absent.
        /// </summary>
        private void Awake()
        {
            InitConfig();

            if (BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey(RiskOfOptionsGUID))
            {
                SetupRiskOfOptions();
            }

            Logger.LogInfo($"{PluginName} v{PluginVersion} loaded successfully!");
        }

        /// <summary>
        /// Each section and key pair identifies a value in the config file, so a saved value
        /// overrides these defaults. Renaming a key starts a new entry at its default and leaves
        /// the old value unread.
        /// </summary>
        private void InitConfig()
        {
            // Gameplay
            _enableCustomGameplayFps = Config.Bind(
                "Gameplay", 
                "Enable Custom Gameplay FPS", 
                true, 
                "If true, applies a custom FPS limit during active runs (allows setting values above the vanilla 144 Hz cap).\nIf false, FPS is uncapped (-1 / Unlimited) during gameplay."
            );
            _gameplayFpsLimit = Config.Bind(
                "Gameplay", 
                "Gameplay FPS Limit", 
                240, 
                "Target FPS limit during active gameplay."
            );
            _forceDisableVSync = Config.Bind(
                "Gameplay", 
                "Force Disable VSync", 
                true, 
                "If true, forces VSync off at all times.\nNOTE: Unity ignores targetFrameRate FPS limits while VSync is enabled."
            );

            // Menu
            _limitInMenu = Config.Bind(
                "Menu & Logbook", 
                "Limit FPS in Menu", 
                true, 
                "If true, limits FPS while in the Main Menu, Logbook, and Character Select lobby to prevent unnecessary GPU load."
            );
            _menuFpsLimit = Config.Bind(
                "Menu & Logbook", 
                "Menu FPS Limit", 
                60, 
                "Target FPS limit while in the Main Menu, Logbook, and lobby."
            );

            // Pause
            _limitOnPause = Config.Bind(
                "Pause", 
                "Limit FPS on Pause", 
                true, 
                "If true, limits FPS while the pause menu (Esc) is open."
            );
            _pauseFpsLimit = Config.Bind(
                "Pause", 
                "Pause FPS Limit", 
                60, 
                "Target FPS limit while the game is paused."
            );

            // Alt-Tab / Unfocused
            _limitWhenUnfocused = Config.Bind(
                "Alt-Tab", 
                "Limit FPS When Unfocused", 
                true, 
                "If true, limits FPS when the game window is unfocused or minimized (Alt-Tab)."
            );
            _unfocusedFpsLimit = Config.Bind(
                "Alt-Tab", 
                "Unfocused FPS Limit", 
                60, 
                "Target FPS limit when the game window is unfocused or in the background."
            );
        }

        /// <summary>
        /// NoInlining keeps the options library's types out of Awake's compiled body, so Awake can
        /// run without that assembly. This method is reached only after the presence check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetupRiskOfOptions()
        {
            ModSettingsManager.SetModDescription("Better FPS limiter for Alt-Tab, Main Menu/Logbook, and Pause states, plus custom 144+ Hz framerate cap support.");

            ModSettingsManager.AddOption(new CheckBoxOption(_enableCustomGameplayFps));
            // These min and max values bound only the menu slider. Values typed into the config
            // file pass through to Update unchanged.
            ModSettingsManager.AddOption(new IntSliderOption(_gameplayFpsLimit, new IntSliderConfig { min = 30, max = 540 }));
            ModSettingsManager.AddOption(new CheckBoxOption(_forceDisableVSync));

            ModSettingsManager.AddOption(new CheckBoxOption(_limitInMenu));
            ModSettingsManager.AddOption(new IntSliderOption(_menuFpsLimit, new IntSliderConfig { min = 15, max = 240 }));

            ModSettingsManager.AddOption(new CheckBoxOption(_limitOnPause));
            ModSettingsManager.AddOption(new IntSliderOption(_pauseFpsLimit, new IntSliderConfig { min = 15, max = 240 }));

            ModSettingsManager.AddOption(new CheckBoxOption(_limitWhenUnfocused));
            ModSettingsManager.AddOption(new IntSliderOption(_unfocusedFpsLimit, new IntSliderConfig { min = 5, max = 144 }));
        }

        /// <summary>
        /// Runs every frame, so the state checks and the cached comparison stay cheap. Nothing here
        /// sets vSyncCount back to a nonzero value, so once turned off it stays off unless other
        /// code changes it.
        /// </summary>
        private void Update()
        {
            int desiredFps = CalculateDesiredFps();

            // Force VSync off if requested or if we are applying a custom limit (VSync ignores Application.targetFrameRate).
            if (_forceDisableVSync.Value || desiredFps > 0)
            {
                // With force disabled and a result of -1, VSync is left as the game set it, so
                // uncapped gameplay can still follow the display refresh.
                if (QualitySettings.vSyncCount != 0)
                {
                    QualitySettings.vSyncCount = 0;
                }
            }

            // Update framerate only when it changes to minimize overhead.
            if (Application.targetFrameRate != desiredFps)
            {
                Application.targetFrameRate = desiredFps;
            }
        }

        /// <summary>
        /// Order decides overlaps, because the first enabled match returns. With the defaults, a
        /// paused run while alt-tabbed returns the unfocused limit rather than the pause limit. A
        /// focused, unpaused run returns 240. With every toggle off, the result is -1.
        /// </summary>
        private int CalculateDesiredFps()
        {
            // 1. Priority: Alt-Tab (Unfocused)
            if (_limitWhenUnfocused.Value && !Application.isFocused)
            {
                return _unfocusedFpsLimit.Value;
            }

            // 2. Priority: Main Menu/Logbook (RoR2.Run.instance is null when at menu/lobby)
            if (_limitInMenu.Value && RoR2.Run.instance == null)
            {
                return _menuFpsLimit.Value;
            }

            // 3. Priority: Pause Menu
            if (_limitOnPause.Value && IsGamePaused())
            {
                return _pauseFpsLimit.Value;
            }

            // 4. Normal Gameplay
            if (_enableCustomGameplayFps.Value)
            {
                return _gameplayFpsLimit.Value;
            }

            // Vanilla Unlimited (-1)
            return -1;
        }

        /// <summary>
        /// Either source is enough to count as paused. A null instance list is treated the same as
        /// no open pause screen.
        /// </summary>
        private static bool IsGamePaused()
        {
            // Checks RoR2 PauseManager
            if (PauseManager.isPaused)
            {
                return true;
            }

            // Check active Pause Screen instances (Esc menu)
            if (PauseScreenController.instancesList != null && PauseScreenController.instancesList.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The last Update may have left a menu, pause or unfocused cap in place. This writes the
        /// gameplay cap instead, or -1 when custom gameplay FPS is off.
        /// </summary>
        private void OnApplicationQuit()
        {
            Application.targetFrameRate = _enableCustomGameplayFps.Value ? _gameplayFpsLimit.Value : -1;
        }
    }
}
