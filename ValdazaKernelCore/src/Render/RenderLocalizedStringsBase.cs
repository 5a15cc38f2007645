namespace Valdaza.Kernel.Core.Render {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class RenderLocalizedStringsBase {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Valdaza.Kernel.Core.Render.RenderLocalizedStringsBase", typeof(RenderLocalizedStringsBase).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }

        #region Properties

        public static string Action {
            get {
                return ResourceManager.GetString("Action", _resourceCulture);
            }
        }
        
        public static string ActionCondition {
            get {
                return ResourceManager.GetString("ActionCondition", _resourceCulture);
            }
        }
        
        public static string ActionMode {
            get {
                return ResourceManager.GetString("ActionMode", _resourceCulture);
            }
        }
        
        public static string ActionScript {
            get {
                return ResourceManager.GetString("ActionScript", _resourceCulture);
            }
        }
        
        public static string Align {
            get {
                return ResourceManager.GetString("Align", _resourceCulture);
            }
        }
        
        public static string Bgcolor {
            get {
                return ResourceManager.GetString("Bgcolor", _resourceCulture);
            }
        }
        
        public static string BUTTON_LIST_SEND {
            get {
                return ResourceManager.GetString("BUTTON_LIST_SEND", _resourceCulture);
            }
        }
        
        public static string Class {
            get {
                return ResourceManager.GetString("Class", _resourceCulture);
            }
        }
        
        public static string CONFIRM {
            get {
                return ResourceManager.GetString("CONFIRM", _resourceCulture);
            }
        }
        
        public static string ConfirmAlert {
            get {
                return ResourceManager.GetString("ConfirmAlert", _resourceCulture);
            }
        }
        
        public static string CotentEditable {
            get {
                return ResourceManager.GetString("CotentEditable", _resourceCulture);
            }
        }
        
        public static string CssClass {
            get {
                return ResourceManager.GetString("CssClass", _resourceCulture);
            }
        }
        
        public static string CssStyle {
            get {
                return ResourceManager.GetString("CssStyle", _resourceCulture);
            }
        }
        
        public static string Datasource {
            get {
                return ResourceManager.GetString("Datasource", _resourceCulture);
            }
        }
        
        public static string DatasourceType {
            get {
                return ResourceManager.GetString("DatasourceType", _resourceCulture);
            }
        }
        
        public static string DAY_FRI {
            get {
                return ResourceManager.GetString("DAY_FRI", _resourceCulture);
            }
        }
        
        public static string DAY_MON {
            get {
                return ResourceManager.GetString("DAY_MON", _resourceCulture);
            }
        }
        
        public static string DAY_SAT {
            get {
                return ResourceManager.GetString("DAY_SAT", _resourceCulture);
            }
        }
        
        public static string DAY_SUN {
            get {
                return ResourceManager.GetString("DAY_SUN", _resourceCulture);
            }
        }
        
        public static string DAY_THU {
            get {
                return ResourceManager.GetString("DAY_THU", _resourceCulture);
            }
        }
        
        public static string DAY_TUE {
            get {
                return ResourceManager.GetString("DAY_TUE", _resourceCulture);
            }
        }
        
        public static string DAY_WED {
            get {
                return ResourceManager.GetString("DAY_WED", _resourceCulture);
            }
        }
        
        public static string DefaultEnterKey {
            get {
                return ResourceManager.GetString("DefaultEnterKey", _resourceCulture);
            }
        }
        
        public static string Destination {
            get {
                return ResourceManager.GetString("Destination", _resourceCulture);
            }
        }
        
        public static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", _resourceCulture);
            }
        }
        
        public static string EMPTY_FOLDER_WARNING {
            get {
                return ResourceManager.GetString("EMPTY_FOLDER_WARNING", _resourceCulture);
            }
        }
        
        public static string ERR_BAD_NAVIGATOR_NUMBER {
            get {
                return ResourceManager.GetString("ERR_BAD_NAVIGATOR_NUMBER", _resourceCulture);
            }
        }
        
        public static string ERR_BAD_POSITION {
            get {
                return ResourceManager.GetString("ERR_BAD_POSITION", _resourceCulture);
            }
        }
        
        public static string ERR_CREATE_STYLE_FILE {
            get {
                return ResourceManager.GetString("ERR_CREATE_STYLE_FILE", _resourceCulture);
            }
        }
        
        public static string ERR_CREATING_ELM {
            get {
                return ResourceManager.GetString("ERR_CREATING_ELM", _resourceCulture);
            }
        }
        
        public static string ERR_DECIMAL {
            get {
                return ResourceManager.GetString("ERR_DECIMAL", _resourceCulture);
            }
        }
        
        public static string ERR_IMAGE_FILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERR_IMAGE_FILE_NOT_FOUND", _resourceCulture);
            }
        }
        
        public static string ERR_INTERNAL_ERROR {
            get {
                return ResourceManager.GetString("ERR_INTERNAL_ERROR", _resourceCulture);
            }
        }
        
        public static string ERR_INVALID_STACK {
            get {
                return ResourceManager.GetString("ERR_INVALID_STACK", _resourceCulture);
            }
        }
        
        public static string ERR_LAYOUT_CONTENT {
            get {
                return ResourceManager.GetString("ERR_LAYOUT_CONTENT", _resourceCulture);
            }
        }
        
        public static string ERR_MENU_CONSTRUCTION {
            get {
                return ResourceManager.GetString("ERR_MENU_CONSTRUCTION", _resourceCulture);
            }
        }
        
        public static string ERR_MISSING_DEFIMG {
            get {
                return ResourceManager.GetString("ERR_MISSING_DEFIMG", _resourceCulture);
            }
        }
        
        public static string ERR_MISSING_FORM {
            get {
                return ResourceManager.GetString("ERR_MISSING_FORM", _resourceCulture);
            }
        }
        
        public static string ERR_MISSING_NAME {
            get {
                return ResourceManager.GetString("ERR_MISSING_NAME", _resourceCulture);
            }
        }
        
        public static string ERR_MISSING_RADIO_VALUE {
            get {
                return ResourceManager.GetString("ERR_MISSING_RADIO_VALUE", _resourceCulture);
            }
        }
        
        public static string ERR_MUSTHAVE_ATTRIB {
            get {
                return ResourceManager.GetString("ERR_MUSTHAVE_ATTRIB", _resourceCulture);
            }
        }
        
        public static string ERR_NUMBER {
            get {
                return ResourceManager.GetString("ERR_NUMBER", _resourceCulture);
            }
        }
        
        public static string ERR_PAGE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERR_PAGE_NOT_FOUND", _resourceCulture);
            }
        }
        
        public static string ERR_POSITIVE {
            get {
                return ResourceManager.GetString("ERR_POSITIVE", _resourceCulture);
            }
        }
        
        public static string ERR_RENDERING {
            get {
                return ResourceManager.GetString("ERR_RENDERING", _resourceCulture);
            }
        }
        
        public static string ERR_RENDERING_PAGE {
            get {
                return ResourceManager.GetString("ERR_RENDERING_PAGE", _resourceCulture);
            }
        }
        
        public static string ERR_RESOURCE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ERR_RESOURCE_NOT_FOUND", _resourceCulture);
            }
        }
        
        public static string ERR_STACK_NOT_EMPTY {
            get {
                return ResourceManager.GetString("ERR_STACK_NOT_EMPTY", _resourceCulture);
            }
        }
        
        public static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", _resourceCulture);
            }
        }
        
        public static string ERROR_CLICK {
            get {
                return ResourceManager.GetString("ERROR_CLICK", _resourceCulture);
            }
        }
        
        public static string ERROR_VALID {
            get {
                return ResourceManager.GetString("ERROR_VALID", _resourceCulture);
            }
        }
        
        public static string EXPORTTO {
            get {
                return ResourceManager.GetString("EXPORTTO", _resourceCulture);
            }
        }
        
        public static string Height {
            get {
                return ResourceManager.GetString("Height", _resourceCulture);
            }
        }
        
        public static string Id {
            get {
                return ResourceManager.GetString("Id", _resourceCulture);
            }
        }
        
        public static string IMAGE_BROWSER_SECTION_HEADER {
            get {
                return ResourceManager.GetString("IMAGE_BROWSER_SECTION_HEADER", _resourceCulture);
            }
        }
        
        public static string IMAGE_BROWSER_TALBE_HEADER {
            get {
                return ResourceManager.GetString("IMAGE_BROWSER_TALBE_HEADER", _resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", _resourceCulture);
            }
        }
        
        public static string MONTH_AUG {
            get {
                return ResourceManager.GetString("MONTH_AUG", _resourceCulture);
            }
        }
        
        public static string MONTH_AVR {
            get {
                return ResourceManager.GetString("MONTH_AVR", _resourceCulture);
            }
        }
        
        public static string MONTH_DEC {
            get {
                return ResourceManager.GetString("MONTH_DEC", _resourceCulture);
            }
        }
        
        public static string MONTH_FEB {
            get {
                return ResourceManager.GetString("MONTH_FEB", _resourceCulture);
            }
        }
        
        public static string MONTH_JAN {
            get {
                return ResourceManager.GetString("MONTH_JAN", _resourceCulture);
            }
        }
        
        public static string MONTH_JUL {
            get {
                return ResourceManager.GetString("MONTH_JUL", _resourceCulture);
            }
        }
        
        public static string MONTH_JUN {
            get {
                return ResourceManager.GetString("MONTH_JUN", _resourceCulture);
            }
        }
        
        public static string MONTH_MAR {
            get {
                return ResourceManager.GetString("MONTH_MAR", _resourceCulture);
            }
        }
        
        public static string MONTH_MAY {
            get {
                return ResourceManager.GetString("MONTH_MAY", _resourceCulture);
            }
        }
        
        public static string MONTH_NOV {
            get {
                return ResourceManager.GetString("MONTH_NOV", _resourceCulture);
            }
        }
        
        public static string MONTH_OCT {
            get {
                return ResourceManager.GetString("MONTH_OCT", _resourceCulture);
            }
        }
        
        public static string MONTH_SEP {
            get {
                return ResourceManager.GetString("MONTH_SEP", _resourceCulture);
            }
        }
        
        public static string NB_ELEMENTS {
            get {
                return ResourceManager.GetString("NB_ELEMENTS", _resourceCulture);
            }
        }
        
        public static string OnChangeActio {
            get {
                return ResourceManager.GetString("OnChangeActio", _resourceCulture);
            }
        }
        
        public static string Onclick {
            get {
                return ResourceManager.GetString("Onclick", _resourceCulture);
            }
        }
        
        public static string PAGE {
            get {
                return ResourceManager.GetString("PAGE", _resourceCulture);
            }
        }
        
        public static string PAGE_CHOOSE_LINES_PER_PAGE {
            get {
                return ResourceManager.GetString("PAGE_CHOOSE_LINES_PER_PAGE", _resourceCulture);
            }
        }
        
        public static string PAGE_CHOOSE_NUMBER {
            get {
                return ResourceManager.GetString("PAGE_CHOOSE_NUMBER", _resourceCulture);
            }
        }
        
        public static string Position {
            get {
                return ResourceManager.GetString("Position", _resourceCulture);
            }
        }
        
        public static string PRINT {
            get {
                return ResourceManager.GetString("PRINT", _resourceCulture);
            }
        }
        
        public static string Prompt {
            get {
                return ResourceManager.GetString("Prompt", _resourceCulture);
            }
        }
        
        public static string Resource {
            get {
                return ResourceManager.GetString("Resource", _resourceCulture);
            }
        }
        
        public static string Style {
            get {
                return ResourceManager.GetString("Style", _resourceCulture);
            }
        }
        
        public static string TabIndex {
            get {
                return ResourceManager.GetString("TabIndex", _resourceCulture);
            }
        }
        
        public static string Target {
            get {
                return ResourceManager.GetString("Target", _resourceCulture);
            }
        }
        
        public static string TargetElement {
            get {
                return ResourceManager.GetString("TargetElement", _resourceCulture);
            }
        }
        
        public static string Tooltip {
            get {
                return ResourceManager.GetString("Tooltip", _resourceCulture);
            }
        }
        
        public static string Top {
            get {
                return ResourceManager.GetString("Top", _resourceCulture);
            }
        }
        
        public static string VAlign {
            get {
                return ResourceManager.GetString("VAlign", _resourceCulture);
            }
        }
        
        public static string Visibility {
            get {
                return ResourceManager.GetString("Visibility", _resourceCulture);
            }
        }
        
        public static string Width {
            get {
                return ResourceManager.GetString("Width", _resourceCulture);
            }
        }
        
        public static string ZIndex {
            get {
                return ResourceManager.GetString("ZIndex", _resourceCulture);
            }
        }

        #endregion
    }
}
