/*
 * Works out which properties a marker query must read and how to split each result row into a
 * marker's index keys and primary-key values. The constructor builds a property list: the
 * container's properties first, then every primary-key property whose name is not already among
 * them. It also records the positions of both key sets within that list. InitMarkerFromSql reads
 * one value per listed property from a result row and uses those positions to build the
 * PrinoraMarker.
 */
using System.Collections.Generic;

using Valdera.Kernel.Meta;
using Valdera.Kernel.Sql;

namespace Valdera.Kernel.Meta.Marker {

// Helper class for building PrinoraMarkers
internal class PrinoraMarkerBuilder
{
    private int[]                 _indicesOfPropertyOfIndex;
    private int[]                 _indicesOfPropertyOfPK;
    private IPrinoraPropertyContainer _propContainer;
    private VallaraBaseObject.Factory _factory;

    internal VallaraProperty[] PropertiesToQueryForMarkers { get; private set; }

    internal PrinoraMarkerBuilder(IPrinoraPropertyContainer propContainer, VallaraBaseObject.Factory factory)
    {
        _propContainer = propContainer;
        _factory       = factory;

        _buildIndicesToQueryForMarkers();
    }

    /// <summary>
    /// Example: container properties [A, B] and primary key [B, C] give the query list [A, B, C].
    /// The index positions are then [0, 1] and the primary-key positions are [1, 2].
    /// </summary>
    private void _buildIndicesToQueryForMarkers() {
        List<VallaraProperty> props = new List<VallaraProperty>(_propContainer.Properties);
        VallaraProperty[] pkProps = _factory.PrimaryKey.Properties;
        for (int j = 0; j < pkProps.Length; j++)
        {
            bool hasProp = false;
            for (int i = 0; i < props.Count; i++)
                if (props[i].Name == pkProps[j].Name)
                {
                    hasProp = true;
                    break;
                }
            if (!hasProp)
                props.Add(pkProps[j]);
        }

        PropertiesToQueryForMarkers = props.ToArray();

        // The container's properties sit at the front of the list, so their positions are just
        // 0..n-1.
        _indicesOfPropertyOfIndex = new int[_propContainer.Properties.Length];
        for (int i = 0; i < _indicesOfPropertyOfIndex.Length; i++)
            _indicesOfPropertyOfIndex[i] = i;
        _indicesOfPropertyOfPK = _indicesOfPropertyOfIndex;

        VallaraProperty[] pkProperties = _factory.PrimaryKey.Properties;
        _indicesOfPropertyOfPK = new int[pkProperties.Length];
        int indexOfPkIndices = 0;
        // Each primary-key property is matched by name in the combined list. The loop above added
        // any that were missing, so every key finds a position.
        foreach (VallaraProperty prop in pkProperties)
        {
            for (int i = 0; i < props.Count; i++)
                if (props[i].Name == prop.Name)
                {
                    _indicesOfPropertyOfPK[indexOfPkIndices++] = i;
                    break;
                }
        }
    }

    /// <summary>
    /// The rs columns must follow the order of PropertiesToQueryForMarkers. Each property consumes
    /// SqlColumnCount columns, so the offset accumulates; for example, widths of 1, 2 and 1 read at
    /// offsets 0, 1 and 3.
    /// </summary>
    internal PrinoraMarker InitMarkerFromSql(VallaraCache cache, PrinoraSqlDialect dialect, VallaraSqlResultSet rs)
    {
        int offset = 0;
        VallaraProperty[] props = PropertiesToQueryForMarkers;
        object[] values = new object[props.Length];
        for (int i = 0; i < props.Length; i++)
        {
            values[i] = props[i].GetSqlValue(cache, dialect, rs, offset);
            offset += props[i].SqlColumnCount;
        }
        object[] markerIndexKeys = new object[_indicesOfPropertyOfIndex.Length];
        for (int i = 0; i < _indicesOfPropertyOfIndex.Length; i++)
            markerIndexKeys[i] = values[_indicesOfPropertyOfIndex[i]];
        object[] markerPkKeys = new object[_indicesOfPropertyOfPK.Length];
        for (int i = 0; i < _indicesOfPropertyOfPK.Length; i++)
            markerPkKeys[i] = values[_indicesOfPropertyOfPK[i]];

        return new PrinoraMarker(_propContainer, _factory, markerIndexKeys, markerPkKeys);
    }
}

}
