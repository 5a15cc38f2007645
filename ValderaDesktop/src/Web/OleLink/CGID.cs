/*
 * Gathers GUID values as public static fields on one class, so code elsewhere can refer to them by
 * name. Some are parsed from their string form and others are built from numeric parts (one int,
 * two shorts and eight bytes). Both forms yield ordinary Guid values.
 */
using System;
namespace Valdera.Desktop.Web.OleLink
{
	//Here we define some Guids we use to define some interfaces
	public class CGID
	{
		/// <summary>
		/// The class has only static fields, so an instance carries no state.
		/// </summary>
		public CGID()
		{
		}

		public static Guid MSHTML = new Guid("DE4BA900-59CA-11CF-9592-444553540000");
		public static Guid WEBBROWSER = new Guid("ed016940-bd5b-11cf-ba4e-00c04fd70816");
		public static Guid SID_SHTMLEditHost = new Guid(0x304200a4, 0x98b5, 0x11cf, 0xbb, 0x82, 0x0, 0xaa, 0x0, 0xbd, 0xce, 0xb);
		public static Guid IID_IHTMLEditHost = new Guid("3050f6a0-98b5-11cf-bb82-00aa00bdce0b");
		public static Guid IID_IHTMLEditHost2 = new Guid("3050f848-98b5-11cf-bb82-00aa00bdce0d");
		public static Guid IID_IOleObject = new Guid("00000112-0000-0000-C000-000000000046");
		public static Guid IID_IOleClientSite = new Guid("00000118-0000-0000-C000-000000000046");
		public static Guid IID_IDocHostHandler = new Guid("bd3f23c0-d43e-11cf-893b-00aa00bdce1a");
		public static Guid IHtmlEditServicesGuid = new Guid("3050f663-98b5-11cf-bb82-00aa00bdce0b");
		public static Guid SHtmlEditServicesGuid = new Guid(0x304200c1, 0x98b5, 0x11cf, 0xbb, 0x82, 0x0, 0xaa, 0x0, 0xbd, 0xce, 0xb);
		public static Guid CLSID_Snap = new Guid("1C33EB2D-823E-4897-858B-E06D6BD3CC07");
		public static Guid CLSID_Grid = new Guid("1429392E-A3DF-45AD-A1A3-B02836417AB1");
		public static Guid HTMLTableEvents2 = new Guid("3050f623-98b5-11cf-bb82-00aa00bdce0b");
	}
}
