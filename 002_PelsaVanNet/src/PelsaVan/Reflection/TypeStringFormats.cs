using System;

namespace PelsaVan.Reflection
{
	[Flags]
	public enum TypeStringFormats
	{
		/// <summary>
		/// With None, neither the declaring-type prefix nor the namespace is requested.
		/// </summary>
		None = 0,

		/// <summary>
		/// 宣言しているクラスをプレフィクスとする形式で格納する。
		/// クラス名は必ず付けられる。
		/// </summary>
		WithDeclaringType = 0x1,

		/// <summary>
		/// ネームスペースを含む名前を書く。
		/// ネームスペースは必ず付けられる。
		/// </summary>
		WithNamespace = 0x2,
	}
}
