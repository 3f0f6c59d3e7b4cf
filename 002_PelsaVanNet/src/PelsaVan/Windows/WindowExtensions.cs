using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

// WPF のない環境 (Mono) では Window を引数に持つメソッドのリフレクション (GetCustomAttributes など) が失敗するので、
// このクラスは公開せず、使うプログラムにだけ見せます。
[assembly: InternalsVisibleTo("CatsHand")]

namespace PelsaVan.Windows
{
	/// <summary>
	/// WPF のウィンドウを扱う拡張メソッドを提供します。
	/// </summary>
	internal static class WindowExtensions
	{
		/// <summary>
		/// ウィンドウの表示を値に同期させます。値が true の間は表示し、ウィンドウを閉じる操作は非表示にして値を false にします。
		/// </summary>
		/// <param name="watcher">表示状態の値</param>
		/// <param name="window">ウィンドウ</param>
		public static void SetSyncVisible(this ValueWatcher<bool> watcher, Window window)
		{
			watcher.ValueChanged += () =>
			{
				if (watcher.Value) {
					window.Show();
				} else {
					window.Hide();
				}
			};

			CancelEventHandler canceler = (_, e) =>
			{
				e.Cancel = true;
				watcher.Value = false;
			};
			window.Closing += canceler;
			watcher.AddClosingUnbinder(() => window.Closing -= canceler);
		}
	}
}
