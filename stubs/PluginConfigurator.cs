// A small working replacement for PluginConfigurator, the config-menu library that the game's mods share: each
// plug-in's configurator holds a panel of headers and buttons, which the game's menu (here the example) shows and clicks.
using System;
using System.Collections.Generic;
using PluginConfig.API.Fields;

namespace PluginConfig.API
{
    public class PluginConfigurator
    {
        public static readonly List<PluginConfigurator> configurators = new List<PluginConfigurator>();
        public readonly ConfigPanel rootPanel = new ConfigPanel();
        public string iconURL;

        public static PluginConfigurator Create(string displayName, string guid)
        {
            PluginConfigurator config = new PluginConfigurator();
            configurators.Add(config);
            return config;
        }

        public void SetIconWithURL(string url) => iconURL = url;
    }
}

namespace PluginConfig.API.Fields
{
    // Holds its headers and buttons in the order they were made.
    public class ConfigPanel
    {
        public readonly List<object> fields = new List<object>();
    }
}

namespace PluginConfig.API.Decorators
{
    public class ConfigHeader
    {
        public string text;

        public ConfigHeader(ConfigPanel parentPanel, string text, int textSize)
        {
            this.text = text;
            parentPanel.fields.Add(this);
        }
    }
}

namespace PluginConfig.API.Functionals
{
    public class ButtonField
    {
        public string displayName;
        public event Action onClick;

        public ButtonField(ConfigPanel parentPanel, string displayName, string guid)
        {
            this.displayName = displayName;
            parentPanel.fields.Add(this);
        }

        public void Click() => onClick?.Invoke();
    }
}
