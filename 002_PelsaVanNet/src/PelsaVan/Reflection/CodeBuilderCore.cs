/*
 * Wraps a TextWriter, or a new StringWriter if none is given. It tracks the indent level, the
 * number of line breaks written, the last character written, and counters that suppress upcoming
 * line breaks or spaces. WriteText and WriteLine do all the writing: each line break is followed
 * by the indentation for the current level, and text that contains '\n' is split so every break
 * goes through WriteLine. Derived builders react through OnWritingNextLine and OnLastCharChanged.
 */
namespace PelsaVan.Reflection
{
  using System;
  using System.IO;
  using System.Linq;
  using static PelsaVan.ComponentModel.PelsaVanCore;

  public abstract class CodeBuilderCore : NonElement, PelsaVan.ComponentModel.IComposite<TextWriter>, IDisposable
  {
    private readonly TextWriter _writer;

    private int _line_index;

    private int _indent_level;

    private int _skip_write_line;

    private int _skip_write_space;

    public CodeBuilderCore(TextWriter writer = null)
    {
      _writer = writer ?? new StringWriter();
    }

    public TextWriter Base { get { return _writer; } }

    public int Indent
    {
      get { return _indent_level; }
      private set { _indent_level = value.LimitMin(0); }
    }

    public virtual string IndentText { get { return "    "; } }

    /// <summary>
    /// The next count calls to WriteLine write nothing, and 0 or less skips none. Example: with
    /// count 1, the first call decrements to 0 and returns, and the second call writes normally.
    /// </summary>
    public void SkipLineWriting(int count)
    {
      _skip_write_line = count;
    }

    public void SkipSpaceWriting(int count)
    {
      _skip_write_space = count;
    }

    protected virtual void OnWritingNextLine()
    {
    }

    protected virtual void OnLastCharChanged()
    {
    }

    protected void WriteText(string text)
    {
      if (text.Contains('\n'))
      {
        var incompleteLine = true;
        // Trim('\r') handles "\r\n" endings: "a\r\nb" writes "a", then a line break with
        // indentation, then "b".
        foreach (var line in text.Split('\n').Select(line => line.Trim('\r')))
        {
          if (!incompleteLine)
          {
            WriteLine();
          }

          WriteText(line);
          incompleteLine = false;
        }

        return;
      }

      // Empty text writes nothing and leaves LastChar unchanged.
      if (text.Length == 0)
      {
        return;
      }

      _writer.Write(text);
      _last_char = text[text.Length - 1];
      OnLastCharChanged();
    }

    protected void WriteLine()
    {
      if (--_skip_write_line >= 0)
      {
        return;
      }
      
      _writer.WriteLine();
      _line_index++;
      OnWritingNextLine();
      for (var indent = 0; indent < Indent; indent++)
      {
        _writer.Write(IndentText);
      }

      // The line now ends in indentation, a space with the default IndentText, so no space is
      // added before the next item, even at indent zero.
      _last_char = IndentText[IndentText.Length - 1];
      OnLastCharChanged();
    }

    /// <summary>
    /// Statements written inside run one level deeper, and the level drops again afterwards.
    /// </summary>
    protected void NextIndentedStatements(Action statements)
    {
      Checker.ArgumentNotNull(statements);
      Indent++;
      statements();
      Indent--;
    }

    protected virtual void WriteSpace()
    {
      if (--_skip_write_space >= 0)
      {
        return;
      }

      WriteText(" ");
    }

    /// <summary>
    /// Starts as a space, so the first item gets no leading space.
    /// </summary>
    private char _last_char = ' ';

    protected char LastChar { get { return _last_char; } }

    protected int LineIndex { get { return _line_index; } }

    public void ResetLineIndex()
    {
      _line_index = 0;
    }

    /// <summary>
    /// Does nothing, so the wrapped writer stays open.
    /// </summary>
    void IDisposable.Dispose()
    {
    }
  }
}
