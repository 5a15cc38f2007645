/*
 * Describes an order as a kind taken from the enum below, a free-text parameter and a test flag,
 * in a serializable, COM-visible class with no logic.
 */
using System;
using System.Runtime.InteropServices;
namespace Eai.Services.BankEbics.Protocol
{
	/// <summary>
	/// Members take implicit values 0 to 4, so inserting one before the end renumbers the later
	/// ones for any caller that stores the number.
	/// </summary>
	public enum BkEBankEbicsOrderType
	{
		Unknown, 
		Session, 
		Fichier,
        ServiceName,
        ServiceType
	};
       

	/// <summary>
	/// Description résumée de BankEbicsOrder
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[GuidAttribute("468c8c39-4c32-df2e-6405-8480bc5d4f95")] 
	public class BankEbicsOrder
	{
		/// <summary>
		/// A new order reads as Unknown, because that member is value 0 and the field is never
		/// initialised otherwise.
		/// </summary>
		private BkEBankEbicsOrderType _orderType;
		private string _parameter;
		private bool _isTest;

		public BankEbicsOrder()
		{
		}
		public BkEBankEbicsOrderType OrderType
		{
			get
			{
				return _orderType;
			}
			set
			{
				_orderType=value;
			}
		}
		public string Parameter
		{
			get
			{
				return _parameter;
			}
			set
			{
				_parameter=value;
			}
		}
		public bool IsTest
		{
			get
			{
				return _isTest;
			}
			set
			{
				_isTest=value;
			}
		}

	}
}
