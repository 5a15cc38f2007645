/*
 * Pairs an identifier with display text, which ToString returns, and orders items by that text
 * against any VallaraStringItem's ToString result.
 */
using System;

namespace Valdera.Kernel.Core
{
    public class VallaraStringItemBase : VallaraStringItem, IComparable
    {
        string _id;
        string _text;

        public VallaraStringItemBase(string id, string text)
        {
            _id = id;
            _text = text;
        }

        /// <summary>
        /// With one argument the id doubles as the display text.
        /// </summary>
        public VallaraStringItemBase(string id): this(id, id)
        {
        }

        public string Id { get { return _id; } }

        public override string ToString()
        {
            return _text;
        }

        #region IComparable Members
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0#")]
        public int CompareTo(object obj)
        {
            VallaraStringItem item = obj as VallaraStringItem;
            // A null or non-VallaraStringItem argument sorts this item after it.
            if( item == null ) return 1;
            // Uses culture-sensitive string.CompareTo on display texts, so Id plays no part in
            // ordering.
            return _text.CompareTo(item.ToString());
        }
        #endregion
    }
}
