using System;

namespace PelsaVan.Net
{
	/// <summary>
	/// URI を扱う拡張メソッドを提供します。
	/// </summary>
	public static class UriExtensions
	{
		/// <summary>
		/// 文字列を URI に変換します。変換できない場合は null を返します。
		/// </summary>
		/// <param name="text">URI またはファイルパス</param>
		/// <returns>URI</returns>
		public static Uri ToUri(this string text)
		{
			Uri result;
			return Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out result) ? result : null;
		}
	}
}
