/*
 * Translates between file extensions, MIME type strings and ExtendedMediaType values. The static
 * constructor reads a static list of descriptors once, and each descriptor gives a MIME type, a
 * colon-separated extension list and an enum value. From that list it fills five lookup
 * dictionaries and then drops the list. The public methods only read those dictionaries. Extension
 * lookups strip a leading dot and lowercase the input, MIME type lookups match the string exactly,
 * and a miss falls back to null, Octet or application/octet-stream depending on the method.
 */
using System.Collections.Generic;

namespace Valdera.Kernel.IO
{
    public sealed class PrinoraMimeTypeHelper
    {
        #region Types
        /// <summary>
        /// One table row: a MIME type, its extensions separated by colons (null when it has none)
        /// and its enum value.
        /// </summary>
        private class Descriptor
        {
            readonly string _mimeType;
            readonly string _extensions;
            readonly ExtendedMediaType _extendedMediaType;

            internal Descriptor(string mimeType, string extensions, ExtendedMediaType extendedMediaType)
            {
                _mimeType = mimeType;
                _extensions = extensions;
                _extendedMediaType = extendedMediaType;
            }

            internal string MimeType
            {
                get { return _mimeType; }
            }

            internal string Extensions
            {
                get { return _extensions; }
            }

            internal ExtendedMediaType ExtendedMediaType
            {
                get { return _extendedMediaType; }
            }
        }

        /// <summary>
        /// Octet has no descriptor. It is the fallback value for unknown extensions and MIME types.
        /// </summary>
        public enum ExtendedMediaType
        {
            Pdf, Octet, Rtf, Soap, Zip, Rar, Gif, Jpeg, Tiff, Png, Html, Plain, RichText, Xml, Css, Doc, Xls, Csv, Docx, Xlsx, Ppt, Pptx, Sldx, Potx, Xlst, Latex, Odc, Otc, Odb, Odf, Odft, Odg, Otg, Odi, Oti, Odp, Otp, Ods, Ots, Odt, Odm, Ott, Oth,
            SevenZip, Tar, Gzip
        }
        #endregion

        #region Fields
        /// <summary>
        /// Row order matters. Where rows share a key, later rows overwrite earlier ones in most
        /// tables, while the default extension keeps the first one seen. For example, both
        /// PowerPoint rows list ppt, so ppt resolves to application/vnd.ms-powerpoint and Ppt maps
        /// back to that MIME type, while each of the two MIME types still gets ppt as its default
        /// extension.
        /// </summary>
        static List<Descriptor> _descriptors
            = new List<Descriptor>
        {
            // ms-office file types
            new Descriptor("application/msword",
                "doc",
                ExtendedMediaType.Doc),
            new Descriptor("application/x-excel",
                "xls",
                ExtendedMediaType.Xls),
            new Descriptor("application/x-excel",
                "csv",
                ExtendedMediaType.Csv),
            new Descriptor("application/x-mspowerpoint",
                "ppt:pps:pot",
                ExtendedMediaType.Ppt),
            new Descriptor("application/vnd.ms-powerpoint",
                "ppt:pps:pot",
                ExtendedMediaType.Ppt),

            // office 2007+ file types
            new Descriptor("application/vnd.openxmlformats-officedocument.presentationml.presentation",
                "pptx",
                ExtendedMediaType.Pptx),
            new Descriptor("application/vnd.openxmlformats-officedocument.presentationml.slide",
                "sldx",
                ExtendedMediaType.Sldx),
            new Descriptor("application/vnd.openxmlformats-officedocument.presentationml.template",
                "potx",
                ExtendedMediaType.Potx),
            new Descriptor("application/vnd.openxmlformats-officedocument.wordprocessingml.document",
                "docx",
                ExtendedMediaType.Docx),
            new Descriptor("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
                "xlsx",
                ExtendedMediaType.Xlsx),
            new Descriptor("application/vnd.openxmlformats-officedocument.spreadsheetml.template",
                "xltx",
                ExtendedMediaType.Xlst),

            // common file types
            new Descriptor("application/pdf",
                "pdf",
                ExtendedMediaType.Pdf),
            new Descriptor("text/plain",
                "txt:text",
                ExtendedMediaType.Plain),
            new Descriptor("text/html",
                "html:htm",
                ExtendedMediaType.Html),
            new	Descriptor("text/richtext",
                "rtf",
                ExtendedMediaType.RichText),
            new Descriptor("application/rtf",
                null,
                ExtendedMediaType.Rtf),
            new Descriptor("text/css",
                "css",
                ExtendedMediaType.Css),
            new Descriptor("application/soap+xml",
                null,
                ExtendedMediaType.Soap),
            new Descriptor("text/xml",
                "xml",
                ExtendedMediaType.Xml),
            new	Descriptor("application/x-latex",
                "latex",
                ExtendedMediaType.Latex),
                
            // OpenDocument file types
            new Descriptor("application/vnd.oasis.opendocument.chart",
                "odc",
                ExtendedMediaType.Odc),
            new Descriptor("application/vnd.oasis.opendocument.chart-template",
                "otc",
                ExtendedMediaType.Otc),
            new Descriptor("application/vnd.oasis.opendocument.database",
                "odb",
                ExtendedMediaType.Odb),
            new Descriptor("application/vnd.oasis.opendocument.formula",
                "odf",
                ExtendedMediaType.Odf),
            new Descriptor("application/vnd.oasis.opendocument.formula-template",
                "odft",
                ExtendedMediaType.Odft),
            new Descriptor("application/vnd.oasis.opendocument.graphics",
                "odg",
                ExtendedMediaType.Odg),
            new Descriptor("application/vnd.oasis.opendocument.graphics-template",
                "otg",
                ExtendedMediaType.Otg),
            new Descriptor("application/vnd.oasis.opendocument.image",
                "odi",
                ExtendedMediaType.Odi),
            new Descriptor("application/vnd.oasis.opendocument.image-template",
                "oti",
                ExtendedMediaType.Oti),
            new Descriptor("application/vnd.oasis.opendocument.presentation",
                "odp",
                ExtendedMediaType.Odp),
            new Descriptor("application/vnd.oasis.opendocument.presentation-template",
                "otp",
                ExtendedMediaType.Otp),
            new Descriptor("application/vnd.oasis.opendocument.spreadsheet",
                "ods",
                ExtendedMediaType.Ods),
            new Descriptor("application/vnd.oasis.opendocument.spreadsheet-template",
                "ots",
                ExtendedMediaType.Ots),
            new Descriptor("application/vnd.oasis.opendocument.text",
                "odt",
                ExtendedMediaType.Odt),
            new Descriptor("application/vnd.oasis.opendocument.text-master",
                "odm",
                ExtendedMediaType.Odm),
            new Descriptor("application/vnd.oasis.opendocument.text-template",
                "ott",
                ExtendedMediaType.Ott),
            new Descriptor("application/vnd.oasis.opendocument.text-web",
                "oth",
                ExtendedMediaType.Oth),

            // archive file types
            new	Descriptor("application/x-7z-compressed",
                "7z",
                ExtendedMediaType.SevenZip),
            new Descriptor("application/x-rar-compressed",
                "rar",
                ExtendedMediaType.Rar),
            new Descriptor("application/x-tar",
                "tar",
                ExtendedMediaType.Tar),
            new Descriptor("application/zip",
                "zip",
                ExtendedMediaType.Zip),
            new Descriptor("application/x-gzip",
                "gzip:gz",
                ExtendedMediaType.Gzip),

            // image file types
            new Descriptor("image/gif",
                "gif",
                ExtendedMediaType.Gif),
            new Descriptor("image/jpeg",
                "jpeg:jpg:jpe",
                ExtendedMediaType.Jpeg),
            new Descriptor("image/png",
                "png",
                ExtendedMediaType.Png),
            new Descriptor("image/tiff",
                "tiff:tif",
                ExtendedMediaType.Tiff),
        };

        /// <summary>
        /// All five dictionaries are filled only in the static constructor and are not changed
        /// afterwards. They use the default comparer, so MIME type keys are case-sensitive.
        /// </summary>
        static Dictionary<string, ExtendedMediaType> _extendedMediaTypeByMimeType = null;
        static Dictionary<ExtendedMediaType, string> _mimeTypeByExtendedMediaType = null;
        static Dictionary<string, ExtendedMediaType> _extendedMediaTypeByFileExtension = null;
        /// <summary>
        /// Contains only MIME types whose descriptor lists at least one extension.
        /// </summary>
        static Dictionary<string, string> _defaultExtensionByMimeType = null;
        static Dictionary<string, string> _mimeTypeByExtension = null;
        #endregion

        #region Constructors
        static PrinoraMimeTypeHelper()
        {
            _defaultExtensionByMimeType = new Dictionary<string, string>();
            _mimeTypeByExtension = new Dictionary<string, string>();
            _extendedMediaTypeByMimeType = new Dictionary<string, ExtendedMediaType>();
            _mimeTypeByExtendedMediaType = new Dictionary<ExtendedMediaType, string>();
            _extendedMediaTypeByFileExtension = new Dictionary<string, ExtendedMediaType>();

            char[] extensionsSeparator = new char[] { ':' };
            foreach (Descriptor descriptor in _descriptors)
            {
                // Only the first extension of the current descriptor can become its MIME type's
                // default.
                bool firstExtension = true;
                if (!string.IsNullOrEmpty(descriptor.Extensions))
                {
                    // RemoveEmptyEntries skips empty pieces, so a list such as "a::b" yields just
                    // a and b.
                    foreach (string extension in descriptor.Extensions.Split(extensionsSeparator, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        // The ContainsKey check keeps the first row's choice when a MIME type
                        // appears again. application/x-excel is listed with xls and then with csv,
                        // so its default stays xls.
                        if(firstExtension && !_defaultExtensionByMimeType.ContainsKey(descriptor.MimeType))
                            _defaultExtensionByMimeType[descriptor.MimeType] = extension;

                        // Each extension of a row is indexed, so jpeg, jpg and jpe each map to
                        // image/jpeg and Jpeg.
                        _mimeTypeByExtension[extension] = descriptor.MimeType;
                        _extendedMediaTypeByFileExtension[extension] = descriptor.ExtendedMediaType;
                        firstExtension = false;
                    }
                }
                // These two run for every descriptor, including those without extensions. The last
                // write wins, so application/x-excel ends up mapped to Csv, and application/rtf,
                // which has no extension, still maps to Rtf.
                _extendedMediaTypeByMimeType[descriptor.MimeType] = descriptor.ExtendedMediaType;
                _mimeTypeByExtendedMediaType[descriptor.ExtendedMediaType] = descriptor.MimeType;
            }

            // Releases the list once the tables are built. The field initializer runs before this
            // constructor body, so the list is already populated when the loop starts.
            _descriptors = null;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Accepts an extension with or without a leading dot, in any letter case: ".JPG" becomes
        /// "jpg" and returns image/jpeg. An unknown extension gives null, and a null argument
        /// throws at StartsWith.
        /// </summary>
        public static string GetMimeType(string fileExtension)
        {
            if (fileExtension.StartsWith("."))
                fileExtension = fileExtension.Substring(1);

            // Every table key comes from lowercase literals, so lowercasing the input lets
            // mixed-case extensions match.
            if (!_mimeTypeByExtension.TryGetValue(fileExtension.ToLower(), out string mimeType))
                mimeType = null;

            return mimeType;
        }

		/// <summary>
		/// Exact, case-sensitive lookup. Returns null for unknown MIME types and for those listed
		/// without extensions, such as application/soap+xml.
		/// </summary>
		public static string GetDefaultExtension(string mimeType)
		{
			if(!_defaultExtensionByMimeType.TryGetValue(mimeType, out string fileExtension))
				fileExtension = null;
			return fileExtension;
		}

        /// <summary>
        /// Normalises the input the same way as GetMimeType, and an unknown extension gives Octet.
        /// "rtf" gives RichText, because only the text/richtext row lists that extension.
        /// </summary>
        public static ExtendedMediaType GetExtendedMediaTypeFromFileExtension(string fileExtension)
        {
            if (fileExtension.StartsWith("."))
                fileExtension = fileExtension.Substring(1);

            if (!_extendedMediaTypeByFileExtension.TryGetValue(fileExtension.ToLower(), out ExtendedMediaType emt))
                emt = ExtendedMediaType.Octet;

            return emt;
        }

        /// <summary>
        /// Case-sensitive, so "Application/PDF" gives Octet rather than Pdf.
        /// </summary>
        public static ExtendedMediaType GetExtendedMediaTypeFromMimeType(string mimeType)
        {
            if (!_extendedMediaTypeByMimeType.TryGetValue(mimeType, out ExtendedMediaType emt))
                emt = ExtendedMediaType.Octet;

            return emt;
        }

        /// <summary>
        /// A value with no row, such as Octet, falls back to application/octet-stream.
        /// </summary>
        public static string GetMimeType(ExtendedMediaType extendedMediaType)
        {
            if (!_mimeTypeByExtendedMediaType.TryGetValue(extendedMediaType, out string mimeType))
                mimeType = "application/octet-stream";

            return mimeType;
        }

		/// <summary>
		/// Checks the default-extension table rather than every MIME type, so application/rtf and
		/// application/soap+xml report false even though they have rows.
		/// </summary>
		public static bool MimeTypeExists(string mimeType)
		{
			return _defaultExtensionByMimeType.ContainsKey(mimeType);
		}
        #endregion
    }
}
