using System.ComponentModel.Design;

namespace Valdera.Desktop.Design
{
	/// <summary>
	/// A component that offers designer verbs (commands shown under the property grid).
	/// </summary>
	public interface IVallaraVerbSource
	{
		DesignerVerbCollection Verbs { get; }
	}
}
