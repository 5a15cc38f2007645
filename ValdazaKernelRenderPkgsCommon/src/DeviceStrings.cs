namespace Valdaza.Kernel.RenderPkgs.Common
{
	/// <summary>
	/// Some common strings
	/// </summary>
	public sealed class DeviceStrings
	{
        /// <summary>
        /// base prefix for valdaza buid links
        /// </summary>
        public static readonly string VALDAZA_PREFIX = "valdaza-render:";
        /// <summary>
        /// Submit and reset are complete values rather than prefixes. They are built from
        /// VALDAZA_PREFIX, so changing it changes both.
        /// </summary>
        public static readonly string VALDAZA_SUBMIT = VALDAZA_PREFIX + "submit";
        public static readonly string VALDAZA_RESET = VALDAZA_PREFIX + "reset";
        /// <summary>
        /// These prefixes do not derive from VALDAZA_PREFIX, and each must be changed on its own.
        /// </summary>
        public static readonly string VALDAZA_PROG_PREFIX = "valdaza-prog:";
        public static readonly string VALDAZA_PAGE_PREFIX = "valdaza-page:";
		public static readonly string VALDAZA_POPUP_PREFIX = "valdaza-popup:";
        public static readonly string VALDAZA_HISTO_PREFIX = "valdaza-history:";
		/// <summary>
		/// Unlike its neighbours, this value has no trailing colon.
		/// </summary>
		public static readonly string VALDAZA_PRINT_PREFIX = "valdaza-print";
		public static readonly string VALDAZA_ANCHOR_PREFIX = "valdaza-anchor:";
		public static readonly string VALDAZA_INDIRECT_ACTION_PREFIX = "valdaza-indirect-action:";
	}
}
