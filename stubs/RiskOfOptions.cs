// Stand-in for the settings menu library: it keeps the options added, in order, for the menu.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static readonly List<BaseOption> Options = new List<BaseOption>();

        /// <summary>
        /// This only appends to a public list; Risk Of Options registers the option in its menu
        /// under the calling mod.
        /// </summary>
        public static void AddOption(BaseOption option) => Options.Add(option);
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class StepSliderConfig
    {
        public float min;
        public float max;
        public float increment;
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public readonly ConfigEntryBase Setting;

        protected BaseOption(ConfigEntryBase setting) => Setting = setting;
    }

    public class StepSliderOption : BaseOption
    {
        public readonly StepSliderConfig Config;

        public StepSliderOption(ConfigEntry<float> setting, StepSliderConfig config) : base(setting) => Config = config;
    }

    public class ChoiceOption : BaseOption
    {
        public ChoiceOption(ConfigEntryBase setting) : base(setting)
        {
        }
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> setting) : base(setting)
        {
        }
    }
}
