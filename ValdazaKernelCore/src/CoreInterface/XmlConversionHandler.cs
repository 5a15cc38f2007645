namespace Valdaza.Kernel.Core.CoreInterface
{
    using System;
    using System.Xml;

    /// <summary>
    /// Converts an xml element.
    /// </summary>
    public interface XmlConversionHandler
    {
        /// <summary>
        /// Changes elt in place, since nothing is returned.
        /// </summary>
        void Convert(XmlElement elt);
    }
}
