/*
 * Collects the attributes of one meta tag in a hashtable, with MetaKey holding the tag's name or
 * http-equiv value and MetaKeyAttr recording which of the two it came from. Add merges values per
 * attribute: a name or http-equiv attribute sets the key and overwrites, a description key
 * overwrites, a title key joins values with " - ", and any other key prepends with a comma.
 * VerifyKey makes sure a key exists, taking it from the first enumerated attribute when none was
 * set.
 */
using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using Valdera.Kernel;
using Valdera.Kernel.Core;
using Valdera.Kernel.Meta;
using Valdera.Kernel.Expressions;
using Valdera.Kernel.Collections;
using Valdera.Desktop.Design;
using Valdaza.Kernel.Core.CoreEnums;
using Valdaza.Kernel.Core.Compiler;
using Valdaza.Kernel.Core.Render;
using Sage.Shared.Core;

namespace Valdaza.Kernel.Core.CoreElements 
{
  public class ValdazaMetaInformation 
  {
    /// <summary>
    /// Public fields mirrored by MetaKey and MetaKeyAttr; Add and VerifyKey write them directly.
    /// </summary>
    public string _metaKey;
    public string _metaKeyAttr;
    public VallaraHashtable _metaAttributes;

    public ValdazaMetaInformation() 
    {
      _metaAttributes = new VallaraHashtable();
    }

    /// <summary>
    ///   Add new metadata with checking for attributes,
    ///   like name and description
    /// </summary>
    /// <param name="metaInf"></param>
    public void Add(ValdazaMetaInformation metaInf)
    {
      // Each entry goes through the two-argument Add, so the merge rules apply per key; the casts
      // need string keys and values.
      IDictionaryEnumerator it = metaInf.GetIterator();
      while (it.MoveNext())
      {
        string key = (string)it.Key;
        string val = (string)it.Value;
        Add(key, val);
      }
    }

    public void Add(String metaKey, String metaVal)
    {
      if (metaKey == null)
      {
        // A null key targets the same "content" slot that the Content property reads and writes.
        metaKey = "content";
      }

      // the attribute type and name can only be set once, so if we get a name/http-equiv,
      // we replace the existing _metaKey only
      if (metaKey.Equals("name") || metaKey.Equals("http-equiv"))
      {
        _metaKey = metaVal;
        _metaKeyAttr = metaKey;
      }
      string existingAttrVal = (string)_metaAttributes[metaKey];

      // for titles, keep only the part of the existing value before the first dash
      if (_metaKey != null && _metaKey.Equals("title") && existingAttrVal != null)
      {
        // Example: an existing "Home-Site" plus "About" keeps "Home" and stores "Home - About".
        int index = existingAttrVal.IndexOf("-");
        if (index >= 0)
        {
          existingAttrVal = existingAttrVal.Substring(0, index);
        }
      }

      // The name and http-equiv attributes overwrite their stored value instead of merging.
      if (metaKey.Equals("name") || metaKey.Equals("http-equiv"))
      {
        existingAttrVal = null;
      }
      if (_metaKey != null && _metaKey.Equals("description"))    // description retains overwriting logic
      {
        existingAttrVal = null;
      }

      if (existingAttrVal == null)
      {
        _metaAttributes[metaKey] = metaVal;
      }
      else
      {
        if (_metaKey != null && _metaKey.Equals("title"))
        {
          _metaAttributes[metaKey] = existingAttrVal + " - " + metaVal;
        }
        else            // other keys join values with a comma separator
        {
          // The newest value goes first: an existing "a" plus "b" gives "b,a".
          _metaAttributes[metaKey] = metaVal + "," + existingAttrVal;
        }
      }
    }

    public string Content
    {
      get
      {
        return (String)_metaAttributes["content"];
      }
      set
      {
        _metaAttributes["content"] = value;
      }
    }

    public string Get(string metaKey)
    {
      return (string)_metaAttributes[metaKey];
    }

    public void Clear(String metaKey)
    {
      _metaAttributes.Remove(metaKey);
    }

    public string MetaKey
    {
      get
      {
        return _metaKey;
      }
      set
      {
        _metaKey = value;
      }
    }

    public string MetaKeyAttr
    {
      get
      {
        return _metaKeyAttr;
      }
      set
      {
        _metaKeyAttr = value;
      }
    }
    
    public void VerifyKey() 
    {
      if (_metaKey != null)
      {
        return;
      }

      // The first entry the enumerator yields supplies its attribute name as MetaKeyAttr and its
      // value as MetaKey.
      IDictionaryEnumerator it = _metaAttributes.GetEnumerator();
      if (it.MoveNext())
      {
        _metaKeyAttr = (string) it.Key;
        _metaKey = (string) it.Value;
        return;
      }

      // Reached only when no key was set and the attribute table is empty.
      throw new VallaraException("can't verify ValdazaMetaInformation key");
    }

    public IDictionaryEnumerator GetIterator()
    {
      return _metaAttributes.GetEnumerator();
    }
  }
}
