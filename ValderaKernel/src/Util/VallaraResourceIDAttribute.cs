namespace Valdera.Kernel.Core
{
	using System;

	/// <summary>
	/// Names the string resource that labels a member (typically an enum member): the resource
	/// holder type (a strings class with a static ResourceManager) and the resource key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Enum, AllowMultiple = false)]
	public sealed class VallaraResourceIDAttribute : Attribute
	{
		private readonly Type _resourceManagerHolder;
		private readonly string _resourceID;

		public VallaraResourceIDAttribute(Type resourceManagerHolder, string resourceID)
		{
			_resourceManagerHolder = resourceManagerHolder;
			_resourceID = resourceID;
		}

		public Type ResourceManagerHolder
		{
			get { return _resourceManagerHolder; }
		}

		public string ResourceID
		{
			get { return _resourceID; }
		}
	}
}
