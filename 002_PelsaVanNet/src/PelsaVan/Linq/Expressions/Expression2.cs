/*
 * Static extension helpers over System.Linq.Expressions trees. They build converter lambdas
 * between two types, compile self-referencing lambdas, and map node kinds to FundamentalFunction
 * values and back. They also rank and order trees, rewrite them through visitor classes, evaluate
 * nodes to values, write them as formula text, and build arithmetic nodes from per-type operator
 * methods. Most public methods create a fresh visitor, call Visit or a similar entry point once,
 * and return the result, so no state is shared between calls. ToFundamentalFunction cross-checks a
 * node's kind against the signature class of its operator method. Compare flattens both trees with
 * Decompose and compares the two lists pair by pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using PelsaVan.Reflection;
using PelsaVan.Text;
using System.Reflection;


namespace PelsaVan.Linq.Expressions
{
	/// <summary>
	/// provides static methods operating <see cref="Expression"/>.
	/// </summary>
	public static class Expression2
	{


		#region Object -   


		/// <summary>
		/// Forwards to object.Equals. Inside this class, an unqualified Equals call on two
		/// object-typed values (as in the constant comparison further down) binds here and not to
		/// the Expression overload.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool Equals(object objA, object objB)
		{
			return System.Object.Equals(objA, objB);
		}

		/// <summary>
		/// Forwards to object.ReferenceEquals. The parameter comparison further down calls it
		/// unqualified to detect the very same node instance.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool ReferenceEquals(object objA, object objB)
		{
			return System.Object.ReferenceEquals(objA, objB);
		}


		#endregion
		#region ConvertToConstant -   


		/// <summary>
		/// Returns its argument unchanged when run. Written inside an expression lambda, the call
		/// stays in the tree as a method-call node wrapping the value instead of being folded away.
		/// </summary>
		public static T Const<T>(this T value)
		{

			return value;
		}

		public static TExpression ReplaceConst<TExpression>(this TExpression ex)
			where TExpression : Expression
		{

			// Definition: { f(a + 1) } where { a = PelsaVan.Linq.Constant(1); }
			// Expression: { f(a + 1) } where { a is SpecifiedConstantExpression, ... }

			var replaced = new ExpressionVisitConstReplacer().Visit(ex) as TExpression;


			// The as-cast yields null when the visitor returns a node of another class than
			// TExpression, so the caller then gets the input tree back unmodified.
			return replaced ?? ex;
		}

		public static TExpression ReplaceOperation<TExpression>(this TExpression ex)
			where TExpression : Expression
		{
			var replaced = new ExpressionVisitOperationReplacer().Visit(ex) as TExpression;
		
			// Same fallback as ReplaceConst: a null or differently typed visitor result returns
			// the original tree.
			return replaced ?? ex;
		}


		#endregion
		#region OperatorConvert - implicit, explicit  


		/// <summary>
		/// <paramref name="from"/>  able to convert to <paramref name="to"/>,
		///    Expression.  .
		/// </summary>
		public static LambdaExpression GetConverterTo(this Type from, Type to)
		{
			// Builds a lambda Func<from, to> whose single parameter is named "from", or returns
			// null when no route exists. Strategies are tried in a fixed order: parse through
			// OperationInfo when from is string, format through OperationInfo when to is string,
			// Expression.Convert, and finally a two-step conversion through a middle type. Each
			// later step runs only while converter is still null.
			from.NotNull();
			to.ArgumentNotNull();

			Expression converter = null;
			var value = Expression.Parameter(from, "from");

			// When from is string but no parse is defined for to, converter stays null and the
			// built-in conversion is tried next. For most target types that attempt throws and is
			// swallowed.
			if (from == typeof(string))
			{
				if (OperationInfo.IsParseDefined(to))
				{
					object Info = OperationInfo.Info(to);
					Type InfoType = OperationInfo.InfoType(to);

					// The lambda is never run; it only names ToValue on OperationInfo<object>.Info
					// so the MethodInfo can be taken from the tree. Its generic declaring type is
					// then rebound to the target type, which gives the method of the closed type.
					var toValue_method = ModuleInfo.GetMethod((Expression<Func<object>>)(()
						 => OperationInfo<object>.Info.ToValue("", null)))
						 .ChangeDeclaringGenerics(new[] { to });
					// Calls ToValue on the Info object embedded as a constant typed InfoType,
					// passing the string parameter and a null NumberFormat.
					converter = Expression.Call(Expression.Constant(Info, InfoType), toValue_method, value, Expression.Constant(null, typeof(NumberFormat)));
				}
			}
			else if (to == typeof(string))
			{
				// (to)from.ToString();

				object Info = OperationInfo.Info(from);
				Type InfoType = OperationInfo.InfoType(from);

				// The formatting branch tests Info and InfoType for null rather than asking a
				// predicate, so a type without Info leaves converter null here.
				if (Info != null && InfoType != null)
				{
					var toText_method = ModuleInfo.GetMethod((Expression<Func<object>>)(()
						=> OperationInfo<object>.Info.ToString(null, null)))
						.ChangeDeclaringGenerics(new[] { from });
					// OutputFormat is read as a property of the constant Info when the compiled
					// converter runs, not when it is built, so later changes to that property take
					// effect.
					converter = Expression.Call(Expression.Constant(Info, InfoType), toText_method, value, Expression.Property(Expression.Constant(Info, InfoType), "OutputFormat"));
				}
			}



			if (converter == null)
			{
				// Expression.Convert throws InvalidOperationException when no built-in or
				// user-defined conversion exists. Catching it lets the middle-type search below
				// run.
				try
				{
					converter = Expression.Convert(value, to);
				}
				catch (InvalidOperationException)
				{
				}
			}


			if (converter == null)
			{
				// convert through a middle type

				Type[] mid_types = from.GetExplicitTypes().ToArrayCast<Type>();
				// The middle type is the first entry of to.GetImplicitTypes() that also occurs in
				// from.GetExplicitTypes(). The order of the first list decides which candidate
				// wins.
				var common_type = to.GetImplicitTypes().Where(mid_type => mid_types.Contains(mid_type)).FirstOrDefault();

				if (common_type != null)
				{
					// Both legs come from recursive calls, so either one may itself pass through
					// further middle types or through the string strategies.
					var from_mid = from.GetConverterTo(common_type);
					var mid_to = common_type.GetConverterTo(to);
					// Inlines the two legs into one body. The mid-to-to parameter is replaced by
					// the from-to-mid body, and then that leg's parameter is replaced by value.
					// For example, (from)=>(mid)from and (from)=>(to)from become (to)((mid)value).
					// The two "from" parameters are distinct objects even though they share a
					// name.
					converter = mid_to.Body.Replace(mid_to.Parameters.First(), from_mid.Body).Replace(from_mid.Parameters.First(), value);
				}
			}



			// Func<object, object> is re-closed as Func<from, to>, so the lambda is strongly
			// typed. A null converter gives a null result instead of a lambda.
			LambdaExpression lambda_converter = (converter == null) ? null :
				Expression.Lambda(typeof(Func<object, object>).ChangeGenerics(new[]{ from, to }), converter, value);

			return lambda_converter;
		}


		#endregion
		#region Recursive definition


		/// <summary>
		/// Turns a definition r =&gt; (args) =&gt; body-using-r into a compiled delegate that can
		/// call itself. Every use of r is rewired to a captured local that holds the compiled
		/// delegate. The tuple returns that delegate, the inner lambda as written (or tail-call
		/// rewritten), and the parameter r. For example, r =&gt; (n =&gt; n == 0 ? 1 : n * r(n -
		/// 1)) yields a working factorial delegate.
		/// </summary>
		public static Tuple<TFunc, Expression<TFunc>, ParameterExpression> RecursiveTuple<TFunc>(
			this Expression<Func<TFunc, Expression<TFunc>>> recursiveDefinition,
			bool tailCall = false)
			where TFunc : class
		{
			recursiveDefinition.ArgumentNotNull();
			// The class constraint alone admits any reference type; this check limits TFunc to
			// delegate types.
			typeof(TFunc).Inherits(typeof(Delegate)).ArgumentTrue();


			// The constant-replacement pass runs before the body is taken apart, so the steps
			// below see the rewritten tree.
			recursiveDefinition = recursiveDefinition.ReplaceConst();

			TFunc recursion = default(TFunc);
			// The body is a read of the captured local recursion. The compiled code reads that
			// closure slot on each call, so it sees the value assigned after Compile, not the
			// default it held at this point.
			Expression recursion_reference = TypeInference.Expression<TFunc>(() => recursion).Body;
			//e.g : (r) => DevelopmentChecker.IsFalse(r == (n => n == 0 ? result : r(n - 1)));
			var param_r = recursiveDefinition.Parameters[0];
			// A lambda that returns Expression<TFunc> wraps the nested lambda in a Quote node. If
			// the definition is not written that way, assign is null and the next line throws
			// NullReferenceException.
			var assign = recursiveDefinition.Body as UnaryExpression; //Expression.Quote
			var expression = assign.Operand as Expression<TFunc>; //( ) => [r == (n ...
			if (tailCall)
			{
				// The tail-call rewrite runs on the inner lambda while it still refers to param_r,
				// before r is swapped for the closure read.
				expression = ExpressionVisitTailCall.VisitStart(expression, param_r, param_r.Name) as Expression<TFunc>;
			}
			// Builds a lambda with the inner parameters, named after r, whose body reads the
			// closure instead of taking r as a parameter.
			var redefinition = Expression.Lambda<TFunc>(
				expression.Body.Replace(param_r, recursion_reference),
				param_r.Name, expression.Parameters);

			// The assignment must happen before the delegate is first invoked. A self-call made
			// before this point would find the default (null) value.
			recursion = redefinition.Compile();

			// The returned expression is the inner lambda before the closure substitution, so it
			// still refers to param_r and not to the compiled delegate.
			return Tuple.Create(recursion, expression, param_r);
		}


		#endregion
		#region Convert operation/expression node - 


		/// <summary>
		/// Combines two readings of the node: its NodeType and, when its member is a MethodInfo,
		/// the method's signature and name. If the method gives Undefined, the NodeType result
		/// stands. If both are defined, the NodeType result is kept only when both fall in the same
		/// operation class; otherwise the answer is Undefined. Example: an Add node using a static
		/// T op(T, T) is Binary on both sides and gives Add. A non-method member gives a null
		/// MethodInfo, which classifies as Undefined.
		/// </summary>
		public static FundamentalFunction ToFundamentalFunction(this Expression expression)
		{
			var ex_method = expression.GetMember() as MethodInfo;
			var result_method = ToFundamentalFunction(ex_method);
			var result_express = ToFundamentalFunction(expression.NodeType);

			if (result_method != FundamentalFunction.Undefined)
			{
				if (result_express != FundamentalFunction.Undefined)
				{
					if (ToOperationClassType(result_express) != ToOperationClassType(ex_method))
					{
						return FundamentalFunction.Undefined;
					}
					return result_express;
				}
				return result_method;
			}
			return result_express;
		}

		/// <summary>
		/// Collapses checked and compound-assign variants onto the base operation; for example,
		/// AddAssignChecked gives Add. The increment and decrement assign forms map to Increment
		/// and Decrement, and any kind not listed gives Undefined.
		/// </summary>
		public static FundamentalFunction ToFundamentalFunction(this ExpressionType operation)
		{
			switch (operation)
			{
				case ExpressionType.Add:
				case ExpressionType.AddChecked:
				case ExpressionType.AddAssign:
				case ExpressionType.AddAssignChecked:
					return FundamentalFunction.Add;

				case ExpressionType.Subtract:
				case ExpressionType.SubtractChecked:
				case ExpressionType.SubtractAssign:
				case ExpressionType.SubtractAssignChecked:
					return FundamentalFunction.Subtract;

				case ExpressionType.Multiply:
				case ExpressionType.MultiplyChecked:
				case ExpressionType.MultiplyAssign:
				case ExpressionType.MultiplyAssignChecked:
					return FundamentalFunction.Multiply;

				case ExpressionType.Divide:
				case ExpressionType.DivideAssign:
					return FundamentalFunction.Divide;

				case ExpressionType.Modulo:
				case ExpressionType.ModuloAssign:
					return FundamentalFunction.Modulo;

				case ExpressionType.Power:
				case ExpressionType.PowerAssign:
					return FundamentalFunction.Power;

				case ExpressionType.Coalesce:
					return FundamentalFunction.Coalesce;

				case ExpressionType.UnaryPlus:
					return FundamentalFunction.UnaryPlus;

				case ExpressionType.Negate:
				case ExpressionType.NegateChecked:
					return FundamentalFunction.Negate;

				case ExpressionType.OnesComplement:
					return FundamentalFunction.OnesComplement;

				case ExpressionType.Not:
					return FundamentalFunction.Not;

				case ExpressionType.And:
				case ExpressionType.AndAssign:
					return FundamentalFunction.And;

				case ExpressionType.Or:
				case ExpressionType.OrAssign:
					return FundamentalFunction.Or;

				case ExpressionType.ExclusiveOr:
				case ExpressionType.ExclusiveOrAssign:
					return FundamentalFunction.ExclusiveOr;

				case ExpressionType.AndAlso:
					return FundamentalFunction.AndAlso;

				case ExpressionType.OrElse:
					return FundamentalFunction.OrElse;

				case ExpressionType.Equal:
					return FundamentalFunction.Equal;

				case ExpressionType.NotEqual:
					return FundamentalFunction.NotEqual;

				case ExpressionType.GreaterThan:
					return FundamentalFunction.GreaterThan;

				case ExpressionType.GreaterThanOrEqual:
					return FundamentalFunction.GreaterThanOrEqual;

				case ExpressionType.LessThan:
					return FundamentalFunction.LessThan;

				case ExpressionType.LessThanOrEqual:
					return FundamentalFunction.LessThanOrEqual;

				case ExpressionType.LeftShift:
				case ExpressionType.LeftShiftAssign:
					return FundamentalFunction.LeftShift;

				case ExpressionType.RightShift:
				case ExpressionType.RightShiftAssign:
					return FundamentalFunction.RightShift;

				case ExpressionType.Increment:
				case ExpressionType.PreIncrementAssign:
				case ExpressionType.PostIncrementAssign:
					return FundamentalFunction.Increment;

				case ExpressionType.Decrement:
				case ExpressionType.PreDecrementAssign:
				case ExpressionType.PostDecrementAssign:
					return FundamentalFunction.Decrement;

				case ExpressionType.Default:
					return FundamentalFunction.Default;

				default:
					return FundamentalFunction.Undefined;
			}
		}

		/// <summary>
		/// Classifies the method's signature, then keeps the FundamentalFunctionList entries whose
		/// function fits that class. An entry also survives only if its key, lower-cased and
		/// without underscores, is a substring of the lower-cased method name, and the name is
		/// shorter than twice the key. The longest surviving key supplies the result, or Undefined
		/// when none remain. Example: a static T Add(T, T) matches key "Add" (3 &lt; 6), while
		/// "AddRange" fails the length cap (8 &gt;= 6).
		/// </summary>
		public static FundamentalFunction ToFundamentalFunction(this MethodInfo operationMethod)
		{
			Predicate<FundamentalFunction> is_match = GetFuncIsMatchedFunction(ToOperationClassType(operationMethod));
			if (is_match == null)
			{
				return FundamentalFunction.Undefined;
			}

			// Only the key has its underscores removed; underscores in the method name stay, so
			// they count against both the substring test and the length cap.
			string check_name = operationMethod.Name.ToLower();
			FundamentalFunction function = (from pair in OperationInfo.FundamentalFunctionList
											 where is_match(pair.Value)
												   && check_name.Length < pair.Key.Length * 2
												   && check_name.Contains(pair.Key.ToLower().Replace("_", ""))
											 select pair)
											.MaxBy(pair => pair.Key.Length)
											.SelectValue()
											.FirstOrDefault(FundamentalFunction.Undefined);

			return function;
		}

		/// <summary>
		/// parameter <see cref="OperationClassType"/> .
		/// </summary>
		private static Predicate<FundamentalFunction> GetFuncIsMatchedFunction(this OperationClassType type)
		{
			// Maps a signature class to the predicate that accepts matching functions. Undefined
			// and any other value give null, which the caller treats as "no function".
			switch (type)
			{
				case OperationClassType.Unary:
					return OperationInfoConverter.IsUnary;
				case OperationClassType.Binary:
					return OperationInfoConverter.IsBinary;
				case OperationClassType.BinaryBoolean:
					return OperationInfoConverter.IsBinaryBoolean;
				case OperationClassType.BinaryInt:
					return OperationInfoConverter.IsBinaryInt;
				case OperationClassType.Default:
					// A parameterless static method can only stand for the Default function.
					return value => value == FundamentalFunction.Default;
				default:
					return null;
			}
		}

		/// <summary>
		/// Reverse mapping to node kinds. Pow is an alias of Power, and Zero shares Default.
		/// Functions with no node kind of their own but listed below give Call, and every other
		/// value gives Extension as the "no node kind" result.
		/// </summary>
		public static ExpressionType ToExpressionType(this FundamentalFunction operation)
		{
			switch (operation)
			{
				case FundamentalFunction.Add:
					return ExpressionType.Add;

				case FundamentalFunction.Subtract:
					return ExpressionType.Subtract;

				case FundamentalFunction.Multiply:
					return ExpressionType.Multiply;

				case FundamentalFunction.Divide:
					return ExpressionType.Divide;

				case FundamentalFunction.Modulo:
					return ExpressionType.Modulo;

				case FundamentalFunction.Power:
				case FundamentalFunction.Pow:
					return ExpressionType.Power;

				case FundamentalFunction.Coalesce:
					return ExpressionType.Coalesce;

				case FundamentalFunction.UnaryPlus:
					return ExpressionType.UnaryPlus;

				case FundamentalFunction.Negate:
					return ExpressionType.Negate;

				case FundamentalFunction.OnesComplement:
					return ExpressionType.OnesComplement;

				case FundamentalFunction.Not:
					return ExpressionType.Not;

				case FundamentalFunction.And:
					return ExpressionType.And;

				case FundamentalFunction.Or:
					return ExpressionType.Or;

				case FundamentalFunction.ExclusiveOr:
					return ExpressionType.ExclusiveOr;

				case FundamentalFunction.AndAlso:
					return ExpressionType.AndAlso;

				case FundamentalFunction.OrElse:
					return ExpressionType.OrElse;

				case FundamentalFunction.Equal:
					return ExpressionType.Equal;

				case FundamentalFunction.NotEqual:
					return ExpressionType.NotEqual;

				case FundamentalFunction.GreaterThan:
					return ExpressionType.GreaterThan;

				case FundamentalFunction.GreaterThanOrEqual:
					return ExpressionType.GreaterThanOrEqual;

				case FundamentalFunction.LessThan:
					return ExpressionType.LessThan;

				case FundamentalFunction.LessThanOrEqual:
					return ExpressionType.LessThanOrEqual;

				case FundamentalFunction.LeftShift:
					return ExpressionType.LeftShift;

				case FundamentalFunction.RightShift:
					return ExpressionType.RightShift;

				case FundamentalFunction.Increment:
					return ExpressionType.Increment;

				case FundamentalFunction.Decrement:
					return ExpressionType.Decrement;

				case FundamentalFunction.Default:
				case FundamentalFunction.Zero:
					return ExpressionType.Default;

				default:
					// ToExpresion uses this Call result to build Expression.Call rather than
					// MakeUnary or MakeBinary for these functions.
					if (
							(operation == FundamentalFunction.Abs)
						||	(operation == FundamentalFunction.Square)
						||	(operation == FundamentalFunction.Log)
						||	(operation == FundamentalFunction.Ln)
						||	(operation == FundamentalFunction.Exp)
						 ||	(operation == FundamentalFunction.Sin)
						 ||	(operation == FundamentalFunction.Cos)
						 ||	(operation == FundamentalFunction.Tan)
						 ||	(operation == FundamentalFunction.Sinh)
						 ||	(operation == FundamentalFunction.Cosh)
						 ||	(operation == FundamentalFunction.Tanh)
						 ||	(operation == FundamentalFunction.Asin)
						 ||	(operation == FundamentalFunction.Acos)
						 ||	(operation == FundamentalFunction.Atan)
						 ||	(operation == FundamentalFunction.Abs)
						 ||	(operation == FundamentalFunction.Sqrt)
						 ||	(operation == FundamentalFunction.Real)
						 ||	(operation == FundamentalFunction.Imaginary)
						 ||	(operation == FundamentalFunction.Phase)
						 ||	(operation == FundamentalFunction.Magnitude)
						 ||	(operation == FundamentalFunction.Conjugate)
						 ||	(operation == FundamentalFunction.Reciprocal)
						 ||(operation == FundamentalFunction.ErrorToZero))
					{
						return ExpressionType.Call;
					}
					return ExpressionType.Extension;
			}
		}


		#region OperationNode CombineLevel


		/// <summary>
		/// Precedence rank of a node kind: a higher number binds tighter. Example: for a + b * c,
		/// Add is 0 and Multiply is 1, so the multiplication groups first. Divide and Modulo (2)
		/// sit above Multiply (1), and Power (3) above both. Assignments (-48) and control nodes
		/// (-256) bind loosest. Leaf kinds such as Constant or Parameter are not listed and fall to
		/// 512, above member access and calls (256).
		/// </summary>
		public static int GetCombineLevel(this ExpressionType operation)
		{
			switch (operation)
			{
				case ExpressionType.DebugInfo:
				case ExpressionType.Dynamic:
				case ExpressionType.Extension:
				case ExpressionType.Goto:
				case ExpressionType.Throw:
					return -256;

				case ExpressionType.Assign:
				case ExpressionType.AddAssign:
				case ExpressionType.AndAssign:
				case ExpressionType.DivideAssign:
				case ExpressionType.ExclusiveOrAssign:
				case ExpressionType.LeftShiftAssign:
				case ExpressionType.ModuloAssign:
				case ExpressionType.MultiplyAssign:
				case ExpressionType.OrAssign:
				case ExpressionType.PowerAssign:
				case ExpressionType.RightShiftAssign:
				case ExpressionType.SubtractAssign:
				case ExpressionType.AddAssignChecked:
				case ExpressionType.MultiplyAssignChecked:
				case ExpressionType.SubtractAssignChecked:
					return -48;

				case ExpressionType.Coalesce:
				case ExpressionType.Lambda:
					return -32;

				case ExpressionType.Conditional:
					return -16;

				case ExpressionType.OrElse:
					return -8;

				case ExpressionType.AndAlso:
					return -7;

				case ExpressionType.Or:
					return -6;

				case ExpressionType.ExclusiveOr:
					return -5;

				case ExpressionType.And:
					return -4;

				case ExpressionType.Equal:
				case ExpressionType.NotEqual:
				case ExpressionType.TypeEqual:
					return -3;

				case ExpressionType.GreaterThan:
				case ExpressionType.GreaterThanOrEqual:
				case ExpressionType.LessThan:
				case ExpressionType.LessThanOrEqual:
				case ExpressionType.TypeAs:
				case ExpressionType.TypeIs:
					return -2;

				case ExpressionType.LeftShift:
				case ExpressionType.RightShift:
					return -1;

				case ExpressionType.Add:
				case ExpressionType.AddChecked:
				case ExpressionType.Subtract:
				case ExpressionType.SubtractChecked:
					return 0;

				case ExpressionType.Multiply:
				case ExpressionType.MultiplyChecked:
					return 1;

				case ExpressionType.Divide:
				case ExpressionType.Modulo:
					return 2;

				case ExpressionType.Power:
					return 3;

				case ExpressionType.Negate:
				case ExpressionType.UnaryPlus:
				case ExpressionType.NegateChecked:
				case ExpressionType.Not:
				case ExpressionType.Decrement:
				case ExpressionType.Increment:
				case ExpressionType.PreIncrementAssign:
				case ExpressionType.PreDecrementAssign:
				case ExpressionType.PostIncrementAssign:
				case ExpressionType.PostDecrementAssign:
				case ExpressionType.OnesComplement:
					return 16;

				case ExpressionType.ArrayLength:
				case ExpressionType.ArrayIndex:
				case ExpressionType.Call:
				case ExpressionType.Convert:
				case ExpressionType.ConvertChecked:
				case ExpressionType.Invoke:
				case ExpressionType.ListInit:
				case ExpressionType.MemberAccess:
				case ExpressionType.MemberInit:
				case ExpressionType.New:
				case ExpressionType.NewArrayInit:
				case ExpressionType.NewArrayBounds:
				case ExpressionType.Quote:
				case ExpressionType.Index:
				case ExpressionType.Unbox:
					return 256;


				default:
					return 512;
			}
		}


		#endregion
		#region expression node value count

		/// <summary>
		/// Operand counts: 0 for leaves, 1 for unary kinds, 2 for binary kinds including every
		/// compound assignment, and 3 for Conditional. Only those four values stand for a fixed
		/// number of operands. The other returns (-1, -2, 7, int.MaxValue) group node kinds and
		/// must be compared exactly. A kind not listed also gives 0, the same as a leaf.
		/// </summary>
		public static int CountArgument(this ExpressionType operation)
		{
			switch (operation)
			{
				case ExpressionType.Constant:
				case ExpressionType.Parameter:
				case ExpressionType.Default:
				case ExpressionType.RuntimeVariables:
					return 0;

				case ExpressionType.Negate:
				case ExpressionType.UnaryPlus:
				case ExpressionType.NegateChecked:
				case ExpressionType.Not:
				case ExpressionType.Decrement:
				case ExpressionType.Increment:
				case ExpressionType.PreIncrementAssign:
				case ExpressionType.PreDecrementAssign:
				case ExpressionType.PostIncrementAssign:
				case ExpressionType.PostDecrementAssign:
				case ExpressionType.OnesComplement:
				case ExpressionType.IsTrue:
				case ExpressionType.IsFalse:
					return 1;

				case ExpressionType.Add:
				case ExpressionType.AddChecked:
				case ExpressionType.And:
				case ExpressionType.AndAlso:
				case ExpressionType.Coalesce:
				case ExpressionType.Divide:
				case ExpressionType.Equal:
				case ExpressionType.ExclusiveOr:
				case ExpressionType.GreaterThan:
				case ExpressionType.GreaterThanOrEqual:
				case ExpressionType.LeftShift:
				case ExpressionType.LessThan:
				case ExpressionType.LessThanOrEqual:
				case ExpressionType.Modulo:
				case ExpressionType.Multiply:
				case ExpressionType.MultiplyChecked:
				case ExpressionType.NotEqual:
				case ExpressionType.Or:
				case ExpressionType.OrElse:
				case ExpressionType.Power:
				case ExpressionType.RightShift:
				case ExpressionType.Subtract:
				case ExpressionType.SubtractChecked:
				case ExpressionType.Assign:
				case ExpressionType.AddAssign:
				case ExpressionType.AndAssign:
				case ExpressionType.DivideAssign:
				case ExpressionType.ExclusiveOrAssign:
				case ExpressionType.LeftShiftAssign:
				case ExpressionType.ModuloAssign:
				case ExpressionType.MultiplyAssign:
				case ExpressionType.OrAssign:
				case ExpressionType.PowerAssign:
				case ExpressionType.RightShiftAssign:
				case ExpressionType.SubtractAssign:
				case ExpressionType.AddAssignChecked:
				case ExpressionType.MultiplyAssignChecked:
				case ExpressionType.SubtractAssignChecked:
					return 2;

				case ExpressionType.Conditional:
					return 3;

				case ExpressionType.ArrayLength:
				case ExpressionType.Convert:
				case ExpressionType.ConvertChecked:
				case ExpressionType.MemberAccess:
				case ExpressionType.Quote:
				case ExpressionType.Goto:
				case ExpressionType.Label:
				case ExpressionType.Unbox:
					return -1;

				case ExpressionType.ArrayIndex:
				case ExpressionType.TypeAs:
				case ExpressionType.TypeIs:
				case ExpressionType.TypeEqual:
					return -2;

				case ExpressionType.Call:
				case ExpressionType.Invoke:
				case ExpressionType.Lambda:
				case ExpressionType.ListInit:
				case ExpressionType.MemberInit:
				case ExpressionType.New:
				case ExpressionType.NewArrayInit:
				case ExpressionType.NewArrayBounds:
				case ExpressionType.Index:
					return 7;

				case ExpressionType.Block:
				case ExpressionType.DebugInfo:
				case ExpressionType.Dynamic:
				case ExpressionType.Extension:
				case ExpressionType.Loop:
				case ExpressionType.Switch:
				case ExpressionType.Throw:
				case ExpressionType.Try:
					return int.MaxValue;

				default:
					return 0;
			}
		}


		#endregion
		#region judge assign node


		/// <summary>
		/// True for plain and compound assignments and for the four pre/post increment and
		/// decrement assign kinds. Plain Increment and Decrement compute a new value without
		/// storing it, so they give false.
		/// </summary>
		public static bool IsAssign(this ExpressionType operation)
		{
			switch (operation)
			{
				case ExpressionType.Assign:
				case ExpressionType.AddAssign:
				case ExpressionType.AndAssign:
				case ExpressionType.DivideAssign:
				case ExpressionType.ExclusiveOrAssign:
				case ExpressionType.LeftShiftAssign:
				case ExpressionType.ModuloAssign:
				case ExpressionType.MultiplyAssign:
				case ExpressionType.OrAssign:
				case ExpressionType.PowerAssign:
				case ExpressionType.RightShiftAssign:
				case ExpressionType.SubtractAssign:
				case ExpressionType.AddAssignChecked:
				case ExpressionType.MultiplyAssignChecked:
				case ExpressionType.SubtractAssignChecked:
				case ExpressionType.PreIncrementAssign:
				case ExpressionType.PreDecrementAssign:
				case ExpressionType.PostIncrementAssign:
				case ExpressionType.PostDecrementAssign:
					return true;

				default:
					return false;
			}
		}


		#endregion




		#endregion
		#region Edit Expression - Editing is difficult and takes a lot of code.


		public static TExpression EditNodeType<TExpression>(this TExpression expression)
			where TExpression : Expression
		{
			// Unlike ReplaceConst, there is no fallback here: a visitor result of another node
			// class makes the as-cast return null to the caller.
			var edit = new ExpressionVisitNodeEditor().Visit(expression) as TExpression;

			return edit;
		}


		#endregion




		#region operator conversion


		#region  





		#region   


		/// <summary>
		/// The predicates are asked in a fixed order: Binary, BinaryBoolean, BinaryInt, then Unary.
		/// A function accepted by more than one predicate gets the first class that matches. Only
		/// Default maps to the Default class.
		/// </summary>
		private static OperationClassType ToOperationClassType(this FundamentalFunction operation)
		{
			if (OperationInfoConverter.IsBinary(operation))
			{
				return OperationClassType.Binary;
			}
			if (OperationInfoConverter.IsBinaryBoolean(operation))
			{
				return OperationClassType.BinaryBoolean;
			}
			if (OperationInfoConverter.IsBinaryInt(operation))
			{
				return OperationClassType.BinaryInt;
			}
			if (OperationInfoConverter.IsUnary(operation))
			{
				return OperationClassType.Unary;
			}
			if (operation == FundamentalFunction.Default)
			{
				return OperationClassType.Default;
			}

			return OperationClassType.Undefined;
		}

		/// <summary>
		/// Classifies a static method by its signature; instance methods and null are always
		/// Undefined. Examples: T F() is Default, T F(T) is Unary, T F(T, T) is Binary, bool F(T,
		/// T) is BinaryBoolean, and T F(T, int) is BinaryInt. Because Binary is tested first, int
		/// F(int, int) is Binary and never BinaryInt.
		/// </summary>
		private static OperationClassType ToOperationClassType(this MethodInfo operationMethod)
		{


			if (operationMethod == null || !operationMethod.IsStatic)
			{
				return OperationClassType.Undefined;
			}

			var parameters = operationMethod.GetParameters();
			if (parameters.Length == 0)
			{
				return OperationClassType.Default;
			}

			Type operation_type = parameters[0].ParameterType;
			if (parameters.Length == 1 && operationMethod.ReturnType == operation_type)
			{
				return OperationClassType.Unary;
			}
			if (parameters.Length == 2)
			{
				if (parameters[1].ParameterType == operation_type && operationMethod.ReturnType == operation_type)
				{
					return OperationClassType.Binary;
				}
				if (parameters[1].ParameterType == operation_type && operationMethod.ReturnType == typeof(bool))
				{
					return OperationClassType.BinaryBoolean;
				}
				if (parameters[1].ParameterType == typeof(int) && operationMethod.ReturnType == operation_type)
				{
					return OperationClassType.BinaryInt;
				}
			}

			return OperationClassType.Undefined;
		}


		#endregion


		/// <summary>
		/// Shape classes of operator signatures, used only to cross-check a node kind against its
		/// method inside this class.
		/// </summary>
		private enum OperationClassType
		{
			Undefined = 0,
			Default = 1,
			Binary = 2,
			BinaryBoolean = 3,
			BinaryInt = 4,
			Unary = 5
		}


		#endregion




		#region node convert


		public static Expression ConvertTo(this Expression node, Type dest)
		{

			// A bottom-up replacer configured by GetTypeConverter for dest performs the whole
			// rewrite in a single Visit.
			Expression converted_node = new ExpressionVisitBottomUpReplacer().GetTypeConverter(dest).Visit(node);

			return converted_node;
		}

		public static Expression Convert(
			this Expression ex,
			ParameterExpression original,
			ParameterExpression destination)
		{
			// Every occurrence of original is swapped for destination in one bottom-up pass. A
			// fresh visitor per call keeps mappings from leaking between calls.
			var visitor = new ExpressionVisitBottomUpReplacer();
			visitor.Add(original, destination);
			var converted_ex = visitor.Visit(ex);

			return converted_ex;
		}

		public static Expression Convert(
			this Expression ex,
			LabelTarget original,
			LabelTarget destination)
		{
			// Same as the parameter overload, but it swaps a LabelTarget, so gotos and labels that
			// use original point to destination afterwards.
			var visitor = new ExpressionVisitBottomUpReplacer();
			visitor.Add(original, destination);
			var converted_ex = visitor.Visit(ex);

			return converted_ex;
		}


		#endregion
		#region node evaluate


		public static object ToValue(this Expression node)
		{
			// Constant nodes return their stored value without compiling. Any other node is
			// wrapped in a parameterless lambda returning node.Type, then compiled and run on
			// every call. A node that reads unbound parameters cannot be compiled this way, and a
			// void-typed node cannot close Func<>.
			node.NotNull();

			{
				var cast = node as ConstantExpression;
				if (cast != null)
				{
					return cast.Value;
				}
			}
			var lambda = Expression.Lambda(typeof(Func<object>).ChangeGenerics(new[] { node.Type }), node);
			return lambda == null ? null : lambda.Compile().DynamicInvoke();
		}

		public static ConstantExpression ToConst(this Expression node)
		{
			// A null node gives null. Otherwise the constant keeps the node's static Type, so a
			// node typed object that yields an int becomes an object-typed constant.
			return (node == null)
				? null : Expression.Constant(node.ToValue(), node.Type);
		}


		#endregion








		#region make lambda static version


		public static Expression ToPublicAccessMembers(this Expression node, System.IO.TextWriter informChange = null, Predicate<Type> isChangable = null)
		{
			// By default, a type may be changed when ClrCodeLiteralizer.IsLiteralizable accepts
			// it. Changes are reported to Console.Out unless another writer is given.
			if (isChangable == null)
			{
				var literalizer = new PelsaVan.Reflection.ClrCodeLiteralizer();
				isChangable = literalizer.IsLiteralizable;
			}

			var visitor = new ExpressionVisitorToPublicMembers(informChange ?? Console.Out, isChangable);
			var converted_node = visitor.Visit(node);

			return converted_node;
		}


		#endregion




		#region node   


		/// <summary>
		/// <see cref="ExpressionVisitAllDecomposer"/>  node  .
		/// </summary>
		public static LinkedList<Expression> Decompose(this Expression ex)
		{
			// The flattened node list this produces is what Compare walks pair by pair.
			var visitor = new ExpressionVisitAllDecomposer();
			var deco = visitor.GetDecomposedItems(ex);

			return deco;
		}

		public static bool Equals(Expression x, Expression y)
		{
			// Equal only when the two flattened lists have the same length and every paired node
			// compares as 0.
			return (Compare(x, y) == 0);
		}

		public static int Compare(Expression x, Expression y)
		{
			// Ordering rule for null: null sorts before any tree, and two nulls are equal.
			if (x == null)
			{
				if (y != null)
				{
					return -1;
				}
				return 0;
			}
			else if (y == null)
			{
				return 1;
			}



			int result = CompareNodes(x.Decompose(), y.Decompose());


			return result;
		}

		static int CompareNodes(LinkedList<Expression> x, LinkedList<Expression> y)
		{
			#region   ()


			// Takes the first non-zero difference between paired nodes. Zip stops at the shorter
			// list, so extra trailing nodes are only seen by the length check below.
			var difference = x.Zip(y, CompareNode).Where(dif => dif != 0).FirstOrDefault();
			if (difference != 0)
			{
				return difference;
			}

			// When every pair ties, the shorter list sorts first. Example: lists of 3 and 5 nodes
			// whose first 3 match give -2.
			return x.Count - y.Count;


			#endregion
		}

		static int CompareNode(Expression x, Expression y)
		{
			#region  ().

			{
				// Node kinds are ordered by ToCompareCode. The remapped codes lie outside the
				// range of raw ExpressionType values, so equal codes imply equal NodeType. That is
				// what makes the casts of y in the cases below match x's class.
				var dif_type = x.NodeType.ToCompareCode() - y.NodeType.ToCompareCode();
				if (dif_type != 0)
				{
					return dif_type;
				}
			}

			int heterogeneous_difference;
			// Nodes of different static types are never equal. Their hash-code difference gives
			// some non-zero order, and 1 is used when the hashes happen to match.
			if (x.Type != y.Type)
			{
				heterogeneous_difference = x.GetHashCode() - y.GetHashCode();
				if (heterogeneous_difference != 0)
				{
					return heterogeneous_difference;
				}
				return 1;
			}



			// Node kinds without a case here (Add, Call arguments and so on) give default(int) =
			// 0. Only the node itself is judged at this point; its operands appear as separate
			// entries in the decomposed lists.
			var result =
				x.Cash().TypeSwitch(default(int))
				.Case<ParameterExpression>(x_param =>
					{
						var y_param = (ParameterExpression)y;
						// Only the very same parameter object counts as equal. Two distinct
						// parameters with the same name and type still differ: they are ordered by
						// name, then by hash code, and finally 1.
						if (ReferenceEquals(x_param, y_param))
						{
							return 0;
						}
						// Compare y_node Name,
						// if Name equal, Compare HashCode.

						var dif = StringComparer.Ordinal.Compare(x_param.Name, y_param.Name);
						if (dif == 0)
						{
							dif = x_param.GetHashCode() - y_param.GetHashCode();
						}
						if (dif != 0)
						{
							return dif;
						}
						return 1;

					})
				.Case<ConstantExpression>(x_const =>
					{
						var y_const = (ConstantExpression)y;
						// Compare by value,
						// then by comparer,
						// then by HashCode.


						if (Equals(x_const.Value, y_const.Value))
						{
							return 0;
						}

						int dif = 0;

						// A generic comparer over object is tried before the non-generic
						// IComparable. Both node types are equal here, so for example int
						// constants 1 and 2 compare through int.CompareTo and give a negative
						// result.
						var value_x = x_const.Value as IComparable<object>;
						if (value_x != null)
						{
							return value_x.CompareTo(y_const.Value);
						}

						var value_x2 = x_const.Value as IComparable;
						if (value_x2 != null)
						{
							return value_x2.CompareTo(y_const.Value);
						}

						if (dif == 0)
						{
							// Constant values that are neither equal nor comparable fall back to a
							// hash-code difference, and to 1 when that is zero, so they never
							// compare equal.
							dif = x_const.GetHashCode() - y_const.GetHashCode();
						}
						if (dif != 0)
						{
							return dif;
						}
						return 1;
					})
				.Case<MethodCallExpression>(x_method =>
					{
						var y_method = (MethodCallExpression)y;

						// Only the called method is judged here; the instance and the arguments
						// come up as their own entries in the decomposed lists.
						return CompareMember(x_method.Method, y_method.Method);
					})
				.Case<MemberExpression>(x_member =>
					{
						var y_member = (MemberExpression)y;

						return CompareMember(x_member.Member, y_member.Member);
					})
				.Result;

			return result;


			#endregion
		}

		/// <summary>
		/// Members are ordered by ordinal name, then by the assembly-qualified name of the
		/// declaring type. Distinct members that tie on both, such as overloads in the same type,
		/// return 1 rather than 0 so they never count as equal.
		/// </summary>
		static int CompareMember(MemberInfo x, MemberInfo y)
		{
			if (x == y)
			{
				return 0;
			}

			// Compare by method name,
			// if equal, Compare by declaring type.

			var dif = StringComparer.Ordinal.Compare(x.Name, y.Name);
			if (dif == 0)
			{
				dif = StringComparer.Ordinal.Compare(x.DeclaringType.AssemblyQualifiedName, y.DeclaringType.AssemblyQualifiedName);
			}
			if (dif != 0)
			{
				return dif;
			}

			return 1;
		}




		/// <summary>
		/// Remaps node kinds into ordering bands built from 0x100 and 0x10. Example: Constant is
		/// -0x100 - 10 = -266 and MemberAccess is -256, so constants sort before member reads.
		/// Kinds not listed keep their raw enum value, which falls between the negative bands and
		/// Call at 256.
		/// </summary>
		private static int ToCompareCode(this ExpressionType x)
		{

			switch (x)
			{
				case ExpressionType.Conditional:
					return -1 * 0x100 - 11;

				case ExpressionType.Constant:
					return -1 * 0x100 - 10;


				case ExpressionType.ArrayIndex:
					return -1 * 0x100 - 9;
				case ExpressionType.ArrayLength:
					return -1 * 0x100 - 8;

				case ExpressionType.IsTrue:
					return -1 * 0x100 - 7;
				case ExpressionType.IsFalse:
					return -1 * 0x100 - 6;


				case ExpressionType.MemberAccess:
					return -1 * 0x100;


				case ExpressionType.New:
					return -1 * 0x10 - 2;
				case ExpressionType.NewArrayBounds:
					return -1 * 0x10 - 1;
				case ExpressionType.NewArrayInit:
					return -1 * 0x10;


				case ExpressionType.Call:
					return 1 * 0x100;
				case ExpressionType.Invoke:
					return 1 * 0x100 + 1;


				case ExpressionType.Not:
					return 2 * 0x100 + 16;
				case ExpressionType.OnesComplement:
					return 2 * 0x100 + 17;


				case ExpressionType.And:
					return 2 * 0x100 + 240;
				case ExpressionType.AndAlso:
					return 2 * 0x100 + 241;
				case ExpressionType.Or:
					return 2 * 0x100 + 242;
				case ExpressionType.OrElse:
					return 2 * 0x100 + 243;
				case ExpressionType.ExclusiveOr:
					return 2 * 0x100 + 244;


				case ExpressionType.Modulo:
					return 3 * 0x100;
				case ExpressionType.Power:
					return 3 * 0x100 + 1;
				case ExpressionType.Coalesce:
					return 3 * 0x100 + 2;


				case ExpressionType.UnaryPlus:
					return 15 * 0x100;
				case ExpressionType.Negate:
					return 15 * 0x100 + 1;
				case ExpressionType.NegateChecked:
					return 15 * 0x100 + 2;



				case ExpressionType.Multiply:
					return 16 * 0x100;
				case ExpressionType.MultiplyChecked:
					return 16 * 0x100 + 1;
				case ExpressionType.Divide:
					return 16 * 0x100 + 2;


				case ExpressionType.Add:
					return 16 * 0x100 + 3;
				case ExpressionType.AddChecked:
					return 16 * 0x100 + 4;
				case ExpressionType.Subtract:
					return 16 * 0x100 + 5;
				case ExpressionType.SubtractChecked:
					return 16 * 0x100 + 6;


				case ExpressionType.Dynamic:
					return 32 * 0x100;

				default:
					return (int)x;
			}
		}

		/// <summary>
		///     <paramref name="before"/>   <paramref name="after"/>  .
		/// </summary>
		public static Expression Replace(this Expression ex, Expression before, Expression after)
		{

			// All matches of before are replaced by after in one visit. How a match is detected is
			// decided by ExpressionVisitReplacer, not here.
			Expression replaced_ex = new ExpressionVisitReplacer(before, after).Visit(ex);

			return replaced_ex;
		}

		/// <summary>
		///     ParameterExpression  .
		/// </summary>
		public static LinkedList<ParameterExpression> GetParameterList(this Expression ex)
		{
			// Collects the parameters reported by ExpressionVisitFreeParameterDecomposer into a
			// new list on every call.
			var visitor = new ExpressionVisitFreeParameterDecomposer();
			var deco = visitor.GetDecomposedItems(ex);

			return deco;
		}



		/// <summary>
		///     <paramref name="search"/> .
		/// </summary>
		public static bool Contains(this Expression ex, Expression search)
		{
			var searcher = new ExpressionVisitExpressionSearcher(search);

			// The searcher is built around search and returns whether it occurs anywhere in ex.
			bool found = searcher.VisitContains(ex);

			return found;
		}

		public static bool ContainsFreeParameter(this Expression ex)
		{
			// Walks the whole tree and builds the full parameter list just to test whether it is
			// empty.
			bool exist_free_params = ex.GetParameterList().Count > 0;
			return exist_free_params;
		}
		/// <summary>
		///     private     .
		/// </summary>
		public static bool ContainsPrivateAccess(this Expression ex)
		{

			var searcher = new ExpressionVisitPrivateMemberSearcher();

			// Uses ExpressionVisitPrivateMemberSearcher over the entire tree.
			bool found = searcher.VisitContains(ex);

			return found;
		}



		#endregion
		#region generate compiled lambda


		/// <summary>
		///   <paramref name="expression"/>  <see cref="Expression"/>  .
		/// </summary>
		public static Expression<T> CompiledExpression<T>(this CSharpFunctionCompiler<Expression<T>> compiler, string expression, bool usingAllNameSpace = true)
		{
			// Generates C# for a lambda from source text, then compiles it with the given
			// compiler. Each literal in the text is first lifted into its own generated variable
			// definition, and the rewritten text becomes the return statement.
			compiler.NotNull();
			expression.ArgumentNotNull();


			var code_writer = new StringWriter();
			var writer = new ClrCodeBuilder(code_writer);

			// The patterns run in order: verbatim strings, empty strings, regular strings, chars,
			// hex numbers, decimal numbers. Earlier passes swap literals out before later ones
			// run, so, for example, digits inside a string are never taken as a number.
			Regex[] regs = new[]{
				@"@""(([^""]|\n)*"""")*([^""]|\n)*""".Regex(RegexOptions.Compiled), 
				@"""""".Regex(RegexOptions.Compiled), 
				@""".*?[^\\]""".Regex(RegexOptions.Compiled), 
				@"'\\{0,1}.'".Regex(RegexOptions.Compiled), 
				@"0x[0-9A-F]+U{0,1}L{0,1}".Regex(RegexOptions.IgnoreCase), 
				@"\b[0-9]+(\.[0-9]+){0,1}(E[0-9]{1,3}){0,1}(U|L|UL|F|D|M){0,1}".Regex(RegexOptions.IgnoreCase),
			};

			// count is shared by every pass, so generated names stay unique across all patterns.
			// Example: for x * 2 + "a", the string becomes variable 0 in the third pass and 2
			// becomes variable 1 in the last.
			int count = 0;
			foreach (var reg in regs)
			{
				expression = reg.Replace(expression, match =>
				{
					var variableName = @"_" + NumberFormatOptions.ToExcelColumnLabel(count++) + @"_";

					writer
						.NextVariableDefinition(null, variableName).NextAssignment().NextItem(match.Value).EndStatement();
					return variableName;
				});

			}

			writer.NextReturns().NextItem(expression).EndStatement();

			// Debug.WriteLine is conditional on DEBUG, so the generated code is traced only in
			// debug builds.
			System.Diagnostics.Debug.WriteLine(code_writer.GetStringBuilder().ToString());


			var func = compiler.CompiledValue(code_writer.GetStringBuilder().ToString(), usingAllNameSpace);

			return func;
		}






		#endregion
		#region get express text format


		/// <summary>
		///    <see cref="ExpressionFormats"/>   <see cref="Expression"/>  .
		/// </summary>
		public static string ToFormulationText(this Expression ex, ExpressionFormats format = ExpressionFormats.None)
		{
			ex.NotNull();
			var writer = new StringWriter();
			// Writes into a StringWriter and returns its accumulated text.
			WriteFormula(writer, ex, format);
			return writer.GetStringBuilder().ToString();
		}

		/// <summary>
		///    <see cref="ExpressionFormats"/>   <see cref="Expression"/> 
		///    <paramref name="writer"/>  .
		///    <para>   <see cref="TypeStringFormats"/>  
		///   int    <see cref="ExpressionFormats"/>       
		///     .</para>
		/// </summary>
		public static void WriteFormula(this TextWriter writer, Expression ex, ExpressionFormats format = ExpressionFormats.None)
		{
			ex.NotNull();
			var builder = new ClrCodeBuilder(writer)
				.SkipLineWriting();
			// The formula flags are cast straight to TypeStringFormats, which relies on the two
			// flag enums sharing numeric values for the type-name bits.
			builder.TypeFormat = (TypeStringFormats)format;
			builder.SkipLineWriting().WriteFormula(ex, format);
		}
		/// <summary>
		///    <see cref="ExpressionFormats"/>   <see cref="Expression"/> 
		///    <paramref name="codeBuilder"/>  .
		/// </summary>
		public static void WriteFormula(this ClrCodeBuilder codeBuilder, Expression ex, ExpressionFormats format = ExpressionFormats.None)
		{
			codeBuilder.NotNull();
			ex.ArgumentNotNull();

			ExpressionVisitClrCodeWriter writer = new ExpressionVisitClrCodeWriter(codeBuilder, format);
			// The ExpectReturnState flag decides whether the node is written as a statement that
			// returns a value.
			writer.VisitStatement(ex, format.HasFlag(ExpressionFormats.ExpectReturnState));
		}




		#endregion
		#region write formula text in debug mode


		/// <summary>
		/// <see cref="ExpressionFormats"/>   <see cref="Expression"/> 
		///    <paramref name="writer"/>  .
		/// </summary>
		public static void WriteExpressionTree(this TextWriter writer, Expression ex)
		{
			// Dumps the node structure through ExpressionVisitTreeWriter instead of writing a
			// formula.
			new ExpressionVisitTreeWriter(writer).Visit(ex);
		}


		/// <summary>
		///    <paramref name="ex1"/>  <paramref name="ex2"/> 
		///   <paramref name="format"/>   
		/// <paramref name="writer"/>    .
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public static void AssertEquals<T>(this TextWriter writer, Expression<Func<T>> ex1, Expression<Func<T>> ex2, ExpressionFormats format = ExpressionFormats.CompoundAssignFormulaStyle)
		{
			// Marked Conditional("DEBUG"): in other builds, calls to it and the evaluation of
			// their arguments are removed entirely. Each formula is written on its own line, both
			// lambdas are compiled and run, and with AssignValue the first value is appended after
			// the second formula, aligned by its column count.
			writer.ArgumentNotNull();
			ex1.ArgumentNotNull();
			ex2.ArgumentNotNull();



			WriteAssign(writer, ex1, format);
			writer.WriteLine();

			int length = WriteAssign(writer, ex2, format);

			var v1 = ex1.Compile()();
			var v2 = ex2.Compile()();

			if (format.HasFlag(ExpressionFormats.AssignValue))
			{
				writer.WriteCounting(v1, ref length);
			}

			writer.WriteLine();

		}

		[System.Diagnostics.Conditional("DEBUG")]
		public static void AssertEquals<T>(this TextWriter writer, Expression<Func<T>> ex, T value, ExpressionFormats format = ExpressionFormats.CompoundAssignFormulaStyle)
		{
		}

		/// <summary>
		/// <see cref="ExpressionFormats"/>   
		///  <paramref name="ex"/>   <paramref name="writer"/> 
		///    .
		/// </summary>
		public static void WriteExpression(this TextWriter writer, Expression<Action> ex, ExpressionFormats format = ExpressionFormats.CompoundAssignFormulaStyle)
		{
			// Writes "Invoke: ", the formula and " : ", and only then runs the action. Anything
			// the action writes to the same writer therefore lands after the colon on that line.
			writer.ArgumentNotNull();
			ex.ArgumentNotNull();

			writer.Write("Invoke: ");
			writer.WriteFormula(ex.Body, format);
			writer.Write(" : ");
			ex.Compile()();
			writer.WriteLine();
		}
		/// <summary>
		/// <paramref name="ex"/>    <see cref="ExpressionFormats"/> 
		///   <paramref name="format"/>   
		///  <paramref name="writer"/>    .
		/// </summary>
		public static T WriteExpression<T>(this TextWriter writer, Expression<Func<T>> ex, ExpressionFormats format = ExpressionFormats.CompoundAssignFormulaStyle)
		{
			// Runs the lambda first, then picks a writer by the result's static type. Expressions
			// are written as formula text, non-string enumerables are listed item by item when
			// AssignValue is set, and any other value is written plainly. The value is returned so
			// the call can sit inline.
			writer.ArgumentNotNull();
			ex.ArgumentNotNull();

			var value = ex.Compile()();

			if (typeof(T).Inherits(typeof(Expression)))
			{
				//Expression<>    Expression
				WriteExpression(writer, (Expression)TypeInference.ReturnAs<object>(value), ex, format);
			}
			else if (format.HasFlag(ExpressionFormats.AssignValue)
				&& typeof(T).Inherits(typeof(IEnumerable))
				&& typeof(T) != typeof(string))
			{
				//IEnumerable  string   
				WriteEnumerable(writer, value as IEnumerable, ex, format);
			}
			else
			{
				WriteCore(writer, value, ex, format);
			}

			writer.WriteLine();
			return value;
		}


		private static void WriteCore<T>(this TextWriter writer, T value, LambdaExpression ex, ExpressionFormats format)
		{
			// The returned column count lets a multi-line value line up after the "=" on later
			// lines.
			int length = writer.WriteAssign(ex, format);
			if (format.HasFlag(ExpressionFormats.AssignValue))
			{
				writer.WriteCounting(value, ref length);
			}
		}

		private static void WriteEnumerable(this TextWriter writer, IEnumerable values, LambdaExpression ex, ExpressionFormats format)
		{
			// A null sequence is written with the type void and the text "NULL".
			if (values == null)
			{
				WriteAssign(writer, ex, format, typeof(void));
				writer.Write("NULL");
				return;
			}


			// The type shown is the runtime type of the first element left after Where(), or void
			// when none remains.
			int length = writer.WriteAssign(ex, format,
				values.Cast<object>().Where().Select(value => value.GetType()).FirstOrDefault() ?? typeof(void));

			if (format.HasFlag(ExpressionFormats.AssignValue))
			{
				foreach (var value in values)
				{
					var value_enumerable = value as IEnumerable;

					// A nested enumerable starts a new line and resets the column to 0, so its
					// items are not indented.
					if (value_enumerable != null)
					{
						writer.WriteLine();
						length = 0;
					}

					var items = (value_enumerable ?? new[] { value });

					// Strings are enumerable, but they are written whole rather than character by
					// character.
					if (value is string)
					{
						//string NULL exceptional
						items = new[] { value };
					}

					foreach (var item in items)
					{
						writer.WriteCounting(item, ref length);
						// A separator ", " follows every item, including the last one.
						writer.WriteCountingSingle(", ", ref length);
					}
				}

			}
		}

		private static void WriteExpression(this TextWriter writer, Expression valueEx, LambdaExpression ex, ExpressionFormats format)
		{
			// A null result expression is written as void "NULL", mirroring the null-sequence
			// case.
			if (valueEx == null)
			{
				WriteAssign(writer, ex, format, typeof(void));
				writer.Write("NULL");
				return;
			}

			int length = writer.WriteAssign(ex, format, valueEx.Type);
			if (format.HasFlag(ExpressionFormats.AssignValue))
			{
				writer.WriteCounting(valueEx.ToFormulationText(format), ref length);
			}
		}




		/// <summary>
		/// Writes the left side and returns the column reached, which is used as the indent for
		/// multi-line values. With AssignType, the type comes first, preceded by "const" for
		/// constant bodies. The body text is skipped only for a constant without AssignValue.
		/// Example: AssignType and AssignValue on body a + b of type int write "int", a space, the
		/// formula and " = ", and return 3 + 1 + the formula length + 3.
		/// </summary>
		private static int WriteAssign(this TextWriter writer, LambdaExpression ex, ExpressionFormats format, Type exBodyType = null)
		{
			int length = 0;

			if (format.HasFlag(ExpressionFormats.AssignType))
			{
				if (ex.Body.NodeType == ExpressionType.Constant)
				{
					writer.WriteCountingSingle("const", ref length);
					writer.WriteCountingSingle(" ", ref length);
				}
				//exBodyType ?? ex.Body.Type : valueEx.Type
				writer.WriteCountingSingle((exBodyType ?? ex.Body.Type).ToTypeString(), ref length);
			}

			bool has_assign_value = format.HasFlag(ExpressionFormats.AssignValue);

			if (ex.Body.NodeType != ExpressionType.Constant || has_assign_value)
			{
				if (length > 0)
				{
					writer.WriteCountingSingle(" ", ref length);
				}
				writer.WriteCounting(ex.Body.ToFormulationText(format), ref length);
			}
			if (has_assign_value)
			{
				writer.WriteCountingSingle(" = ", ref length);
			}
			if (writer == Console.Out)
			{
				// On the console, the count is raised to the cursor column so the indent also
				// covers text written earlier on the same line.
				length = Math.Max(length, Console.CursorLeft);
			}
			return length;
		}

		/// <summary>
		/// Multi-line text gets every continuation line indented by assignLength spaces. The count
		/// then moves to the end of the last line. Example: assignLength 6 and text "ab\ncd" write
		/// "ab", then six spaces and "cd" on the next line, leaving 6 + 2 = 8.
		/// </summary>
		private static void WriteCounting<T>(this TextWriter writer, T value, ref int assignLength)
		{
			if (value == null)
			{
				writer.WriteCountingSingle("NULL", ref assignLength);
				return;
			}
			string text = value.ToString();
			if (text.Contains('\n'))
			{
				//ln     assignLength
				string indent = ' '.Repeat(assignLength);
				writer.Write(text.Replace("\n", "\n" + indent));
				assignLength += text.Length - text.LastIndexOf('\n') - 1;
				if (writer == Console.Out)
				{
					assignLength = Math.Max(assignLength, Console.CursorLeft);
				}
				return;
			}
			else
			{
				writer.WriteCountingSingle(text, ref assignLength);
			}
		}

		/// <summary>
		/// Adds the raw length without looking for line breaks, so it is only correct for
		/// single-line text.
		/// </summary>
		private static void WriteCountingSingle(this TextWriter writer, string text, ref int assignLength)
		{
			assignLength += text.Length;



			writer.Write(text);
			if (writer == Console.Out)
			{
				assignLength = Math.Max(assignLength, Console.CursorLeft);
			}
		}





		#endregion
		#region convert function to expression




		/// <summary>
		///    <see cref="FundamentalFunction"/> .
		/// </summary>
		public static Expression ToExpresion(this FundamentalFunction function, IEnumerable<Expression> arguments)
		{
			// Builds a node for the function over its arguments. The operator method comes from
			// OperationInfoConverter.ToDelegate closed over the first argument's type. It returns
			// null for no arguments, for no delegate, or when the count does not fit the
			// function's class (1 for unary, 2 for the binary classes). Example: Add with two
			// operands of type T gives a MakeBinary Add node bound to that method.
			var ex_args = arguments.ToArrayCast<Expression>();
			int length = ex_args.Length;
			if (length == 0)
			{
				return null;
			}


			Type type_class = ex_args[0].Type;

			// The lambda only names the generic method. InvokeStaticMethod runs it by reflection
			// with type_class as the generic argument and function as the argument.
			Expression<Func<Delegate>> to_delegate = () => OperationInfoConverter.ToDelegate<object>(function);
			var delegateMethod = ModuleInfo.InvokeStaticMethod<Delegate>(to_delegate, type_class, new object[] { function });
			if (delegateMethod == null)
			{
				return null;
			}

			if (length == 1 && OperationInfoConverter.IsUnary(function))
			{

				var express_Type = function.ToExpressionType();


				// Functions that ToExpressionType maps to Call become a static call with all
				// arguments. The others become a unary node whose result type is the first
				// argument's type.
				var ex = express_Type == ExpressionType.Call ?
					Expression.Call(delegateMethod.GetPublicMethod(), ex_args) :
					TypeInference.ReturnAs<Expression>(Expression.MakeUnary(express_Type, ex_args[0], type_class, delegateMethod.GetPublicMethod()));
				return ex;
			}
			else if (length == 2 && (OperationInfoConverter.IsBinary(function)
				|| OperationInfoConverter.IsBinaryBoolean(function)
				|| OperationInfoConverter.IsBinaryInt(function)))
			{

				var express_Type = function.ToExpressionType();

				// liftToNull is true, so for nullable operands the lifted result stays nullable.
				var ex = express_Type == ExpressionType.Call ?
					Expression.Call(delegateMethod.GetPublicMethod(), ex_args) :
					TypeInference.ReturnAs<Expression>(Expression.MakeBinary(express_Type, ex_args[0], ex_args[1], true, delegateMethod.GetPublicMethod()));
				return ex;
			}
			return null;
		}

		/// <summary>
		/// Lists a node's direct child expressions by node class; a node class without a case gives
		/// null, not an empty sequence. Lambda parameters, switch test values and catch variables
		/// count as children. Only the constructor call of a MemberInit is included, not its
		/// bindings. Calls drop a null instance through Where(); other cases pass entries through
		/// as given.
		/// </summary>
		public static IEnumerable<Expression> GetInnerExpressions(this Expression x)
		{
			return x.Cash().TypeSwitch((IEnumerable<Expression>)(null))
				.Case<UnaryExpression>(cast => cast.Operand.Cash().Repeat(1))
				.Case<BinaryExpression>(cast => new[] { cast.Left, cast.Right })
				.Case<ConditionalExpression>(cast => new[] { cast.Test, cast.IfTrue, cast.IfFalse })
				.Case<ConstantExpression>(cast => Enumerable.Empty<Expression>())
				.Case<DefaultExpression>(cast => Enumerable.Empty<Expression>())
				.Case<ParameterExpression>(cast => Enumerable.Empty<Expression>())
				.Case<DebugInfoExpression>(cast => Enumerable.Empty<Expression>())
				.Case<IndexExpression>(cast => cast.Arguments.ConcatInFirst(cast.Object))
				.Case<MemberExpression>(cast => cast.Expression.Cash().Repeat(1))
				.Case<InvocationExpression>(cast => cast.Arguments.ConcatInFirst(cast.Expression))
				.Case<MethodCallExpression>(cast => cast.Arguments.ConcatInFirst(cast.Object).Where())
				.Case<BlockExpression>(cast => cast.Expressions)
				.Case<LoopExpression>(cast => cast.Body.Cash().Repeat(1))
				.Case<SwitchExpression>(cast => cast.Cases.SelectMany(@case => @case.TestValues.ConcatItem(@case.Body)).ConcatItem(cast.DefaultBody).ConcatInFirst(cast.SwitchValue))
				.Case<TryExpression>(cast => cast.Handlers.SelectMany(@catch => new[] { @catch.Filter, @catch.Variable, @catch.Body }).ConcatItem(cast.Fault).ConcatItem(cast.Finally).ConcatItem(cast.Body).Where())
				.Case<LambdaExpression>(cast => cast.Parameters.ConcatInFirst<Expression>(cast.Body))
				.Case<GotoExpression>(cast => cast.Value.Cash().Repeat(1))
				.Case<LabelExpression>(cast => cast.DefaultValue.Cash().Repeat(1))
				.Case<ListInitExpression>(cast => cast.Initializers.SelectMany(ini => ini.Arguments).ConcatInFirst(cast.NewExpression))
				.Case<MemberInitExpression>(cast => cast.NewExpression.Cash().Repeat(1))
				.Case<NewExpression>(cast => cast.Arguments)
				.Case<NewArrayExpression>(cast => cast.Expressions)
				.Case<TypeBinaryExpression>(cast => cast.Expression.Cash().Repeat(1))
				.Case<DynamicExpression>(cast => cast.Arguments)
				.Case<RuntimeVariablesExpression>(cast => cast.Variables)
				.Result;
		}



		#endregion
		#region


		public static Expression Add(this Expression x, Expression y)
		{
			x.NotNull();
			y.ArgumentNotNull();

			// The operator method is looked up from the left operand's type only, so y must fit
			// that method's parameter. If the lookup returns null, Expression.Add falls back to
			// its normal operator resolution.
			var expression = Expression.Add(x, y, OperationInfo.Method.Add(x.Type));
			return expression;
		}

		public static Expression Subtract(this Expression x, Expression y)
		{
			x.NotNull();
			y.ArgumentNotNull();

			var expression = Expression.Subtract(x, y, OperationInfo.Method.Subtract(x.Type));
			return expression;
		}

		public static Expression Multiply(this Expression x, Expression y)
		{
			x.NotNull();
			y.ArgumentNotNull();

			var expression = Expression.Multiply(x, y, OperationInfo.Method.Multiply(x.Type));
			return expression;
		}

		public static Expression Divide(this Expression x, Expression y)
		{
			x.NotNull();
			y.ArgumentNotNull();

			var expression = Expression.Divide(x, y, OperationInfo.Method.Divide(x.Type));
			return expression;
		}

		public static Expression Power(this Expression x, Expression y)
		{
			x.NotNull();
			y.ArgumentNotNull();

			var expression = Expression.Power(x, y, OperationInfo.Method.Power(x.Type));
			return expression;
		}

		public static Expression Log(this Expression x, Expression @base)
		{
			x.NotNull();
			@base.ArgumentNotNull();

			// Log is a static call with x and the base as its two arguments, not a node kind of
			// its own.
			var expression = Expression.Call(OperationInfo.Method.Log(x.Type), x, @base);
			return expression;
		}

		public static Expression UnaryPlus(this Expression x)
		{
			x.NotNull();

			var expression = Expression.UnaryPlus(x, OperationInfo.Method.UnaryPlus(x.Type));
			return expression;
		}

		public static Expression Negate(this Expression x)
		{
			x.NotNull();

			var expression = Expression.Negate(x, OperationInfo.Method.Negate(x.Type));
			return expression;
		}

		public static Expression Exp(this Expression x)
		{
			x.NotNull();

			// Exp, Ln, Sin, Cos and Tan follow the same pattern: a static one-argument call to the
			// method that OperationInfo picks for x's type.
			var expression = Expression.Call(OperationInfo.Method.Exp(x.Type), x);
			return expression;
		}

		public static Expression Ln(this Expression x)
		{
			x.NotNull();

			var expression = Expression.Call(OperationInfo.Method.Ln(x.Type), x);
			return expression;
		}

		public static Expression Sin(this Expression x)
		{
			x.NotNull();

			var expression = Expression.Call(OperationInfo.Method.Sin(x.Type), x);
			return expression;
		}

		public static Expression Cos(this Expression x)
		{
			x.NotNull();

			var expression = Expression.Call(OperationInfo.Method.Cos(x.Type), x);
			return expression;
		}

		public static Expression Tan(this Expression x)
		{
			x.NotNull();

			var expression = Expression.Call(OperationInfo.Method.Tan(x.Type), x);
			return expression;
		}






		internal static Expression Add(this int x, Expression y)
		{
			// The int becomes a constant in the other operand's type before the operator method of
			// that type is applied.
			return As(x, y).Add(y);
		}
		internal static Expression Subtract(this int x, Expression y)
		{
			return As(x, y).Subtract(y);
		}
		internal static Expression Multiply(this int x, Expression y)
		{
			return As(x, y).Multiply(y);
		}
		internal static Expression Divide(this int x, Expression y)
		{
			return As(x, y).Divide(y);
		}

		internal static Expression Subtract(this Expression x, int y)
		{
			return x.Subtract(As(y, x));
		}
		internal static Expression Divide(this Expression x, int y)
		{
			return x.Divide(As(y, x));
		}
		internal static Expression Pow(this Expression x, int y)
		{
			return x.Power(As(y, x));
		}
		internal static Expression Pow(this Expression x, int over, int under)
		{
			// Builds x ^ (over / under) with the ratio left as an unfolded Divide node of two
			// constants. Example: x.Pow(1, 2) is x ^ (1 / 2) in x's type.
			return x.Power(over.AsDivide(under, x));
		}
		internal static Expression AsDivide(this int over, int under, Expression ex)
		{
			return As(over, ex).Divide(As(under, ex));
		}

		internal static Expression I(this Expression ex)
		{
			// Builds (-1) ^ (1 / 2) with all three constants in ex's type; ex itself only supplies
			// that type.
			return As(-1, ex).Pow(1, 2);
		}

		internal static ConstantExpression As(this int value, Expression ex)
		{
			// Constant conversion goes through ExpressionConst with the operand's type.
			return ex.Type.ExpressionConst(value);
		}

		internal static ConstantExpression ExpressionConst(this Type type, int value)
		{
			// ConstInt is closed over type by reflection and run with value.
			// Expression.Constant(object) then takes the runtime type of the returned value, or
			// object when null comes back.
			Expression<Func<object>> lambda = () => OperationInfo.ConstInt<object>(value);

			return Expression.Constant(ModuleInfo.InvokeStaticMethod<object>(lambda, type, new object[] { value }));
		}

		internal static ConstantExpression ExpressionConst(this Type type, double value)
		{
			// Same as the int overload, but with OperationInfo.ConstReal for a double value.
			Expression<Func<object>> lambda = () => OperationInfo.ConstReal<object>(value);

			return Expression.Constant(ModuleInfo.InvokeStaticMethod<object>(lambda, type, new object[] { value }));
		}

		internal static ConstantExpression ExpressionPI(this Type type)
		{
			// PI and E below come from OperationInfo.ConstPI and ConstE closed over type, with no
			// arguments.
			Expression<Func<object>> lambda = () => OperationInfo.ConstPI<object>();

			return Expression.Constant(ModuleInfo.InvokeStaticMethod<object>(lambda, type, new object[0]));
		}

		internal static ConstantExpression ExpressionE(this Type type)
		{
			Expression<Func<object>> lambda = () => OperationInfo.ConstE<object>();

			return Expression.Constant(ModuleInfo.InvokeStaticMethod<object>(lambda, type, new object[0]));
		}


		#endregion
		#region Differentiate


		/// <summary>
		/// Differentiates nothing now; it builds a call node to NumericCalculator.Differentiate,
		/// closed over node.Type and x.Type, with node and x as arguments, so the work happens when
		/// the tree runs.
		/// </summary>
		internal static Expression Differentiated(this Expression node, ParameterExpression x)
		{

			Checker.ArgumentNotNull(node);
			Checker.ArgumentNotNull(x);


			MethodInfo method = ModuleInfo.GetMethod((Expression<Func<object>>)(() => PelsaVan.Numerics.NumericCalculator.Differentiate<object, object>(null, null)));
			return Expression.Call(method.ChangeGenerics(new[] { node.Type, x.Type }), node, x);
		}

		internal static Expression Differentiate(this Expression node, ParameterExpression x)
		{

			Checker.ArgumentNotNull(node);
			Checker.ArgumentNotNull(x);


			// Symbolic counterpart: ExpressionVisitDifferentiate rewrites the tree with respect to
			// x in a single visit.
			return new ExpressionVisitDifferentiate(x)
				.Visit(node);
		}
		#endregion


		#endregion
	}
}
