/*
 * Delegates for a callback after an edit and for producing a tag's text from a regex group, plus
 * flags choosing which tag kinds an edit recognizes.
 */
using System;
using System.Text.RegularExpressions;

namespace PelsaVan.Text
{
	public delegate void EditedCallback(StringEditSource source, String changedText);

	public delegate string TagGetter(StringEditSource source, Group match, int patternLengthOrIndex);

	[Flags]
	public enum StringEditOptions
	{
		None = 0,

		/// <summary>
		/// パターン文字列を正規表現として、タグ内の文字列を代替文字列として扱う。
		/// </summary>
		UseTagRegex = 0x01,

		/// <summary>
		/// パターン文字列を絶対文字列として、タグ内の文字列を代替文字列として扱う。
		/// </summary>
		UseTagSearch = 0x02,

		UseTagUpperLower = 0x04,

		UseTagText = 0x08,

		UseTagNumber = 0x10,

		KeepNumberOfLine = 0x20,

		/// <summary>
		/// Standard is 0x07, all tags 0x1F; KeepNumberOfLine (0x20) belongs to neither and must be
		/// added separately.
		/// </summary>
		UseStandardTags = UseTagRegex | UseTagSearch | UseTagUpperLower,

		UseAllTags = UseTagRegex | UseTagSearch | UseTagUpperLower | UseTagText | UseTagNumber,
	}
}
