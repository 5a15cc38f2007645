/*
 * Chooses, once per closed type T, a calculator object that converts from int and performs the
 * four arithmetic operations on T, so generic code over T can do arithmetic through an interface.
 * The static Calculator field is initialized by _initCalculator. That method compares typeof(T)
 * against eight numeric types and returns the matching private calculator class. Each calculator
 * uses C#'s built-in operators. Byte, SByte and UInt16 are computed in int and cast back, so
 * overflow, rounding and division by zero follow the language rules.
 */
using System;

namespace Valdera.Kernel.Core
{
    /// <summary>
    /// This class provides facilities that are generic
    /// for all mono-typed VallaraData types.
    /// 
    /// To used as a namespace: VallaraGenericHelper&lt;T&gt;.Calculator.
    /// </summary>
    /// <typeparam name="T">Type of mono-typed data.</typeparam>
    public static class VallaraGenericHelper<T>
    {
        #region internals

        /// <summary>
        /// Called once per closed T by the static field initializer; an unsupported T throws here,
        /// on the first touch of VallaraGenericHelper&lt;T&gt;.
        /// </summary>
        private static IVallaraCalculator<T> _initCalculator()
        {
            // Casting through the concrete interface and then to IVallaraCalculator<T> is needed
            // because the compiler cannot prove T is Byte; at run time the types are identical.
            if (typeof (T) == typeof (Byte)) return (IVallaraCalculator<T>) (IVallaraCalculator<Byte>) new ByteCalculator();
            if (typeof (T) == typeof (SByte)) return (IVallaraCalculator<T>) (IVallaraCalculator<SByte>) new SByteCalculator();
            if (typeof (T) == typeof (UInt16)) return (IVallaraCalculator<T>) (IVallaraCalculator<UInt16>) new UInt16Calculator();
            if (typeof (T) == typeof (Int32)) return (IVallaraCalculator<T>) (IVallaraCalculator<Int32>) new Int32Calculator();
            if (typeof (T) == typeof (Int64)) return (IVallaraCalculator<T>) (IVallaraCalculator<Int64>) new Int64Calculator();
            if (typeof (T) == typeof (Single)) return (IVallaraCalculator<T>) (IVallaraCalculator<Single>) new SingleCalculator();
            if (typeof (T) == typeof (Double)) return (IVallaraCalculator<T>) (IVallaraCalculator<Double>) new DoubleCalculator();
            if (typeof (T) == typeof (Decimal)) return (IVallaraCalculator<T>) (IVallaraCalculator<Decimal>) new DecimalCalculator();

            // An exception thrown from a static field initializer reaches callers wrapped in
            // TypeInitializationException. Every later access to VallaraGenericHelper<T> for that
            // same T throws again without running this method a second time.
            throw new VallaraException("calculator type not supported: " + typeof (T));
        }

        #region numeric calculators

        /// <summary>
        /// Byte arithmetic is done in int and cast back. In an unchecked context the cast keeps the
        /// low 8 bits; for example, Add(200, 100) gives 300, which becomes 44.
        /// </summary>
        private class ByteCalculator : IVallaraCalculator<Byte>
        {
            public Byte FromInt(int v)
            {
                return (Byte) v;
            }

            public Byte Add(Byte v1, Byte v2)
            {
                return (Byte) (v1 + v2);
            }

            public Byte Subtract(Byte v1, Byte v2)
            {
                return (Byte) (v1 - v2);
            }

            public Byte Multiply(Byte v1, Byte v2)
            {
                return (Byte) (v1*v2);
            }

            public Byte Divide(Byte v1, Byte v2)
            {
                // Integer division truncates toward zero; for example, Divide(7, 2) gives 3. A
                // zero divisor throws DivideByZeroException.
                return (Byte) (v1/v2);
            }
        }

        private class SByteCalculator : IVallaraCalculator<SByte>
        {
            public SByte FromInt(int v)
            {
                // FromInt narrows the int to 8 bits. In an unchecked context only the low 8 bits
                // are kept, so 200 becomes -56.
                return (SByte) v;
            }

            public SByte Add(SByte v1, SByte v2)
            {
                return (SByte) (v1 + v2);
            }

            public SByte Subtract(SByte v1, SByte v2)
            {
                return (SByte) (v1 - v2);
            }

            public SByte Multiply(SByte v1, SByte v2)
            {
                return (SByte) (v1*v2);
            }

            public SByte Divide(SByte v1, SByte v2)
            {
                // Division truncates toward zero; for example, Divide(-7, 2) gives -3.
                // Divide(-128, -1) computes 128 in int, and the cast turns that into -128 in an
                // unchecked context.
                return (SByte) (v1/v2);
            }
        }


        private class UInt16Calculator : IVallaraCalculator<UInt16>
        {
            public UInt16 FromInt(int v)
            {
                return (UInt16) v;
            }

            public UInt16 Add(UInt16 v1, UInt16 v2)
            {
                return (UInt16) (v1 + v2);
            }

            public UInt16 Subtract(UInt16 v1, UInt16 v2)
            {
                // Subtraction happens in int, so Subtract(1, 2) yields -1 before the cast, and an
                // unchecked context turns that into 65535.
                return (UInt16) (v1 - v2);
            }

            public UInt16 Multiply(UInt16 v1, UInt16 v2)
            {
                // Multiply(300, 300) gives 90000 in int. In an unchecked context the cast keeps
                // 90000 - 65536 = 24464.
                return (UInt16) (v1*v2);
            }

            public UInt16 Divide(UInt16 v1, UInt16 v2)
            {
                return (UInt16) (v1/v2);
            }
        }

        private class Int32Calculator : IVallaraCalculator<Int32>
        {
            public Int32 FromInt(int v)
            {
                return v;
            }

            public Int32 Add(Int32 v1, Int32 v2)
            {
                // Int32 and Int64 operate directly in their own type. Overflow wraps in an
                // unchecked context and throws OverflowException in a checked one.
                return v1 + v2;
            }

            public Int32 Subtract(Int32 v1, Int32 v2)
            {
                return v1 - v2;
            }

            public Int32 Multiply(Int32 v1, Int32 v2)
            {
                return v1*v2;
            }

            public Int32 Divide(Int32 v1, Int32 v2)
            {
                return v1/v2;
            }
        }

        private class Int64Calculator : IVallaraCalculator<Int64>
        {
            public Int64 FromInt(int v)
            {
                // The int widens implicitly to long, so FromInt never loses information here.
                return v;
            }

            public Int64 Add(Int64 v1, Int64 v2)
            {
                return v1 + v2;
            }

            public Int64 Subtract(Int64 v1, Int64 v2)
            {
                return v1 - v2;
            }

            public Int64 Multiply(Int64 v1, Int64 v2)
            {
                return v1*v2;
            }

            public Int64 Divide(Int64 v1, Int64 v2)
            {
                return v1/v2;
            }
        }

        private class SingleCalculator : IVallaraCalculator<Single>
        {
            public Single FromInt(int v)
            {
                // Converting from int to float can round values above 2^24; for example, 16777217
                // becomes 16777216.
                return v;
            }

            public Single Add(Single v1, Single v2)
            {
                return v1 + v2;
            }

            public Single Subtract(Single v1, Single v2)
            {
                return v1 - v2;
            }

            public Single Multiply(Single v1, Single v2)
            {
                return v1*v2;
            }

            public Single Divide(Single v1, Single v2)
            {
                // Floating-point division by zero does not throw. It yields positive or negative
                // infinity, or NaN for 0/0.
                return v1/v2;
            }
        }

        private class DoubleCalculator : IVallaraCalculator<Double>
        {
            public Double FromInt(int v)
            {
                return v;
            }

            public Double Add(Double v1, Double v2)
            {
                return v1 + v2;
            }

            public Double Subtract(Double v1, Double v2)
            {
                return v1 - v2;
            }

            public Double Multiply(Double v1, Double v2)
            {
                return v1*v2;
            }

            public Double Divide(Double v1, Double v2)
            {
                // As with Single, a zero divisor yields infinity or NaN rather than an exception.
                return v1/v2;
            }
        }

        private class DecimalCalculator : IVallaraCalculator<Decimal>
        {
            public Decimal FromInt(int v)
            {
                return v;
            }

            public Decimal Add(Decimal v1, Decimal v2)
            {
                // Decimal operators throw OverflowException on overflow whether or not the context
                // is checked, unlike the integer calculators above.
                return v1 + v2;
            }

            public Decimal Subtract(Decimal v1, Decimal v2)
            {
                return v1 - v2;
            }

            public Decimal Multiply(Decimal v1, Decimal v2)
            {
                return v1*v2;
            }

            public Decimal Divide(Decimal v1, Decimal v2)
            {
                // Decimal division by zero throws DivideByZeroException. Results are rounded to
                // decimal's 28-29 significant digits; for example, 1/3 gives
                // 0.3333333333333333333333333333.
                return v1/v2;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// The main facility provided by this class.
        /// </summary>
        public static readonly IVallaraCalculator<T> Calculator = _initCalculator();
    }
}
