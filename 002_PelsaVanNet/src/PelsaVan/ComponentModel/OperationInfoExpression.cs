/*
 * Supplies OperationInfo arithmetic, comparison, formatting and parsing for LINQ expression trees.
 * The generic class checks T once, in its static constructor, and builds a compiler only when T is
 * a generic lambda type with a single delegate type argument; parsing works only in that case.
 * Formatting of every T reads the static ExpressionFormats setting held on the non-generic
 * subclass. That subclass builds constants and binds the operation delegates to Expression2 and
 * System.Linq.Expressions.Expression factory methods.
 */
using PelsaVan.Linq.Expressions;
using PelsaVan.Reflection;
using PelsaVan.Text;
using System;
using System.Linq.Expressions;

namespace PelsaVan.ComponentModel
{
    public class OperationInfoExpression<T> : OperationInfo<T>
		where T : Expression
	{
		/// <summary>
		/// Null unless T is a LambdaExpression subtype with one delegate type argument;
		/// IsParseDefined and TryParse both depend on it.
		/// </summary>
		private static readonly CSharpFunctionCompiler<T> __compiler;
		/// <summary>
		/// Holds that delegate type argument and is set together with __compiler.
		/// </summary>
		private static readonly Type __lambda_type;

		static OperationInfoExpression()
		{
			__compiler = null;
			__lambda_type = null;

			var t = typeof(T);
			// Example: Expression<Func<double,double>> is generic, inherits LambdaExpression and
			// has one argument, Func<double,double>, which inherits Delegate, so a compiler is
			// built. For plain Expression both fields stay null.
			if (t.Inherits(typeof(LambdaExpression)) && t.IsGenericType)
			{
				var types = t.GetGenericArguments();
				if (types.Length == 1
					&& types[0].Inherits(typeof(Delegate)))
				{
					__lambda_type = types[0];
					__compiler = new CSharpFunctionCompiler<T>(null,
						CompilerOptions.CompoundSimple, "MethodClass", "MethodFunction");
				}
			}
		}

		public sealed override int Compare(T x, T y)
		{
			return Expression2.Compare(x, y);
		}

		public sealed override bool Equals(T x, T y)
		{
			return Expression2.Equals(x, y);
		}

		public sealed override string ToString(T value, NumberFormat format)
		{
			// The format argument is not used; the shared static ExpressionFormats setting alone
			// decides the text.
			var ret = Expression2.ToFormulationText(value, OperationInfoExpression.ExpressionFormats);
			return ret;
		}

		public sealed override bool IsParseDefined
		{
			get { return __compiler != null; }
		}

		public sealed override bool TryParse(string s, PelsaVan.Text.NumberFormat format, out T result)
		{
			if (__compiler != null)
			{
				// A null result from the compile counts as a failed parse. Otherwise the returned
				// function is invoked to produce the T value.
				var funcT = __compiler.CompileFunction(s, true);
				if (funcT != null)
				{
					result = funcT();
					return true;
				}
			}

			// On failure the result is null, the same value ConstInvalid returns.
			result = null;
			return false;
		}

		public sealed override T ConstInvalid()
		{
			return null;
		}

		public sealed override bool IsValid(T value)
		{
			// Null is the only invalid value, matching ConstInvalid.
			return value != null;
		}

		public sealed override int GetHashCode(T obj)
		{
			return base.GetHashCode(obj);
		}

		public sealed override string ToString()
		{
			return base.ToString();
		}

		public sealed override bool IsSameValue(T value, int compareValue)
		{
			var vConstant = value as ConstantExpression;
			// True only for a ConstantExpression whose boxed value equals the int, or is a double
			// numerically equal to it. Example: for Constant(2.0) and 2, int.Equals on a boxed
			// double is false, but the double branch gives 2.0 == 2, which is true. Constant(2L)
			// gives false.
			var ret = vConstant != null && (compareValue.Equals(vConstant.Value) || (vConstant.Value is double && (double)vConstant.Value == compareValue));
			return ret;
		}
	}

	public class OperationInfoExpression : OperationInfoExpression<Expression>
	{
		public static ExpressionFormats ExpressionFormats
		{
			get { return _ex_format; }
			set { _ex_format = value; }
		}
		/// <summary>
		/// Default text style. Setting it changes ToString output for every
		/// OperationInfoExpression&lt;T&gt;, because the generic base reads this field.
		/// </summary>
		private static ExpressionFormats _ex_format = ExpressionFormats.CompoundCodeStyle;

		public override Expression ConstInt(int value)
		{
			var ret = Expression.Constant(value);
			return ret;
		}

		public override Expression ConstReal(double value)
		{
			var ret = Expression.Constant(value);
			return ret;
		}

		/// <summary>
		/// Only some of the ref parameters are assigned here. andAlso, orElse, leftShift and
		/// rightShift keep the values they had on entry.
		/// </summary>
		protected override void SetFunc(ref Func<Expression, Expression, Expression> add, ref Func<Expression, Expression, Expression> subtract, ref Func<Expression, Expression, Expression> multiply, ref Func<Expression, Expression, Expression> divide, ref Func<Expression, Expression, Expression> modulo, ref Func<Expression, Expression, Expression> power, ref Func<Expression, Expression, Expression> log, ref Func<Expression, Expression, Expression> and, ref Func<Expression, Expression, Expression> or, ref Func<Expression, Expression, Expression> exclusiveOr, ref Func<Expression, Expression, bool> andAlso, ref Func<Expression, Expression, bool> orElse, ref Func<Expression, int, Expression> leftShift, ref Func<Expression, int, Expression> rightShift, ref Func<Expression, int, Expression> pow)
		{
			add = Expression2.Add;
			subtract = Expression2.Subtract;
			multiply = Expression2.Multiply;
			divide = Expression2.Divide;
			modulo = Expression.Modulo;
			power = Expression2.Power;
			pow = Expression2.Pow;
			log = Expression2.Log;
			and = Expression.And;
			or = Expression.Or;
			exclusiveOr = Expression.ExclusiveOr;
		}

		protected override void SetFunc(ref Func<Expression, Expression> negate, ref Func<Expression, Expression> not, ref Func<Expression, Expression> onesComplement, ref Func<Expression, Expression> reciprocal, ref Func<Expression, Expression> abs, ref Func<Expression, Expression> sqrt, ref Func<Expression, Expression> exp, ref Func<Expression, Expression> ln)
		{
			negate = Expression2.Negate;
			// The reciprocal is built as 1 divided by x through Expression2.Divide.
			reciprocal = x => Expression2.Divide(1, x);
			exp = Expression2.Exp;
			ln = Expression2.Ln;
			not = Expression.Not;
			onesComplement = Expression.OnesComplement;
		}

		/// <summary>
		/// Only sin, cos and tan are set; the inverse and hyperbolic delegates keep their incoming
		/// values.
		/// </summary>
		protected override void SetFunc(ref Func<Expression, Expression> sin, ref Func<Expression, Expression> cos, ref Func<Expression, Expression> tan, ref Func<Expression, Expression> asin, ref Func<Expression, Expression> acos, ref Func<Expression, Expression> atan, ref Func<Expression, Expression> sinh, ref Func<Expression, Expression> cosh, ref Func<Expression, Expression> tanh)
		{
			sin = Expression2.Sin;
			cos = Expression2.Cos;
			tan = Expression2.Tan;
		}
	}
}
