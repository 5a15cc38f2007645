using System;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Reflection {

	/// <summary>
	/// Static methods for handling arrays. Includes <see cref="System.Array" />
	/// methods not provided in the actual version of the Common Language Infrastructure Library.
	/// </summary>


	[VallaraScriptable]
	public static class VallaraArrayReflect {

		/// <summary>
		/// Returns an array with the elements of the parameter and the parameter itself added at the end.
		/// </summary>
		public static object[] Append(object[] array, object elt) {
			Type elementType = array.GetType().GetElementType();
			int oldLength = array.Length;

			// The new array is created with the input's runtime element type, so an array typed
			// for example as string[] stays string[]. Storing elt then throws
			// ArrayTypeMismatchException if elt is not of that type.
			object[] newArray = (object[])Array.CreateInstance(elementType, oldLength + 1);
			Array.Copy(array, 0, newArray, 0, oldLength);
			newArray[oldLength] = elt;
			return newArray;
		}

		/// <summary>
		/// Returns a new array without the first occurrence of a given element, or the same array if it is not found. Equals is the equality criteria.
		/// </summary>
		public static object[] Remove(object[] array, object elt) {
			Type elementType = array.GetType().GetElementType();
			int length = array.Length;

			for (int index = 0; index < length; index++) {
				object current = array[index];
				// Null elements are skipped, so a null elt is never removed. Equality is decided
				// by the element's Equals, not by elt's.
				if (current != null && current.Equals(elt)) {
					object[] newArray = (object[])Array.CreateInstance(elementType, length - 1);
					Array.Copy(array, 0, newArray, 0, index);
					// Copies the part after the match; for length 5 and index 2 this moves
					// elements 3 and 4 into slots 2 and 3.
					Array.Copy(array, index + 1, newArray, index, length - (index + 1));
					return newArray;
				}
			}
			return array;
		}

		/// <summary>
		/// Returns a new array with the elements resulting of concatenating the two parameters.
		/// </summary>
		public static object[] Concat(object[] array1, object[] array2) {
			Type elementType = array1.GetType().GetElementType();
			// Both arrays must have the same runtime element type, because the result is created
			// with array1's element type.
			VallaraCore.Assert(elementType.Equals(array2.GetType().GetElementType()));
			int n1 = array1.Length;
			int n2 = array2.Length;
			object[] newArray = (object[])Array.CreateInstance(elementType, n1 + n2);
			Array.Copy(array1, 0, newArray, 0, n1);
			Array.Copy(array2, 0, newArray, n1, n2);
			return newArray;
		}


		/// <summary>
		/// Returns the same array, not a copy, when every element is accepted. Otherwise the result
		/// is a new array of the same element type holding the accepted elements in their original
		/// order.
		/// </summary>
		public static object[] Filter(object[] array, VallaraFilterPredicate filter) {
			Type elementType = array.GetType().GetElementType();
			int na = array.Length;
			object[] newArray = (object[])Array.CreateInstance(elementType, na);
			int n = 0;
			for (int i = 0; i < na; i++) {
				object elt = array[i];
				if (filter.Accepts(elt))
					newArray[n++] = elt;
			}
			// Every element passed, so the temporary buffer is dropped and the input is returned
			// as it is.
			if (n == na) return array;
			else {
				object[] result = (object[])Array.CreateInstance(elementType, n);
				Array.Copy(newArray, 0, result, 0, n);
				return result;
			}
		}

		/// <summary>
		/// Returns the index of the first occurrence of a given object in an array, or -1 if the object is not found.
		/// Analog to the VallaraArrayList method
		/// </summary>
		public static int IndexOf(object[] array, object obj) {
			int len = array.Length;
			for (int i = 0; i < len; i++) {
				object @object = array[i];
				if (VallaraCore.AreEqual(obj, @object)) return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns true if the array contains the specified object
		/// </summary>
		public static bool Contains(object[] array, object obj) {
			return IndexOf(array, obj) >= 0;
		}

		/// <summary>
		/// Returns True if both arrays contain the same objects. Elementwise equivalence.
		/// See also <see cref="VallaraCore.AreEqual(object, object)" />.
		/// </summary>
		public static bool AreArrayObjectsEqual(object[] array1, object[] array2) {
			int n1 = array1.Length;
			int n2 = array2.Length;
			if (n1 != n2) return false;
			for (int i = 0; i < n1; i++) {
				object obj1 = array1[i];
				object obj2 = array2[i];
				if (!VallaraCore.AreEqual(obj1, obj2))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Gets a hash code for an object array.
		/// </summary>
		public static int GetHashCode(object[] array) {
			int result = 0;
			int len = array.Length;
			for (int i = 0; i < len; i++) {
				object obj = array[i];
				// The hash is the sum of the element hashes, so it ignores order and treats nulls
				// as 0: the arrays {a, b} and {b, a} give the same hash.
				if (obj != null) result += obj.GetHashCode();
			}
			return result;
		}

	}

}
