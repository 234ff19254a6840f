namespace DlmsImport.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("DlmsImport.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The meter profile cannot be used.
        /// </summary>
        internal static string MessageBoxErrorInit {
            get {
                return ResourceManager.GetString("MessageBoxErrorInit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file type is not supported..
        /// </summary>
        internal static string MessageUnsupportedFile {
            get {
                return ResourceManager.GetString("MessageUnsupportedFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save all tags? Answer No to save only the checked ones..
        /// </summary>
        internal static string DialogSavingMessage {
            get {
                return ResourceManager.GetString("DialogSavingMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string DialogSavingHeader {
            get {
                return ResourceManager.GetString("DialogSavingHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Help is not found..
        /// </summary>
        internal static string MessageHelpNotFound {
            get {
                return ResourceManager.GetString("MessageHelpNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Read the whole meter again? Answer No to refresh scale and unit of the listed tags..
        /// </summary>
        internal static string DialogReadingMessage {
            get {
                return ResourceManager.GetString("DialogReadingMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Read device.
        /// </summary>
        internal static string DialogReadingHeader {
            get {
                return ResourceManager.GetString("DialogReadingHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot create the log file..
        /// </summary>
        internal static string MessageBoxErrorCreateLog {
            get {
                return ResourceManager.GetString("MessageBoxErrorCreateLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file lacks a required column..
        /// </summary>
        internal static string MessageIncorrentColumn {
            get {
                return ResourceManager.GetString("MessageIncorrentColumn", resourceCulture);
            }
        }
    }
}
