namespace Eai.Shell.Model.EdiPortal {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
    public delegate void PostRibToIbanCompletedEventHandler(object sender, PostRibToIbanCompletedEventArgs e);
}
