/*
 * Holds a product's id, version and serial number as plain strings, each null until set; unlike
 * the other classes here it has no Serializable or COM attributes.
 */
using System;
using System.Xml.Serialization;

namespace Eai.Services.Declarations.Protocol
{
	public class ProductInfo
	{
		private	string	_productId;

		private	string	_version;

		private	string	_serialNumber;

		public	ProductInfo()
		{
		}

		public	string	ProductId
		{
			get
			{
				return _productId;
			}
			set
			{
				_productId = value;
			}

		}

		public	string	Version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}

		}

		public	string	SerialNumber
		{
			get
			{
				return _serialNumber;
			}
			set
			{
				_serialNumber = value;
			}

		}

	}
}
