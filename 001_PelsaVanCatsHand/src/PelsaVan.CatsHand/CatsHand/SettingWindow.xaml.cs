/*
 * A settings dialog edits a MainWindow's State live. The constructor fixes each slider's range,
 * and every change of visibility reloads the sliders from State. While the window is visible, each
 * slider handler shows its value as text and writes it back into State. Size and opacity changes
 * then call VisualUpdate, and the three millisecond values call TimerUpdate. The buttons close the
 * dialog, show the version or close the main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PelsaVan.CatsHand
{
    /// <summary>
    /// 設定ウィンドウ
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// Assigned only by the MainWindow constructor. Every handler reads or writes State through
        /// it.
        /// </summary>
        readonly MainWindow _main;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public
        SettingWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// メインウィンドウの参照を受け取るコンストラクタ
        /// </summary>
        /// <param name="main">メインウィンドウの参照</param>
        public
        SettingWindow(MainWindow main)
            : this()
        {
            // The icon is the first finger image, or null if that sequence is empty.
            this.Icon = CatsHandImage.Finger.FirstOrDefault();
            this._main = main;

            // Each slider clamps its value to these bounds. So a stored value outside a range,
            // such as a finger size of 5, shows as 10 when reloaded.
            _finger_size_value.Maximum = 200;
            _finger_size_value.Minimum = 10;

            _cursor_size_value.Maximum = 200;
            _cursor_size_value.Minimum = 10;

            _hand_size_value.Maximum = 400;
            _hand_size_value.Minimum = 50;

            _hand_dist_value.Maximum = 200;
            _hand_dist_value.Minimum = 10;

            _cursor_dist_value.Maximum = 300;
            _cursor_dist_value.Minimum = 10;

            _opacity_value.Maximum = 1.00;
            _opacity_value.Minimum = 0.20;

            _anime_value.Maximum = 1000;
            _anime_value.Minimum = 10;

            _reset_value.Maximum = 3000;
            _reset_value.Minimum = 10;

            _mouse_value.Maximum = 1000;
            _mouse_value.Minimum = 10;

            // These three millisecond sliders run in reverse, so the larger value sits at the
            // start of the track.
            _anime_value.IsDirectionReversed = true;
            _reset_value.IsDirectionReversed = true;
            _mouse_value.IsDirectionReversed = true;

            // This fires on both show and hide. On show IsVisible is already true, so any value
            // that changes here passes through the handlers and is written back to State. That
            // includes a clamped one, so a finger size of 5 is stored as 10.
            this.IsVisibleChanged +=
                (d, __) =>
                {
                    _finger_size_value.Value = _main.State.FingerSize;
                    _cursor_size_value.Value = _main.State.CursorSize;

                    _hand_size_value.Value = _main.State.HandSize;
                    _hand_dist_value.Value = _main.State.HandDist;
                    _cursor_dist_value.Value = _main.State.CursorDist;
                    _opacity_value.Value = _main.State.Opacity;

                    _anime_value.Value = _main.State.Anime;
                    _reset_value.Value = _main.State.Reset;
                    _mouse_value.Value = _main.State.Mouse;
                };
        }


        /// <summary>
        /// 指サイズ変更
        /// </summary>
        void _finger_size_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This guard keeps changes made while hidden from touching State. Those include range
            // coercion in the constructor and the reload that runs on hide.
            if (!this.IsVisible)
                return;
            // F2 keeps two decimals, so 12.5 shows as "12.50 pt".
            _finger_size_text.Content = e.NewValue.ToString("F2") + " pt";
            _main.State.FingerSize = _finger_size_value.Value;
            // State is updated first so that the redraw uses the new size.
            _main.VisualUpdate();
        }

        /// <summary>
        /// カーソルサイズ変更
        /// </summary>
        void _cursor_size_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _cursor_size_text.Content = e.NewValue.ToString("F2") + " pt";
            _main.State.CursorSize = _cursor_size_value.Value;
            _main.VisualUpdate();
        }

        /// <summary>
        /// サイズ変更
        /// </summary>
        void _hand_size_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _hand_size_text.Content = e.NewValue.ToString("F2") + " pt";
            _main.State.HandSize = _hand_size_value.Value;
            _main.VisualUpdate();
        }

        /// <summary>
        /// ハンド距離変更
        /// </summary>
        void _hand_dist_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _hand_dist_text.Content = e.NewValue.ToString("F2") + " pt";
            _main.State.HandDist = _hand_dist_value.Value;
            _main.VisualUpdate();
        }

        /// <summary>
        /// カーソル距離変更
        /// </summary>
        void _cursor_dist_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _cursor_dist_text.Content = e.NewValue.ToString("F2") + " pt";
            _main.State.CursorDist = _cursor_dist_value.Value;
            _main.VisualUpdate();
        }

        /// <summary>
        /// 透過度変更
        /// </summary>
        void _opacity_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            // P1 formats the fraction as a percentage with one decimal, so 0.85 shows as 85.0
            // percent.
            _opacity_text.Content = e.NewValue.ToString("P1");
            _main.State.Opacity = _opacity_value.Value;
            _main.VisualUpdate();
        }


        /// <summary>
        /// アニメ
        /// </summary>
        void _anime_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            // The cast truncates, so 123.9 shows as "123 ms" and is stored as 123.
            _anime_text.Content = ((int)e.NewValue).ToString() + " ms";
            _main.State.Anime = (int)_anime_value.Value;
            // Timing values restart the timers through TimerUpdate rather than redrawing.
            _main.TimerUpdate();
        }

        /// <summary>
        /// リセット
        /// </summary>
        void _reset_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _reset_text.Content = ((int)e.NewValue).ToString() + " ms";
            _main.State.Reset = (int)_reset_value.Value;
            _main.TimerUpdate();
        }

        /// <summary>
        /// マウス
        /// </summary>
        void _mouse_value_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!this.IsVisible)
                return;
            _mouse_text.Content = ((int)e.NewValue).ToString() + " ms";
            _main.State.Mouse = (int)_mouse_value.Value;
            _main.TimerUpdate();
        }


        void Button_Click_OK(object sender, RoutedEventArgs e)
        {
            // Changes are already applied as the sliders move, so OK only closes the dialog and
            // there is nothing to commit.
            this.Close();
        }

        void Button_Click_VERSION(object sender, RoutedEventArgs e)
        {
            _main.ShowVersion();
        }

        void Button_Click_EXIT(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception raised while closing the main window is swallowed, so this button
                // never raises one.
                _main.Close();
            }
            catch (Exception) { }
        }
    }
}
