/*
 * Pairs a label string with a code string as a VallaraBaseObject. Its single shared factory,
 * DefaultFactory, describes both as string properties, builds empty instances and builds typed
 * lists of them.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Combines a label with a code.
	/// </summary>
	public sealed class VallaraLabelCode : VallaraBaseObject
	{
		/// <summary>
		/// Built once for the type. Every constructor passes this same object to the base class,
		/// and GetFactory returns it.
		/// </summary>
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraLabelCodeFactory();

		internal class VallaraLabelCodeFactory : VallaraBaseObject.Factory
		{
			private readonly VallaraProperty _label;
			private readonly VallaraProperty _code;
		
			public VallaraLabelCodeFactory() : base("VallaraLabelCode", typeof(VallaraLabelCode))
			{
				_label = new VallaraProperty(this, "Label", VallaraString.DefaultDomain);
				_code = new VallaraProperty(this, "Code", VallaraString.DefaultDomain);
			}

			// MEMO: Hide base method
			public new VallaraList<VallaraLabelCode> NewCollection()
			{
				// The cast holds because the override below always creates a
				// VallaraList<VallaraLabelCode>.
				return (VallaraList<VallaraLabelCode>) base.NewCollection();
			}
			
			/// <summary>
			/// All arguments are forwarded unchanged to the VallaraList&lt;VallaraLabelCode&gt;
			/// constructor, with this factory as its first argument.
			/// </summary>
			public override VallaraCollection NewCollection(object[] contents, VallaraExpression[] sortExpressions, int sortBits, object[] restrictingValues, bool readOnly)
			{
				return new VallaraList<VallaraLabelCode>(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
			}
			
			/// <summary>
			/// mainMng is not used, and the returned instance has a null Label and a null Code
			/// until they are set.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraLabelCode();
			}

			protected internal override bool StandsForValue
			{
				get {return true;}
			}
		}

		/// <summary>
		/// Plain fields with no checks, so null and empty strings are stored as given.
		/// </summary>
		private string _label;
		private string _code;

		public VallaraLabelCode(string label, string code) : base(DefaultFactory)
		{
			_label = label;
			_code = code;
		}

		public VallaraLabelCode() : base(DefaultFactory)
		{}
		
		public string Label {
			get {
				return _label;
			}
			set {
				_label = value;
			}
		}
		public string Code {
			get {
				return _code;
			}
			set {
				_code = value;
			}
		}

		#region VallaraBaseObject Members
		public VallaraBaseObject.Factory GetFactory () {
			return DefaultFactory;
		}
		#endregion


		}
}
