/*
 * Holds constant strings naming a plugin's GUID, display name and version.
 */
namespace FuckObberio
{
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "Fuck Obberio";
        public const string PLUGIN_NAME = "Fuck Obberio";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
