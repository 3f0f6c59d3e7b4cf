using System;

namespace PelsaVan.Text
{
	/// <summary>
	/// WithSeparator is zero, so it is the default and can't be tested as a flag.
	/// </summary>
	[Flags]
	public enum StringSearchCatcherOptions
	{
		/// <summary>
		/// 区切り文字があるなら、含んだ分割を行う。
		/// どちらにするか迷った場合はこちら。
		/// Hogee-Foo  ->  Hogee- | Foo
		/// </summary>
		WithSeparator = 0,

		/// <summary>
		/// 区間パターンを一致とする。
		/// </summary>
		BetweenPatterns = 0x100000,
	}
}
