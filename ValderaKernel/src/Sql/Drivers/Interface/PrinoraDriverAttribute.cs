/*
 * Tags a class, at most once and not through subclasses, with the Type it exposes; the value is
 * fixed at construction and read-only afterwards.
 */
using System;

namespace Valdera.Kernel.Sql.Drivers.Interface
{
    [AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
    public sealed class PrinoraDriverAttribute : Attribute
    {
        #region Fields

        private Type _exposedType;

        #endregion

        #region Constructors

        /// <summary>
        /// The type is stored as given, and null is not rejected.
        /// </summary>
        public PrinoraDriverAttribute(Type exposedType)
        {
            this._exposedType = exposedType;
        }

        #endregion

        #region Properties

        public Type ExposedType
        {
            get { return _exposedType; }
        }

        #endregion
    }
}
