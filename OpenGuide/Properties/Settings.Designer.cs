namespace OpenGuide.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Main_Language {
            get {
                return ((string)(this["Main_Language"]));
            }
            set {
                this["Main_Language"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int[] Scope_ChIndex {
            get {
                return ((int[])(this["Scope_ChIndex"]));
            }
            set {
                this["Scope_ChIndex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int[] Scope_ChEnable {
            get {
                return ((int[])(this["Scope_ChEnable"]));
            }
            set {
                this["Scope_ChEnable"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int[] Scope_ChDataType {
            get {
                return ((int[])(this["Scope_ChDataType"]));
            }
            set {
                this["Scope_ChDataType"] = value;
            }
        }
    }
}
