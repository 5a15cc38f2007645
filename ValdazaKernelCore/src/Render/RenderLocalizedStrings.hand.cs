/*
 * Builds the paging texts from the NB_ELEMENTS and PAGE resource strings with String.Format; PAGE
 * receives the current page then the total page count, as placeholders 0 and 1.
 */
namespace Valdaza.Kernel.Core.Render
{
    using System;

    public class RenderLocalizedStrings : RenderLocalizedStringsBase
    {
        public static string NB_ELEMENTS(int nbElements)
        {
            return String.Format(RenderLocalizedStringsBase.NB_ELEMENTS, nbElements);
        }
        
        public static string PAGE(int currentPage, int totalPages)
        {
            return String.Format(RenderLocalizedStringsBase.PAGE, currentPage, totalPages);
        }
    }
}
