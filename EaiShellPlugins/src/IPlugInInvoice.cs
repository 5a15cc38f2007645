using System.Collections;
using System.Xml;

namespace Eai.Shell.Plugins
{
	/// <summary>Messages gathered by the invoice check.</summary>
	public interface IPluginInvoiceResult
	{
		ArrayList LogError { get; }
		ArrayList LogInfo { get; }
		ArrayList LogEnumError { get; }
		void AddLogError(string label);
		void AddLogInfo(string label);
		void AddLogEnumError(string label);
	}

	/// <summary>Invoice check plug-in: checks the mandatory data of an invoice document.</summary>
	public interface IPlugInInvoiceAnalyze
	{
		IPluginInvoiceResult AnalyzeInvoiceMandatory(XmlDocument doc, XmlNamespaceManager m, string labelType);
	}

	/// <summary>Invoice report plug-in: builds the report of an invoice document.</summary>
	public interface IPlugInInvoiceBuildRdlc
	{
		object BuildRapport(XmlDocument invtype, bool bEmis, string title, string folderNameRDLC);
	}
}
