namespace Eai.Shell.Model.SagePortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void GetApplicationNamesCompletedEventHandler(object sender, GetApplicationNamesCompletedEventArgs e);
}
