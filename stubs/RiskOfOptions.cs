// Small working replacement for the options mod: its description and options in the order its
// settings panel lists them, each set from text as that panel does.
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static string Description { get; set; }

        public static List<BaseOption> Options { get; } = new List<BaseOption>();

        /// <summary>
        /// One static string for every caller in this stub; the real manager files the description
        /// under the calling mod.
        /// </summary>
        public static void SetModDescription(string description)
        {
            Description = description;
        }

        public static void AddOption(BaseOption option)
        {
            Options.Add(option);
        }
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class IntSliderConfig
    {
        public int min;
        public int max;
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        private readonly ConfigEntryBase _configEntry;

        protected BaseOption(ConfigEntryBase configEntry)
        {
            _configEntry = configEntry;
        }

        public virtual void SetValue(string text)
        {
            _configEntry.SetSerializedValue(text);
        }
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> configEntry) : base(configEntry)
        {
        }
    }

    public class IntSliderOption : BaseOption
    {
        private readonly IntSliderConfig _config;

        public IntSliderOption(ConfigEntry<int> configEntry, IntSliderConfig config) : base(configEntry)
        {
            _config = config;
        }

        // The slider holds the value within its min..max.
        public override void SetValue(string text)
        {
            int value = Math.Max(_config.min, Math.Min(_config.max, int.Parse(text, CultureInfo.InvariantCulture)));
            base.SetValue(value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
