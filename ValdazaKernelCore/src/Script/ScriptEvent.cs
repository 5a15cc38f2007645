/*
 * A script function for an event on a named function, program or entity, named by joining the two
 * parts with "#", for example "menu#load".
 */
namespace Valdaza.Kernel.Core.Script
{
	public sealed class ScriptEvent : ScriptFunction
	{
		private string _for;
		private string _event;


		public ScriptEvent(
			string forEvent,
			string evt) : base(Format(forEvent, evt))
		{
			_for = forEvent;
			_event = evt;
		}


		public string For => _for;


		public string Event => _event;


		/**
		 * <c>forEvent</c> : function, program or entity name
		 */
		public static string Format(string forEvent, string evt)
		{
			return forEvent + "#" + evt;
		}
	}
}
