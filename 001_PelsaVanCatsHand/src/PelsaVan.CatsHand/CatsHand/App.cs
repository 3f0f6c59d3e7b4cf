/*
 * Checks for a touch tablet and stores the result in a static flag on MainWindow before it is
 * built. In mouse mode it first shows a dialog that explains how mouse actions stand in for
 * touches. It then runs the main window modally until it closes, and reports any exception from it
 * in an error box.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;

namespace PelsaVan.CatsHand
{
    static class
        _PelsaVanCatsHand
    {
        /// <summary>
        /// エントリポイント
        /// </summary>
        [STAThread]
        public static void Main()
        {
            #region タブレット入力もしくはマウス入力の判定

            // FirstOrDefault yields null when no device reports Touch, which turns the flag below
            // false.
            var touch = Tablet.TabletDevices
                .Cast<TabletDevice>()
                .Where(td => td.Type == TabletDeviceType.Touch)
                .FirstOrDefault();

            MainWindow.__touchMode = touch != null;
            var app = new MainWindow();

            if (MainWindow.__touchMode == false)
                MessageBox.Show(
                        "タッチ入力に対応したタブレットデバイスが見つからないため，" + "\r\n" +
                        "マウス入力による操作確認モードで起動します．" + "\r\n" + "\r\n" +
                        "クリック　＝　タッチ" + "\r\n" +
                        "ドラッグ　＝　スライド" + "\r\n" +
                        "ダブルクリック　＝　指を離す" + "\r\n" +
                        "（左右クリックは別々の指に対応）",
                        "タブレット用のアプリケーションです．",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);

            try
            {
                // ShowDialog blocks until the window closes, so Main ends right after it.
                app.ShowDialog();
            }
            catch (Exception ex)
            {
                // The full exception text, stack included, goes into the box in place of an
                // unhandled crash.
                MessageBox.Show(ex.ToString(), ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            #endregion
        }
    }
}
