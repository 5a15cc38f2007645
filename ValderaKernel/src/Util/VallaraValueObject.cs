using System.Collections;
using Valdera.Kernel.Core;


namespace Valdera.Kernel.Util
{
	/// <summary>
	/// A value with a 'display string' out of it, use it for handing objects to UI-controls, 
	/// that rely on the strings display representation.
	/// </summary>
	public sealed class VallaraValueObject : VallaraObject
	{
		/// <summary>
		/// Both fields are readonly and set only in the constructor, so a value object never
		/// changes after creation.
		/// </summary>
		readonly object _tag;
		readonly string _prompt;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="prompt">Displayable prompt.</param>
		/// <param name="tag">Value object.</param>
		public VallaraValueObject(string prompt, object tag)
		{
			_prompt = prompt;
			_tag = tag;
		}

		/// <summary>
		/// Get the value obj.
		/// </summary>
		public object Tag 
		{
			get 
			{
				return _tag;
			}
		}

		/// <summary>
		/// Get the displayable prompt.
		/// </summary>
		public string Prompt 
		{
			get 
			{
				return _prompt;
			}
		}

		/// <summary>
		/// Matches by reference, not by value, and returns the list's element, which is obj itself,
		/// or null when it is absent. Because foreach casts each element, any element that is not a
		/// VallaraValueObject throws InvalidCastException.
		/// </summary>
		public static object GetObjectFromValue(IList list, VallaraValueObject obj) {
			foreach (VallaraValueObject o in list) {
				if ((object)o == (object)obj)
					return o;
			}
			return null;
		}
	}
}
