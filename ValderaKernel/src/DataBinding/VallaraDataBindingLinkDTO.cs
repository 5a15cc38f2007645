using System.Collections.Generic;

namespace Valdera.Kernel.DataBinding
{
    /// <summary>
    /// List of DTOs; SingleItem is the target produced by the "[n]" path rewrite in the binding
    /// helper.
    /// </summary>
    public class VallaraDataBindingLinkDTO<TDataBindingDTO> : List<VallaraDataBindingDTO>
        where TDataBindingDTO : VallaraDataBindingDTO
    {
        /// <summary>
        /// Accesseur sur l'élément contenu dans le VallaraDataBindingLinkDTO s'il n'y en a qu'un seul
        /// </summary>
        public TDataBindingDTO SingleItem
        {
            get
            {
                // Returns null for zero or several items, not only for an empty list.
                return Count == 1 ? (TDataBindingDTO)this[0] : default(TDataBindingDTO);
            }
        }
    }
}
