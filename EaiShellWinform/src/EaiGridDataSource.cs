/*
 * Binds a keyed set of objects to WinForms grids by turning each source item into an EaiGridRow
 * that holds only its key. Each row is kept in two places: the BindingSource list, which fixes its
 * position, and a hash table keyed by a joined key string, which allows direct lookup. The grid
 * columns come from the object type's public properties plus any computed fields registered later,
 * and rows read their cell values back through this class. SetDataSource, Add, Remove and RemoveAt
 * keep the list and the hash table in step and raise ListChanged so that bound controls refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Meta;
using System.Collections;
using System.Reflection;

namespace Eai.Shell.Winform
{
    /// <summary>
    /// Produces the value of a computed column for the given row, called with the column name it
    /// was registered under.
    /// </summary>
    public delegate object ComputeEaiGridPropertyValueDelegate(EaiGridRow row, string name);

    /// <summary>
    /// Subclasses decide which properties form the key, how a key maps back to its object, and what
    /// list backs a collection-typed property.
    /// </summary>
    public abstract class EaiGridDataSource : BindingSource, IListSource 
    {
        protected string _Name;
        protected Type _objectType;
        /// <summary>
        /// Maps the string built by GetHashKey to its EaiGridRow, mirroring the rows in List.
        /// </summary>
        protected Hashtable _innerList;
        protected VallaraManager _manager;
        /// <summary>
        /// Column set shared by every row of this source, built at construction and extended by
        /// AddComputedField.
        /// </summary>
        protected PropertyDescriptorCollection _collPropertyDescriptor;
        protected Dictionary<string, ComputeEaiGridPropertyValueDelegate> _computedFields;

        public string DataSourceName
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public VallaraManager VallaraManager
        {
            get { return _manager; }
        }

        /// <summary>
        /// Called by EaiGridRow the first time a collection-typed property is read; the row caches
        /// the result.
        /// </summary>
        public abstract EaiGridDataSource CreateSubList(EaiGridRow row, PropertyInfo pi);

        public abstract string[] GetIndexNames();
        public abstract object FindObject(object[] key);

        public EaiGridDataSource(Type objectType, VallaraManager m)
        {
            _objectType = objectType;
            _manager = m;
            _innerList = new Hashtable();
            _computedFields = new Dictionary<string, ComputeEaiGridPropertyValueDelegate>();
            // ComputePropertyDescriptor is virtual, so an override runs here before the subclass
            // constructor body has run.
            ComputePropertyDescriptor();
        }
        
        public Type ObjectType
        {
            get { return _objectType; }
        }

        public override int Count
        {
            get 
            {
                int c = 0;
                // Tries the lock in 10-second attempts, sleeping 100 ms between them, and keeps
                // looping until the lock is taken.
                while (!Monitor.TryEnter(SyncRoot, 10000))
                {
                    System.Threading.Thread.Sleep(100);
                }
                c = List.Count;
                Monitor.Exit(SyncRoot);
				return c;
            }
        }

        protected virtual void ComputePropertyDescriptor()
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();
            PropertyDescriptorCollection propd = TypeDescriptor.GetProperties(_objectType);
            for (int i = 0; i < propd.Count; i ++)
                coll.Add(new EaiGridProperty(_objectType, propd[i].Name));
            // Each descriptor's component type is _objectType, so IsReadOnly and PropertyType
            // resolve against the bound object type.
            _collPropertyDescriptor = new PropertyDescriptorCollection((PropertyDescriptor[])coll.ToArray(typeof(EaiGridProperty)));
        }

        public virtual object[] GetIndexValue(object o)
        {
            if (o is EaiGridRow)
            {
                return ((EaiGridRow)o).Key;
            }
            else
            {
                // Reads each key property of a plain object by reflection; a name with no matching
                // property leaves its slot null.
                string[] indexNames = GetIndexNames();
                object[] res = new object[indexNames.Length];
                // Null input returns null rather than an array of nulls.
                if (o == null) return null;
                for (int i = 0; i < indexNames.Length; i++)
                {
                    PropertyInfo pi = _objectType.GetProperty(indexNames[i]);
                    if (pi != null)
                    {
                        res[i] = pi.GetValue(o, null);
                    }
                }
                return res;
            }
        }

        public override void Clear()
        {
            _innerList.Clear();
            base.Clear();
        }

        /// <summary>
        /// Joins the key parts' text with "-", writing null parts as "null", so the key {5, null}
        /// becomes "5-null".
        /// </summary>
        protected virtual object GetHashKey(object[] key)
        {
            string[] sa = new string[key.Length];
            for (int i = 0; i < key.Length; i ++)
                if (key[i] == null) sa[i] = "null"; else sa[i] = key[i].ToString();
            return String.Join("-", sa);
        }

        
        protected virtual EaiGridRow CreateRow(object[] key)
        {
            return new EaiGridRow(this, key);
        }

        /// <summary>
        /// Rows carry keys only, and cell values are later fetched through FindObject; a repeated
        /// key makes Hashtable.Add throw.
        /// </summary>
        public virtual void SetDataSource(System.Collections.IList src)
        {
            System.Collections.ArrayList coll = new System.Collections.ArrayList();
            _innerList.Clear();
            for (int i = 0; i < src.Count; i ++)
            {
                object[] key = GetIndexValue(src[i]);
                coll.Add(CreateRow(key));
                // coll[i] is the row added just above, because coll grows by exactly one item per
                // iteration.
                _innerList.Add(GetHashKey(key), coll[i]);
            }

            this.DataSource = coll;
            this.DataMember = null;
            
        }

        public virtual int Add(object[] key)
        {
            EaiGridRow newRow = CreateRow(key);
            // The row goes into List first so that its position is known for the ItemAdded event.
            int ret=List.Add(newRow);
            _innerList.Add(GetHashKey(key), newRow);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, ret));
            return ret;
        }

        public virtual void UpdateAll()
        {
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, 0));
        }

        /// <summary>
        /// Raises ItemChanged at the row's position so the grid re-reads its cells from the
        /// underlying object.
        /// </summary>
        public virtual bool Update(object[] key)
        {
            bool bUpdated = false;
            int index = IndexOf(key);
            if (index != -1)
            {
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, index));
                return bUpdated;
            }
            return bUpdated;
        }

        public virtual bool Remove(object[] key)
        {
            bool bRemoved = false;
            int index = IndexOf(key);
            if (index != -1)
            {
                List.RemoveAt(index);
                _innerList.Remove(GetHashKey(key));
                OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
                bRemoved = true;
            }
            return bRemoved;
        }

        /// <summary>
        /// Linear scan that compares each key part by its ToString text, so a key {7} matches a row
        /// whose key is {"7"}; only as many parts as the given key has are compared.
        /// </summary>
        public virtual int IndexOf(object[] key)
        {
            for (int i = 0; i < List.Count; i ++)
            {
                EaiGridRow row = (EaiGridRow) List[i];
                bool bEqual = true;
                for (int j = 0; j < key.Length; j ++)
                {
                    if (String.Compare(key[j].ToString(), row.Key[j].ToString()) != 0)
                    {
                        bEqual = false;
                        break;
                    }
                }
                if (bEqual) return i;
            }
            return -1;
        }

        public override int IndexOf(object value)
        {
            // The value must be an EaiGridRow; any other type throws InvalidCastException.
            EaiGridRow row = (EaiGridRow)value;
            return IndexOf(row.Key);
        }

        public EaiGridRow GetGridRow(object[] key)
        {
            // Uses the hash table, not a scan; an absent key yields null.
            return (EaiGridRow) _innerList[GetHashKey(key)];
        }

        public virtual void AddComputedField(string name, Type type, ComputeEaiGridPropertyValueDelegate fun)
        {
            // Find ignores case, so a name that matches an existing column in any casing is
            // skipped silently.
            if (_collPropertyDescriptor.Find(name, true) == null)
            {
                _computedFields.Add(name, fun);
                // Passing the value type as the component type makes the column read-only, and
                // PropertyType falls back to that type, for example int for a computed total.
                _collPropertyDescriptor.Add(new EaiGridProperty(type, name));
            }
        }

        public virtual object ComputeField(EaiGridRow row, string name)
        {
            ComputeEaiGridPropertyValueDelegate value = null;
            if (_computedFields.TryGetValue(name, out value))
            {
                return value(row, name);
            }
            return null;
        }

        public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Only the top level has columns, so a non-null accessor path gets null.
            if (listAccessors == null)
                return _collPropertyDescriptor;
            return null;
        }

        public override string GetListName(PropertyDescriptor[] listAccessors)
        {
            return base.GetListName(listAccessors);
        }

        public override CurrencyManager GetRelatedCurrencyManager(string dataMember)
        {
            return base.GetRelatedCurrencyManager(dataMember);
        }

        public override void RemoveAt(int index)
        {
            // The hash key is taken from the row before it leaves List, since afterwards
            // List[index] is a different item.
            _innerList.Remove(GetHashKey(GetIndexValue(List[index])));
            List.RemoveAt(index);
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
        }

        #region IListSource Members

        public virtual bool ContainsListCollection
        {
            // The source is itself one flat list, so GetList hands back this object.
            get { return false;  }
        }

        public virtual IList GetList()
        {
            return this;
        }

        #endregion
    }
}
