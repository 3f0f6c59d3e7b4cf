using System;
using System.Windows.Forms;

namespace PelsaVan.Windows.Forms
{
	/// <summary>
	/// Windows Forms のフォームを扱う拡張メソッドを提供します。
	/// </summary>
	public static class FormExtensions
	{
		/// <summary>
		/// フォームの表示を値に同期させます。値が true の間は表示し、フォームを閉じる操作は非表示にして値を false にします。
		/// </summary>
		/// <param name="watcher">表示状態の値</param>
		/// <param name="form">フォーム</param>
		public static void SetSyncVisible(this ValueWatcher<bool> watcher, Form form)
		{
			watcher.ValueChanged += () => form.Visible = watcher.Value;

			FormClosingEventHandler canceler = (_, e) =>
			{
				e.Cancel = true;
				watcher.Value = false;
			};
			form.FormClosing += canceler;
			watcher.AddClosingUnbinder(() => form.FormClosing -= canceler);
		}
	}
}
