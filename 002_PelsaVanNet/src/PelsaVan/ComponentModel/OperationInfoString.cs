namespace PelsaVan.ComponentModel
{
    /// <summary>
    /// <see cref="string"/> の演算を定義します。
    /// </summary>
    public class OperationInfoString : OperationInfoComparable<string>
    {
        /// <summary>
        /// 変数の型で <c>int</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>int</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override string ConstInt(int value) { return value.ToString(); }
        /// <summary>
        /// 変数の型で <c>double</c> に相当する値に変換します。
        /// </summary>
        /// <param name="value"><c>double</c> に相当する値。</param>
        /// <returns>演算型において値に相当するもの。</returns>
        public override string ConstReal(double value) { return value.ToString(); }
        /// <summary>
        /// エラー値を示す演算型フィールドの値を返します。
        /// </summary>
        /// <returns>エラー値を示す演算型フィールド の値。</returns>
        public override string ConstInvalid() { return null; }

        /// <summary>
        /// 値が正当なものである場合は <c>true</c> 、そうでない場合は <c>false</c> を返します。
        /// </summary>
        /// <param name="value">検査する値。</param>
        /// <returns>値に誤りがない場合は <c>true</c> 。</returns>
        public override bool IsValid(string value) { return string.IsNullOrWhiteSpace(value) == false; }
        public override bool IsSameValue(string value, int compareValue)
        {
            int r;
            // Only text that int.TryParse accepts can match, so "42" equals 42 but "42.0" and null
            // do not.
            return int.TryParse(value, out r) && r == compareValue;
        }

        /// <summary>
        /// 文字列の解析が用意に可能な場合に <c>true</c> を返します。
        /// </summary>
        /// <returns>解析が用意に可能な場合に <c>true</c> 。</returns>
        public override bool IsParseDefined { get { return true; } }
        /// <summary>
        /// 文字列を解析します。
        /// </summary>
        /// <param name="s">解析する文字列。</param>
        /// <param name="format">変換情報を含む文字列情報。</param>
        /// <param name="result">ターゲットの変数の変換結果。失敗すると型の初期値。</param>
        /// <returns>解析が用意に可能な場合に <c>true</c> 。</returns>
        public override bool TryParse(string s, Text.NumberFormat format, out string result)
        {
            // The format is required because a null input falls back to its NaN symbol.
            Checker.ArgumentNotNull(format, 1);
            result = s ?? format.Format.NaNSymbol;
            // Parsing never fails; any non-null string passes through unchanged, including empty
            // or whitespace text that IsValid rejects.
            return true;
        }

        /// <summary>
        /// 変数に相当する値を文字列に変換します。
        /// </summary>
        /// <param name="value">変換する値。</param>
        /// <param name="format">変換時のオプション。</param>
        /// <returns>変換文字列。</returns>
        public override string ToString(string value, Text.NumberFormat format)
        {
            Checker.ArgumentNotNull(format, 1);
            // Null, which ConstInvalid returns, is shown as the NaN symbol rather than as an empty
            // string.
            return value ?? format.Format.NaNSymbol;
        }
    }
}
