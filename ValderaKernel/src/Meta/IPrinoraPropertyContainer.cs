namespace Valdera.Kernel.Meta
{
	public interface IPrinoraPropertyContainer
	{
		/// <summary>
		/// Properties are exposed both by name and as VallaraProperty objects, together with the
		/// declaring class.
		/// </summary>
		string[] PropertyNames
		{
			get;
		}

		VallaraProperty[] Properties
		{
			get;
		}

		VallaraBaseObject.Factory DeclaringClass
		{
			get;
		}
	}
}
