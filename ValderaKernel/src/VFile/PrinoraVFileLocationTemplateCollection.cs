/*
 * Holds location templates in insertion order, keyed by name without regard to case. Add replaces
 * a template whose name already exists in place, keeping its position, and appends otherwise, so
 * additions made through Add leave at most one template per name. Lookups, Contains and Remove by
 * name scan the list linearly and give null, false or -1 when no name matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valdera.Kernel.Core;
using Valdera.Kernel.Sql;
using Valdera.Kernel.DateTime;
using Valdera.Kernel.Meta;

namespace Valdera.Kernel.VFile
{
    #region LocationTemplateCollection
    public class PrinoraVFileLocationTemplateCollection : IEnumerable<PrinoraVFileLocationTemplate>
    {
        private PrinoraVFileManager _manager;
        private List<PrinoraVFileLocationTemplate> _templates = new List<PrinoraVFileLocationTemplate>();

        internal PrinoraVFileLocationTemplateCollection(PrinoraVFileManager manager)
        {
            _manager = manager;
        }

        public PrinoraVFileLocationTemplate this[String name]
        {
            get
            {
                int i = IndexOf(name);
                return i == -1 ? null : _templates[i];
            }
        }

        public PrinoraVFileLocationTemplate this[int n]
        {
            get
            {
                return _templates[n];
            }
        }

        public int Count
        {
            get { return _templates.Count; }
        }

        public void Add(PrinoraVFileLocationTemplate template)
        {
            int i = IndexOf(template.Name);
            if (i != -1)
            {
                _templates[i] = template;
            }
            else
            {
                _templates.Add(template);
            }
        }

        public int IndexOf(string name)
        {
            for (int i = 0; i < _templates.Count; i++)
            {
                // The comparison ignores case under the current culture, so Invoice and INVOICE
                // name the same template, and the first match wins.
                if (String.Equals(_templates[i].Name, name, StringComparison.CurrentCultureIgnoreCase)) return i;
            }
            return -1;
        }

        public bool Remove(string name)
        {
            int i = IndexOf(name);
            if (i != -1)
            {
                _templates.RemoveAt(i);
                return true;
            }
            return false;
        }

        public bool Contains(string name)
        {
            return IndexOf(name) != -1;
        }

        public bool Remove(PrinoraVFileLocationTemplate template)
        {
            // Removes by the list's equality test on the template object rather than by name, and
            // returns false when it is not present.
            return _templates.Remove(template);
        }

        #region IEnumerable members

        public IEnumerator<PrinoraVFileLocationTemplate> GetEnumerator()
        {
            return _templates.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _templates.GetEnumerator();
        }

        #endregion

    }
    #endregion
}
