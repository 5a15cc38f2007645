using System;

namespace Eai.Shell.Desktop.Main
{
	/// <summary>How a grid page shows its rows: bound columns, or one text / field block per row.</summary>
	public enum EaiGridTypeView { BOUND, text, field }

	/// <summary>Tags of the shell's standard pages.</summary>
	public enum StandardPageEnum { StandardPageResult, Navigator, DsijNavigator }

	/// <summary>Kinds of value that a tree node's EaiTagObject holds: an item's type (an enum value), or another tag.</summary>
	public enum TagTypeEnum { DeclarationType, Other }

	/// <summary>Commands of the debug menu.</summary>
	public enum EnumDebugCommand { DebugAddDeclaration, DebugDeleteAll, DebugUpdateSelectionStatus }

	/// <summary>Tag of a tree node: its kind and its value.</summary>
	public class EaiTagObject
	{
		public EaiTagObject(object type, object value)
		{
			Type = type;
			Value = value;
		}

		public object Type { get; private set; }
		public object Value { get; private set; }

		public override string ToString()
		{
			return Convert.ToString(Value);
		}
	}
}
