/*
 * Holds shared XML attribute names for core elements as static strings.
 */
namespace Valdaza.Kernel.Core.CoreStrings {
    using System;

    public sealed class CoreStrings {

        public CoreStrings() {
        }



//
// ATTRIBUTE
//
        public static String ATTR_NAME							= "name";
        public static String ATTR_ID							= "id" ;
        public static String ATTR_RESOURCE					= "resource" ;
        public static String ATTR_ELEMENT						= "element" ;
        /// <summary>
        /// targetElement, datasource and datasourcetype match the column names of the SubElement,
        /// DataSource and DataSourceType factory properties.
        /// </summary>
        public static String ATTR_TARGETELEMENT			= "targetElement" ;
        public static String ATTR_DATASOURCE				= "datasource" ;
        public static String ATTR_DATASOURCE_TYPE		= "datasourcetype" ;
        public static String ATTR_LAYOUT						= "layout" ;

    }
}
