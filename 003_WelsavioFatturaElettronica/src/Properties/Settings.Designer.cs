namespace Welsavio.FatturaElettronica.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("Impostazione filtri maschera interrogazione fatture passive in formato JSON.")]
        public string FiltriInterrogaPassive {
            get {
                return ((string)(this["FiltriInterrogaPassive"]));
            }
            set {
                this["FiltriInterrogaPassive"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Configuration.SettingsDescriptionAttribute("Impostazione filtri maschera interrogazione fatture attive in formato JSON.")]
        public string FiltriInterrogaAttive {
            get {
                return ((string)(this["FiltriInterrogaAttive"]));
            }
            set {
                this["FiltriInterrogaAttive"] = value;
            }
        }
    }
}
