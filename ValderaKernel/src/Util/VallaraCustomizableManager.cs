using System;
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdera.Kernel.Util
{
	/// <summary>
	/// This class permits to determine by making its sums the exact class to be instantiated
	/// deduced by the customizing attribute of objects shared or not(of different customizing levels from private to public!!...).
	/// </summary>
	public class VallaraCustomizableManager
	{
		private VallaraArrayList _availableProperties;
		private static VallaraCustomizableManager _customizableManager;

		/// <summary>
		/// Weight given to the next property added without an explicit weight. It shrinks after
		/// each add, so earlier properties weigh more than later ones.
		/// </summary>
		private int _pow;
	    

		internal class CustomProperty
		{
			private string _name;
			private string _def;
			private int _weight;
			private int _weightDef;

			internal CustomProperty(string name, int weight, string def, int weigthDef)
			{
				_name = name;
				_weight = weight;
				_def = def;
				_weightDef = weigthDef;
			}
			public string Name {get{return _name;}}
			public int Weight {get{return _weight;}}
			public int DefWeight {get{return _weightDef;}}
			public string Default {get{return _def;}}
		}

		private VallaraCustomizableManager()
		{
			_availableProperties = new VallaraArrayList();
			_pow = Convert.ToInt32(Math.Pow(2.0, 20.0));
		}

		/// <summary>
		/// Gets the only one VallaraCustomizableManager instance. Singleton pattern.
		/// </summary>
		public static VallaraCustomizableManager Instance
		{
			get
			{
				if (_customizableManager == null)
					_customizableManager = new VallaraCustomizableManager();
				return _customizableManager;
			}
		}
		/// <summary>
		/// Sets the VallaraCustomizableManager as a read only object. It cannot be modified, by adding properties for example.
		/// </summary>
		public void Freeze()
		{
			_availableProperties.SetReadOnly();
		}

		/// <summary>
		/// Removes all the properties defined. Useful when changing of VallaraCustomizableManager object. Note it must not be read only.
		/// </summary>
		public void ClearProperties()
		{
			VallaraArrayList empty = new VallaraArrayList();
			_availableProperties = empty;
			// Starts at 2^20 = 1048576. Plain adds then get 1048576, 524288, 262144 and so on.
			_pow = Convert.ToInt32(Math.Pow(2.0, 20.0));
		}

		/// <summary>
		/// Adds a property. Property name is registered, and also its weight, that is the maximal absolute value returned by GetVariantWeight when its has an incompatible value.
		/// Note VallaraCustomizableManager must not be frozen (read only).
		/// </summary>
		/// <param name="name">Property name.</param>
		public void AddProperties(string name)
		{
			AddProperties(name, _pow);
			// Halving makes each weight larger than the sum of all later ones. For example,
			// 1048576 > 524288 + 262144 + ..., so a mismatch on an earlier property always
			// outranks mismatches on later ones.
			_pow /= 2;
		}

		/// <summary>
		/// Adds a property. Property name is registered, and also its weight, that is the maximal absolute value returned by GetVariantWeight when its has an incompatible value.
		/// Default value of the property is also defined. So when an object having this property value set to null, a compatibility is considered with others objects having this property set to default value.
		/// Note VallaraCustomizableManager must not be frozen (read only).
		/// </summary>
		/// <param name="name">Property name.</param>
		/// <param name="def">Property default value.</param>
		public void AddProperties(string name, string def)
		{
			// A default match costs half the full weight. With _pow at 1048576 this gives 1048576
			// and 524288, and the next property starts at 262144, below both.
			AddProperties(name, _pow, def, _pow / 2);
			_pow /= 4;
		}

		/// <summary>
		/// Adds a property. Property name is registered, and also its weight, that is the maximal absolute value returned by GetVariantWeight when its has an incompatible value.
		/// Note VallaraCustomizableManager must not be frozen (read only).
		/// </summary>
		/// <param name="name">Property name.</param>
		/// <param name="weight">Property weigth.</param>
		public void AddProperties(string name, int weight)
		{
			// With no default, the default weight equals the full weight.
			CustomProperty prop = new CustomProperty(name, weight, null, weight);
			_availableProperties.Add(prop);
		}
		
		/// <summary>
		/// Adds a property. Property name is registered, and also its weight, that is the maximal absolute value returned by GetVariantWeight when its has an incompatible value.
		/// Default value of the property is also defined. So when an object having this property value set to null, a compatibility is considered with others objects having this property set to default value.
		/// Note VallaraCustomizableManager must not be frozen (read only).
		/// </summary>
		/// <param name="name">Property name.</param>
		/// <param name="def">Property default value.</param>
		/// <param name="weight">Property weigth.</param>
		/// <param name="weightDef">Weight used when the value is the default value.</param>
		public void AddProperties(string name, int weight, string def, int weightDef)
		{
			CustomProperty prop = new CustomProperty(name, weight, def, weightDef);
			_availableProperties.Add(prop);
		}

		/// <summary>
		/// Gets some weight variant from an VallaraCustomizable object. For all the properties of VallaraCustomizableManager:
		/// 1) if the object has no value for the property, nothing is added, else
		/// 2) if its value equals the default value, the default weight is added, else
		/// 3) the property weight is added.
		/// </summary>
		/// <param name="source">A VallaraCustomizable.</param>
		/// <returns>Weigth variant.</returns>
		public int GetVariantWeight(VallaraCustomizable source)
		{
			int sum = 0;
			for (int i = 0; i < _availableProperties.Count; i++)
			{
				CustomProperty p = (CustomProperty) _availableProperties[i];
				string name = p.Name;
				string def = p.Default;
				
				int weight = p.Weight;
				int weightDef = p.DefWeight;

				// A null value falls into case 1) and adds nothing.
				string sourceProp = source.GetProperties(name);

				if (sourceProp != null)
				{
					// Compares without regard to case, using the invariant culture.
					if (def != null && sourceProp.Equals(def, StringComparison.InvariantCultureIgnoreCase))
					{
						sum += weightDef; // Case 2)
					}
					else
						sum += weight; // Case 3)
				}
			}
			return sum;
		}

		/// <summary>
		/// Gets the exact class deducded by the customizing attributes of the object being instantiated,
		/// customizing attributes of the sharing object, customizing attibutes of the possible variants.
		/// This function is the main role that it is to find the best variant through all the objects obtain by its calculated
		/// convergence weights.
		/// So it needs 3 argummentes:
		/// 1) the selector being able to get the selector's (client) criteria of customization.
		/// 2) the main object(firstVariante) being actively connected to the manager&amp;provider which knows its customized variants.
		/// 3) parameters of the selector necessary to get information about current VallaraCustomizableSelector criterias.
		/// So in most cases you need the VallaraCustomizableSelector to calculate the best variant.
		/// Note that when VallaraCustomizableSelector is null, firstVariante is returned.
		/// </summary>
		/// <param name="selector"></param>
		/// <param name="firstVariante"></param>
		/// <param name="selectorParam"></param>
		/// <returns></returns>
		public object GetCurrentVariant(VallaraCustomizableSelector selector, VallaraCustomizable firstVariante, object selectorParam)
		{
			if (firstVariante == null)
			{
				return null;
			}
			else if (firstVariante.NextNode == null)
			{
				return firstVariante;
			}

			if (selector == null)
				return firstVariante;
			
			// The lowest total mismatch weight wins. On a tie the earlier variant is kept, since
			// only a strictly smaller total replaces it.
			int MinValue = VallaraInteger.MaxValue;
			VallaraCustomizable selectedVariant = null;

			for(VallaraCustomizable variant = firstVariante; variant != null; variant = (VallaraCustomizable)variant.NextNode)
			{
				int theWeight = 0;
				// Stops summing as soon as this variant can no longer beat the best found so far.
				for (int i = 0; i < _availableProperties.Count && theWeight < MinValue; i++)
				{
					CustomProperty p = (CustomProperty) _availableProperties[i];
					string name = p.Name;
					string def = p.Default;

					int weight = p.Weight;
					int weightDef = p.DefWeight;
					string selProp = selector.GetProperties(name, selectorParam);
					string varProp = variant.GetProperties(name);

					if (! _equals(selProp, varProp) )
					{
						// A mismatch where the variant holds the default value, or where both the
						// variant value and the default are null, costs only the default weight.
						// Here the variant is compared with the default in exact case.
						if ((varProp != null && def != null && varProp.Equals(def)) || (varProp == null && def == null))
						{
							theWeight += weightDef;
						}
						else
						{
							theWeight += weight;
						}
					}
				}

				// Zero means every property matched, so this variant is returned without scanning
				// the rest.
				if (theWeight == 0)
				{
					return variant;
				}
				else if (theWeight < MinValue)
				{
					MinValue = theWeight;
					selectedVariant = variant;
				}
			}
			return selectedVariant;
		}

		/// <summary>
		/// Null equals only null. Two non-null strings are compared ignoring case.
		/// </summary>
		private static bool _equals(string s1, string s2)
		{
			if (s1 == null && s2 == null)
				return true;
			else if (s1 == null && s2 != null)
				return false;
			else if (s1 != null && s2 == null)
				return false;
			else
			{
				int code = String.Compare(s1, s2, true);
				return (code == 0);
			}
		}
	}
}
