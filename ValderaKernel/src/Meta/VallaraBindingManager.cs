/*
 * Turns values into string keys and back again. A VallaraBindable object gets a generated key such
 * as '#3', stored in a static table through a weak reference so the table does not keep the object
 * alive, and the key is also written onto the object. Any other value is encoded as its domain's
 * registration key, then '#', then the domain-formatted value. Lookup reverses both forms by the
 * position of the first '#', and Find does the same but throws when nothing is found. Key
 * generation and every table access happen under the table's SyncRoot lock.
 */
using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta
{
    public sealed class VallaraBindingManager
    {
        private static readonly VallaraHashtable _bindings = new VallaraHashtable();
        private static long _lastKey = 0;

        private VallaraBindingManager()
        {
        }


        /// <summary>
        /// An object that already has a BindingKey keeps it, so binding it again returns the same
        /// key. New keys come from a counter that is only incremented under the lock, so the third
        /// new object gets '#3'.
        /// </summary>
        private static string _bindBindable(VallaraBindable bindable)
        {
            lock (_bindings.SyncRoot)
            {
                string result = (string) bindable.BindingKey;
                if (result == null)
                {
                    result = "#" + (++_lastKey);
                    _bindings[result] = new WeakReference(bindable);
                    bindable.BindingKey = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Removes the table entry and clears the object's key, so a later Bind issues a new
        /// number.
        /// </summary>
        private static void _unbindBindable(VallaraBindable bindable)
        {
            lock (_bindings.SyncRoot)
            {
                string key = (string) bindable.BindingKey;
                if (key != null)
                {
                    _bindings.Remove(key);
                    bindable.BindingKey = null;
                }
            }
        }

        private static object _lookupBindable(string key)
        {
            lock (_bindings.SyncRoot)
            {
                WeakReference wr = (WeakReference) _bindings[key];

                // Target becomes null once the object has been garbage-collected, so a stale key
                // yields null here.
                return  wr == null ? null : (VallaraBindable) wr.Target;
            }
        }



        public static string Bind(VallaraDomain domain, object val)
        {
            // Null maps to the empty string, which Lookup maps back to null.
            if (val == null) return "";
            VallaraBindable bind = val as VallaraBindable;
            if (bind != null)
                return _bindBindable(bind);
            return domain.RegistrationKey + "#" + domain.FormatValue(val);
        }


        public static void Unbind(VallaraDomain domain, object val)
        {
            VallaraBindable bind = val as VallaraBindable;
            if (bind != null)
                _unbindBindable(bind);
        }


        public static object Lookup(string key)
        {
            if (key.Length == 0) return null;
            // Only the first '#' splits the key, so the formatted value may itself contain '#'.
            // For example 'Dom#42' finds domain 'Dom' and parses '42', while '#7' goes to the
            // table.
            int pos = key.IndexOf("#");
            if (pos < 0)
                throw new VallaraException("invalid binding key: " + key);
            if (pos == 0)
                return _lookupBindable(key);
            VallaraDomain domain = VallaraDomain.Find(key.Substring(0, pos));
            return domain.ParseValue(key.Substring(pos + 1));
        }


        public static object Find(string key)
        {
            object result = Lookup(key);
            if (result == null)
                throw new VallaraException("no binding for key " + key);
            return result;
        }
    }
}
