namespace CalteTor.Relay.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class RelayResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RelayResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalteTor.Relay.Properties.RelayResources", typeof(RelayResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Relay_Config {
            get {
                return ResourceManager.GetString("Relay_Config", resourceCulture);
            }
        }
        
        public static string Relay_Port {
            get {
                return ResourceManager.GetString("Relay_Port", resourceCulture);
            }
        }
        
        public static string Relay_PortHint {
            get {
                return ResourceManager.GetString("Relay_PortHint", resourceCulture);
            }
        }
        
        public static string Relay_RelayBoard {
            get {
                return ResourceManager.GetString("Relay_RelayBoard", resourceCulture);
            }
        }
    }
}
