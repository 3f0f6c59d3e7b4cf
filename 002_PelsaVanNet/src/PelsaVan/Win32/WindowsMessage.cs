using System;

namespace PelsaVan.Win32
{
	/// <summary>
	/// Windows のウィンドウメッセージ
	/// </summary>
	public enum WindowsMessage
	{
		WM_MOUSEACTIVATE = 0x0021,
		WM_HOTKEY = 0x0312,
	}
}
