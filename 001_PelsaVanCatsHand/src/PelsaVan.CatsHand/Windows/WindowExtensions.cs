using System;
using System.ComponentModel;
using System.Windows;

// WPF のない環境 (Mono) でもライブラリを読み込めるように、WPF を参照する部分はライブラリではなくプログラム側に置きます。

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
