/*
 * Builds code text item by item on top of CodeBuilderCore, choosing the spaces, statement
 * terminators, parentheses and braces. Public methods return Cast, the derived builder, so calls
 * can be chained. NextItemCore writes every item: a finished statement makes the next item start a
 * new line, CheckWriteSpace decides whether a space goes before it, and the item type is recorded
 * for the next decision. NextParenthesis and NextBlock place callbacks between opening and closing
 * items and save and restore the shared flags so that they nest. EndStatement closes the current
 * statement.
 */
namespace PelsaVan.Reflection
{
  using System;
  using System.IO;
  using System.Linq;

  public abstract class CodeBuilderCore<TBuilder> : CodeBuilderCore where TBuilder : CodeBuilderCore<TBuilder>
  {
    /// <summary>
    /// True while a block opened by NextBlock has had no item written inside it.
    /// </summary>
    private bool _block_empty;

    /// <summary>
    /// True while NextParenthesis callbacks run; it decides whether a closing block ends the
    /// statement.
    /// </summary>
    private bool _parenthesis_inner;

    /// <summary>
    /// When true, the next item starts on a new line; it starts out true.
    /// </summary>
    private bool _statement_finished = true;

    private ItemType _last_item;

    protected CodeBuilderCore(TextWriter writer = null)
      : base(writer)
    {
    }

    protected abstract TBuilder Cast { get; }

    /// <summary>
    /// Writes StatementEnds only if the statement is open, the last item was not a closing brace
    /// and the last character is not already the terminator's first character, so repeated calls
    /// write one ";".
    /// </summary>
    public TBuilder EndStatement()
    {
      if (!_statement_finished && LastItem != ItemType.BlockEnd && LastChar != this.StatementEnds.FirstOrDefault(' '))
      {
        WriteText(this.StatementEnds);
      }

      _statement_finished = true;
      return Cast;
    }

    /// <summary>
    /// Closes the statement without a terminator and sets the space skip counter to zero, so the
    /// next space is written.
    /// </summary>
    public TBuilder EndDefinition()
    {
      _statement_finished = true;
      SkipSpaceWriting(0);
      return Cast;
    }

    public new TBuilder SkipLineWriting(int count = 1)
    {
      base.SkipLineWriting(count);
      return Cast;
    }

    public new TBuilder SkipSpaceWriting(int count)
    {
      base.SkipSpaceWriting(count);
      return Cast;
    }

    public TBuilder NextLine()
    {
      WriteLine();
      if (!_statement_finished)
      {
        // 在未完成的语句中，换行后要为下一行的语句缩进。
        WriteText(IndentText);
      }

      return Cast;
    }

    /// <summary>
    /// Writes lineEnd and breaks the line, with no continuation indent and no change to the
    /// statement state.
    /// </summary>
    public TBuilder NextLine(string lineEnd)
    {
      WriteText(lineEnd);
      WriteLine();
      return Cast;
    }

    public TBuilder NextItem(string itemText)
    {
      Checker.ArgumentNotNull(itemText);
      NextItemCore(itemText, ItemType.None);
      return Cast;
    }

    private void NextItemCore(string itemText, ItemType type)
    {
      Checker.ArgumentNotNull(itemText);
      // A finished statement pushes the next item onto a new line; this happens even when the text
      // is empty.
      if (_statement_finished)
      {
        WriteLine();
      }

      if (itemText.Length == 0)
      {
        return;
      }

      if (CheckWriteSpace(itemText[0], type))
      {
        WriteSpace();
      }

      WriteText(itemText);
      // Set after WriteText, because every write clears the last item through OnLastCharChanged.
      _last_item = type;
      _statement_finished = false;
      _block_empty = false;
    }

    /// <summary>
    /// The rules are checked in order and the first match wins. Example: after "f", a Begin "("
    /// gets no space because 'f' is a word character; after "x", "=" gets a space from the final
    /// letter rule, giving "x =".
    /// </summary>
    protected virtual bool CheckWriteSpace(char next, ItemType type)
    {
      if (char.IsWhiteSpace(LastChar) || char.IsWhiteSpace(next))
      {
        return false;
      }

      // Two word characters would otherwise run together, as with "int" and "x".
      if (IsWordItem(LastChar) && IsWordItem(next))
      {
        return true;
      }

      if (type == ItemType.Begin)
      {
        // An opening item gets a space only after a non-word character that differs from it: "=
        // (", but "f(" and "((".
        var result = LastChar != next && !IsWordItem(LastChar);
        return result;
      }

      if (
        (next == '.' ||
         next == ',' ||
         next == ';' ||
         type == ItemType.End ||
         LastChar == '.' ||
         LastItem == ItemType.Begin))
      {
        return false;
      }

      if (
        LastChar == ',')
      {
        // A comma is always followed by a space, giving "a, b".
        return true;
      }

      if (
        char.IsPunctuation(next) || char.IsSeparator(next) || char.IsNumber(next) || char.IsLetterOrDigit(next) ||
        char.IsPunctuation(LastChar) || char.IsSeparator(LastChar) || char.IsNumber(LastChar) || char.IsLetterOrDigit(LastChar))
      {
        return true;
      }

      return false;
    }

    private static bool IsWordItem(char c)
    {
      // Underscore, letters and digits count as word characters.
      var result = c == '_' || char.IsLetter(c) || (char.IsDigit(c) && c != '.' && c != ',');
      return result;
    }

    /// <summary>
    /// Any write, including a line break, clears the last item type, so LastItem describes only the
    /// item NextItemCore has just written.
    /// </summary>
    protected sealed override void OnLastCharChanged()
    {
      _last_item = ItemType.None;
    }

    protected ItemType LastItem
    {
      get { return _last_item; }
    }

    public virtual string StatementEnds { get { return ";"; } }

    public virtual string ItemSeparator { get { return ","; } }

    public virtual string BlockStarts { get { return "{"; } }

    public virtual string BlockEnds { get { return "}"; } }

    public virtual string ParenthesisStarts { get { return "("; } }

    public virtual string ParenthesisEnds { get { return ")"; } }

    public bool IsParenthesisInner
    {
      get { return _parenthesis_inner; }
    }

    public new TBuilder NextIndentedStatements(Action statements)
    {
      base.NextIndentedStatements(statements);
      return Cast;
    }

    /// <summary>
    /// Example: with "f" written, three callbacks writing a, b and c give "f(a, b, c)". There is no
    /// space after the Begin item, none before a separator, one after it and none before the End
    /// item. A null callback leaves its slot empty between separators.
    /// </summary>
    public TBuilder NextParenthesis(string starts, string ends, string separator, params Action[] innerWriting)
    {
      Checker.ArgumentNotNull(innerWriting);
      Checker.ArgumentNotNull(starts);
      Checker.ArgumentNotNull(ends);
      Checker.ArgumentNotNull(separator);

      // The line break is written here and _statement_finished is then cleared, so NextItemCore
      // does not break the line a second time.
      if (_statement_finished)
      {
        WriteLine();
      }

      var backup = _parenthesis_inner;
      _parenthesis_inner = true;
      _statement_finished = false;
      _block_empty = false;
      NextItemCore(starts, ItemType.Begin);
      if (innerWriting.Length > 0)
      {
        innerWriting[0]?.Invoke();
        foreach (var action in innerWriting.Skip(1))
        {
          NextItem(separator);
          if (action != null)
          {
            action();
          }
        }
      }

      NextItemCore(ends, ItemType.End);
      // The statement stays open after the closing item, and the outer flag is restored so that
      // nested parentheses keep the caller's state.
      _statement_finished = false;
      _parenthesis_inner = backup;
      return Cast;
    }

    public TBuilder NextParenthesis(string starts, string ends, params Action[] innerWriting)
    {
      var result = NextParenthesis(starts, ends, this.ItemSeparator, innerWriting);
      return result;
    }

    public TBuilder NextParenthesis(string separator, params Action[] innerWriting)
    {
      var result = NextParenthesis(this.ParenthesisStarts, this.ParenthesisEnds, separator, innerWriting);
      return result;
    }

    public TBuilder NextParenthesis(params Action[] innerWriting)
    {
      var result = NextParenthesis(this.ParenthesisStarts, this.ParenthesisEnds, this.ItemSeparator, innerWriting);
      return result;
    }

    /// <summary>
    /// With no callback it writes "{ }" on one line. With a callback, "{" starts a new line, the
    /// inner statements are written one indent deeper and closed by EndStatement, and "}" goes on
    /// its own line at the outer indent unless nothing was written inside.
    /// </summary>
    public TBuilder NextBlock(Action innerWriting = null)
    {
      var parenthesisInnerBackup = _parenthesis_inner;
      _block_empty = true;
      if (innerWriting == null)
      {
        NextItemCore(BlockStarts, ItemType.BlockBegin);
        NextItemCore(BlockEnds, ItemType.BlockEnd);
      }
      else
      {
        _statement_finished = true;
        NextItemCore(BlockStarts, ItemType.BlockBegin);
        _statement_finished = true;
        base.NextIndentedStatements(
          () =>
          {
            innerWriting();
            EndStatement();
          });
        // Nothing was written inside, so "}" stays on the "{" line.
        if (_block_empty)
        {
          _statement_finished = false;
        }

        NextItemCore(BlockEnds, ItemType.BlockEnd);
      }

      _block_empty = false;
      // Outside parentheses a block ends the statement; inside them, as for a block passed as an
      // argument, the statement continues after "}".
      _statement_finished = !parenthesisInnerBackup;
      _parenthesis_inner = parenthesisInnerBackup;
      return Cast;
    }

    /// <summary>
    /// Begin and End mark parenthesis delimiters, BlockBegin and BlockEnd mark braces, and None
    /// marks plain items.
    /// </summary>
    protected enum ItemType
    {
      None,

      Begin,

      End,

      BlockBegin,

      BlockEnd
    }
  }
}
