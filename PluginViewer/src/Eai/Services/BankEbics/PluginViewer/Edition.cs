namespace Eai.Services.BankEbics.PluginViewer
{
	/// <summary>
	/// Base of the viewer's reports: the report edition of the invoice report plug-in (load the
	/// RDLC, render to PDF or Excel, print).
	/// </summary>
	public class Edition : Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc.Edition
	{
	}
}
