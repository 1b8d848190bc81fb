/*
 * Per-user application settings exposing one string, AccessToken, through the shared Default
 * instance; assigned values persist only once Save is called.
 */
using System.Configuration;

namespace AltaRo.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static readonly Settings Default = new Settings();

        [UserScopedSetting]
        public string AccessToken
        {
            get { return (string)this["AccessToken"]; }
            set { this["AccessToken"] = value; }
        }
    }
}
