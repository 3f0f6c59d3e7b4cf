using System;
using System.Windows.Forms;

namespace PelsaVan.Text
{
	[Flags]
	public enum TextAlignment
	{
		/// <summary>
		/// Both cut flags sit far above the alignment bits, so they combine freely with any
		/// horizontal or vertical value without overlapping.
		/// </summary>
		ProhibitCutHead = 0x1000000,
		ProhibitCutTail = 0x2000000,

		/// <summary>
		/// Center is zero, meaning no horizontal bit is set. HasFlag(Center) is therefore true for
		/// every value, so test for it by equality instead.
		/// </summary>
		Center = 0x0,


		Left = 0x2,

		Right = 0x1,

		/// <summary>
		/// := Left | Right;
		/// </summary>
		HorizontalDock = Left | Right,

		Top = 0x2000,

		Bottom = 0x1000,

		/// <summary>
		/// := Top | Bottom;
		/// </summary>
		VerticalDock = Top | Bottom,

		/// <summary>
		/// := Top | Left;
		/// </summary>
		TopLeft = Top | Left,

		/// <summary>
		/// := Top | Right;
		/// </summary>
		TopRight = Top | Right,

		/// <summary>
		/// := Top;
		/// </summary>
		TopCenter = Top,

		/// <summary>
		/// := Bottom | Left;
		/// </summary>
		BottomLeft = Bottom | Left,

		/// <summary>
		/// := Bottom | Right;
		/// </summary>
		BottomRight = Bottom | Right,

		/// <summary>
		/// := Bottom;
		/// </summary>
		BottomCenter = Bottom,

		/// <summary>
		/// := Left;
		/// </summary>
		CenterLeft = Left,

		/// <summary>
		/// := Right;
		/// </summary>
		CenterRight = Right,

		/// <summary>
		/// := Left; (ProhibitCutHead: 幅を超えるとき先頭を残す)
		/// </summary>
		HorizontalOverWidthLeft = Left,

		/// <summary>
		/// := Right; (ProhibitCutTail: 幅を超えるとき末尾を残す)
		/// </summary>
		HorizontalOverWidthRight = Right,
	}
}
