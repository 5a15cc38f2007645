/*
 * An internal resolver that maps a marker to an array of base objects.
 */
namespace Valdera.Kernel.Meta.Marker
{
	internal interface IPrinoraMarkerResolver
	{
		VallaraBaseObject[] ResolveMarker(object owner, PrinoraMarker marker, bool tryToAllResolve);

		VallaraClassMap ClassMap {get; }
	}
}
