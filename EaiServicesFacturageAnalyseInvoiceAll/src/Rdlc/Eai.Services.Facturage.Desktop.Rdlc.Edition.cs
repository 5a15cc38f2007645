/*
 * Renders a local RDLC report to PDF, Excel or Word bytes, or prints it page by page. LoadReport
 * reads the definition twice: first it scans Width to set the landscape flag, then it hands the
 * file to LocalReport. The flag drives PageWidth and PageHeight, which feed the PDF and EMF
 * device-info XML. Print renders EMF pages into temporary files through the CreateStream callback;
 * PrintPage then draws one metafile per page from m_streams, advancing m_currentPageIndex, and
 * EndPrint closes and deletes the files. Subclasses set data sources and parameters through the
 * protected Report.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Reporting.WinForms;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using System.Drawing.Imaging;
using System.Xml;


namespace Eai.Services.Facturage.AnalyseInvoiceAll.Rdlc
{
    /// <summary>
    /// Edition de base
    /// </summary>
    public class Edition : IDisposable
    {
        /// <summary>
        /// One LocalReport per instance, created with the object so Report is never null, and
        /// reused by every render and print call.
        /// </summary>
        LocalReport _report = new LocalReport();


        /// <summary>
        /// Leaves the report without a definition, so one must be loaded through LoadReport before
        /// any render.
        /// </summary>
        public Edition() { }
        /// <summary>
        /// Loads the definition straight from the file without the Width scan that LoadReport does,
        /// so Landscape stays false and the page size stays portrait.
        /// </summary>
        public Edition(String nomReport)
        {
            using (FileStream fs = new FileStream(nomReport, FileMode.Open))
            {
                Report.LoadReportDefinition(fs);
                fs.Close();
                fs.Dispose();
            }
        }

        /// <summary>
        /// Rapport.
        /// </summary>
        protected LocalReport Report
        {
            get { return _report; }
        }
        /// <summary>
        /// Retourne la valeur de la page.
        /// </summary>
        public virtual string PageWidth
        {
            // Portrait gives 21cm wide by 29cm high; landscape swaps the same two values.
            get { if (!Landscape) return "21cm"; else return "29cm"; }
        }
        /// <summary>
        /// Retourne la valeur de la page.
        /// </summary>
        public virtual string PageHeight
        {
            get { if (!Landscape) return "29cm"; else return "21cm"; }
        }
        /// <summary>
        /// Retourne true si le document est en paysage false si le document est en portrait.
        /// </summary>
        public virtual bool Landscape
        {
            // False until LoadReport finds a Width above 21cm; nothing in the class sets it back
            // to false.
            get { return _landscape; }
        }
        /// <summary>
        /// Charge le rapport.
        /// </summary>
        public void LoadReport(string nomReport)
        {
            // First pass only reads the XML to decide orientation; the file is opened again below
            // for the actual load.
            using (StreamReader sr = new StreamReader(nomReport))
            {
                XmlReader textReader = XmlReader.Create(sr);
                // If there is no Report element, the scan ends and orientation is left unchanged.
                if (textReader.ReadToFollowing("Report"))
                {
                    while (textReader.Read())
                    {
                        if (textReader.NodeType == XmlNodeType.Element)
                        {
                            // Any element other than Width is skipped together with its whole
                            // subtree, so Width elements nested inside those elements are not
                            // examined.
                            if (!string.Equals(textReader.Name, "Width"))
                            {
                                textReader.Skip();
                            }
                            else
                            {
                                string value = textReader.ReadElementContentAsString();
                                // The first Width found ends the scan whatever its value; a value
                                // not ending in cm leaves orientation unchanged.
                                if ((value == null) || !value.EndsWith("cm")) break;
                                int width = 0;
                                // Keeps only the integer part: "29.7cm" is cut at the dot to "29",
                                // while "21cm" becomes "21" by dropping the unit.
                                int decimalIndex = value.IndexOf('.');
                                if (decimalIndex == -1)
                                    value = value.Substring(0, value.Length - 2);
                                else
                                    value = value.Substring(0, decimalIndex);
                                // Only an integer part above 21 means landscape: 29 sets the flag,
                                // but 21 or 21.5 (read as 21) does not, and text that fails to
                                // parse leaves the flag as it was.
                                if (!int.TryParse(value, out width) || width <= 21) break;
                                _landscape = true;
                                break;
                            }
                        }
                    }
                }
            }


            // Second pass opens the same file read-only for LocalReport; the StreamReader above
            // has already been disposed by this point.
            using (FileStream fs = new FileStream(nomReport, FileMode.Open, FileAccess.Read))
            {
                Report.LoadReportDefinition(fs);
                fs.Close();
                fs.Dispose();
            }
        }
        /// <summary>
        /// File d'attente d'impression.
        /// </summary>
        private int m_currentPageIndex;
        /// <summary>
        /// Liste des stream du rapports.
        /// </summary>
        private IList<FileStream> m_streams;


        /// <summary>
        /// Retourne l'information pour le device.
        /// </summary>
        private string _getDeviceInfo(string typeOutput)
        {
            // Builds the device-info XML that LocalReport.Render receives. The format name is
            // matched with CompareTo against PDF, Excel and EMF; any other name gets only the
            // OutputFormat element.
            System.Text.StringBuilder deviceInfo = new System.Text.StringBuilder();

            deviceInfo.Append("<DeviceInfo>");
            deviceInfo.Append(string.Format("  <OutputFormat>{0}</OutputFormat>", typeOutput));
            // PDF takes its page size from the orientation, e.g. 21cm by 29cm in portrait, with
            // 0.5cm top and bottom margins and 0.75cm side margins.
            if (typeOutput.CompareTo("PDF") == 0)
            {
                deviceInfo.Append("  <PageWidth>" + PageWidth + "</PageWidth>");
                deviceInfo.Append("  <PageHeight>" + PageHeight + "</PageHeight>");
                deviceInfo.Append("  <MarginTop>0.5cm</MarginTop>");
                deviceInfo.Append("  <MarginLeft>0.75cm</MarginLeft>");
                deviceInfo.Append("  <MarginRight>0.75cm</MarginRight>");
                deviceInfo.Append("  <MarginBottom>0.5cm</MarginBottom>");
            }
            // Excel gets no page size or margins, only document-map, formula and space-removal
            // settings.
            if (typeOutput.CompareTo("Excel") == 0)
            {
                deviceInfo.Append("  <OmitDocumentMap>false</OmitDocumentMap>");
                deviceInfo.Append("  <OmitFormulas>false</OmitFormulas>");

                //Supprime les espace en haut a gauche pour simuler des 
                //marges de 1.25cm
                deviceInfo.Append("  <RemoveSpace>0.125in</RemoveSpace>");
            }
            // EMF pages used by Print share the PDF page size but have narrower side margins
            // (0.5cm), a 0.2cm top and a 0.75cm bottom.
            if (typeOutput.CompareTo("EMF") == 0)
            {
                deviceInfo.Append("  <PageWidth>" + PageWidth + "</PageWidth>");
                deviceInfo.Append("  <PageHeight>" + PageHeight + "</PageHeight>");
                deviceInfo.Append("  <MarginTop>0.2cm</MarginTop>");
                deviceInfo.Append("  <MarginLeft>0.5cm</MarginLeft>");
                deviceInfo.Append("  <MarginRight>0.5cm</MarginRight>");
                deviceInfo.Append("  <MarginBottom>0.75cm</MarginBottom>");
            }
            deviceInfo.Append("</DeviceInfo>");

            return deviceInfo.ToString();
        }

        /// <summary>
        /// Retourne l'information pdf pour le device.
        /// </summary>
        private string _deviceInfoPdf { get { return _getDeviceInfo("PDF"); } }
        /// <summary>
        /// Retourne l'information excel pour le device.
        /// </summary>
        private string _deviceInfoExcel { get { return _getDeviceInfo("Excel"); } }

        /// <summary>
        /// Print snap pdf.
        /// </summary>
        public byte[] PrintToPdf()
        {
            string strDeviceInfo = "PDF";
            string mimeType, encoding, fileNameExtension;
            // Device info is rebuilt on each call, so it reflects the Landscape value at render
            // time.
            string deviceInfo = _deviceInfoPdf;

            Warning[] warnings;
            string[] streams;
            byte[] renderedBytes = null;
            try
            {
                // Lets the renderer load images the report references outside the definition
                // before producing the PDF.
                Report.EnableExternalImages = true;
                renderedBytes = Report.Render(strDeviceInfo, deviceInfo, out mimeType, out encoding, out fileNameExtension, out streams, out warnings);
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so render failures reach the caller and no
                // bytes are returned.
                throw;
            }
            return renderedBytes;
        }
        /// <summary>
        /// Print snap excel.
        /// </summary>
        public byte[] PrintToExcel()
        {
            string formatSortie = "Excel";
            string type;
            string encoding;
            string filenameExtension;
            string deviceInfo = _deviceInfoExcel;
            Microsoft.Reporting.WinForms.Warning[] warnings;
            string[] streams;
            // As in PrintToPdf, render errors here propagate to the caller.
            return Report.Render(formatSortie, deviceInfo, out type, out encoding, out filenameExtension, out streams, out warnings);
        }
        /// <summary>
        /// Print snap rtf.
        /// </summary>
        public byte[] PrintToRtf()
        {
            string formatSortie = "Word";
            string type;
            string encoding;
            string filenameExtension;
            // Word output is rendered with the device-info string built for PDF, page size and
            // margins included.
            string deviceInfo = _deviceInfoPdf;
            Microsoft.Reporting.WinForms.Warning[] warnings;
            string[] streams;
            return Report.Render(formatSortie, deviceInfo, out type, out encoding, out filenameExtension, out streams, out warnings);
        }

        /// <summary>
        /// Set only by LoadReport; read by Landscape and by QueryPageSettings for each printed
        /// page.
        /// </summary>
        private bool _landscape = false;
        /// <summary>
        /// Temp folder path, recomputed on every CreateStream call.
        /// </summary>
        private string _tmpDir = null;

        /// <summary>
        /// Crée un stream a partir d'un rapport.
        /// </summary>
        Stream CreateStream(string name, string fileNameExtension, Encoding encoding, string mimeType, bool willSeek)
        {
            // Render calls this once per page stream. Each page goes into reportSD under the temp
            // folder, named from the renderer's name and extension, and FileMode.Create overwrites
            // any existing file of that name.
            _tmpDir = System.IO.Path.Combine(Path.GetTempPath(), "reportSD");
            if (!Directory.Exists(_tmpDir)) Directory.CreateDirectory(_tmpDir);
            FileStream fs = new FileStream(System.IO.Path.Combine(_tmpDir, name + "." + fileNameExtension), FileMode.Create);
            // m_streams must already exist, and Print creates it before calling Render. The list
            // holds each stream until _releaseStreams or Dispose.
            m_streams.Add(fs);
            return fs;
        }

        /// <summary>
        /// Libere les stream.
        /// </summary>
        private void _releaseStreams()
        {
            // Each stream is closed before File.Delete, since the open stream holds the file; a
            // failure on one file is swallowed so the remaining files are still released.
            foreach (FileStream stream in m_streams)
            {
                try
                {
                    stream.Close();
                    File.Delete(stream.Name);
                }
                catch
                {

                }
            }
            // Nulling the list lets Dispose skip streams that were already released after
            // printing.
            m_streams = null;
        }
        /// <summary>
        /// Print pdf.
        /// </summary>
        public void Print()
        {
            // The image renderer writes each page as EMF into a stream that CreateStream supplies,
            // with page size and margins taken from this device info.
            string deviceInfo = _getDeviceInfo("EMF");
            // Every Print call starts a fresh list, which CreateStream fills during Render.
            m_streams = new List<FileStream>();
            Warning[] warnings;
            Report.Render("Image", deviceInfo, CreateStream, out warnings);
            // Each stream sits after the data just written, so it is rewound for Metafile to read
            // the page from the start.
            foreach (Stream stream in m_streams)
            {
                stream.Position = 0;
            }
            // With nothing rendered there is nothing to print, so no PrintDocument is created.
            if (m_streams == null || m_streams.Count == 0)
                return;

            // The page counter restarts at 0 because PrintPage indexes m_streams with it.
            m_currentPageIndex = 0;
            PrintDocument printDoc = new PrintDocument();
            printDoc.OriginAtMargins = false;
            // These handlers run inside printDoc.Print: QueryPageSettings before each page,
            // PrintPage once per page, and EndPrint once at the end to delete the temp files.
            printDoc.QueryPageSettings += new QueryPageSettingsEventHandler(QueryPageSettings);
            printDoc.PrintPage += new PrintPageEventHandler(PrintPage);
            printDoc.EndPrint += new PrintEventHandler(printDoc_EndPrint);
            // Prints on the PrintDocument's default printer settings, with no dialog shown.
            printDoc.Print();
        }
        /// <summary>
        /// Impression terminé.
        /// </summary>
        private void printDoc_EndPrint(Object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            _releaseStreams();
        }
        /// <summary>
        /// Page setting.
        /// </summary>
        private void QueryPageSettings(Object sender,
           System.Drawing.Printing.QueryPageSettingsEventArgs e)
        {
            // Orientation comes from the Width scan; printer margins are zero because the EMF
            // pages already contain the margins set in the device info.
            e.PageSettings.Landscape = _landscape;
            e.PageSettings.Margins = new System.Drawing.Printing.Margins(0, 0, 0, 0);

        }
        /// <summary>
        /// Impression page par page.
        /// </summary>
        private void PrintPage(Object sender,
           System.Drawing.Printing.PrintPageEventArgs ev)
        {
            // Each stream holds one page, and index 0 is the first page.
            System.Drawing.Imaging.Metafile pageImage = new
                
                System.Drawing.Imaging.Metafile(m_streams[m_currentPageIndex]);

            // Draws over the whole physical page (PageBounds) rather than the margin area,
            // matching the zero margins set above.
            ev.Graphics.DrawImage(pageImage, ev.PageBounds);
            m_currentPageIndex++;
            // With 3 pages the index goes 1, 2, 3, and the third call sets HasMorePages to false.
            ev.HasMorePages = (m_currentPageIndex < m_streams.Count);
        }
        #region Impl IDisposable
        /// <summary>
        /// Liberation des ressources.
        /// </summary>
        public void Dispose()
        {
            // Closes any streams still held; unlike _releaseStreams, it leaves the temp files on
            // disk.
            if (m_streams != null)
            {
                foreach (Stream stream in m_streams)
                    stream.Close();
                m_streams = null;
            }
        }
        #endregion
    }//fin class
}
