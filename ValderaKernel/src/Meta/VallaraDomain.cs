using System;
using System.Collections;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;

using Valdera.Kernel.Core;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Xml;
using Valdera.Kernel.Sql;
using Valdera.Kernel.Remoting;
using Valdera.Kernel.Domains;

namespace Valdera.Kernel.Meta
{
    /// <summary>
    /// <see cref="VallaraDomain"/> is the base class for implementing value types for
    /// class members. They are an extension of regular C# classes. They are used to provide
    /// SQL mapping, default values, XML serialization, editing,
    /// default sort orders, etc. for all applications using objects.
    /// For example, the default domain of a standard
    /// object is an instance of <see cref="VallaraDomain"/>. Data validation rules
    /// also belong to domains.
    /// Domains are usually non editable entities generated from the Valdera metadata model.
    /// However, there are also a few predefined programmatic domains for common
    /// purposes.
    /// <para>
    /// A domain is normally associated with a C# class, but the mapping is not unique.
    /// The same class may correspond to several different domains, but each domain only
    /// relates to one class. Moreover, inheritance domains relate to their parent C# class.
    /// For example, the class EmployeeID may correspond to a C# class of type string with
    /// special domains for comboBox editing.
    /// </para>
    /// <para>
    /// Most developers have no direct use of this class, but may rely on plenty of
    /// subclasses of <see cref="VallaraDomain"/> to access display formats,
    /// default sort orders, SQL mapping, factory creation, or editing behaviour
    /// (e.g. drop down list, read-only fields, consistency checking).
    /// </para>
    /// </summary>
    [Serializable]
    public abstract class VallaraDomain : VallaraMetaObject, ISerializable
    {
        /// <summary>
        /// Type code fixed at construction; subclasses may override TypeCode to report a different
        /// one.
        /// </summary>
        private readonly byte _typeCode;
        private readonly Type _type;
        private readonly bool _isBindable;
        private readonly bool _isNullable;
        private readonly string _registrationKey;


        private VallaraExpressionCompiler _expressionCompiler = null;

        /// <summary>
        /// Used while creating SQL DDL statements.
        /// </summary>
        /// <param name="dialect">SQL dialect</param>
        /// <returns>the SQL type string</returns>
        public abstract string GetSqlTypeString(
            PrinoraSqlDialect dialect);

        /// <summary>
        /// Used when loading SQL results.
        /// </summary>
        /// <param name="cache">context cache</param>
        /// <param name="dialect">SQL dialect</param>
        /// <param name="rs">result set being processed</param>
        /// <param name="colIndex">column index within <i>rs</i></param>
        /// <returns>the value as a C# object</returns>
        public abstract object GetSqlValue(
                                VallaraCache cache,
                                PrinoraSqlDialect dialect,
                                VallaraSqlResultSet rs,
                                int colIndex);
        /// <summary>
        /// Parses a string to a value. Used in editing operations.
        /// </summary>
        /// <param name="val">string representation of the value</param>
        /// <returns>the value as a C# object</returns>
        public abstract object ParseValue(
                                string val);

        /// <summary>
        /// Compares two C# values. Used for sorting and searching.
        /// </summary>
        /// <param name="val1">first value</param>
        /// <param name="val2">second value</param>
        /// <returns>a positive, zero or negative integer if val1 is greater, equal or less than val2.</returns>
        public abstract int CompareValues(object val1, object val2);

        /// <summary>
        /// Converts an C# object to a value of the domain.
        /// </summary>
        /// <param name="val">an object</param>
        /// <returns>the object converted to the corresponding C# type for the domain</returns>
        /// <exception cref="InvalidCastException"/>
        /// <exception cref="OverflowException"/>
        /// <seealso cref="ConvertToNativeType(object)"/>
        public abstract object ConvertValue(object val);

        /// <summary>
        /// Converts an object to the native type. Defaults to returning the object unchanged.
        /// </summary>
        /// <param name="val">some object</param>
        /// <returns>the object converted to native type support</returns>
        /// <seealso cref="ConvertValue(object)"/>
        public virtual object ConvertToNativeType(
            object val)
        {
            return val;
        }

        /// <summary>
        /// Used by inheritance domains.
        /// </summary>
        protected internal VallaraDomain(
                                byte typeCode,
                                Type type,
                                string key,
                                bool isNullable)
        {
            // Fields used by GetDefaultRegistrationKey must be set before the key is computed, so
            // these assignments come first.
            this._typeCode = typeCode;
            this._type = type;
            this._isNullable = isNullable;
            
            // A null key falls back to the type's full name plus "?" when nullable, e.g.
            // "System.Int32?".
            if (key == null) this._registrationKey = this.GetDefaultRegistrationKey();
            else this._registrationKey = key;

            // Registration happens inside the constructor, so a subclass's IsRegistrable override
            // runs before that subclass's own constructor body has run.
            this._register();

            // Computed after registration; it does not affect the key, only EditFormat and
            // EditParse.
            _isBindable = typeof(VallaraBindable).IsAssignableFrom(this._type);
        }

        /// <summary>
        /// Returns the registration key used when creating domains.
        /// </summary>
        protected internal virtual string GetDefaultRegistrationKey()
        {
            return this._type.FullName + (this._isNullable ? "?" : "");
        }

        /// <summary>
        /// Builds an unique key for preserving domain unicity.
        /// This key may for example be the class name, possibly followed by a null mark.
        /// </summary>
        /// <param name="type">the type of the value</param>
        /// <param name="isNullable">true if null values are accepted</param>
        /// <param name="extra">an extra string to append to the key</param>
        /// <returns>the key</returns>
        public static string MakeKey(
            Type type,
            bool isNullable,
            string extra)
        {
            // Example: type System.String, extra "Code", nullable gives "System.String/Code?"; the
            // null mark always comes last.
            string key = type.FullName;
            if (extra != null) key += "/" + extra;
            if (isNullable) key += "?";
            return key;
        }


        /// <summary>
        /// Tells whether the newly created domain should be looked up in the global <c>Domains</c> map.
        /// </summary>
        /// <returns><c>true</c> if the domain should be added</returns>
        public virtual bool IsRegistrable()
        {
            return true;
        }

        private void _register()
        {
            // Domains that opt out are never visible to Lookup, Find or deserialization through
            // Serialized.
            if (!this.IsRegistrable()) return;

            if (PrinoraCacheConfigContainer.TraceRegistration) VallaraLog.Debug("register domain: class=" + this._type.FullName + ", key=" + this._registrationKey);

            // Static initializers may not have run yet when a domain is built during another
            // type's static setup, so the map is created on demand.
            if (_domains == null) _domains = new Hashtable();

            lock (_domains.SyncRoot)
            {
                // A later domain with the same key replaces the earlier one; the last registered
                // wins.
                _domains[this._registrationKey] = this;
            }
        }

        private static Hashtable _domains = new Hashtable();

        /// <summary>
        /// Lookup a domain by value type.
        /// </summary>
        /// <param name="type">the type</param>
        /// <returns>the corresponding domain</returns>
        public static VallaraDomain Lookup(
            Type type)
        {
            // Tries the plain key first, then the nullable key; enums only ever match the plain
            // key.
            string key = type.FullName;
            VallaraDomain dom = Lookup(key);
            if (dom == null && !type.IsEnum) dom = Lookup(key + "?");
            return dom;
        }

        /// <summary>
        /// Lookup a domain by unique key.
        /// </summary>
        /// <param name="key">the unique key</param>
        /// <returns>the corresponding domain</returns>
        public static VallaraDomain Lookup(string key)
        {
            // Hashtable indexing returns null for a missing key, so Lookup returns null rather
            // than throwing.
            lock (_domains.SyncRoot)
            {
                return (VallaraDomain)_domains[key];
            }
        }

        /// <summary>
        /// Find a domain by unique key.
        /// </summary>
        /// <param name="key">the unique key</param>
        /// <exception cref="VallaraException">if requested domain was not found in this realm</exception>
        /// <returns>the corresponding domain</returns>
        public static VallaraDomain Find(string key)
        {
            // Unlike Lookup, a missing key is an error here; deserialization relies on this to
            // fail loudly.
            VallaraDomain dom = Lookup(key);
            if (dom == null) throw new VallaraException("domain not found: " + key);
            return dom;
        }

        public string RegistrationKey
        {
            get { return this._registrationKey; }
        }

        public virtual void Verify()
        {

        }



        /// <summary>
        /// Whether values should be loaded on demand for better performance in an editing context.
        /// </summary>
        public virtual bool ShouldBeLoadedOnDemand
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the type corresponding to the value type of this domain.
        /// </summary>
        [Obsolete("replace by Type accessor")]
        public System.Type JavaClass
        {
            get { return this._type; }
        }

        public System.Type Type
        {
            get { return this._type; }
        }

        public override string ToString()
        {
            return this.Name;
        }

        protected internal virtual string ArgsFormat()
        {
            return "";
        }

        public virtual string SourceString
        {
            get { return "VallaraDomain"; }
        }

        public virtual byte TypeCode
        {
            get { return this._typeCode; }
        }

        public virtual bool IsPrimitiveType
        {
            get { return false; }
        }

        /// <summary>
        /// <c>true</c> if <i>xsi:nil</i> in XML should be ignored for this domain.
        /// Defaults to <c>false</c>.
        /// </summary>
        /// <returns><c>true</c> if <i>xsi:nil</i> in XML should be ignored</returns>
        public virtual bool IgnoreXmlNull()
        {
            return false;
        }

        /// <summary>
        /// Short type name for use as attribute or element name in XML serialization.
        /// </summary>
        [Obsolete("replace by ShortTypeName accessor")]
        public string JavaShortTypeName
        {
            get { return this.ShortTypeName; }
        }

        public string ShortTypeName
        {
            get
            {
                // Nested types keep their '+' separator, e.g. "A.B+C" yields "B+C".
                String name = this._type.FullName;
                return name.Substring(name.LastIndexOf('.') + 1);
            }
        }

        public virtual string Name
        {
            get
            {
                return this._registrationKey;
            }
        }

        /// <summary>
        /// The display and sorting order on remote servers (different for domains with fixed sort order).
        /// Deprecated, only for backward compatibility.
        /// </summary>
        /// <returns>the domain that applies for order by actions</returns>
        [Obsolete("Remote domains are no longer used")]
        public VallaraDomain RemoteDomain
        {
            get { return this; }
        }

        /// <summary>
        /// Creates a new collection initialized with values.
        /// Sort information cannot be modified once the collection has been created.
        /// </summary>
        /// <param name="contents">the contents, or <c>null</c>, to create an initially empty collection</param>
        /// <param name="sortExpressions">the expressions by which elements will be sorted, ordered by priority</param>
        /// <param name="sortBits">the sort order for each expression (0: ascending, 1: descending)</param>
        /// <param name="restrictingValues">the restricting values used to access partial collections, or <c>null</c></param>
        /// <param name="readOnly"><c>true</c> for a readonly collection, <c>false</c> otherwise</param>
        /// <returns>the new collection</returns>
        public virtual VallaraCollection NewCollection(
                object[] contents,
                VallaraExpression[] sortExpressions,
                int sortBits,
                object[] restrictingValues,
                bool readOnly)
        {
            return new VallaraCollection(this, contents, sortExpressions, sortBits, restrictingValues, readOnly);
        }

        /// <summary>
        /// Creates a new collection initialized with values, without the readOnly parameter.
        /// </summary>
        /// <param name="contents">the contents, or <c>null</c>, to create an initially empty collection</param>
        /// <param name="sortExpressions">the expressions by which elements will be sorted, ordered by priority</param>
        /// <param name="sortBits">the sort order for each expression (0: ascending, 1: descending)</param>
        /// <param name="restrictingValues">the restricting values used to access partial collections, or <c>null</c></param>
        /// <returns>the new collection</returns>
        /// <seealso cref="NewCollection(object[], VallaraExpression[], int, object[], bool)"/>
        [Obsolete("use call with boolean readOnly parameter at the end")]
        public virtual VallaraCollection NewCollection(
                object[] contents,
                VallaraExpression[] sortExpressions,
                int sortBits,
                object[] restrictingValues)
        {
            return new VallaraCollection(this, contents, sortExpressions, sortBits, restrictingValues);
        }


        public VallaraCollection NewCollection()
        {
            return VallaraCollection.ForDomain(this, VallaraExpression.EmptyArray, 0);
        }

        public VallaraCollection NewEmptyCollection(bool sorted)
        {
            return VallaraCollection.MakeEmptyForDomain(this, sorted);
        }


        /// <summary>
        /// Creates a collection builder for the domain.
        /// A collection builder is used to build collections more efficiently than by
        /// adding and resorting elements, especially if a lot of parts need to be built.
        /// </summary>
        /// <param name="sorted">must be <c>false</c></param>
        [Obsolete("use NewCollection() or NewSortedCollection instead")]
        public virtual VallaraCollection.Builder NewCollectionBuilder(bool sorted)
        {
            VallaraCore.Assert(!sorted);
            return new VallaraCollection.Builder(this);
        }

        /// <summary>
        /// The signature uniquely identifies the domain.
        /// </summary>
        /// <returns>the signature string</returns>
        public virtual string Signature
        {
            get { return this._type.FullName; }
        }

        /// <summary>
        /// The storage size of the domain type, or -1 if not defined.
        /// </summary>
        /// <returns>the storage of the domain type</returns>
        public virtual int StorageSize
        {
            get { return -1; }
        }

        /// <summary>
        /// Whether the value may be null.
        /// </summary>
        public bool IsNullable
        {
            get { return this._isNullable; }
        }

        /// <summary>
        /// Makes the domain nullable for storing on SQL, to support outer joins.
        /// </summary>
        /// <returns>an nullable equivalent of this domain</returns>
        /// <exception cref="VallaraException">if the value type cannot accept nulls</exception>
        public virtual VallaraDomain MakeNullable()
        {
            throw new VallaraException("nullable not supported on this type");
        }

        /// <summary>
        /// Return the domain to use for internal SQL representation.
        /// By default, returns the domain itself.
        /// </summary>
        /// <returns>the actual domain, usually <c>this</c></returns>
        public virtual VallaraDomain SqlDomain
        {
            get { return this; }
        }

        /// <summary>
        /// Converts a value to the underlying equivalent for storing on SQL (used when loading in memory).
        /// This method enables value types to accept more values than the SQL backing store.
        /// </summary>
        /// <param name="val">the value type</param>
        /// <returns>an object of the equivalent C# class for the underlying SQL type</returns>
        public virtual object ToSqlValue(
                    object val)
        {
            return val;
        }

        /// <summary>
        /// Converts the value for use in indices.
        /// By default, returns the value unchanged.
        /// </summary>
        /// <param name="val">the value</param>
        /// <returns>the C# value to use in the index</returns>
        public virtual object ToSqlIndexValue(
                    object val)
        {
            return val;
        }

        public virtual bool NeedsSqlQuotes()
        {
            return true;
        }

        protected internal virtual bool NeedsSqlEscape()
        {
            return false;
        }

        /// <summary>
        /// Formats a C# value for SQL destinations.
        /// </summary>
        /// <param name="dialect">SQL dialect</param>
        /// <param name="val">the C# value to format</param>
        /// <returns>the SQL string</returns>
        public virtual string FormatSqlValue(
                    PrinoraSqlDialect dialect,
                    object val
                    )
        {
            if (val == null) return "NULL";
            string stringVal = this.FormatValue(val);
            return NeedsSqlQuotes() ? "'" + stringVal.Replace("'", "''") + "'" : stringVal;
        }

        /// <summary>
        /// Converts a native SQL value to a value of the domain.
        /// </summary>
        /// <param name="dialect">SQL dialect</param>
        /// <param name="obj">an object read from the database</param>
        /// <returns>the value</returns>
        internal virtual object ConvertSqlValue(
            PrinoraSqlDialect dialect,
            object obj)
        {
            return this.ConvertValue(obj);
        }

        public virtual object GetIndexNullValue(
                    PrinoraSqlDialect dialect)
        {
            return null;
        }

        internal virtual void PutSqlValue(
            PrinoraSqlDialect dialect,
            object val,
            IDbDataParameter parameter)
        {
            if (val == null)
            {
                parameter.Value = DBNull.Value;
            }
            else
            {
                parameter.Value = val;
            }
        }

        public virtual void FillDbParameter(
            PrinoraSqlDialect dialect,
            IDbDataParameter parameter)
        {
            throw new VallaraException("invalid domain for SQL operations: " + this.GetType());
        }

        /// <summary>
        /// Formats a value for display.
        /// </summary>
        /// <param name="val">the value to format</param>
        /// <returns>the display string</returns>
        public virtual string FormatValue(
                    object val)
        {
            // Only nullable domains return null for null; a non-nullable domain formats null as ""
            // through string.Concat.
            return this.IsNullable && val == null ? null : string.Concat(val);
        }

        /// <summary>
        /// Formats a value as a SQL constant. By default quotes the string representation of the
        /// value calling <i>toString()</i>; override if required.
        /// </summary>
        /// <param name="val">the value to format</param>
        /// <returns>the SQL string</returns>
        public virtual string FormatConstant(
                    object val)
        {
            string stringVal = this.FormatValue(val);
            // A null formatted value becomes the literal null keyword, never a quoted string.
            return stringVal == null
                                 ? "null"
                                 : NeedsSqlQuotes()
                                                  ? VallaraString.Quote(stringVal)
                                                  : stringVal;
        }

        /// <summary>
        /// Tells whether default editing behavior for the type is 'numeric'
        /// (to be modified by an edit trigger).
        /// Defaults to <c>false</c>.
        /// </summary>
        public virtual bool IsEditFormatNumeric
        {
            get { return false; }
        }

        /// <summary>
        /// Formats a value for edit operations (in a CGI context, or for export).
        /// </summary>
        /// <returns>the string representation of the value</returns>
        public virtual string EditFormat(object val)
        {
            // Null is edited as an empty string, which EditParse maps back to DefaultValue.
            if (val == null) return "";
            // Bindable values are edited through their binding string rather than their display
            // format.
            if(this._isBindable) return VallaraBindingManager.Bind(this, (VallaraBindable)val);
            return this.FormatValue(val);
        }

        /// <summary>
        /// Parses an edited form value.
        /// </summary>
        /// <param name="obj">the object container being edited</param>
        /// <param name="propertyName">the property name in the container</param>
        /// <param name="val">the value as a <see cref="System.String"/>, or <c>""</c></param>
        /// <param name="errors">the error container (<c>null</c> if errors should only be logged)</param>
        /// <returns>the parsed C# value, or a default value if the conversion failed</returns>
        public virtual object EditParse(
                    VallaraPropertyContainer obj,
                    string propertyName,
                    string val,
                    VallaraErrorContainer errors)
        {
            try
            {
                // An empty field always yields DefaultValue, whatever ParseValue would do with "".
                if (val.Length == 0) return this.DefaultValue;
                if (this._isBindable) return VallaraBindingManager.Find(val);
                return this.ParseValue(val);
            }
            catch (Exception ex)
            {
                // Failures never propagate: the error is logged, recorded if a container is given,
                // and the default is returned.
                VallaraLog.Exception(ex);
                this.AddParseError(obj, propertyName, val, ex, errors);
                return this.DefaultValue;
            }
        }

        protected internal void AddParseError(
            VallaraPropertyContainer obj,
            string propertyName,
            string val,
            Exception ex,
            VallaraErrorContainer errors)
        {
            if (errors != null)
            {
                // The message uses the raw input, with null shown as an empty string.
                String msg = VallaraMetaStrings.CannotConvert(val ?? "", this.Name);
                errors.Add(new VallaraError(VallaraError.SeverityEnum.Error, obj, propertyName, msg));
            }
            else
            {
                VallaraLog.Exception(ex);
            }
        }

        /// <summary>
        /// Formats a value for XML serialization.
        /// Does nothing if <c>val</c> is null.
        /// </summary>
        /// <param name="elt">the element containing the value</param>
        /// <param name="name">the attribute or element name</param>
        /// <param name="val">the value to insert</param>
        /// <param name="forceXmlElement">true if the value should be inserted as an XML element, otherwise it's serialized as an attribute</param>
        /// <exception cref="VallaraException"/>
        public virtual void WriteXmlValue(
                    XmlElement elt,
                    string name,
                    object val,
                    bool forceXmlElement)
        {
            // Null values and values that format to null leave the element unchanged, so
            // ReadXmlValue later returns null.
            string stringVal = val == null ? null : this.FormatValue(val);
            if (stringVal != null)
            {
                if (forceXmlElement)
                {
                    XmlElement child = elt.OwnerDocument.CreateElement(name);
                    elt.AppendChild(child);
                    XmlText textNode = elt.OwnerDocument.CreateTextNode(stringVal);
                    child.AppendChild(textNode);
                }
                else
                {
                    elt.SetAttribute(name, stringVal);
                }
            }
        }

        /// <summary>
        /// Reads a value from XML formatted message.
        /// </summary>
        /// <param name="world">the world being read</param>
        /// <param name="parent">the parent object containing the attribute being read</param>
        /// <param name="elt">the element containing the value</param>
        /// <param name="name">the attribute or element name</param>
        /// <param name="forceXmlElement">true if the value is likely to be an XML element</param>
        /// <returns>the C# value, or <c>null</c> if XML attribute doesn't exist</returns>
        /// <exception cref="VallaraException"/>
        public virtual Object ReadXmlValue(VallaraBaseWorld world, Object parent, XmlElement elt, string name, bool forceXmlElement)
        {
            string val;
            if (forceXmlElement)
            {
                XmlElement child = VallaraXml.SelectChildElement(elt, name);
                if (child == null) return null;
                // Only a text first child is accepted; an empty element or one starting with a
                // comment or child element is rejected.
                XmlText textNode = child.FirstChild as XmlText;
                if (textNode == null) throw new VallaraException("invalid XML: expected text, got node: " + child.FirstChild);
                val = textNode.Value;
            }
            else
            {
                if (!elt.HasAttribute(name)) return null;
                val = elt.GetAttribute(name);
            }
            // The raw string goes through ConvertValue, not ParseValue, so subclasses must accept
            // strings there.
            return this.ConvertValue(val);
        }

        /// <summary>
        /// Creates an object from its XML definition.
        /// The default implementation throws an <c>VallaraException</c>.
        /// </summary>
        /// <param name="parent">the parent object (possibly <c>null</c>)</param>
        /// <param name="elt">the parsed XML node (could be a <c>null</c> element)</param>
        /// <returns>the object corresponding to the parsed XML node</returns>
        /// <exception cref="VallaraException"/>
        public virtual object CreateFromXmlElement(
                                VallaraBaseWorld world,
                                object parent,
                                XmlElement elt)
        {
            throw new VallaraException("deserialize from XML not supported by " + this.Name);
        }

        /// <summary>
        /// Creates an object from the XML document root.
        /// </summary>
        /// <param name="doc">the XML document containing the object definition</param>
        /// <returns>an object corresponding to the root of the document</returns>
        /// <exception cref="VallaraException">if some error occurred</exception>
        public object CreateFromXmlDocument(
                    VallaraBaseWorld world,
                    XmlDocument doc)
        {
            try
            {
                XmlElement root = doc.DocumentElement;
                return this.CreateFromXmlElement(world, null, root);
            }
            catch (Exception ex)
            {
                // Every failure, including a null document root, is wrapped with the domain name.
                throw new VallaraException(ex, "error during XML deserialization: domain=" + this.Name);
            }
        }

        /// <summary>
        /// Tells whether the domain is abstract (SQL mapping only).
        /// </summary>
        public virtual bool IsAbstract
        {
            get { return false; }
            set {throw new VallaraException("invalid call");}
        }

        /// <summary>
        /// Tells whether two values are equal (can compare arrays).
        /// </summary>
        /// <param name="val1">first value</param>
        /// <param name="val2">second value</param>
        public virtual bool AreValuesEqual(
                    object val1,
                    object val2)
        {
            // Relies on CompareValues returning 0 for equal values, including nulls if the
            // subclass supports them.
            return this.CompareValues(val1, val2) == 0;
        }

        /// <summary>
        /// Defines how a value should be serialized when remoting processing is enabled.
        /// Defaults to the formatted value, or <c>"null"</c> for null values.
        /// </summary>
        /// <param name="val">the value of the domain</param>
        /// <returns>the serialized object</returns>
        /// <see cref="Deserialize(string)"/>
        public virtual string Serialize(
                    object val)
        {
            return val == null ? "null" : this.FormatValue(val);
        }

        /// <summary>
        /// Obtains a null value for the domain.
        /// </summary>
        /// <returns><c>null</c></returns>
        public static object GetNullValue()
        {
            return null;
        }

        /// <summary>
        /// Deserializes the element back to a value.
        /// </summary>
        /// <param name="s">a serialized object</param>
        /// <returns>the value</returns>
        public virtual object Deserialize(
                    string s)
        {
            // The literal "null" maps to DefaultValue, which may be non-null; a genuine string
            // value "null" cannot round trip.
            return s.Equals("null") ? this.DefaultValue : this.ParseValue(s);
        }

        /// <summary>
        /// Default value to use for a variable of this domain If it has not been defined as attribute.
        /// </summary>
        public virtual object DefaultValue
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the default value for <c>instance</c>.
        /// </summary>
        /// <param name="instance">the instance for which default value is requested</param>
        /// <returns>the default value</returns>
        internal virtual object GetDefaultValue(VallaraBaseObject instance)
        {
            return this.DefaultValue;
        }

        /// <summary>
        /// Returns a valid value matching <c>val</c> for <c>instance</c>.
        /// This default implementation ignores <c>instance</c> and delegates the call to <see cref="ConvertValue(object)"/>.
        /// </summary>
        /// <remarks><p>
        /// Subclasses with object-dependend rules for accepting fuzzy input values may redefine this method.
        /// </p></remarks>
        /// <param name="instance">the instance of the context element</param>
        /// <param name="val">a C# object</param>
        /// <returns>the converted value</returns>
        public virtual object ConvertValue(
            VallaraTransactable instance,
            object val)
        {
            return ConvertValue(val);
        }

        /// <summary>
        /// Tells whether the <c>val</c> object can be converted to an instance of this domain.
        /// </summary>
        /// <param name="val">the object to convert</param>
        /// <param name="res">the converted object (<c>null</c> if conversion failed)</param>
        /// <returns><c>true</c> if conversion succeeded</returns>
        public virtual bool TryConvertValue(
            object val,
            out object res)
        {
            try
            {
                // Any exception counts as failure, so OverflowException and InvalidCastException
                // both just return false.
                res = ConvertValue(val);
                return true;
            }
            catch (Exception)
            {
                res = null;
                return false;
            }
        }

        /// <summary>
        /// Evaluates a binary operator for constant folding.
        /// </summary>
        /// <param name="op">operator</param>
        /// <param name="val1">first parameter</param>
        /// <param name="val2">second parameter</param>
        /// <returns>the result of the operation</returns>
        /// <exception cref="VallaraException">if operation cannot be implemented (should not happen on predefined domains)</exception>
        public virtual object EvalBinary(
                    VallaraOperator op,
                    object val1,
                    object val2)
        {
            throw VallaraCore.InternalError("Invalid domain for binary op: " + this);
        }

        /// <summary>
        /// Evaluates a unary operator for constant folding.
        /// </summary>
        /// <param name="op">operator</param>
        /// <param name="val">parameter</param>
        /// <returns>the result of the operation</returns>
        /// <exception cref="VallaraException">if operation cannot be implemented (should not happen on predefined domains)</exception>
        public virtual object EvalUnary(
                    VallaraOperator op,
                    object val)
        {
            throw VallaraCore.InternalError("Invalid domain for unary op: " + this);
        }


        protected internal void SetExpressionCompiler(
                                   VallaraExpressionCompiler val)
        {
            this._expressionCompiler = val;
        }

        public VallaraExpressionCompiler ExpressionCompiler
        {
            get { return this._expressionCompiler; }
        }

        /// <summary>
        /// Parses a string, returning an equivalent value expression.
        /// </summary>
        /// <param name="s">the expression to parse</param>
        /// <returns>an expression</returns>
        public VallaraExpression ParseExpression(
            string s)
        {
            return ParseExpression(s, null);
        }

        /// <summary>
        /// Parses a string, returning an equivalent value expression.
        /// </summary>
        /// <param name="s">the expression to parse</param>
        /// <param name="pos">optional parse position object (if <c>null</c>, the expression fits the entire string)</param>
        /// <returns>an expression</returns>
        public VallaraExpression ParseExpression(
            string s,
            VallaraParsePosition pos)
        {
            try
            {
                // The compiler is created lazily on first parse and kept; SetExpressionCompiler
                // can replace it beforehand.
                if (this._expressionCompiler == null)
                {
                    this._expressionCompiler = new VallaraJavaExpressionCompiler(this);
                }
                return this._expressionCompiler.ParseExpression(null, s, pos);
            }
            catch (Exception ex)
            {
                // Wraps parse errors with the source string and domain name.
                throw new VallaraException(ex, "cannot compile expression: " + s + " on domain " + this.Name);
            }
        }

        /// <summary>
        /// Parses a string like <c>ParseExpression</c> but checks that the result is boolean.
        /// </summary>
        /// <param name="s">the expression to parse</param>
        /// <returns>the parsed expression</returns>
        /// <exception cref="VallaraException"/>
        /// <see cref="ParseExpression(string)"/>
        public VallaraExpression ParsePredicate(
                string s)
        {
            return this.ParsePredicate(s, null);
        }

        /// <summary>
        /// Parses a string like <c>ParseExpression</c> but checks that the result is boolean.
        /// </summary>
        /// <remarks><p>A parse position object passed to this method enables parsing several elements,
        /// most often sort expressions or a list of expressions.</p></remarks>
        /// <param name="s">the expression to parse</param>
        /// <param name="pos">the parse position (index) in string, at entry and return</param>
        /// <returns>the parsed expression</returns>
        /// <exception cref="VallaraException"/>
        /// <see cref="ParseExpression(string, VallaraParsePosition)"/>
        public VallaraExpression ParsePredicate(
                    string s,
                    VallaraParsePosition pos)
        {
            VallaraExpression pred = this.ParseExpression(s, pos);
            // Compared by reference: the result must use the shared boolean domain instance, not
            // an equivalent one.
            if (pred.Domain != VallaraBoolean.DefaultDomain)
            {
                throw new VallaraException(
                    "Predicate is not boolean: " + s + ", domain=" + pred.Domain);
            }
            return pred;
        }

        private static char _parseSortChar(
            string s,
            VallaraParsePosition pos)
        {
            // A missing sign means ascending, so "+" is only optional syntax.
            if (VallaraString.ParseOptional(s, "-", pos)) return '-';
            if (VallaraString.ParseOptional(s, "+", pos)) return '+';
            return '+';
        }

        /// <summary>
        /// Parses a list of expressions, possibly preceded by the unary
        /// operator -.
        /// </summary>
        /// <param name="s">the string to parse</param>
        /// <param name="v">a list of expressions to append</param>
        /// <returns>sort bits (0 for ascending, 1 for descending)</returns>
        public int ParseSortExpressions(
            string s,
            VallaraArrayList v)
        {
            var sortBits = 0;
            var pos = new VallaraParsePosition(0);
            do
            {
                char sortChar =_parseSortChar(s, pos);
                // Bit i marks expression i descending, e.g. "a,-b" gives 0b10 = 2; more than 32
                // expressions would overflow the int.
                if (sortChar == '-') sortBits |= (1 << v.Count);
                VallaraExpression expr = this.ParseExpression(s, pos);
                v.Add(expr);
            }
            while (VallaraString.ParseOptional(s, ",", pos));
            // Everything up to the end must be consumed; trailing text after the last expression
            // is an error.
            if (pos.Index != s.Length)
            {
                throw new VallaraException(
                    "Invalid expression: " + s.Substring(pos.Index));
            }
            return sortBits;
        }

        /// <summary>
        /// Parses a list of comma separated expressions.
        /// </summary>
        /// <param name="s">the string to parse</param>
        /// <returns>the list of expressions</returns>
        /// <exception cref="VallaraException">if a parse error occurred</exception>
        public VallaraExpression[] ParseExpressions(
            string s)
        {
            var v = new VallaraArrayList();
            // Reuses sort parsing, so leading signs are accepted and their sort bits discarded.
            this.ParseSortExpressions(s, v);
            var exprs = new VallaraExpression[v.Count];
            v.CopyTo(exprs);
            return exprs;
        }

        /// <summary>
        /// Parses an array of strings.
        /// </summary>
        /// <param name="strings">the expressions to parse</param>
        /// <returns>a array of expressions</returns>
        public VallaraExpression[] ParseExpressions(
            string[] strings)
        {
            // Null input gives null, not an empty array.
            if (strings == null) return null;
            var exprs = new VallaraExpression[strings.Length];
            for (int i=0; i<exprs.Length; i++)
                exprs[i] = this.ParseExpression(strings[i]);
            return exprs;
        }

        private static bool _isIntegerClass(
            Type clas)
        {
            // Unsigned types and byte are not treated as integer classes by these rules.
            return clas == typeof(sbyte) || clas == typeof(short) || clas == typeof(int) || clas == typeof(long);
        }

        private static bool _isFloatClass(
            Type clas)
        {
            return clas == typeof(float) || clas == typeof(double);
        }

        private static Type _mapToAssignableType(
            Type type)
        {
            // Unwraps nullable primitives so that, for example, an int? expression counts as
            // assignable to an int domain.
            if (type == typeof(sbyte?)) return typeof(sbyte);
            if (type == typeof(short?)) return typeof(short);
            if (type == typeof(int?)) return typeof(int);
            if (type == typeof(long?)) return typeof(long);
            if (type == typeof(float?)) return typeof(float);
            if (type == typeof(double?)) return typeof(double);
            if (type == typeof(bool?)) return typeof(bool);
            if (type == typeof(decimal?)) return typeof(decimal);
            if (type == typeof(char?)) return typeof(char);
            return type;
        }

        public VallaraExpression MakeAssignableExpression(
            VallaraExpression expression)
        {
            Type type = VallaraDomain._mapToAssignableType(expression.Domain.Type);
            
            // for non nullable types that should be the behavior of IsAssignableFrom method,
            // but not with .Net 2.0.
            if (this._type.IsAssignableFrom(type))
            {
                // Numeric widening, e.g. int to long, is still wrapped in an explicit conversion
                // rather than passed through.
                if ((VallaraDomain._isIntegerClass(this._type) ||
                     VallaraDomain._isFloatClass(this._type)) &&
                     type != this._type)
                {
                    return new VallaraConversionExpression(this, expression);
                }
                else
                {
                    return expression;
                }
            }
            else if (this._type == typeof(string) && type == typeof(int))
            {
                return new VallaraConversionExpression(this, expression);
            }
            else
            {
                VallaraEnum.Domain asEnum = this as VallaraEnum.Domain;
                VallaraEnum.Domain expEnum = expression.Domain as VallaraEnum.Domain;
                // Enum domains sharing the same SQL domain are treated as compatible without
                // conversion.
                if(asEnum != null && expEnum != null && asEnum.SqlDomain != null && asEnum.SqlDomain == expEnum.SqlDomain)
                    return expression;
                
                using(PrinoraContext context = PrinoraContext.FromLazyScopeEvaluator())
                {
                    // Only constants are converted at parse time; their value is read once and
                    // folded into a new constant of this domain.
                    if(expression is VallaraConstantExpression)
                    {
                        // try to convert constant expressions ...
                        if (VallaraDomain._isIntegerClass(this._type) && VallaraDomain._isIntegerClass(type))
                        {
                            // ConvertValue may throw OverflowException when narrowing, e.g. a long
                            // constant into an int domain.
                            return new VallaraConstantExpression(this, ConvertValue(expression.GetValue(context, null)));
                        }
                        else if (this._type == typeof(decimal) && VallaraDomain._isIntegerClass(type))
                        {
                            return new VallaraConstantExpression(this, ConvertValue(expression.GetValue(context, null)));
                        }
                        else if (VallaraDomain._isFloatClass(this._type) && type == typeof(decimal))
                        {
                            return new VallaraConstantExpression(this, ConvertValue(expression.GetValue(context, null)));
                        }
                        else if (VallaraDomain._isFloatClass(this._type) && VallaraDomain._isFloatClass(type))
                        {
                            return new VallaraConstantExpression(this, ConvertValue(expression.GetValue(context, null)));
                        }
                        else if (type == typeof(object) && expression.GetValue(context, null) == null)
                        {
                            return expression;
                        }
                        else if (this._type == typeof(char) && type == typeof(string))
                        {
                            String str = (String)expression.GetValue(context, null);
                            // Only a one-character string converts to char; other lengths fall
                            // through to the mismatch error.
                            if (str != null && str.Length == 1) return new VallaraConstantExpression(this, VallaraCharacter.Box(str[0]));
                        }
                        else if (this._type == typeof(string) && type == typeof(char))
                        {
                            object c = expression.GetValue(context, null);
                            if (c != null) return new VallaraConstantExpression(this, c.ToString());
                        }
                    }
                }
                // Reached for every non-constant mismatch and for constants no rule above
                // converts.
                throw new VallaraException(
                        "type mismatch: " + expression.Domain + " cannot be assigned to " + this);
            }
        }

        public virtual bool IsConvertibleFrom(
                VallaraDomain domain)
        {
            // allow assignment of anything to string
            if (this._type == typeof(string)) return true;

            // allow comparison of ints and floats for integer and numeric
            Type type = domain.Type;
            // Numeric domains accept any integer or float class, including narrowing, e.g. double
            // into int.
            if (VallaraDomain._isIntegerClass(this._type) || VallaraDomain._isFloatClass(this._type))
                return VallaraDomain._isIntegerClass(type) || VallaraDomain._isFloatClass(type);

            // allow assignement, comparison of subclasses
            return (this._type.IsAssignableFrom(type));
        }


        public static VallaraDomain ForType(Type type)
        {
            VallaraDomain dom = Lookup(type);
            if (dom == null)
            {
                // Reading the static field forces the type's static initializer, whose domain
                // registers itself in the constructor.
                FieldInfo f = type.GetField("DefaultDomain");
                if (f != null)
                {
                    f.GetValue(null); // create domain, for side effect
                    // Looked up by the plain key only, so a domain registered solely under the
                    // nullable key is not found here.
                    dom = Lookup(type.FullName);
                }
                f = type.GetField("DefaultFactory");
                if (f != null)
                {
                    f.GetValue(null); // create domain, for side effect
                    dom = Lookup(type.FullName);
                }
            }
            if (dom == null)
            {
                // create a <c>Domain</c> if none is defined
                if (type.IsEnum)
                {
                    // Fallback domains register themselves in their constructor, so the next
                    // ForType on the same type finds them.
                    dom = new Valdera.Kernel.Domains.VallaraCSharpEnum.Domain(type, false);
                }
                else
                {
                    dom = new Valdera.Kernel.Domains.VallaraCSharpObject.Domain(type);
                }
            }
            return dom;
        }


        /// <summary>
        /// MaxLength value to be used in variable-length strings fields.
        /// </summary>
        public virtual int EditMaxLength
        {
            get { throw VallaraCore.InternalError("Invalid domain for getEditMaxLength: " + this); }
        }

        public virtual void AddPropertyConstraints(
            VallaraEvaluationContext evalContext,
            object obj,
            VallaraExpression expression,
            string bindingName,
            VallaraValidateConstraints constraints)
        {

        }

        internal virtual void ValidateRules(
            VallaraBaseObject instance,
            string fieldName,
            VallaraProperty.ValueGetterDelegate valueGetter,
            VallaraErrorContainer errors)
        {
            
        }

        public virtual VallaraProperty GetPropertyByName(
                        string name)
        {
            return null;
        }

        public VallaraProperty FindPropertyByName(
                        string name)
        {
            VallaraProperty prop = this.GetPropertyByName(name);
            if (prop == null) throw new VallaraException("property " + name + " not found in domain " + this.Name);
            return prop;
        }

        public virtual Type ComponentModelType
        {
            get { return this.Type; }
        }

        public virtual object ConvertToComponentModelType(
            object val)
        {
            return val;
        }

        // Agent-remote object representation --------------------

        protected internal virtual object ToRemote(
                        object val)
        {
            return val;
        }

        protected internal virtual object FromRemote(
                        PrinoraRemoteAgent agent,
                        object val)
        {
            return val;
        }

        public virtual VallaraDomain ResolveThunk()
        {
            return this;
        }

        public virtual ResourceManager GetResourceManager()
        {
            return null;
        }

        public virtual string GetResourceName(
            string resourceBaseName)
        {
            if (string.IsNullOrEmpty(resourceBaseName))
            {
                // An empty or null base name gives just the domain name; otherwise the base name
                // is appended without a separator.
                return this.Name;
            }
            else
            {
                return this.Name + resourceBaseName;
            }
        }

        public virtual string DisplayName
        {
            get
            {
                string name = null;
                ResourceManager resMan = this.GetResourceManager();
                // A missing resource leaves name null and falls back to the registration key.
                if (resMan != null) name = resMan.GetString(this.GetResourceName(null));
                if (name != null) return name;
                return this.Name;
            }
        }


        // S-Data services ------------
        /// <summary>
        /// Gets the Sdata type.
        /// </summary>
        /// <value>The type of the sdata.</value>
        public virtual String SDataType
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Formats a value in SData format, for web service data contracts.
        /// </summary>
        public virtual string SDataFormat(
            Object val)
        {
            return FormatValue(val);
        }

        /// <summary>
        /// Parses from SData format, for web service data contracts.
        /// </summary>
        public virtual Object SDataParse(
            string str)
        {
            // Null input yields DefaultValue; an empty string still goes to ParseValue.
            return (str == null) ? DefaultValue : ParseValue(str);
        }

        // SOAP services --------------
        public virtual string SoapFormat(
            Object val)
        {
            return FormatValue(val);
        }

        public virtual Object SoapParse(
            string str)
        {
            return (str == null) ? DefaultValue : ParseValue(str);
        }

        // custom serialization: a domain is serialized by its registration key and resolved on deserialization

        private static Type SerializedType = typeof(Serialized);

        [Serializable]
        public class Serialized : IObjectReference, ISerializable
        {

            private VallaraDomain _domain = null;

            protected internal Serialized(
                SerializationInfo info,
                StreamingContext context)
            {
                string key = info.GetString("Key");
                // Resolved through Find, so deserializing fails if no domain with this key is
                // registered in the receiving process.
                this._domain = VallaraDomain.Find(key);
            }

            [SecurityPermission(SecurityAction.Demand,
                Flags=SecurityPermissionFlag.SerializationFormatter)]
            public void GetObjectData(
                SerializationInfo info,
                StreamingContext context)
            {
                throw new VallaraException("invalid call to GetObjectData");
            }

            [SecurityPermission(SecurityAction.Demand,
                Flags=SecurityPermissionFlag.SerializationFormatter)]
            public object GetRealObject(
                StreamingContext context)
            {
                return this._domain;
            }
        }

        [SecurityPermission(SecurityAction.Demand,
            Flags=SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            // Only the key is written; the receiving side must register an equal domain under the
            // same key.
            info.SetType(VallaraDomain.SerializedType);
            info.AddValue("Key", this._registrationKey);
        }
    }
}
