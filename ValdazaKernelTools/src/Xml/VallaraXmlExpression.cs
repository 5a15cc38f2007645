using System.Xml;
using Valdera.Kernel.Core;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Meta;

namespace Valdaza.Kernel.Tools
{
	/// <summary>
	/// A name read on the XML element that is "this": the attribute of that name, else the text
	/// of the first child element of that name, else null.
	/// </summary>
	public sealed class VallaraXmlExpression : VallaraExpression
	{
		private readonly string _name;

		public VallaraXmlExpression(string name)
		{
			_name = name;
		}

		public override VallaraDomain Domain { get { return VallaraString.DefaultDomain; } }

		public override VallaraDomain ThisDomain { get { return null; } }

		protected override object GetValue(PrinoraContext context, object thisObj)
		{
			XmlElement elt = thisObj as XmlElement;
			if (elt == null)
				return null;
			if (elt.HasAttribute(_name))
				return elt.GetAttribute(_name);
			XmlElement child = elt[_name];
			return child == null ? null : child.InnerText;
		}

		public override string Format(bool exact)
		{
			return _name;
		}
	}
}
