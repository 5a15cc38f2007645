namespace Valdera.Kernel.DataBinding
{
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Collections;

    using Valdera.Kernel.Collections;
    using Valdera.Kernel.Meta;

    public static class VallaraDataBindingDTOHelper<TDataBindingDTO>
        where TDataBindingDTO: VallaraDataBindingDTO
    {
        /// <summary>
        /// Copies all non-null values of the values dictionary, using the keys as names of the properties to copy, into the dto.
        /// </summary>
        public static void FillBusinessObject(IDictionary values, TDataBindingDTO dto)
        {
            // Only non-null values are copied. Dictionary keys are property names on the dto.
            VallaraDataBindingObject.FillBusinessObject(values, dto);
        }

        /// <summary>
        /// Converts the coll and returns it as a list of the appropriate DTO items.
        /// </summary>
        public static List<TDataBindingDTO> PerformOperationsAndConvert(VallaraCollection coll)
        {
            return PerformOperationsAndConvert(coll, null, null);
        }

        /// <summary>
        /// Performs the operations specified by the filter values and the sort expression on the coll.  The
        /// result is converted and returned as a list of the appropriate DTO items.
        /// </summary>
        /// <param name="values">a mapping from proper attribute name to an instance of the attribute's value domain.  The value domain
        /// insures that parsing and sql formatting will be correct so there are no surprises.</param>
        /// <param name="sortExpression">A string that represents a valid VallaraAttributeCollection.SortedBy(...) clause.</param>
        public static List<TDataBindingDTO> PerformOperationsAndConvert(VallaraCollection coll, IDictionary values, string sortExpression)
        {
            // The filter is applied before sorting, and each step is skipped when its text is null
            // or empty.
            string filterString = VallaraDataBindingManagerHelper.BuildSuchThatString(values);
            if (!String.IsNullOrEmpty(filterString))
                coll = coll.SuchThat(filterString);
            if (!string.IsNullOrEmpty(sortExpression))
                coll = (VallaraCollection) coll.SortedBy(sortExpression);
            return Convert(coll);
        }

        public static List<TDataBindingDTO> Convert(VallaraCollection coll)
        {
            // A null collection yields an empty list rather than null.
            if (coll == null)
                return new List<TDataBindingDTO>();
            List<TDataBindingDTO> list = new List<TDataBindingDTO>();
            if (coll.Count > 0)
            {
                Type elementType = coll.ElementDomain.Type;
                // The DTO type needs a public constructor taking exactly the element type. Without
                // one, an empty list is returned.
                ConstructorInfo cinfo = typeof(TDataBindingDTO).GetConstructor(new Type[] { elementType });
                if (cinfo != null)
                {
                    foreach (VallaraSerializableObject item in coll)
                        list.Add((TDataBindingDTO)cinfo.Invoke(new object[] { item }));
                }
            }
            return list;
        }

        public static VallaraList<TSerializable> ConvertToUbilist<TSerializable>(List<VallaraDataBindingDTO> list, VallaraDomain factory)
            where TSerializable: VallaraSerializableObject
        {
            // The factory must create a VallaraList of TSerializable, and each ModelDto must be a
            // TSerializable. Otherwise the casts throw.
            VallaraList<TSerializable> newlist = (VallaraList<TSerializable>)factory.NewCollection();
            foreach (VallaraDataBindingDTO dto in list)
                newlist.Add((TSerializable)dto.ModelDto);
            return newlist;
        }
    }
}
