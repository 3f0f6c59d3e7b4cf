/*
 * Builds a hidden Windows Forms dialog describing the running program. The entry assembly's
 * details are written into a StringWriter by WriteInformation, and that text fills a read-only
 * multiline TextBox docked across the form.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelsaVan.Reflection;

namespace PelsaVan.Resources
{
	/// <summary>
	/// アプリケーションのロゴを提供します。
	/// </summary>
	public static class Logo
	{
		/// <summary>
		/// ロゴの画面を提供します。
		/// </summary>
		public static class Image
		{
			/// <summary>
			/// 実行中のアプリケーションの製品とバージョンの情報を表示するフォームを、非表示のまま作成します。
			/// </summary>
			/// <param name="owner">所有するフォーム、ない場合は null</param>
			/// <param name="environment">実行環境 (プロセス, OS, PC, ユーザー) の情報も表示する場合は true</param>
			/// <returns>バージョン情報のフォーム</returns>
			public static Form VersionView(Form owner, bool environment)
			{
				var assembly = Assembly.GetEntryAssembly();
				var writer = new StringWriter();
				// With environment true the wider format is written, otherwise only the assembly
				// part.
				writer.WriteInformation(assembly, environment ? AssemblyInfoFormats.CompoundAll : AssemblyInfoFormats.CompoundAssembly);

				var form = new Form
				{
					Owner = owner,
					Text = assembly.GetProductName() + " のバージョン情報",
					ClientSize = new System.Drawing.Size(400, 240),
					StartPosition = FormStartPosition.CenterScreen,
					MinimizeBox = false,
					MaximizeBox = false,
				};
				// Dock Fill makes the text box grow with the client area.
				form.Controls.Add(new TextBox
				{
					Multiline = true,
					ReadOnly = true,
					Dock = DockStyle.Fill,
					Text = writer.ToString(),
				});
				// The form is returned unshown; the caller decides between Show and ShowDialog and
				// disposes it.
				return form;
			}
		}
	}
}
