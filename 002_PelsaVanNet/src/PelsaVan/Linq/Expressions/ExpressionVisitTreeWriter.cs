/*
 * Prints an expression tree as indented text to a TextWriter while the standard ExpressionVisitor
 * walk runs. For each expression node it writes a blank spacer line, the node text in brackets, an
 * evaluated value when the node has a member, and then a line with the node type, static type and
 * runtime class. Catch blocks, label targets, switch cases, member bindings and element
 * initializers each get a spacer line and one descriptive line. All of them run the base visit
 * through Invoke, which lengthens the shared _header prefix while the children are visited, so
 * children print one level deeper and siblings print at the same depth.
 */
namespace PelsaVan.Linq.Expressions
{
  using System;
  using System.IO;
  using System.Linq.Expressions;
  using PelsaVan.Reflection;

  internal class ExpressionVisitTreeWriter : ExpressionVisitor
  {
    /// <summary>
    /// Receives all output; it is never closed here.
    /// </summary>
    private readonly TextWriter _writer;

    /// <summary>
    /// Appended to _header once per nesting level.
    /// </summary>
    private readonly string _header_add = "   |";

    /// <summary>
    /// Current line prefix: empty at the root, and changed only by Invoke.
    /// </summary>
    private string _header = "";

    public ExpressionVisitTreeWriter(TextWriter writer)
    {
      Checker.ArgumentNotNull(writer);
      _writer = writer;
    }

    public override Expression Visit(Expression node)
    {
      if (node == null)
      {
        // Null children are passed through with no output and no extra level.
        return node;
      }
      
      _writer.WriteLine(_header);
      _writer.Write(_header + "[" + node.ToFormulationText() + "]");

      var member = node.GetMember();
      if (member != null)
      {
        _writer.Write(" " + member.GetDescription() + " = ");

        // Wraps the node in a parameterless lambda whose delegate type comes from Func<object>
        // through ChangeGenerics with the node's type, then compiles and runs it to show the
        // node's current value.
        try
        {
          var getter = Expression.Lambda(typeof(Func<object>).ChangeGenerics(node.Type), node);
          var compiled = getter.Compile();
          _writer.Write(compiled.DynamicInvoke().Cash().IfNotNull(v => v.ToString(), "null"));
        }
        catch (InvalidOperationException)
        {
          // InvalidOperationException, as raised when compiling a node that uses a parameter not
          // bound in this standalone lambda, prints a placeholder; any other exception prints only
          // its message.
          _writer.Write("# VALUE UNDEFINED #");
        }
        catch (Exception e)
        {
          _writer.Write(e.Message);
        }
      }

      _writer.WriteLine();
      _writer.WriteLine(_header + ": " + node.NodeType + " / " + node.Type.ToTypeString() + " / " + node.GetType().ToTypeString());
      var expression = Invoke(() => base.Visit(node));
      return expression;
    }

    /// <summary>
    /// Runs a visit with _header extended by one _header_add and then restores the saved prefix, so
    /// the next sibling prints at the caller's depth. Example: at depth 2 the prefix is "   |   |",
    /// and the children print with three segments.
    /// </summary>
    protected T Invoke<T>(Func<T> visit)
    {
      var header = _header;
      _header += _header_add;
      var result = visit.Invoke();
      _header = header;
      return result;
    }

    protected override CatchBlock VisitCatchBlock(CatchBlock node)
    {
      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + node.Test.ToTypeString());
      var expression = Invoke(() => base.VisitCatchBlock(node));
      return expression;
    }

    protected override LabelTarget VisitLabelTarget(LabelTarget node)
    {
      if (node == null)
      {
        return node;
      }

      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.Type.ToTypeString() + " / " + node.GetType().ToTypeString() + " / " + node.Name);
      var expression = Invoke(() => base.VisitLabelTarget(node));
      return expression;
    }

    protected override SwitchCase VisitSwitchCase(SwitchCase node)
    {
      _writer.WriteLine(_header);
      // The test values are expressions, joined with ", " using their ToString.
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + string.Join(", ", node.TestValues));
      var expression = Invoke(() => base.VisitSwitchCase(node));
      return expression;
    }

    /// <summary>
    /// Dispatches each binding by its runtime type to the three overrides below, so every binding
    /// kind prints its own line before its contents are visited.
    /// </summary>
    protected sealed override MemberBinding VisitMemberBinding(MemberBinding node)
    {
      var expression = node.Cash()
        .TypeSwitch(node)
          .Case<MemberAssignment>(VisitMemberAssignment)
          .Case<MemberListBinding>(VisitMemberListBinding)
          .Case<MemberMemberBinding>(VisitMemberMemberBinding)
        .Result;

      return expression;
    }

    protected override MemberAssignment VisitMemberAssignment(MemberAssignment node)
    {
      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + node.Member.Name);
      var expression = Invoke(() => base.VisitMemberAssignment(node));
      return expression;
    }

    protected override MemberListBinding VisitMemberListBinding(MemberListBinding node)
    {
      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + node.Member.Name);
      var expression = Invoke(() => base.VisitMemberListBinding(node));
      return expression;
    }

    protected override MemberMemberBinding VisitMemberMemberBinding(MemberMemberBinding node)
    {
      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + node.Member.Name);
      var expression = Invoke(() => base.VisitMemberMemberBinding(node));
      return expression;
    }

    protected override ElementInit VisitElementInit(ElementInit node)
    {
      _writer.WriteLine(_header);
      _writer.WriteLine(_header + node.GetType().ToTypeString() + " / " + node.AddMethod.Name);
      var expression = Invoke(() => base.VisitElementInit(node));
      return expression;
    }
  }
}
