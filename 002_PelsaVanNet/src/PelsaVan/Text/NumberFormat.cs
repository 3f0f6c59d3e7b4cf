namespace PelsaVan.Text
{
    using System;
    using System.Globalization;

    /// <summary>  数値と文字列の相互変換に使う書式（読み取り専用）を表します。 </summary>
    public class NumberFormat
    {
        /// <summary>
        /// Fields are protected so NumberFormatEditable can replace the format with an editable
        /// copy and change style and symbols. This class writes them only in its constructor.
        /// </summary>
        protected NumberFormatInfo _format;
        protected ExtendedNumberStyles _style;
        protected int _length;
        protected bool _minimum_is_null;
        protected string _i;
        protected string _argument_f;
        protected string _argument_t;

        /// <summary>  書式を作成します。 <see langword="null"/> を指定した値は既定値になります。 </summary>
        /// <param name="format">数値の書式情報です。<see langword="null"/> の場合は <see cref="NumberFormatInfo.CurrentInfo"/> です。</param>
        /// <param name="style">数値の種類と文字列の配置です。</param>
        /// <param name="length">文字列の幅です。負数の場合は制限しません。</param>
        /// <param name="minimumIsNull">型の最小値を <see cref="NumberFormatInfo.NaNSymbol"/> で表す場合は <see langword="true"/> です。</param>
        /// <param name="i">虚数単位の記号です。既定値は "i" です。</param>
        /// <param name="argumentF">偽の記号です。既定値は <see cref="Boolean.FalseString"/> です。</param>
        /// <param name="argumentT">真の記号です。既定値は <see cref="Boolean.TrueString"/> です。</param>
        public NumberFormat(NumberFormatInfo format, ExtendedNumberStyles style, int length, bool minimumIsNull, string i, string argumentF, string argumentT)
        {
            // A writable input is stored as a read-only copy, so later changes made through the
            // caller's instance do not reach this format. An instance that is already read-only is
            // shared, not copied.
            this._format = (format ?? NumberFormatInfo.CurrentInfo).ToReadOnlyCopy();
            this._style = style;
            this._length = length;
            this._minimum_is_null = minimumIsNull;
            // Only null falls back to the default. An empty string is kept as given.
            this._i = i ?? "i";
            this._argument_f = argumentF ?? Boolean.FalseString;
            this._argument_t = argumentT ?? Boolean.TrueString;
        }

        /// <summary>  同じ値を持つ読み取り専用のコピーを作成します。 </summary>
        public NumberFormat(NumberFormat copy)
            : this(copy.Format, copy.Style, copy.Length, copy.MinimumIsNull, copy.I, copy.ArgumentF, copy.ArgumentT)
        {
        }

        /// <summary>  数値の書式情報を取得します。 </summary>
        public NumberFormatInfo Format { get { return this._format; } }

        /// <summary>  数値の種類と文字列の配置を取得します。 </summary>
        public ExtendedNumberStyles Style { get { return this._style; } }

        /// <summary>  文字列の幅を取得します。負数の場合は制限しません。 </summary>
        public int Length { get { return this._length; } }

        /// <summary>  型の最小値を <see cref="NumberFormatInfo.NaNSymbol"/> で表すかを取得します。 </summary>
        public bool MinimumIsNull { get { return this._minimum_is_null; } }

        /// <summary>  虚数単位の記号を取得します。 </summary>
        public string I { get { return this._i; } }

        /// <summary>  真の記号を取得します。 </summary>
        public string ArgumentT { get { return this._argument_t; } }

        /// <summary>  偽の記号を取得します。 </summary>
        public string ArgumentF { get { return this._argument_f; } }
    }

    /// <summary>  数値と文字列の相互変換に使う書式（編集可能）を表します。 </summary>
    public class NumberFormatEditable : NumberFormat
    {
        /// <summary>  編集可能な書式を作成します。 </summary>
        /// <param name="format">数値の書式情報です。複製して編集可能にします。<see langword="null"/> の場合は <see cref="NumberFormatInfo.CurrentInfo"/> です。</param>
        /// <param name="style">数値の種類と文字列の配置です。</param>
        /// <param name="length">文字列の幅です。負数の場合は制限しません。</param>
        public NumberFormatEditable(NumberFormatInfo format, ExtendedNumberStyles style, int length)
            : base(format, style, length, true, null, null, null)
        {
            // The base constructor has already stored a read-only copy. It is replaced by a
            // separate editable copy so EditableFormat can be changed.
            this._format = (format ?? NumberFormatInfo.CurrentInfo).ToEditableCopy();
        }

        /// <summary>  同じ値を持つ編集可能なコピーを作成します。 </summary>
        public NumberFormatEditable(NumberFormat copy)
            : base(copy)
        {
            // base(copy) has already copied every value, including the read-only format. Only the
            // format is swapped for an editable copy.
            this._format = copy.Format.ToEditableCopy();
        }

        /// <summary>  編集可能な数値の書式情報を取得します。 <see cref="NumberFormat.Format"/> と同じインスタンスです。 </summary>
        public NumberFormatInfo EditableFormat { get { return this._format; } }

        /// <summary>  数値の種類と文字列の配置を変更します。 </summary>
        public NumberFormatEditable SetStyle(Func<ExtendedNumberStyles, ExtendedNumberStyles> change)
        {
            // Changes this instance and returns it for chaining. The delegate receives the current
            // style.
            this._style = change(this._style);
            return this;
        }

        /// <summary>  偽と真の記号を設定します。 </summary>
        public NumberFormatEditable SetSymbols(string argumentF, string argumentT)
        {
            // Unlike the constructor, null is stored as given here and does not fall back to the
            // Boolean strings.
            this._argument_f = argumentF;
            this._argument_t = argumentT;
            return this;
        }
    }
}
