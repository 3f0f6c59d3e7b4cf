/*
 * Turns a System.Linq.Expressions tree into C#-like source text by walking it as an
 * ExpressionVisitor and writing tokens through a ClrCodeBuilder. The overrides share two flags.
 * _skip_parenthesis decides whether the node about to be written drops its own parentheses; it is
 * set by the owner-aware Visit from operator combine levels, or by ParenthesisInner where the
 * builder already brackets the output. _expects_return is set by VisitStatement, and the first
 * value-producing node reached then writes the return prefix through Returns(). Blocks and loops
 * are matched against jump patterns so they can be written as while, do-while or for loops. Break
 * labels of loops reached while a return is pending are kept in _return_labels, so jumps to them
 * print as returns.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using PelsaVan.Reflection;
using PelsaVan.Numerics;

using MethodInfo = System.Reflection.MethodInfo;
using ConstructorInfo = System.Reflection.ConstructorInfo;

#endregion

namespace PelsaVan.Linq.Expressions
{
	internal class ExpressionVisitClrCodeWriter : ExpressionVisitor
	{
		/// <summary>
		/// When true, the next node is written without its own enclosing parentheses. The sealed
		/// public Visit resets it to false; the other entry points set it before calling base.Visit
		/// directly.
		/// </summary>
		private bool _skip_parenthesis;
		/// <summary>
		/// Marks the statement being written as the value to return. Returns() consumes it, so only
		/// the first value-producing node reached writes the return prefix.
		/// </summary>
		private bool _expects_return;
		/// <summary>
		/// Holds the break labels of loops visited while a return was expected. VisitGoto writes
		/// jumps to these as returns, and WriteSpecialLoop then takes no increment out of the body.
		/// </summary>
		private readonly ISet<LabelTarget> _return_labels = new HashSet<LabelTarget>();
		private readonly ClrCodeBuilder _code;
		private readonly ExpressionFormats _format;

		#region ctor
		internal ExpressionVisitClrCodeWriter(
			ClrCodeBuilder codeBuilder,
			ExpressionFormats format)
		{
			_code = codeBuilder;
			_format = format;
		}
		#endregion
		#region method
		#region internal
		/// <summary>
		/// Writes the return prefix once and clears the flag, so the operands of the same statement
		/// don't repeat it. Statement-like nodes such as blocks, switches, try and void
		/// conditionals skip this call and pass the captured flag to their own statements instead.
		/// </summary>
		protected void Returns()
		{
			if (_expects_return)
				_code.NextReturns();
			_expects_return = false;
		}
		/// <summary>
		/// Returns a deferred writer that visits the node bare. It is used where the builder
		/// already supplies brackets: argument lists, indexers, conditions and loop headers. The
		/// flag is cleared afterwards so following siblings aren't affected.
		/// </summary>
		protected Action ParenthesisInner(Expression node)
		{
			return () =>
			{
				this._skip_parenthesis = true;
				base.Visit(node);
				this._skip_parenthesis = false;
			};
		}
		/// <summary>
		/// Runs the writer directly when this node's parentheses are suppressed; otherwise the
		/// builder encloses its output.
		/// </summary>
		protected void WithParenthesis(Action parenthesisInner)
		{
			if (_skip_parenthesis)
			{
				parenthesisInner();
				return;
			}

			_code.NextParenthesis(parenthesisInner);
		}

		/// <summary>
		/// Writes a node at statement level without outer parentheses. expectReturn is true, for
		/// example, for the last expression of a non-void lambda's block body. Both flags are
		/// cleared afterwards.
		/// </summary>
		public void VisitStatement(Expression node, bool expectReturn)
		{
			_expects_return = expectReturn;
			_skip_parenthesis = true;
			base.Visit(node);
			_expects_return = false;
			_skip_parenthesis = false;
		}
		#endregion
		#region protected

		/// <summary>
		/// Every nested visit through this entry defaults to parenthesized output, so an operand is
		/// enclosed unless one of the other entry points says otherwise.
		/// </summary>
		public sealed override Expression Visit(Expression node)
		{
			_skip_parenthesis = false;
			node = base.Visit(node);
			return node;
		}

		/// <summary>
		/// Chooses parentheses for an operand from the combine levels of its own node type and its
		/// owner's. With the fuzzy format the operand goes bare when the owner's level is lower, or
		/// when both levels are equal and non-negative and the operand is not the Right of a binary
		/// owner. An equal-level right operand therefore keeps its parentheses. With the strict
		/// format every operand is parenthesized.
		/// </summary>
		protected void Visit(Expression node, Expression owner)
		{
			if (node == null)
				return;
			var node_level = Expression2.GetCombineLevel(node.NodeType);
			var owner_level = Expression2.GetCombineLevel(owner.NodeType);

			_skip_parenthesis = this.IsFuzzyTree && (owner_level < node_level || owner_level == node_level && node_level >= 0 && (owner as BinaryExpression)?.Right != node);
			node = base.Visit(node);
		}

		/// <summary>
		/// Matches a two-expression block whose first node type name contains "Assign" followed by
		/// a loop, and tries to write it as a for loop with that expression as initializer. The
		/// type is declared only when it is a plain Assign to one of the block's own variables. The
		/// pattern isn't tried while a return is pending, and false makes VisitBlock write the
		/// block normally.
		/// </summary>
		protected virtual bool WriteSpecialBlock(BlockExpression node)
		{
			node.ArgumentNotNull();

			if (node.Expressions.Count == 2 && !_expects_return)
			{
				var test = node.Expressions[0];
				if (node.Expressions[1] is LoopExpression loop && test.NodeType.ToString().Contains(ExpressionType.Assign.ToString()))
					return WriteSpecialLoop(loop, test.Cash().IfIs<BinaryExpression, bool>(cash => cash.NodeType == ExpressionType.Assign && node.Variables.Contains(cash.Left)), ref test);
			}

			return false;
		}
		/// <summary>
		/// With no initializer, only the while and do-while forms can result.
		/// </summary>
		protected bool WriteSpecialLoop(LoopExpression node)
		{
			var prev = (Expression)null;
			return WriteSpecialLoop(node, false, ref prev);
		}
		/// <summary>
		/// Looks for an if that jumps to the loop's break label. As the first non-empty body
		/// expression it gives a while test; as the last it gives a do-while test. With an
		/// initializer, the last remaining body expression becomes the for increment. On false
		/// nothing has been written.
		/// </summary>
		protected virtual bool WriteSpecialLoop(LoopExpression node, bool definePrev, ref Expression prev)
		{
			node.ArgumentNotNull();

			Expression test = null, nonTest = null, afterLoop = null;

			var body = node.Body as BlockExpression;
			var @break = node.BreakLabel;

			if (@break != null && body != null)
			{
				// Empty expressions are skipped so a void default can't hide the break check at
				// either end.
				var nonEmptyBody = body.Expressions.Where(ex => !IsEmpty(ex));

				if (GetBreak(nonEmptyBody.FirstOrDefault() as ConditionalExpression, @break, out test, out var inBody))
				{
					nonEmptyBody = nonEmptyBody.Skip(1).ConcatInFirst(inBody);
					// A for header needs an increment, so the last body expression is taken out as
					// afterLoop. This is not done when the break label is registered for a return.
					if (prev != null && !_return_labels.Contains(node.BreakLabel))
					{
						afterLoop = nonEmptyBody.LastOrDefault();
						nonEmptyBody = nonEmptyBody.Take(nonEmptyBody.Count() - 1);
					}
				}
				else if (GetBreak(nonEmptyBody.LastOrDefault() as ConditionalExpression, @break, out nonTest, out inBody))
					nonEmptyBody = nonEmptyBody.Take(nonEmptyBody.Count() - 1).ConcatItem(inBody);

				// The block is rebuilt without empties, which also drops an empty non-breaking
				// branch.
				body = Expression.Block(body.Variables, nonEmptyBody.Where(ex => !IsEmpty(ex)));
			}

			// An initializer only fits a for header, so without an increment the whole loop falls
			// back to normal output.
			if (prev != null && afterLoop == null)
				return false;
			if (test != null && body != null)
			{
				if (prev != null && afterLoop != null)
				{
					var _prev = ParenthesisInner(prev);
					// Prefixing the type turns the initializer into a declaration such as "int i =
					// 0".
					if (definePrev)
					{
						var type = prev.Type;
						var original = _prev;
						_prev = () =>
						{
							_code.NextItem(type);
							original();
						};
					}
					// The initializer, test and increment are passed as the three header parts
					// inside one pair of parentheses.
					_code.NextItem("for ")
						.NextParenthesis(" ;", _prev, ParenthesisInner(test), ParenthesisInner(afterLoop))
						.EndDefinition();
				}
				else
				{
					_code.NextItem("while ")
						.NextParenthesis(ParenthesisInner(test))
						.EndDefinition();

					prev = null;
				}

				this.Visit(body);
				return true;
			}
			else if(nonTest != null && body != null)
			{
				// The body is written first, then the trailing condition, which keeps the loop
				// going while nonTest holds.
				_code.NextItem("do");
				this.Visit(body);
				_code.NextItem("while ")
					.NextParenthesis(ParenthesisInner(nonTest))
					.EndStatement();

				prev = null;
				return true;
			}

			prev = null;
			return false;
		}

		/// <summary>
		/// Takes an if with a bool test where one branch jumps to the break label. It outputs the
		/// continue condition and the other branch. Example: if (i &gt;= n) goto break; else body
		/// gives breakTest = !(i &gt;= n) and nonBreak = body. With no match it returns false and
		/// sets both outputs to null.
		/// </summary>
		private static bool GetBreak(ConditionalExpression check, LabelTarget @break, out Expression breakTest, out Expression nonBreak)
		{
			if (check != null && check.Test.Type == typeof(bool))
			{
				var if_true = check.IfTrue as GotoExpression;
				var if_false = check.IfFalse as GotoExpression;

				if (if_true != null && if_true.Target == @break)
				{
					breakTest = Expression.Not(check.Test);
					nonBreak = check.IfFalse;
					return true;
				}
				else if (if_false != null && if_false.Target == @break)
				{
					breakTest = check.Test;
					nonBreak = check.IfTrue;
					return true;
				}
			}

			breakTest = null;
			nonBreak = null;
			return false;

		}
		/// <summary>
		/// A void default counts as empty, and so does a block whose every expression is empty,
		/// including a block with none.
		/// </summary>
		protected static bool IsEmpty(Expression node)
		{
			return node.Cash()
				.TypeSwitch(node == null)
				.Case((DefaultExpression cast) => node.Type == typeof(void))
				.Case((BlockExpression cast) => cast.Expressions.All(IsEmpty))
				.Result;
		}

		/// <summary>
		/// True unless CodeStylePower is set. With that flag, a Power node with a static method is
		/// written as a method call.
		/// </summary>
		protected bool IsFormulaStylePower { get => (_format & ExpressionFormats.CodeStylePower) == 0; }
		/// <summary>
		/// True unless StrictTreeStyle is set; only then are parentheses dropped by level
		/// comparison.
		/// </summary>
		protected bool IsFuzzyTree { get => (_format & ExpressionFormats.StrictTreeStyle) == 0; }
		#endregion
		#region override
		/// <summary>
		/// TypeAs writes the operand followed by the operator and type, and ArrayLength writes the
		/// operand then its operator token. Convert, ConvertChecked and Unbox write a parenthesized
		/// type before the operand. Every other unary writes its operator token first; the
		/// post-increment, post-decrement, Increment and Decrement kinds also write a token after
		/// the operand.
		/// </summary>
		protected sealed override Expression VisitUnary(UnaryExpression node)
		{
			Returns();
			if (node.NodeType == ExpressionType.TypeAs)
			{
				WithParenthesis(() =>
				{
					this.Visit(node.Operand, node);
					_code.NextItem(node.NodeType, true)
						.NextItem(node.Type);
				});
				return node;
			}
			if (node.NodeType == ExpressionType.ArrayLength)
			{
				this.Visit(node.Operand, node);
				_code.NextItem(node.NodeType, true);
				return node;
			}
			if (node.NodeType == ExpressionType.Convert || node.NodeType == ExpressionType.ConvertChecked || node.NodeType == ExpressionType.Unbox)
			{
				WithParenthesis(() =>
				{
					_code.NextParenthesis(() => _code.NextItem(node.Type));
					this.Visit(node.Operand, node);
				});
				return node;
			}

			WithParenthesis(() =>
			{
				_code.NextItem(node.NodeType, true).SkipSpaceWriting(1);
				Visit(node.Operand, node);
				switch (node.NodeType)
				{
					case ExpressionType.PostIncrementAssign:
					case ExpressionType.PostDecrementAssign:
					case ExpressionType.Increment:
					case ExpressionType.Decrement:
						_code.NextItem(node.NodeType, false);
						break;
				}
			});
			return node;
		}

		protected sealed override Expression VisitBinary(BinaryExpression node)
		{
			Returns();
			// Writes DeclaringType.Method(left, right), with both arguments bare because the
			// argument list already delimits them.
			if (!IsFormulaStylePower && node.NodeType == ExpressionType.Power && node.Method != null && node.Method.IsStatic)
			{
				_code.NextItem(node.Method.DeclaringType)
					.NextRef(node.Method,
					new Expression[] { node.Left, node.Right }.Select(ParenthesisInner).ToArray());
				return node;
			}

			WithParenthesis(() =>
			{
				this.Visit(node.Left, node);
				// ArrayIndex writes the index bare inside brackets. Other binaries write the
				// operator between two operands, each parenthesized by level.
				if (node.NodeType == ExpressionType.ArrayIndex)
					_code.NextParenthesis("[", "]", ParenthesisInner(node.Right));
				else
				{
					_code.NextItem(node.NodeType, true);
					this.Visit(node.Right, node);
				}
			});
			return node;
		}
		protected override Expression VisitTypeBinary(TypeBinaryExpression node)
		{
			Returns();
			WithParenthesis(() =>
			{
				this.Visit(node.Expression, node);
				_code.NextItem(node.NodeType, true)
					.NextItem(node.TypeOperand);
			});
			return node;
		}

		protected sealed override Expression VisitBlock(BlockExpression node)
		{
			if (node.Expressions.Count == 0)
				_code.NextBlock(null);
			else if (!WriteSpecialBlock(node))
			{
				// The return expectation is captured and cleared so that only the block's last
				// expression receives it. Variables are declared first as "Type name;".
				var returns = _expects_return;
				_expects_return = false;

				_code.NextBlock(() =>
				{
					foreach (var variable in node.Variables)
						_code
							.NextItem(variable.Type)
							.NextItem(variable.Name)
							.EndStatement();

					foreach (var expr in node.Expressions.Indexed())
					{
						this.VisitStatement(expr.Element, returns && expr.Index == node.Expressions.Count - 1);
						_code.EndStatement();
					}
				});
			}

			return node;
		}
		protected sealed override Expression VisitConditional(ConditionalExpression node)
		{
			// A non-void conditional is written as a ternary. A void one is written as an if
			// statement whose branches inherit the return expectation, and an empty else is
			// omitted.
			if (node.Type != typeof(void))
			{
				Returns();
				WithParenthesis(() =>
				{
					this.Visit(node.Test, node);
					_code.NextItem(node.NodeType, true);
					this.Visit(node.IfTrue, node);
					_code.NextItem(node.NodeType, false);
					this.Visit(node.IfFalse, node);
				});
			}
			else
			{
				var returns = _expects_return;
				_expects_return = false;
				_code.NextIf(ParenthesisInner(node.Test), () => VisitStatement(node.IfTrue, returns),
					(node.IfFalse == null || IsEmpty(node.IfFalse)) ? (Action)null : (() => VisitStatement(node.IfFalse, returns)));
			}
			return node;
		}
		protected sealed override Expression VisitConstant(ConstantExpression node)
		{
			Returns();
			_code.NextValue(node.Value);
			return node;
		}
		protected sealed override Expression VisitDefault(DefaultExpression node)
		{
			if (node.Type != typeof(void))
			{
				Returns();
				_code.NextDefaultValue(node.Type);
			}
			return node;
		}
		/// <summary>
		/// A static indexer has no object, so the declaring type is written in its place.
		/// </summary>
		protected sealed override Expression VisitIndex(IndexExpression node)
		{
			Returns();
			this.Visit(node.Object);
			if (node.Object == null)
				_code.NextItem(node.Indexer.DeclaringType);
			_code.NextParenthesis("[", "]",
				node.Arguments.Select(ParenthesisInner).ToArray());

			return node;
		}
		protected sealed override Expression VisitInvocation(InvocationExpression node)
		{
			Returns();
			this.Visit(node.Expression);
			_code.SkipSpaceWriting(1)
				.NextParenthesis(
				node.Arguments.Select(ParenthesisInner).ToArray());
			return node;
		}
		/// <summary>
		/// The label is written first so a pending return prefix follows it rather than preceding
		/// it.
		/// </summary>
		protected sealed override Expression VisitLabel(LabelExpression node)
		{
			_code.NextItem(node.Target.Name)
				.NextItem(node.NodeType, true)
				.EndDefinition();
			Returns();
			return node;
		}

		/// <summary>
		/// Parameters are written with their types. A block body is written as statements and
		/// returns its last value when the delegate isn't void; an expression body is written
		/// directly.
		/// </summary>
		protected sealed override Expression VisitLambda<T>(Expression<T> node)
		{
			Returns();
			_code.NextConvert(node.Type, () =>
			{
				_code.NextParenthesis(node.Parameters.Select((ParameterExpression param) => new Action(() =>
								{
									_code.NextItem(param.Type);
									this.Visit(param);
								})).ToArray())
					.NextItem(node.NodeType, true);
				if (node.Body is BlockExpression)
					this.VisitStatement(node.Body, node.ReturnType != typeof(void));
				else
					this.Visit(node.Body);
			});
			return node;
		}

		protected sealed override Expression VisitLoop(LoopExpression node)
		{
			VisitLoopCore(node, () =>
			{
				if (WriteSpecialLoop(node))
					return;

				_code.NextItem(node.NodeType, true);
				this.Visit(node.Body);
			});
			return node;
		}
		/// <summary>
		/// While a return is pending, the break label is registered so jumps out of the loop become
		/// returns. The flag is cleared because the loop statement itself produces no value. The
		/// label is removed after the core has run.
		/// </summary>
		protected void VisitLoopCore(LoopExpression node, Action core)
		{
			if (_expects_return)
			{
				if (node.BreakLabel != null)
					_return_labels.Add(node.BreakLabel);
				_expects_return = false;
			}

			core();

			if (node.BreakLabel != null)
				_return_labels.Remove(node.BreakLabel);
		}

		/// <summary>
		/// A member read from a constant of a non-public type is written as its bare name. A static
		/// member is qualified by its declaring type.
		/// </summary>
		protected sealed override Expression VisitMember(MemberExpression node)
		{
			Returns();
			if (node.Expression != null && node.Expression.NodeType == ExpressionType.Constant
				&& !node.Expression.Type.IsPublicAccessLevel())
				_code.NextItem(node.Member.Name);
			else
			{
				this.Visit(node.Expression);
				if (node.Expression == null)
					_code.NextItem(node.Member.DeclaringType);
				_code.NextRef().NextItem(node.Member.Name);
			}
			return node;
		}

		/// <summary>
		/// An extension method is written in instance form, with its first argument as the
		/// receiver.
		/// </summary>
		protected sealed override Expression VisitMethodCall(MethodCallExpression node)
		{
			Returns();
			var args = node.Arguments.AsEnumerable();

			if (node.Object != null)
				this.Visit(node.Object);
			else if (node.Method.IsExtension())
			{
				this.Visit(args.FirstOrDefault());
				args = args.Skip(1);
			}
			else
				_code.NextItem(node.Method.DeclaringType);

			_code.NextRef(node.Method, args.Select(ParenthesisInner).ToArray());
			return node;
		}

		/// <summary>
		/// A type whose name starts with "&lt;&gt;" is written as an anonymous object initializer,
		/// matching arguments to constructor parameters by position. "Name =" is written unless the
		/// argument is a field or property access of the same name and type. A parameter whose name
		/// matches the constructor parameter also omits it.
		/// </summary>
		protected sealed override Expression VisitNew(NewExpression node)
		{
			Returns();
			if (node.Constructor != null && node.Type.Name.StartsWith("<>"))
			{
				ParameterInfo[] parameters = node.Constructor.GetParameters();
				_code.NextItem(node.NodeType, true).NextParenthesis("{", "}",
							node.Arguments.Select((arg, i) => new Action(() =>
							{
								MemberInfo member = arg.GetMember();
								if ((arg.Type != parameters[i].ParameterType
									|| member == null || member.Name != parameters[i].Name)
									|| ((member.Cash().IfIs<PropertyInfo, bool>(prop => prop.GetIndexParameters().Length == 0, true) || member is FieldInfo) == false))
								{
									if(arg.Cash().IfIs<ParameterExpression,bool>(param=>param.Name!=parameters[i].Name,true))
										_code.NextItem(parameters[i].Name).NextAssignment();
								}

								// When the argument's type differs from the parameter's, it gets a
								// cast to the parameter type and its own parentheses.
								if (arg.Type != parameters[i].ParameterType)
									_code.NextParenthesis(() => _code.NextItem(parameters[i].ParameterType))
										.SkipSpaceWriting(1).NextParenthesis(this.ParenthesisInner(arg));
								else
									Visit(arg);
							})).ToArray());
			}
			else
			{
				_code.NextItem(node.NodeType, true)
					.NextItem(node.Type).SkipSpaceWriting(1)
					.NextParenthesis(node.Arguments.Select(ParenthesisInner).ToArray());
			}

			return node;
		}
		protected sealed override Expression VisitNewArray(NewArrayExpression node)
		{
			Returns();
			_code.NextItem(node.NodeType, true);
			// NewArrayBounds writes the element type with the sizes in brackets. NewArrayInit
			// writes the array type with its elements in braces.
			switch (node.NodeType)
			{
				case ExpressionType.NewArrayBounds:
					_code.NextItem(node.Type.GetElementType()).NextParenthesis("[", "]",
						node.Expressions.Select(ParenthesisInner).ToArray());
					break;
				case ExpressionType.NewArrayInit:
					_code.NextItem(node.Type)
						.NextParenthesis("{", "}",
						node.Expressions.Select(ParenthesisInner).ToArray());
					break;
			}

			return node;
		}
		protected sealed override Expression VisitParameter(ParameterExpression node)
		{
			Returns();
			_code.NextItem(node.Name);
			return node;
		}

		/// <summary>
		/// Each case lists its test values as labels and writes its body with the captured return
		/// expectation. "break" is appended only when not returning, because a returning body
		/// already leaves the switch.
		/// </summary>
		protected sealed override Expression VisitSwitch(SwitchExpression node)
		{
			var returns = _expects_return;
			_expects_return = false;

			_code.NextItem(node.NodeType, true)
				.NextParenthesis(ParenthesisInner(node.SwitchValue))
				.NextBlock(() =>
				{
					foreach (var case_block in node.Cases.Indexed())
					{
						if (case_block.Index > 0)
							_code.NextLine();
						foreach (var test in case_block.Element.TestValues)
						{
							_code.NextItem("case ");
							ParenthesisInner(test)();
							_code.SkipSpaceWriting(1).NextItem(":").EndDefinition();
						}

						_code.NextIndentedStatements(() =>
						{
							VisitStatement(case_block.Element.Body, returns);
							if (!returns)
								_code.EndStatement().NextItem("break").EndStatement();
						});
					}

					if (node.DefaultBody != null)
					{
						_code.NextLine().NextItem("default").NextItem(":").EndDefinition()
							.NextIndentedStatements(() =>
							{
								VisitStatement(node.DefaultBody, returns);
								if (!returns)
									_code.EndStatement().NextItem("break").EndStatement();
							});
					}
				});
			return node;
		}

		protected sealed override Expression VisitTry(TryExpression node)
		{
			var returns = _expects_return;
			_expects_return = false;

			_code.NextItem(node.NodeType, true)
				.NextBlock(() => VisitStatement(node.Body, returns));

			// Each handler is written as catch (Type variable) with its body.
			foreach (var catch_block in node.Handlers)
			{
				_code.NextItem("catch")
					.NextParenthesis(() =>  {_code.NextItem(catch_block.Test); Visit(catch_block.Variable);})
					.NextBlock(() => VisitStatement(catch_block.Body, returns));
			}
			VisitFault(node.Fault, returns);

			if (node.Finally != null)
				_code.NextItem("finally")
					.NextBlock(() => VisitStatement(node.Finally, returns));

			return node;
		}
		/// <summary>
		/// These return the node unchanged and write nothing; their parts are written by
		/// VisitSwitch, VisitTry and the binding methods.
		/// </summary>
		protected sealed override LabelTarget VisitLabelTarget(LabelTarget node)
		{
			return node;
		}
		protected sealed override SwitchCase VisitSwitchCase(SwitchCase node)
		{
			return node;
		}
		protected sealed override CatchBlock VisitCatchBlock(CatchBlock node)
		{
			return node;
		}

		/// <summary>
		/// A fault handler has no C# form, so it is marked by a comment and written as a catch of
		/// Exception.
		/// </summary>
		protected virtual void VisitFault(Expression fault, bool expectsReturn)
		{
			if (fault != null)
				_code.NextComment("fault").NextItem("catch")
					.NextParenthesis(() => _code.NextItem(typeof(Exception)))
					.NextBlock(() => VisitStatement(fault, expectsReturn));
		}

		/// <summary>
		/// Nodes with no C# form are written as a comment holding their ToString text.
		/// </summary>
		protected override Expression VisitDebugInfo(DebugInfoExpression node)
		{
			_code.NextComment(node.ToString());
			return node;
		}

		protected override Expression VisitDynamic(DynamicExpression node)
		{
			_code.NextComment(node.ToString());
			return node;
		}

		protected override Expression VisitExtension(Expression node)
		{
			_code.NextComment(node.ToString());
			return node;
		}

		protected override Expression VisitRuntimeVariables(RuntimeVariablesExpression node)
		{
			_code.NextComment(node.ToString());
			return node;
		}

		/// <summary>
		/// A jump to a registered return label is written as a return of the goto's value.
		/// Otherwise the Goto kind names its target, Break and Continue write their keyword, and
		/// Return writes its value bare.
		/// </summary>
		protected override Expression VisitGoto(GotoExpression node)
		{
			if (_return_labels.Contains(node.Target))
			{
				_code.NextReturns();
				Visit(node.Value);
				return node;
			}

			switch (node.Kind)
			{
				case GotoExpressionKind.Goto:
					_code.NextItem(node.NodeType, true).NextItem(node.Target.Name);
					break;
				case GotoExpressionKind.Break:
				case GotoExpressionKind.Continue:
					_code.NextItem(node.Kind.ToString().ToLower());
					break;
				case GotoExpressionKind.Return:
					_code.NextItem(node.Kind.ToString().ToLower());
					this.ParenthesisInner(node.Value)();
					break;
			}
			_code.EndStatement();

			return node;
		}

		protected sealed override Expression VisitListInit(ListInitExpression node)
		{
			Returns();
			this.Visit(node.NewExpression);
			// Element initializers are written in braces after the new expression. A
			// single-argument initializer is bare, and one with several arguments gets its own
			// braces.
			VisitMembersBinding(node.Initializers, node);
			return node;
		}
		protected sealed override Expression VisitMemberInit(MemberInitExpression node)
		{
			Returns();
			this.Visit(node.NewExpression);
			VisitMembersBinding(node.Bindings);
			return node;
		}
		protected sealed override MemberBinding VisitMemberBinding(MemberBinding node)
		{
			// Writes "Name =" and then dispatches on the binding kind: an assigned value, a
			// collection initializer, or a nested member initializer.
			_code.NextItem(node.Member.Name).NextAssignment();
			return node.Cash().TypeSwitch(node)
				.Case<MemberAssignment>(VisitMemberAssignment)
				.Case<MemberListBinding>(VisitMemberListBinding)
				.Case<MemberMemberBinding>(VisitMemberMemberBinding)
				.Result;
		}
		protected sealed override MemberListBinding VisitMemberListBinding(MemberListBinding node)
		{
			VisitMembersBinding(node.Initializers, node);
			return node;
		}
		protected sealed override MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding node)
		{
			VisitMembersBinding(node.Bindings);
			return node;
		}
		protected sealed override MemberAssignment VisitMemberAssignment(MemberAssignment node)
		{
			this.Visit(node.Expression);
			return node;
		}
		protected override ElementInit VisitElementInit(ElementInit node)
		{
			if (node.Arguments.Count == 1)
				Visit(node.Arguments[0]);
			else
				_code.NextParenthesis("{", "}", node.Arguments.Select((Expression arg) => new Action(()=>Visit(arg))).ToArray());

			return node;
		}

		protected virtual void VisitMembersBinding(IEnumerable<MemberBinding> nodes)
		{
			_code.NextParenthesis("{", "}",
				nodes.Select((MemberBinding bind) => new Action(() => VisitMemberBinding(bind))).ToArray());
		}

		protected virtual void VisitMembersBinding(IEnumerable<ElementInit> nodes, object owner)
		{
			_code.NextParenthesis("{", "}",
				nodes.Select((ElementInit init) => new Action(() => VisitElementInit(init))).ToArray());
		}
		#endregion
		#endregion
	}
}
