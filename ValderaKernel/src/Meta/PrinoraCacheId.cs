using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Meta {

  /// <summary>One of the keys used in the static hashtable of a
  /// VallaraClassCache.</summary>
  public sealed class PrinoraCacheId {
    /// <summary>The target world for which the cache is
    /// maintained.</summary>
    public readonly VallaraBaseWorld World;
    /// <summary>Name of the cache, which is also the name of a cache
    /// declaration inside the world's caches.xml metamodel.</summary>
    public readonly string Name;
    /// <summary>Constructor. If name neither contains a '.' nor a '#',
    /// it is converted to lowercase.</summary>
    public PrinoraCacheId(VallaraBaseWorld word, string name) {
      World = word;
      // Normalised once here so that Equals and the hash can compare names with plain ordinal
      // equality.
      Name = VallaraString.ToIdentifier(name);
    }
    /// <summary>String representation of the id.</summary>
    public override string ToString() {
      return "CacheId('" + World.Name + "', '" + Name + "')";
    }
    /// <summary>
    /// Compares like Equals, but the name is not passed through ToIdentifier here, so the caller
    /// must supply it already normalised or it will not match.
    /// </summary>
    public bool IsEquals(VallaraBaseWorld world, string name) {
      return ((object) world == (object) World && String.Equals(name, Name));
    }
    /// <summary>
    /// Implements CLR Value Equality on PrinoraCacheId instances.
    /// Equality is realised as: the same both world instance and equal
    /// modulo lowercase name under (<c>String.Equals</c>).
    /// </summary>
    public override bool Equals(object obj) {
      // The world is compared by reference, so two distinct world objects with the same name never
      // give equal ids.
      if (obj is PrinoraCacheId) {
        return ((object)((PrinoraCacheId)obj).World == (object)World &&
                String.Equals(((PrinoraCacheId)obj).Name, Name));
      } else return base.Equals(obj);
    }
    /// <summary>
    /// Implements the standard hashcode requirement for Hashtable support:
    /// equal objects must yield equal hancodes; a good quality hashcode but
    /// not mandatory.
    /// To this sake we just compute a string from both world name and name,
    /// concatenate some constants and return the hashcode of that string.
    /// </summary>
    public override int GetHashCode() {
      // Ids that are equal share the same world instance and name, so they build the same string
      // and hash alike; the metamodel versions only help spread ids of different worlds.
      string k = World.Name + "/" +
        World.BizlogMetaModelVersion + "." +
        World.FrameworkMetaModelVersion + "/" + Name;
      return k.GetHashCode ();
    }

  }//endof class PrinoraCacheId
}//endof namespace
