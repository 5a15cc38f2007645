/*
 * Pairs a label string with a free text string as a VallaraBaseObject. The nested factory
 * describes the two as string properties named "label" and "text", in lower case unlike the C#
 * properties, and creates empty instances.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Combines a label with a text.
	/// </summary>
	public sealed class VallaraLabeledText : VallaraBaseObject 
	{
		internal class VallaraLabeledTextFactory : VallaraBaseObject.Factory
		{
			private readonly VallaraProperty _label;
			private readonly VallaraProperty _text;
		
			public VallaraLabeledTextFactory() : base("VallaraLabeledText", typeof(VallaraLabeledText))
			{
				_label = new VallaraProperty(this, "label", VallaraString.DefaultDomain);
				_text = new VallaraProperty(this, "text", VallaraString.DefaultDomain);
			}

			/// <summary>
			/// mainMng is not used, and the result has a null label and a null text.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraLabeledText();
			}

			protected internal override bool StandsForValue
			{
				get {return true;}
			}
		}



		/// <summary>
		/// Declared after the nested factory class, but still set before any constructor below
		/// runs, because static field initializers run before the first instance is created.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraLabeledTextFactory();

		private string _label;
		private string _text;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="label">Label.</param>
		/// <param name="text">Text.</param>
		public VallaraLabeledText(string label, string text) : base(DefaultFactory)
		{
			_label = label;
			_text = text;
		}

		public VallaraLabeledText() : base(DefaultFactory)
		{}

		/// <summary>
		/// Get/set label.
		/// </summary>
		public string Label 
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
			}
		}

		/// <summary>
		/// Get/set text.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}
		
		#region + VallaraBaseObject Members

		/// <summary>
		/// Returns the same shared factory that was handed to the base constructor.
		/// </summary>
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}
		#endregion

	}
}
