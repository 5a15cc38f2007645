/*
 * Generic arithmetic contract: builds a T from an int and combines two T values.
 */
namespace Valdera.Kernel.Core 
{
	public interface IVallaraCalculator<T> {
		T FromInt(int v);
		T Add(T v1, T v2);
		T Subtract(T v1, T v2);
		T Multiply(T v1, T v2);
		T Divide(T v1, T v2);
	}
}
