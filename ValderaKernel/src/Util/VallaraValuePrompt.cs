/*
 * Pairs an int value with a prompt string as a VallaraBaseObject. Its single shared factory
 * describes "val" with the Int32 integer domain and "prompt" with the string domain, and builds
 * empty instances.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// Combines an integer value with a prompt.
	/// </summary>
	public sealed class VallaraValuePrompt : VallaraBaseObject
	{
		public static readonly VallaraBaseObject.Factory DefaultFactory = new VallaraValuePromptFactory();

		internal class VallaraValuePromptFactory : VallaraBaseObject.Factory
		{
			private readonly VallaraProperty _val;
			private readonly VallaraProperty _prompt;
		
			public VallaraValuePromptFactory() : base("VallaraValuePrompt", typeof(VallaraValuePrompt))
			{
				_val = new VallaraProperty(this, "val", VallaraInteger.Int32Domain);
				_prompt = new VallaraProperty(this, "prompt", VallaraString.DefaultDomain);
			}
			
			/// <summary>
			/// Returns an instance with Val 0 and a null Prompt; mainMng is not used.
			/// </summary>
			public override VallaraBaseObject NewInstance(VallaraMainManager mainMng)
			{
				return new VallaraValuePrompt();
			}

			protected internal override bool StandsForValue
			{
				get {return true;}
			}
		}

		
		/// <summary>
		/// These back Val and Prompt, whose setters store any int or string without checks.
		/// </summary>
		private int _val;
		private string _prompt;

		public VallaraValuePrompt(int val, string prompt) : base(DefaultFactory)
		{
			_val = val;
			_prompt = prompt;
		}

		public VallaraValuePrompt() : base(DefaultFactory)
		{}
		
		public int Val {
			get {
				return _val;
			}
			set {
				_val = value;
			}
		}
		public string Prompt {
			get {
				return _prompt;
			}
			set {
				_prompt = value;
			}
		}

		#region + VallaraBaseObject Members

		/// <summary>
		/// Gives back DefaultFactory, the same object passed to the base constructor.
		/// </summary>
		public VallaraBaseObject.Factory GetFactory()
		{
			return DefaultFactory;
		}
		#endregion

	}
}
