namespace snmp_import.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("snmp_import.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot copy the MIB file.
        /// </summary>
        internal static string CantCopy {
            get {
                return ResourceManager.GetString("CantCopy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot delete the MIB file.
        /// </summary>
        internal static string CantDelete {
            get {
                return ResourceManager.GetString("CantDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to SNMP import.
        /// </summary>
        internal static string ClearMainDGVCaption {
            get {
                return ResourceManager.GetString("ClearMainDGVCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The table of variables will be cleared. Continue?.
        /// </summary>
        internal static string ClearMainDGVText {
            get {
                return ResourceManager.GetString("ClearMainDGVText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string Column0 {
            get {
                return ResourceManager.GetString("Column0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type.
        /// </summary>
        internal static string Column1 {
            get {
                return ResourceManager.GetString("Column1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Access.
        /// </summary>
        internal static string Column2 {
            get {
                return ResourceManager.GetString("Column2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string Column3 {
            get {
                return ResourceManager.GetString("Column3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot run snmpget.
        /// </summary>
        internal static string GetRunError {
            get {
                return ResourceManager.GetString("GetRunError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help is not found..
        /// </summary>
        internal static string HelpNotFoundMessage {
            get {
                return ResourceManager.GetString("HelpNotFoundMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to no value.
        /// </summary>
        internal static string NoValue {
            get {
                return ResourceManager.GetString("NoValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parsing MIB files....
        /// </summary>
        internal static string ParseMibs {
            get {
                return ResourceManager.GetString("ParseMibs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading from the device....
        /// </summary>
        internal static string ReadFromDevice {
            get {
                return ResourceManager.GetString("ReadFromDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select MIB files.
        /// </summary>
        internal static string SelectMib {
            get {
                return ResourceManager.GetString("SelectMib", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected: .
        /// </summary>
        internal static string Selected {
            get {
                return ResourceManager.GetString("Selected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The branch holds {0} variables..
        /// </summary>
        internal static string TooManyChildsWarning {
            get {
                return ResourceManager.GetString("TooManyChildsWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string TranslateErrorCaption {
            get {
                return ResourceManager.GetString("TranslateErrorCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The MIB files could not be parsed.\nShow the log?.
        /// </summary>
        internal static string TranslateErrorText {
            get {
                return ResourceManager.GetString("TranslateErrorText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot run snmptranslate.
        /// </summary>
        internal static string TranslateRunError {
            get {
                return ResourceManager.GetString("TranslateRunError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string TranslateWarningCaption {
            get {
                return ResourceManager.GetString("TranslateWarningCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some MIB objects could not be resolved.\nShow the log?.
        /// </summary>
        internal static string TranslateWarningText {
            get {
                return ResourceManager.GetString("TranslateWarningText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot run snmpwalk.
        /// </summary>
        internal static string WalkRunError {
            get {
                return ResourceManager.GetString("WalkRunError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Continue?.
        /// </summary>
        internal static string continue_q {
            get {
                return ResourceManager.GetString("continue_q", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap up_16 {
            get {
                object obj = ResourceManager.GetObject("up_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap down_16 {
            get {
                object obj = ResourceManager.GetObject("down_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap help24 {
            get {
                object obj = ResourceManager.GetObject("help24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap Refresh_Small {
            get {
                object obj = ResourceManager.GetObject("Refresh_Small", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap block_24 {
            get {
                object obj = ResourceManager.GetObject("block_24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap delete_16 {
            get {
                object obj = ResourceManager.GetObject("delete_16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap delete_24 {
            get {
                object obj = ResourceManager.GetObject("delete_24", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap delete_32 {
            get {
                object obj = ResourceManager.GetObject("delete_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap plus_32 {
            get {
                object obj = ResourceManager.GetObject("plus_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap reload_32 {
            get {
                object obj = ResourceManager.GetObject("reload_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap down_32 {
            get {
                object obj = ResourceManager.GetObject("down_32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap log {
            get {
                object obj = ResourceManager.GetObject("log", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap import1 {
            get {
                object obj = ResourceManager.GetObject("import1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type global::System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap help {
            get {
                object obj = ResourceManager.GetObject("help", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
