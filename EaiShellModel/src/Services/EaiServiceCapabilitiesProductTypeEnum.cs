/*
 * Enumeration-style class on VallaraEnum with exactly two singletons, holding values 1 and 2.
 * Because the constructor is private, no other instances can be made. DefaultDomain wraps the type
 * in a VallaraEnum.Domain, the kind of object passed when such a property is declared.
 */
using System;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Core;

namespace Eai.Shell.Model.Services
{
	/// <summary>
	///    Enumeration for EaiServiceCapabilitiesProductTypeEnum
	/// </summary>
 	[Serializable]
	public sealed class EaiServiceCapabilitiesProductTypeEnum : VallaraEnum
	{
		#region EaiServiceCapabilitiesProductTypeEnum Fenmeno
		/// <summary>
		/// Singleton for EaiServiceCapabilitiesProductTypeEnum Fenmeno
		/// </summary>
		public static readonly EaiServiceCapabilitiesProductTypeEnum Fenmeno = new EaiServiceCapabilitiesProductTypeEnum(1);
		#endregion EaiServiceCapabilitiesProductTypeEnum Fenmeno
		
		#region EaiServiceCapabilitiesProductTypeEnum SageLigne100
		/// <summary>
		/// Singleton for EaiServiceCapabilitiesProductTypeEnum SageLigne100
		/// </summary>
		public static readonly EaiServiceCapabilitiesProductTypeEnum SageLigne100 = new EaiServiceCapabilitiesProductTypeEnum(2);
		#endregion EaiServiceCapabilitiesProductTypeEnum SageLigne100

		/// <summary>
		/// The integer goes straight to VallaraEnum and is the value that distinguishes the
		/// singletons.
		/// </summary>
		private EaiServiceCapabilitiesProductTypeEnum(int i):base(i)
		{
		}

		/// <summary>
		/// Declared after the two singletons, so both already exist when static initialisation
		/// reaches this line.
		/// </summary>
		public static readonly VallaraDomain DefaultDomain = new VallaraEnum.Domain(typeof(EaiServiceCapabilitiesProductTypeEnum), true);
    }
}
