/*
 * Pairs a value with its display text. A combo box shows ToString, the translation, and Item
 * returns the value.
 */
namespace Valdera.Desktop.Forms
{
	public class VallaraComboboxItem
	{
		object _item;
		string _itemTranslation;

		public VallaraComboboxItem(object item, string itemTranslation)
		{
			_item = item;
			_itemTranslation = itemTranslation;
		}

		public override string ToString()
		{
			return _itemTranslation;
		}

		public object Item
		{
			get
			{
				return _item;
			}
		}
	}
}
