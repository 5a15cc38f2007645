/*
 * Merges two PDF byte arrays into one. Concat opens a PdfReader on each array, and _concat copies
 * every page of the first and then every page of the second into one output document, returning
 * the merged bytes.
 */
using System.Linq;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace Eai.Services.BankEbics.Desktop
{
    static class PdfHelper
    {
        /// <summary>
        /// The outer loop runs twice: once over pdfReader1 and once over pdfReader2. Each source
        /// page is stamped as a template onto its own output page. Document needs a page size
        /// before Open, so the size of page 1 of pdfReader1 is used.
        /// </summary>
        private static MemoryStream _concat(
            PdfReader pdfReader1, 
            PdfReader pdfReader2)
        {
            MemoryStream result = null;

            PdfReader curFile = pdfReader1;

            MemoryStream ms = new MemoryStream();
            int numberOfPages = 0;

            Document document = new Document(pdfReader1.GetPageSizeWithRotation(1));
            PdfWriter writer = PdfWriter.GetInstance(document, ms);

            document.Open();
            PdfContentByte cb = writer.DirectContent;

            while (curFile != null)
            {
                int page = 0;

                numberOfPages = curFile.NumberOfPages;

                while (page < numberOfPages)
                {
                    // PdfReader pages are 1-based, so the increment comes first. For a 3-page file
                    // the loop visits pages 1, 2 and 3.
                    page++;
                    document.SetPageSize(curFile.GetPageSizeWithRotation(page));
                    document.NewPage();

                    PdfImportedPage importedPage = writer.GetImportedPage(curFile, page);

                    int rotation = curFile.GetPageRotation(page);

                    // For pages rotated 90 or 270 degrees, the matrix (0, -1, 1, 0) turns the
                    // content a quarter turn. The offset of the rotated height then shifts it back
                    // onto the page. Other pages are placed unchanged.
                    if (rotation == 90 || rotation == 270)
                    {
                        cb.AddTemplate(importedPage, 0, -1.0F, 1.0F, 0, 0, curFile.GetPageSizeWithRotation(page).Height);
                    }
                    else
                    {
                        cb.AddTemplate(importedPage, 1.0F, 0, 0, 1.0F, 0, 0);
                    }
                }

                if (curFile == pdfReader1)
                    curFile = pdfReader2;
                else
                    curFile = null;
            }

            document.Close();

            result = new MemoryStream(ms.ToArray());

            return result;
        }

        public static byte[] Concat(byte[] pdf1, byte[] pdf2)
        {
            PdfReader pdfReader1 = null;

            pdfReader1 = new PdfReader(pdf1);

            PdfReader pdfReader2 = new PdfReader(pdf2);

            MemoryStream result = _concat(pdfReader1, pdfReader2);

            if (result != null)
                return result.ToArray();
            else
                return null;
        }
    }
}
