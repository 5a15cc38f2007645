/*
 * Resolves types, methods, constructors and fields by name and argument types, and invokes or
 * instantiates them, turning reflection errors into VallaraException. Two shared hashtables cache
 * type lookups by name and constructor lookups by a signature key; each is read and written only
 * under its own SyncRoot lock, and a cached miss is stored as the _nullObj sentinel. The Lookup
 * methods return null when nothing is found, while the Get methods call them and throw instead.
 * Method search first tries the exact name and then the same name with its first letter's case
 * flipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Reflection {

    public static class VallaraReflect {

        private static VallaraHashtable _types = new VallaraHashtable();
        private static VallaraHashtable _constructors = new VallaraHashtable();

        /// <summary>
        /// Reads the whole file into a byte array in chunks of up to 50000 bytes and loads the
        /// assembly from those bytes, so the file stream is closed before Assembly.Load runs. For a
        /// 120000-byte file the reads might return 50000, 50000, 20000 and then 0, which ends the
        /// loop; each pass allocates a new array holding everything read so far, growing 50000,
        /// 100000, 120000.
        /// </summary>
        public static Assembly LoadAssemblyWithoutLock(string assemblyPath) {
            byte[] assemblyBytes = new byte[0];
            using (FileStream stream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read)) {
                byte[] bytes = new byte[50000];
                int n = 1;
                while (true) {
                    n = stream.Read(bytes, 0, bytes.Length);
                    if (n == 0) {
                        break;
                    }

                    byte[] tmp = new byte[assemblyBytes.Length + n];
                    Array.Copy(assemblyBytes, tmp, assemblyBytes.Length);
                    Array.Copy(bytes, 0, tmp, assemblyBytes.Length, n);
                    assemblyBytes = tmp;
                }
            }
            return Assembly.Load(assemblyBytes);
        }

        /// <summary>
        /// Marks a cached miss: a null read from the hashtable is treated as "not cached", so a
        /// stored null could not be told apart from an absent entry; _out turns the sentinel back
        /// into null for callers.
        /// </summary>
        private static readonly object _nullObj = new object();

        private static object _out(object obj) {
            return (obj == _nullObj ? null : obj);
        }

        public readonly static Type[] EmptyTypeArray = new Type[0];
        public readonly static Type[] EmptyClassArray = new Type[0];
		    
        [Obsolete("Use LookupType(className) instead.")]
        public static Type LookupClass(string className) {
            return LookupType(className);
        }
				
        public static Type LookupType(string typeName) {
            return LookupType(typeName, true);
        }

		  /// <summary>
		  /// Yields the current domain's assemblies from last to first, so LookupType asks
		  /// later-loaded assemblies before earlier ones when the same type name exists in several.
		  /// </summary>
		  public static IEnumerable<Assembly> GetAssembliesInReversedOrder(){
			   Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			   for (int i = assemblies.Length - 1; i >= 0; i--){
					 yield return assemblies[i];
			   }
		  }
			
        /// <summary>
        /// With useCache true, a cached Type or cached sentinel is returned without searching. A
        /// name that is not found but raises no exception is stored as null, which reads back as
        /// "not cached", so it is searched again on the next call; only a name whose lookup throws
        /// is cached as _nullObj. The whole search runs inside the lock, so concurrent lookups are
        /// serialized.
        /// </summary>
        public static Type LookupType(string typeName, bool useCache) {
            lock (_types.SyncRoot) {
                if (useCache) {
                    object cachedType = _types[typeName];
                    if (cachedType != null)
                        return (Type)_out(cachedType);
                }
                try {
                    // Type.GetType handles assembly-qualified names and names it can resolve by
                    // itself; only when it returns null is each loaded assembly asked in turn, and
                    // the first match wins.
                    Type type = Type.GetType(typeName);
                    if (type == null)
						foreach(Assembly assemblyInCurrentDomain in GetAssembliesInReversedOrder()){
							 type = assemblyInCurrentDomain.GetType(typeName);
							 if (type != null)
								  break;
						}
                    _types[typeName] = type;
                    return type;
                }
                catch (Exception) {
                    // Any exception, for instance from a malformed name, caches the sentinel, so
                    // later cached calls return null at once without retrying.
                    _types[typeName] = _nullObj;
                    return null;
                }
            }
        }

        [Obsolete("Use GetType(className) instead.")]
        public static Type GetClass(string className) {
            return GetType(className);
        }

        public static Type GetType(string typeName) {
            Type type = LookupType(typeName);
            if (type == null)
                throw new VallaraException("Type not found: " + typeName);
            return type;
        }

        public static Type GetObjectType(object obj) {
            return obj.GetType();
        }

        /// <summary>
        /// Dots in the name become '+', the nested-type separator, so package "A.B" with name
        /// "Outer.Inner" is tried as "A.B.Outer+Inner". Packages are tried in the collection's
        /// order and the first hit is returned; a null collection gives null.
        /// </summary>
        public static Type LookupType(ICollection importedPackages, string name) {
            if (importedPackages == null)
                return null;
            name = name.Replace('.', '+');
            foreach (string package in importedPackages) {
                Type type = LookupType(package + "." + name);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Builds the constructor cache key from the type's full name, the member name and the
        /// formatted argument types, so two lookups on one type with different argument lists get
        /// different entries.
        /// </summary>
        private static string _memberKey(Type type, string name, Type[] args) {
            return type.FullName + '.' + name + VallaraArray.Format(args, "(", ",", ")");
        }

        /// <summary>
        /// Counts must agree, then each argument is checked in order; a null argument type stands
        /// for a null value and is checked against typeof(object), and a string argument is also
        /// accepted for an enum parameter. Only the first mismatch of a candidate is appended to
        /// errors, and errors keeps growing across candidates, so the caller can report why each
        /// one was rejected.
        /// </summary>
        private static bool _argsMatch(ParameterInfo[] paramInfos, Type[] argTypes, VallaraArrayList errors) {
            if (paramInfos.Length != argTypes.Length) {
                errors.Add("number of arguments differ");
                return false;
            }
            for (int i = 0; i < paramInfos.Length; i++) {
                ParameterInfo paramInfo = paramInfos[i];
                Type paramType = paramInfo.ParameterType;
                Type argType = argTypes[i];
                if (argType == null) {
                    if (!typeof(object).IsAssignableFrom(paramType)) {
                        errors.Add("mismatch on argument #" + i + ": expected " + paramType.FullName + ", got null");
                        return false;
                    }
                }
                else if (!paramType.IsAssignableFrom(argType) && !(paramType.IsEnum && argType == typeof(string))) {
                    errors.Add("mismatch on argument #" + i + ": expected " + paramType.FullName + ", got " + argType.FullName);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Depth-first collects every interface reachable from the type; the Contains check keeps
        /// each interface once and stops the recursion from revisiting one already listed.
        /// </summary>
        private static void _fillInheritedInterfaces(Type type, VallaraArrayList list) {
            Type[] itfs = type.GetInterfaces();
            for (int i = 0; i < itfs.Length; i++) {
                Type itf = itfs[i];
                if (!list.Contains(itf)) {
                    list.Add(itf);
                    _fillInheritedInterfaces(itf, list);
                }
            }
        }

        /// <summary>
        /// Returns the first member that is a method with the requested static-ness and matching
        /// arguments. For static searches it recurses into base types, since static members of base
        /// types are not returned here without FlattenHierarchy. For instance searches on an
        /// interface it recurses into the inherited interfaces and then into object, because an
        /// interface type does not report members of its base interfaces or of object.
        /// </summary>
        private static MethodInfo _lookupExactMethod(Type type, string methodName, Type[] argTypes, bool isStatic, VallaraArrayList errors, BindingFlags bindingFlags) {
            MemberInfo[] members = type.GetMember(methodName, bindingFlags);
            if (members != null) {
                int i = 0;
                for (; i < members.Length; i++) {
                    if (members[i] is MethodInfo) {
                        MethodInfo method = (MethodInfo)members[i];
                        if (method.IsStatic == isStatic && _argsMatch(method.GetParameters(), argTypes, errors)) {
                            return method;
                        }
                    }
                }
                if (isStatic) {
                    Type baseType = type.BaseType;
                    if (baseType != null) {
                        MethodInfo method = _lookupExactMethod(baseType, methodName, argTypes, isStatic, errors, bindingFlags);
                        if (method != null)
                            return method;
                    }
                }
                else if (type.IsInterface) {
                    Type[] itfs = type.GetInterfaces();
                    i = 0;
                    for (; i < itfs.Length; i++) {
                        MethodInfo method = _lookupExactMethod(itfs[i], methodName, argTypes, isStatic, errors, bindingFlags);
                        if (method != null)
                            return method;
                    }
                    MethodInfo method2 = _lookupExactMethod(typeof(object), methodName, argTypes, isStatic, errors, bindingFlags);
                    if (method2 != null)
                        return method2;
                }
            }
            return null;
        }

        private static MethodInfo _lookupMethod(Type type, string methodName, Type[] argTypes, bool isStatic, VallaraArrayList errors, BindingFlags bindingFlags) {
            MethodInfo method = _lookupExactMethod(type, methodName, argTypes, isStatic, errors, bindingFlags);
            if (method != null)
                return method;
            if (!methodName.StartsWith("get_") && !methodName.StartsWith("set_")) {
                // Flips the case of the first letter, so "toString" is retried as "ToString" and
                // "Count" as "count"; accessor names starting with "get_" or "set_" are never
                // retried this way, and a name that the flip leaves unchanged is not searched
                // twice.
                string name = (char.IsLower(methodName[0]) ? VallaraString.Capitalize(methodName) : VallaraString.Decapitalize(methodName));
                if (!name.Equals(methodName)) {
                    method = _lookupExactMethod(type, name, argTypes, isStatic, errors, bindingFlags);
                    if (method != null) {
                        return method;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches instance methods only, whatever the flags say. It throws when some candidate
        /// reached argument checking and failed, listing every collected reason; it returns null
        /// when no candidate of the right static-ness existed, because then errors stays empty.
        /// </summary>
        public static MethodInfo LookupMethod(Type type, string methodName, Type[] argTypes, BindingFlags bindingFlags) {
            VallaraArrayList errors = new VallaraArrayList();
            MethodInfo method = _lookupMethod(type, methodName, argTypes, false, errors, bindingFlags);
            if (method != null)
                return method;
            if (errors.Count > 0)
                throw new VallaraException("invalid call to " + type.FullName + "." + methodName + ": " + VallaraArray.Format(errors.Array, "{ ", "; ", " }"));
            return null;
        }

        public static MethodInfo LookupMethod(Type type, string methodName, Type[] argTypes) {
            return LookupMethod(type, methodName, argTypes, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
        }

        public static MethodInfo LookupStaticMethod(Type type, string methodName, Type[] argTypes, BindingFlags bindingFlags) {
            // Interfaces are rejected up front, so a static lookup on an interface type is always
            // null and never throws.
            if (type.IsInterface)
                return null;
            VallaraArrayList errors = new VallaraArrayList();
            MethodInfo method = _lookupMethod(type, methodName, argTypes, true, errors, bindingFlags);
            if (method != null)
                return method;
            if (errors.Count > 0)
                throw new VallaraException("invalid call to " + type.FullName + "." + methodName + ": " + VallaraArray.Format(errors.Array, "{ ", "; ", " }"));
            return null;
        }

        public static MethodInfo LookupStaticMethod(Type type, string methodName, Type[] argTypes) {
            return LookupStaticMethod(type, methodName, argTypes, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
        }

        public static MethodInfo GetMethod(Type type, string methodName, Type[] argTypes) {
            MethodInfo result = LookupMethod(type, methodName, argTypes);
            if (result == null)
                throw new VallaraException("method not found: " + type.FullName + "." + methodName + VallaraArray.Format(argTypes, "(", ", ", ")"));
            return result;
        }

        public static MethodInfo GetStaticMethod(Type type, string methodName, Type[] argTypes) {
            MethodInfo result = LookupStaticMethod(type, methodName, argTypes);
            if (result == null)
                throw new VallaraException("method not found: " + type.FullName + "." + methodName + VallaraArray.Format(argTypes, "(", ", ", ")"));
            return result;
        }

        /// <summary>
        /// Evals given method over a given object using given parameter's values.
        /// </summary>
        public static object EvalMethod(object obj, MethodInfo method, object[] argVals) {
            return method.Invoke(obj, argVals);
        }

        /// <summary>
        /// Public constructors are tried in the order GetConstructors returns them and the first
        /// whose parameters accept argTypes is cached. A miss with no rejected candidates is cached
        /// as the sentinel, but a miss with rejections throws before anything is cached, so
        /// repeated calls throw again.
        /// </summary>
        public static ConstructorInfo LookupConstructor(Type type, Type[] argTypes) {
            string key = _memberKey(type, "#<init>", argTypes);
            lock (_constructors.SyncRoot) {
                object cachedConstructor = _constructors[key];
                if (cachedConstructor != null)
                    return (ConstructorInfo)_out(cachedConstructor);
                ConstructorInfo[] constructors = type.GetConstructors();
                VallaraArrayList errors = new VallaraArrayList();
                for (int i = 0; i < constructors.Length; i++) {
                    ConstructorInfo constructor = constructors[i];
                    if (_argsMatch(constructor.GetParameters(), argTypes, errors)) {
                        _constructors[key] = constructor;
                        return constructor;
                    }
                }
                if (errors.Count > 0)
                    throw new VallaraException("invalid call to constructor of " + type.FullName + ": " + VallaraArray.Format(errors.Array, "{ ", "; ", " }"));
                _constructors[key] = _nullObj;
                return null;
            }
        }

        public static ConstructorInfo GetConstructor(Type type, Type[] argTypes) {
            ConstructorInfo result = LookupConstructor(type, argTypes);
            if (result == null)
                throw new VallaraException("constructor not found: " + type.FullName + VallaraArray.Format(argTypes, "(", ", ", ")"));
            return result;
        }

        /// <summary>
        /// Instantiate given constructor using given argument values.
        /// </summary>
        public static object Instantiate(ConstructorInfo constructor, object[] argVals) {
            try {
                return constructor.Invoke(argVals);
            }
            catch (Exception exception) {
                // The caught exception is first passed to VallaraException.TryRethrowInner, and
                // whatever it returns becomes the inner exception of a VallaraException naming the
                // declaring type.
                exception = VallaraException.TryRethrowInner(exception);
                throw new VallaraException(exception, "Error while instantiating " + constructor.DeclaringType.FullName);
            }
        }

        /// <summary>
        /// Instantiate given type using given constructor parameter types and values.
        /// </summary>
        public static object Instantiate(string typeName, Type[] argTypes, object[] argVals) {
            Type type = GetType(typeName);
            ConstructorInfo constructor = GetConstructor(type, argTypes);
            return Instantiate(constructor, argVals);
        }

        /// <summary>
        /// Instantiate given type using default constructor.
        /// </summary>
        public static object Instantiate(Type type) {
            // Uses an empty argument type list, so it needs a public constructor with no
            // parameters; the result is cached like any other constructor lookup.
            ConstructorInfo constructor = GetConstructor(type, new Type[0]);
            return Instantiate(constructor, new object[0]);
        }

        /// <summary>
        /// Returns an instance field info.
        /// </summary>
        public static FieldInfo LookupField(Type type, string fieldName) {
            return type.GetField(fieldName);
        }

        /// <summary>
        /// Walks from the type up through its base types because static fields declared on a base
        /// type are not returned by GetField with default flags; an instance field of the same name
        /// is skipped and the walk continues upward.
        /// </summary>
        public static FieldInfo LookupStaticField(Type type, string fieldName) {
            for (Type current = type; current != null; current = current.BaseType) {
                FieldInfo fi = current.GetField(fieldName);
                if (fi != null && fi.IsStatic)
                    return fi;
            }
            return null;
        }

        public static PropertyInfo LookupProperty(Type type, string propertyName) {
            return type.GetProperty(propertyName);
        }

				public static FieldInfo GetField(Type type, string fieldName) {
					FieldInfo field = LookupField(type, fieldName);
					if (field == null)
						throw new VallaraException("Cannot get field " + fieldName + " in type " + type.FullName);
					return field;
				}

				public static FieldInfo GetStaticField(Type type, string fieldName) {
					FieldInfo field = LookupStaticField(type, fieldName);
					if (field == null) 
						throw new VallaraException("Cannot get static field " + fieldName + " in type " + type.FullName); 
					return field;
				}

				/// <summary>
				/// A null obj is expected for static fields; the error message then names the
				/// field's declaring type instead of the object's runtime type.
				/// </summary>
				public static object EvalField(object obj, FieldInfo field) {
					try {
						return field.GetValue(obj);
					}
					catch (Exception exception) {
						exception = VallaraException.TryRethrowInner(exception);
						throw new VallaraException(exception, "Error while evaluating field " + field.Name + " of object: " + obj + 
																								" (type " + (obj == null ? field.DeclaringType.FullName : obj.GetType().FullName) + ")");
					}
				}

        public static void AssignField(object obj, FieldInfo field, object val) {
					try {
						field.SetValue(obj, val);
					}
					catch (Exception exception) {
						exception = VallaraException.TryRethrowInner(exception);
						throw new VallaraException(exception, "Error while assigning " + val + " to field " + field.Name + " of object: " + obj +
																								" (type " + (obj == null ? field.DeclaringType.FullName : obj.GetType().FullName) + ")");
					}
				}

        [Obsolete("Use LookupInnerType(outerType, name) instead.")]
        public static Type LookupInnerClass(Type outerType, string name) {
            return LookupInnerType(outerType, name);
        }

        /// <summary>
        /// Tries the type's own nested type first, then the same name nested in each interface the
        /// type implements, including inherited interfaces, in depth-first order; base classes are
        /// not searched, and the first hit wins.
        /// </summary>
        public static Type LookupInnerType(Type outerType, string name) {
            Type inner = LookupType(outerType.FullName + "+" + name);
            if (inner != null)
                return inner;
            VallaraArrayList baseClasses = new VallaraArrayList();
            _fillInheritedInterfaces(outerType, baseClasses);
            int n = baseClasses.Count;
            for (int i = 0; i < n; i++) {
                Type baseClass = (Type) baseClasses[i];
                inner = LookupType(baseClass.FullName + "+" + name);
                if (inner != null)
                    return inner;
            }
            return null;
        }

    }

}
