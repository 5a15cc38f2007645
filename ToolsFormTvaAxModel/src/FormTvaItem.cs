/*
 * FormTvaItem holds five string attributes and a visibility flag, and its Verify method checks
 * three of them, writing an error into the given FormSolution for each one that is null. Its
 * nested Factory describes each attribute as a named property with a value domain and builds new
 * items for a parent object. Verify never throws, so a caller has to read the solution's error
 * state afterwards.
 */
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Tools.FormTvaAx.Model.Properties;

namespace Tools.FormTvaAx.Model
{
	#region FormTvaItem class

	public sealed class FormTvaItem : VallaraSerializableObject
	{
		#region manual code

		private string _ediCode;
		private string _edilabel;
		private string _ediType;
		private string _ediLength;
		private string _ediValue;
		/// <summary>
		/// Starts as true, so an item stays visible unless EdiVisible is set to false; unlike the
		/// string fields, no null check applies here.
		/// </summary>
		public bool _ediVisible = true;

		// ====================================================================
		public FormTvaItem(object parent): base(FACTORY, parent)
		{
		}
		// ==================================================================== EdiValue
		public string EdiValue
		{
			get { return _ediValue; }
			// Each string setter passes its value through VallaraString.NullIfEmpty before storing
			// it, so Verify's null checks also catch any value that call turns into null.
			set { _ediValue = VallaraString.NullIfEmpty(value); }
		}
		// ==================================================================== EdiLength
		public string EdiLength
		{
			get { return _ediLength; }
			set { _ediLength = VallaraString.NullIfEmpty(value); }
		}
		// ==================================================================== EdiCode
		public string EdiCode
		{
			get { return _ediCode; }
			set { _ediCode = VallaraString.NullIfEmpty(value); }
		}
		// ==================================================================== EdiLabel
		public string EdiLabel
		{
			get { return _edilabel; }
			set { _edilabel = VallaraString.NullIfEmpty(value); }
		}
		// ==================================================================== EdiType
		public string EdiType
		{
			get { return _ediType; }
			set { _ediType = VallaraString.NullIfEmpty(value); }
		}
		// ==================================================================== EdiVisible
		public bool EdiVisible
		{
			get { return _ediVisible; }
			set { _ediVisible = value; }
		}
		/// <summary>
		/// Verify
		/// </summary>
		/// <param name="solution">Solution</param>
		public void Verify(FormSolution solution)
		{
			// Each check is separate, so one item can add up to three errors; EdiValue and
			// EdiLength are not checked.
			if (_ediCode == null)
				solution.AddError(Resources.TvaitemCodeError);

			if (_edilabel == null)
				solution.AddError(Resources.TvaitemLabelError);

			if (_ediType == null)
				solution.AddError(Resources.TvaitemTypeError);
		}		
		#endregion manual code

		/// <summary>
		/// Singleton factory
		/// </summary>
		public static readonly FormTvaItem.Factory FACTORY = new FormTvaItem.Factory();
		/// <summary>
		/// FormTvaItem factory class
		/// </summary>
		public class Factory : VallaraSerializableObject.Factory
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public Factory() : base("FormTvaItem", typeof(FormTvaItem))
			{
				// Each property pairs a name with a value domain: the string attributes use the
				// string domain and EdiVisible uses the boolean one.
				EdiCodeProperty = new VallaraProperty(this, "EdiCode", VallaraString.DefaultDomain);
				EdiValueProperty = new VallaraProperty(this, "EdiValue", VallaraString.DefaultDomain);
				EdilabelProperty = new VallaraProperty(this, "EdiLabel", VallaraString.DefaultDomain);
				EdiTypeProperty = new VallaraProperty(this, "EdiType", VallaraString.DefaultDomain);
				EdiLengthProperty = new VallaraProperty(this, "EdiLength", VallaraString.DefaultDomain);
				EdiVisibleProperty = new VallaraProperty(this, "EdiVisible", Valdera.Kernel.Core.VallaraBoolean.DefaultDomain);
			}


			/// <summary>
			/// CreateObject
			/// </summary>
			/// <param name="parent">Parent</param>
			/// <returns>FormTvaItem</returns>
			public override VallaraSerializableObject CreateObject(object parent) 
			{
				// The constructor hands the static FACTORY to the base class along with the
				// parent.
				return new FormTvaItem(parent);
			}

			internal readonly VallaraProperty EdiCodeProperty;
			internal readonly VallaraProperty EdiValueProperty;
			internal readonly VallaraProperty EdilabelProperty;
			internal readonly VallaraProperty EdiTypeProperty;
			internal readonly VallaraProperty EdiLengthProperty;
			internal readonly VallaraProperty EdiVisibleProperty;
		}
	}

	#endregion FormTvaItem class

	

}
