/*
 * Gives typed access to one user-scoped string setting through ApplicationSettingsBase. Default is
 * one shared instance, wrapped by Synchronized so that calls from several threads are serialized.
 */
namespace CalteTor.Relay.Properties {
    
    /// <summary>
    /// The relay card's serial port, kept per user between runs.
    /// </summary>
    internal sealed class RelaySettings : global::System.Configuration.ApplicationSettingsBase {
        
        private static RelaySettings defaultInstance = ((RelaySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new RelaySettings())));
        
        public static RelaySettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Port {
            get {
                return ((string)(this["Port"]));
            }
            set {
                this["Port"] = value;
            }
        }
    }
}
