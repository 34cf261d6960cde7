namespace LanguageCards.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        #region Property accessors

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowScoreGraph {
            get {
                return ((bool)(this["ShowScoreGraph"]));
            }
            set {
                this["ShowScoreGraph"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ZoomScoreGraph {
            get {
                return ((bool)(this["ZoomScoreGraph"]));
            }
            set {
                this["ZoomScoreGraph"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GenerateDictionarySetAccumulateWeightings {
            get {
                return ((bool)(this["GenerateDictionarySetAccumulateWeightings"]));
            }
            set {
                this["GenerateDictionarySetAccumulateWeightings"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GenerateDictionarySetAccumulateFrequencies {
            get {
                return ((bool)(this["GenerateDictionarySetAccumulateFrequencies"]));
            }
            set {
                this["GenerateDictionarySetAccumulateFrequencies"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GenerateDictionarySetSaveWeightings {
            get {
                return ((bool)(this["GenerateDictionarySetSaveWeightings"]));
            }
            set {
                this["GenerateDictionarySetSaveWeightings"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public decimal GenerateDictionarySetMaxWordLength {
            get {
                return ((decimal)(this["GenerateDictionarySetMaxWordLength"]));
            }
            set {
                this["GenerateDictionarySetMaxWordLength"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StatisticsTabIndex {
            get {
                return ((int)(this["StatisticsTabIndex"]));
            }
            set {
                this["StatisticsTabIndex"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowProgramManagerOnStartup {
            get {
                return ((bool)(this["ShowProgramManagerOnStartup"]));
            }
            set {
                this["ShowProgramManagerOnStartup"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ConvertDictionaryExcludeProperNouns {
            get {
                return ((bool)(this["ConvertDictionaryExcludeProperNouns"]));
            }
            set {
                this["ConvertDictionaryExcludeProperNouns"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int GameMode {
            get {
                return ((int)(this["GameMode"]));
            }
            set {
                this["GameMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PassiveFlashCardDisplayKeepOnTop {
            get {
                return ((bool)(this["PassiveFlashCardDisplayKeepOnTop"]));
            }
            set {
                this["PassiveFlashCardDisplayKeepOnTop"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UseSounds {
            get {
                return ((bool)(this["UseSounds"]));
            }
            set {
                this["UseSounds"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastDictionaryConverter {
            get {
                return ((string)(this["LastDictionaryConverter"]));
            }
            set {
                this["LastDictionaryConverter"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastConverterCulture {
            get {
                return ((string)(this["LastConverterCulture"]));
            }
            set {
                this["LastConverterCulture"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastConverterEncoding {
            get {
                return ((string)(this["LastConverterEncoding"]));
            }
            set {
                this["LastConverterEncoding"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://ajax.googleapis.com/ajax/services/language/translate")]
        public string GoogleTranslateUrl {
            get {
                return ((string)(this["GoogleTranslateUrl"]));
            }
        }
        #endregion
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
    }
}
