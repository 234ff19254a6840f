namespace BacnetImport.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("BacnetImport.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to The device is not set. Import tags anyway? Answer No to search for devices first..
        /// </summary>
        internal static string DialogFindOrImport {
            get {
                return ResourceManager.GetString("DialogFindOrImport", resourceCulture);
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
        ///   Looks up a localized string similar to Save all tags? Answer No to save only the checked ones..
        /// </summary>
        internal static string DialogSavingMessage {
            get {
                return ResourceManager.GetString("DialogSavingMessage", resourceCulture);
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
        ///   Looks up a localized string similar to Device parameters.
        /// </summary>
        internal static string HeaderIncorrectParameterDevice {
            get {
                return ResourceManager.GetString("HeaderIncorrectParameterDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The address does not match the device..
        /// </summary>
        internal static string MessageAddressDoesNotMatch {
            get {
                return ResourceManager.GetString("MessageAddressDoesNotMatch", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a valid range of device numbers..
        /// </summary>
        internal static string MessageBoxIncorrectRange {
            get {
                return ResourceManager.GetString("MessageBoxIncorrectRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device is not found..
        /// </summary>
        internal static string MessageDeviceNotFound {
            get {
                return ResourceManager.GetString("MessageDeviceNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select a device first..
        /// </summary>
        internal static string MessageDeviceNotSelected {
            get {
                return ResourceManager.GetString("MessageDeviceNotSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The item is not a device..
        /// </summary>
        internal static string MessageErrorConvert {
            get {
                return ResourceManager.GetString("MessageErrorConvert", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot create the log file..
        /// </summary>
        internal static string MessageErrorGetLog {
            get {
                return ResourceManager.GetString("MessageErrorGetLog", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot read the Excel file: .
        /// </summary>
        internal static string MessageIncorrectExcelFile {
            get {
                return ResourceManager.GetString("MessageIncorrectExcelFile", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter a valid IP address..
        /// </summary>
        internal static string MessageIncorrectIP {
            get {
                return ResourceManager.GetString("MessageIncorrectIP", resourceCulture);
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

        /// <summary>
        ///   Looks up a localized string similar to There are no tags..
        /// </summary>
        internal static string MessageNoTags {
            get {
                return ResourceManager.GetString("MessageNoTags", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device parameters are not set..
        /// </summary>
        internal static string MessageNotInit {
            get {
                return ResourceManager.GetString("MessageNotInit", resourceCulture);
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
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
