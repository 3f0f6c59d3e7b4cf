using System;
using System.Windows.Forms;

namespace PelsaVan.Text
{
	[Flags]
	public enum StringSearchPlaces
	{
		/// <summary>
		/// テキスト全体を対象にする。
		/// </summary>
		FullText = 0,

		/// <summary>
		/// 選択文字群を対象にする。
		/// </summary>
		Selection = 0x1,

		/// <summary>
		/// AfterSelection (0x6) contains the BeforeSelection bit (0x2). LastFound (0x30) likewise
		/// contains FirstFound (0x10), so compare masked values for equality rather than using
		/// HasFlag.
		/// </summary>
		BeforeSelection = 0x2,
		AfterSelection = 0x6,

		FirstFound = 0x10,

		LastFound = 0x30,

		/// <summary>
		/// 最も近い行の文字列を対象にする。
		/// </summary>
		SingleLine = 0x100,

		/// <summary>
		/// 行で分割した文字列を対象にする。
		/// </summary>
		InnerLines = 0x300,

		/// <summary>
		/// 行のまま対象にする。
		/// </summary>
		Lines = 0x200,

		/// <summary>
		/// 選択している文字群に最も近い行の文字列を対象にする。
		/// </summary>
		SelectedLines = 0x201,

		/// <summary>
		/// 改行で分割した文字列を一つ、対象にする。
		/// </summary>
		SelectedInnerLines = InnerLines | Selection,

		FirstFoundLine = 0x110,

		/// <summary>
		/// NextFound is AfterSelection | FirstFound; PreviousFound is BeforeSelection | LastFound.
		/// </summary>
		NextFound = 0x16,
		PreviousFound = 0x32,

		MultiText = 0x10000,

		Files = 0x20000,

		Folder = 0x40000,
	}
}
