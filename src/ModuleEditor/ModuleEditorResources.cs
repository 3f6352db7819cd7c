namespace SolroTor.ModuleEditor {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ModuleEditorResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ModuleEditorResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SolroTor.ModuleEditor.ModuleEditorResources", typeof(ModuleEditorResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   The caption of the question before entries are deleted.
        /// </summary>
        public static string DELETE_CAPTION {
            get {
                return ResourceManager.GetString("DELETE_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The question before one entry is deleted.
        /// </summary>
        public static string DELETE_MESSAGE {
            get {
                return ResourceManager.GetString("DELETE_MESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The question before several entries are deleted.
        /// </summary>
        public static string DELETE_MESSAGE_MULTI {
            get {
                return ResourceManager.GetString("DELETE_MESSAGE_MULTI", resourceCulture);
            }
        }
    }
}
