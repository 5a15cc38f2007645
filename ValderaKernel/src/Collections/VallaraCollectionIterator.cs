using System;
using System.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Collections
{
    public sealed class VallaraCollectionIterator : VallaraIterator, IEnumerator
    {
        private readonly VallaraCollection _collection;
        private int _offset;
        private readonly int _end;
        private readonly string _name;
        private Boolean _readRawValue;
        internal VallaraCollectionIterator(VallaraCollection collection, int offset)             
        {
            _collection = collection;
            // Not decremented, so Current is valid at offset before any MoveNext.
            _offset = offset;
            // _end is fixed here, so items added later are not visited.
            _end = collection.Count;
            _name = "";
        }
        internal VallaraCollectionIterator(VallaraCollection collection, string name, int startPage, int pageLength, int lastPageLength)
        {
            _collection = collection;
            // Example: startPage 2, pageLength 10 gives offset 20, and with lastPageLength 5 and
            // Count 40, 25 < 40 sets _end to 30.
            _offset = startPage * pageLength;
            if (_offset + lastPageLength < collection.Count)
                _end = _offset + pageLength;
            else
                _end = collection.Count;
            // Steps back one so the first MoveNext lands on the page's first item.
            _offset--;
            _name = name;
        }
        public VallaraCollectionIterator(VallaraCollection collection) : this(collection, false)
        {
        }

        internal VallaraCollectionIterator(VallaraCollection collection, Boolean readRawValue)
        {
            _collection = collection;
            _offset = -1;
            _end = collection.Count;
            _readRawValue = readRawValue;
            _name = "";
        }
        public Boolean IsValid
        {
            get
            {
                return (_offset >= 0 && _offset < _end);
            }
        }
        public Boolean HasNext()
        {
            if (_offset < _end - 1)
            {
                return true;
            }
            return false;
        }
        public override Boolean MoveNext()
        {
            // With a MarkerResolver set, entries whose Current is null are skipped; at the end the
            // offset stays on the last position.
            while (_offset < _end - 1)
            {
                _offset++;
                if (_collection.MarkerResolver == null || Current != null)
                    return true;
            }
            return false;
        }
        public Boolean MovePrev()
        {
            // Never moves below index 0 and does not skip null entries.
            if (_offset > 0)
            {
                _offset--;
                return true;
            }
            return false;
        }
        public Boolean HasPrev()
        {
            if (_offset > 0)
            {
                return true;
            }
            return false;
        }
        public override object Current
        {
            get
            {
                if (IsValid)
                {
                    if (_readRawValue)
                        return _collection.GetRawValueAt(_offset);
                    else
                        return _collection[_offset];
                }
                return null;
            }
        }
        public int Count
        {
            get
            {
                return _collection.Count;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
        }
        public override void Reset()
        {
            // Returns to before index 0, even for a paged iterator.
            _offset = -1;
        }
	}
}
