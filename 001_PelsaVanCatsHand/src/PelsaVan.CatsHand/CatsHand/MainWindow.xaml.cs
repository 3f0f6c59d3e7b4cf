/*
 * Runs a full-window overlay where two finger markers, placed by touch or by mouse, set the
 * position of a cursor, a middle-finger image and a hand image drawn between them. Down and up
 * handlers move the markers and update the shared offset _l_to_r. Releases record screen positions
 * in _down_point and _up_point. When no marker remains, a chain of one-shot timers sends a
 * synthetic press and release at those positions, with an optional extra click, then restores the
 * canvas background. Settings load from an XML file at construction and are saved when the window
 * closes. F9 toggles the settings window.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Controls;
using PelsaVan.Win32;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using Key = System.Windows.Input.Key;
using Keys = System.Windows.Forms.Keys;
using Vector = System.Windows.Vector;
using Point = System.Windows.Point;
using Timer = System.Windows.Forms.Timer;
using System.Windows.Input;

using PelsaVan.Windows;
using PelsaVan.IO;
using System.Windows.Markup;

using PelsaVan.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PelsaVan.Resources;
using System.Windows.Threading;
using PelsaVan.Reflection;

namespace PelsaVan.CatsHand
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Read only by the constructor, so changing it after a window is built has no effect on
        /// that window.
        /// </summary>
        public static bool __touchMode = false;
        /// <summary>
        /// Marks a position as not pending; callers test X with double.IsNaN because NaN never
        /// compares equal to itself.
        /// </summary>
        private static readonly Point __nan = new Point(double.NaN, double.NaN);

        /// <summary>
        /// Sizes and distances are radii and offsets used by VisualUpdate. Anime, Reset and Mouse
        /// are timer intervals in milliseconds, applied by TimerUpdate.
        /// </summary>
        [Serializable()]
        public class StateSetting
        {
            public double CursorSize = 20;
            public double FingerSize = 60;
            public double HandSize = 140;
            public double HandDist = 30;
            public double CursorDist = 60;
            public double Opacity = 0.7;

            public int Anime = 200;
            public int Reset = 500;
            public int Mouse = 100;
        }

        /// <summary>
        /// Wraps one Image on CanvasMain so that Point is the image's centre, Rotation turns it
        /// about that centre, and ImageIndex picks one frame of the bitmap sequence.
        /// </summary>
        private class ImagePoint
        {
            protected readonly MainWindow _owner;
            private readonly ReadOnlyCollection<BitmapImage> _images;
            private readonly System.Windows.Controls.Image _element = new System.Windows.Controls.Image();
            private readonly MatrixTransform _matrix = new MatrixTransform();
            private Point _point = new Point();
            private double _rot;
            private int _index;
            public ImagePoint(MainWindow owner, ReadOnlyCollection<BitmapImage> images)
            {
                this._owner = owner;
                this._images = images;

                // The transform is attached before the element is added, so every later position
                // or rotation change goes only through the matrix.
                this._element.RenderTransform = this._matrix;
                this._owner.CanvasMain.Children.Add(this._element);
                this.Visible = false;
                // Needs at least one image, because ImageIndex takes the value modulo the image
                // count.
                this.ImageIndex = 0;
            }

            public System.Windows.Controls.Image Element { get { return this._element; } }

            public bool Visible
            {
                get { return this._element.Visibility == Visibility.Visible; }
                set { this._element.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
            }

            /// <summary>
            /// The radius is half the width. Setting it resizes the element to a 2R square and
            /// reassigns Point, because the matrix offset depends on R. With Point (100,100) and R
            /// 20, the top-left lands at (80,80).
            /// </summary>
            public double R
            {
                get { return this._element.Width / 2; }
                set
                {
                    var p = Point;
                    this._element.Width = value * 2;
                    this._element.Height = value * 2;
                    this.Point = p;
                }
            }



            public Point Point
            {
                get { return this._point; }
                set { this._point = value; this.MatrixUpdate(); }
            }
            public double Rotation
            {
                get { return this._rot; }
                set { this._rot = value; this.MatrixUpdate(); }
            }

            /// <summary>
            /// The vector runs from the target to this point, and Atan2(X, Y) measures from the Y
            /// axis, so the image's top faces the target. A target straight above gives vec (0,+),
            /// which is 0 degrees. A target to the right gives vec (−,0), so Atan2 is −90 degrees
            /// and the rotation is +90, a clockwise turn.
            /// </summary>
            public void SetDirectionTo(Point point)
            {
                var vec = -(point - this._point);
                this._rot = -Math.Atan2(vec.X, vec.Y) * 180 / Math.PI;
                this.MatrixUpdate();
            }

            private void MatrixUpdate()
            {
                // Translates so the centre sits at Point, then rotates about that same point, so
                // rotation never moves the centre.
                var m = new Matrix(1, 0, 0, 1, this._point.X - this.R, this._point.Y - this.R);
                m.RotateAt(this._rot, this._point.X, this._point.Y);
                this._matrix.Matrix = m;
            }

            public int ImageIndex
            {
                get { return this._index; }
                set
                {
                    // Wraps any value into range: with 3 images, 5 becomes 2, and −1 becomes 1,
                    // since −1 % 3 is −1.
                    this._index = Math.Abs(value % this._images.Count);
                    this._element.Source = this._images[this._index];
                    this._element.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Marker slots: FirstRight takes the right mouse button or the first touch, and SecondLeft
        /// takes any other button or the second touch.
        /// </summary>
        private enum DownType
        {
            FirstRight = 0,
            SecondLeft = 1,
        }

        /// <summary>
        /// A marker drawn with the finger images, where even frame indices show it held and odd
        /// ones show it released.
        /// </summary>
        private class DownPoint : ImagePoint
        {
            private readonly DownType _type;
            private bool _active = true;

            public DownPoint(MainWindow owner, DownType type) : base(owner, CatsHandImage.Finger)
            {
                this._type = type;
                this.R = 80;
                this.Visible = false;
                // The base constructor set frame 0, so this switches to frame 1, the released
                // frame.
                this.Active = false;
            }

            public DownType Type { get { return this._type; } }

            public bool Active
            {
                get { return this._active; }
                set
                {
                    this._active = value;
                    // Clears the low bit and then sets it only when inactive, keeping the frame
                    // pair: frame 2 becomes 3 when released and stays 2 when held.
                    this.ImageIndex &= ~1;
                    this.ImageIndex |= this._active ? 0 : 1;
                }
            }
        }

        private readonly StateSetting _state = new StateSetting();

        /// <summary>
        /// The animation timer spins the cursor. The click, click1 and click2 timers form the
        /// synthetic click chain, and the visible timer ends it by restoring the background.
        /// </summary>
        private readonly Timer _timer_to_animation = new Timer();
        private readonly Timer _timer_to_visible = new Timer();
        private readonly Timer _timer_to_click = new Timer();
        private readonly Timer _timer_to_click1 = new Timer();
        private readonly Timer _timer_to_click2 = new Timer();
        /// <summary>
        /// Each flag is tied to the visibility of a window by SetSyncVisible in VersionSetting.
        /// </summary>
        private readonly ValueWatcher<bool> _version = new ValueWatcher<bool>();
        private readonly ValueWatcher<bool> _setting = new ValueWatcher<bool>();

        /// <summary>
        /// Chooses which button the synthetic clicks use; MiddleFingerDown toggles it.
        /// </summary>
        private bool _click_left = true;
        /// <summary>
        /// Set when an already visible marker is pressed again; it makes the click chain add a
        /// third click.
        /// </summary>
        private bool _double_click;


        private readonly MainWindow.ImagePoint _cp;
        private readonly MainWindow.ImagePoint _fp;
        private readonly MainWindow.ImagePoint _hp;
        private readonly IDictionary<DownType, DownPoint> _dp;
        // 左～～タブ右ボタン
        private Vector _l_to_r = new Vector();
        // クリック時の位置
        private Point _up_point = __nan;
        /// <summary>
        /// Screen positions for the synthetic press and release, set by CanvasMain_TouchUp and
        /// cleared to __nan once sent.
        /// </summary>
        private Point _down_point = __nan;

        private readonly Brush __trans = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
        /// <summary>
        /// While the cursor is shown the canvas uses the fully transparent brush; the visible timer
        /// switches back to this alpha-160 brush after a click chain.
        /// </summary>
        private readonly Brush __visible = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255));

        [DllImport("user32.dll")]
        private static extern Int32 GetWindowLong(IntPtr hwnd, Int32 index);
        [DllImport("user32.dll")]
        private static extern Int32 SetWindowLong(IntPtr hwnd, Int32 index, Int32 newStyle);

        private const Int32 GWL_EXSTYLE = -20;
        private const Int32 WS_EX_NOACTIVATE = 0x08000000;

        /// <summary>
        /// The window handle exists only from here on. WS_EX_NOACTIVATE is ORed into the current
        /// extended style so that clicking the overlay does not activate it.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var h = new WindowInteropHelper(this).Handle;
            var exStyle = GetWindowLong(h, GWL_EXSTYLE);
            SetWindowLong(h, GWL_EXSTYLE, exStyle | WS_EX_NOACTIVATE);
        }

        private static IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            var wm = (WindowsMessage)msg;
            switch (wm)
            {
                case WindowsMessage.WM_MOUSEACTIVATE:
                    {
                        handled = true;
                        return new IntPtr((int)wm);
                    }
            }

            Console.WriteLine(DateTime.Now.ToString("mm:ss.ff") + "  :  " + wm);
            return IntPtr.Zero;
        }

        public MainWindow()
        {
            // Images are added to the canvas in this order, so later ones draw above earlier ones:
            // cursor over finger over hand, and the markers above them all.
            this.InitializeComponent();

            this._hp = new ImagePoint(this, CatsHandImage.Hand);
            this._fp = new ImagePoint(this, CatsHandImage.Finger);
            this._cp = new ImagePoint(this, CatsHandImage.Cursor);
            // Builds one marker for each DownType value, keyed by that value.
            this._dp = typeof(DownType).GetEnumValues().Cast<DownType>().ZipValue(type => new DownPoint(this, type)).ToDictionary();

            if (__touchMode)
                this.CanvasMain_TouchSetting();
            else
                this.CanvasMain_MouseSetting();

            {
                // With no initializer file, nothing is loaded or saved. A null load result keeps
                // the defaults, and load errors are printed and also keep the defaults.
                var io = Files.SerialXml<StateSetting>();
                var file = Files.InitializerFile(this.GetType().Name);
                if (file != null)
                {
                    if (file.Exists)
                        try { this._state = io.Load(file, null) ?? this._state; }
                        catch (Exception e) { Console.WriteLine(e.Message); }

                    this.Closed += (_, __) => { io.Save(file, this._state); };
                }
            }

            this.VersionSetting();
            // TimerSetting attaches the tick handlers and TimerUpdate applies the loaded
            // intervals; both run before the animation timer is started.
            this.TimerSetting();
            this.TimerUpdate();
            // F9 flips the settings flag, minimizing the overlay while settings are shown and
            // maximizing it again when they are hidden.
            Mfc.SetGlobalHotKey(Keys.F9, () => { this._setting.Value = !this._setting.Value; if (this._setting.Value) this.WindowState = WindowState.Minimized; else this.WindowState = WindowState.Maximized; return true; });
            this._timer_to_animation.Enabled = true;
        }



        public StateSetting State { get { return this._state; } }



        public void VisualUpdate()
        {
            this.Opacity = this._state.Opacity;
            // The finger radius is doubled while at most one marker is visible.
            double fr = this.DownCount <= 1 ? this._state.FingerSize * 2 : this._state.FingerSize;
            _cp.R = this._state.CursorSize;
            _fp.R = fr;
            foreach (var dip in this._dp.SelectValue()) dip.R = fr;
            // Skipped while the two markers coincide or have never been separated, since
            // normalizing a zero vector gives NaN.
            if (_l_to_r.Length > 0)
            {
                var dp1 = this._dp[DownType.FirstRight];
                var dp2 = this._dp[DownType.SecondLeft];

                var l_to_r_v = new Vector(-_l_to_r.Y, _l_to_r.X);
                l_to_r_v.Normalize();
                // Everything sits on the perpendicular through the markers' midpoint. With
                // defaults and markers at (0,0) and (200,0), the perpendicular is (0,1) and the
                // cursor goes to (100, 60+120) = (100,180). The finger goes to (100, 30+33.3−30) =
                // (100,33.3), and the hand to (100,−80) with R ≈ 93.7.
                _cp.Point = dp1.Point + _l_to_r / 2 + l_to_r_v * (_state.CursorDist + _l_to_r.Length * (_state.CursorDist / 100));
                _fp.Point = dp1.Point + _l_to_r / 2 + l_to_r_v * (_state.HandDist + _l_to_r.Length / 6 - fr / 2);
                _hp.Point = dp1.Point + _l_to_r / 2 + l_to_r_v * (-_state.HandDist - _l_to_r.Length / 4);
                _hp.R = Math.Sqrt(_l_to_r.Length * _state.HandSize) * _state.HandSize / 250.0;

                _fp.SetDirectionTo(_cp.Point);
                _hp.SetDirectionTo(_cp.Point);
                // Each marker is aimed at the cursor shifted by the marker offset, so the two
                // fingers lean toward it from either side.
                dp1.SetDirectionTo(_cp.Point - _l_to_r);
                dp2.SetDirectionTo(_cp.Point + _l_to_r);
            }
        }
        public void TimerUpdate()
        {
            this._timer_to_animation.Interval = this._state.Anime;
            this._timer_to_visible.Interval = this._state.Reset;
            this._timer_to_click.Interval = this._state.Mouse;
            this._timer_to_click1.Interval = this._state.Mouse;
            // Integer division: 100 becomes 25. Windows Forms timers reject an interval below 1,
            // so any Mouse value under 4 throws here.
            this._timer_to_click2.Interval = this._state.Mouse / 4;
        }
        private void TimerSetting()
        {
            // 時間で処理
            this._timer_to_animation.Tick += (_, __) =>
            {
                // The step grows with the animation interval: an Anime of 200 gives 5 × (1 + 20) =
                // 105 degrees per tick.
                this._cp.Rotation += 5 * (1 + this._state.Anime / 10 % 50);
            };
            // Each timer in the chain disables itself, so each runs once per release. The press is
            // sent if one is pending; then the release follows after another Mouse interval, or
            // the chain ends.
            this._timer_to_click.Tick += (_, __) =>
            {
                this._timer_to_click.Enabled = false;
                if (!double.IsNaN(this._down_point.X))
                {
                    Mfc.SendMousePoint((int)this._down_point.X, (int)this._down_point.Y);
                    Mfc.SendMouseClick(this._click_left, true);
                }
                this._down_point = MainWindow.__nan;
                if (!double.IsNaN(this._up_point.X))
                {
                    this._timer_to_click1.Enabled = true;
                }
                else
                {
                    this._timer_to_visible.Enabled = true;
                }
            };
            this._timer_to_click1.Tick += (_, __) =>
            {
                this._timer_to_click1.Enabled = false;
                if (!double.IsNaN(this._up_point.X))
                {
                    Mfc.SendMousePoint((int)this._up_point.X, (int)this._up_point.Y);
                    Mfc.SendMouseClick(this._click_left, false);
                }
                this._up_point = MainWindow.__nan;
                // A pending double click adds one more click after a quarter interval before the
                // background is restored.
                if (this._double_click)
                {
                    this._timer_to_click2.Enabled = true;
                }
                else
                {
                    this._timer_to_visible.Enabled = true;
                }
            };
            this._timer_to_click2.Tick += (_, __) =>
            {
                this._timer_to_click2.Enabled = false;
                Mfc.SendMouseClick(this._click_left);
                this._timer_to_visible.Enabled = true;
            };
            this._timer_to_visible.Tick += (_, __) =>
            {
                this._timer_to_visible.Enabled = false;
                this.CanvasMain.Background = this.__visible;
                this.CanvasMain.InvalidateVisual();
            };
        }



        public void ShowVersion()
        {
            this._version.Value = !this._version.Value;
        }
        /// <summary>
        /// Binds the version form and the settings window to their flags, so toggling a flag shows
        /// or hides the matching window.
        /// </summary>
        private void VersionSetting()
        {
            var versionForm = Logo.Image.VersionView(null, true);
            versionForm.TopMost = true;
            versionForm.ShowInTaskbar = false;
            this._version.SetSyncVisible(versionForm);

            var settingWindow = new SettingWindow(this);
            settingWindow.Topmost = true;
            settingWindow.ShowInTaskbar = false;
            this._setting.SetSyncVisible(settingWindow);
            this._setting.ValueChanged += () =>
            {
                // The version form can stay visible only while the settings window is visible.
                this._version.Value &= this._setting.Value;
                if (!this._setting.Value)
                {
                    foreach (var dp in this._dp.SelectValue()) dp.Visible = false;
                    // With every marker hidden, Update hides the cursor and starts the click
                    // timer, which sends any press or release still pending.
                    this.Update();
                }
            };
        }

        protected override void OnClosed(EventArgs e)
        {
            this._version.UnbindClosingCanceler();
            this._setting.UnbindClosingCanceler();
            base.OnClosed(e);
        }

        private void MiddleFingerDown()
        {
            this._click_left = !this._click_left;
            // Finger frame 0 marks left-button mode and frame 1 marks right-button mode.
            this._fp.ImageIndex = this._click_left ? 0 : 1;
        }
        private void HandDown()
        {
            this._setting.Value = !this._setting.Value;
        }

        private void CanvasMain_TouchSetting()
        {
            this.CanvasMain.TouchDown += (_, e) =>
            {
                int DownCount = this.DownCount;
                // Only two markers exist, so a third simultaneous touch on the empty canvas is
                // ignored.
                if (DownCount >= 2) return;

                var type = DownCount == 0 ? DownType.FirstRight : DownType.SecondLeft;
                var dp = this._dp[type];
                this.CanvasMain_TouchDown(dp, e
                    .GetTouchPoint(null)
                    .Position);
            };
            foreach (var d in this._dp.SelectValue())
            {
                d.Element.TouchDown += (_, e) =>
                {
                    // Marked handled so that the bubbling event does not also reach the canvas
                    // handler and start a second marker.
                    e.Handled = true;
                    this.CanvasMain_TouchDown(d, e
                        .GetTouchPoint(null)
                        .Position);
                };

                d.Element.TouchMove += (_, e) => this.CanvasMain_TouchMove(d, e
                    .GetTouchPoint(null)
                    .Position);

                d.Element.TouchUp += (_, __) => this.CanvasMain_TouchUp(d);

                d.Element.TouchLeave += (_, __) =>
                {
                };
            }
            this._hp.Element.TouchDown += (_, __) => this.HandDown();
            this._fp.Element.TouchDown += (_, __) => this.MiddleFingerDown();
        }
        private void CanvasMain_MouseSetting()
        {
            // A double-click on a marker releases it, but the same button event bubbles on to the
            // canvas handler. skip1 makes that handler ignore it once.
            bool skip1 = false;
            this.CanvasMain.MouseDown += (_, e) =>
            {
                if (skip1) { skip1 = false; return; }

                if (this.DownCount >= 2) return;
                var type = e.ChangedButton == MouseButton.Right ? DownType.FirstRight : DownType.SecondLeft;
                var dp = this._dp[type];
                this.CanvasMain_TouchDown(dp, e
                    .GetPosition(null));
            };
            foreach (var d in this._dp.SelectValue())
            {
                d.Element.MouseDown += (_, e) =>
                {
                    // A marker reacts only to its own button: right for FirstRight, any other for
                    // SecondLeft.
                    if ((e.ChangedButton == MouseButton.Right ? DownType.FirstRight : DownType.SecondLeft) != d.Type) return;
                    if (e.ClickCount == 2)
                    {
                        this.CanvasMain_TouchUp(d);
                        skip1 = true;
                    }
                    else if (!d.Active)
                        this.CanvasMain_TouchDown(d, e
                            .GetPosition(null));
                };

                d.Element.MouseMove += (_, e) =>
                {
                    // Drags only while the marker's own button is held.
                    if ((d.Type == DownType.FirstRight ? e.RightButton : e.LeftButton) == MouseButtonState.Pressed)
                        this.CanvasMain_TouchMove(d, e.GetPosition(null));
                };
            }
            this._hp.Element.MouseDown += (_, __) => this.HandDown();
            this._fp.Element.MouseDown += (_, __) => this.MiddleFingerDown();
        }

        /// <summary>
        /// Pressing a marker that is already shown marks a double click and shows frame 2.
        /// Otherwise the marker is placed at the point, drags its partner, appears on frame 0, and
        /// the visibility and cursor state is refreshed.
        /// </summary>
        private void CanvasMain_TouchDown(MainWindow.DownPoint d, Point point)
        {
            d.Active = true;
            if (d.Visible)
            {
                d.ImageIndex = 2;
                this._double_click = true;
            }
            else
            {
                d.Point = point;
                this.MovePoints(d.Type);
                d.Visible = true;
                d.ImageIndex = 0;
                this._double_click = false;
                this.Update();
            }
        }
        private void CanvasMain_TouchMove(MainWindow.DownPoint d, Point point)
        {
            d.Point = point;
            this.MovePoints(d.Type);
        }
        private void CanvasMain_TouchUp(MainWindow.DownPoint d)
        {
            // With fewer than two markers there is no cursor, so releasing one only deactivates it
            // and minimizes the overlay.
            if (!this._cp.Visible)
            {
                d.Active = false;
                this.Update();
                this.WindowState = WindowState.Minimized;
                return;
            }

            switch (d.Type)
            {
                // Releasing FirstRight after SecondLeft is already up records the release position
                // at the cursor. If SecondLeft is still held, no release is recorded.
                case DownType.FirstRight:
                    {
                        var dd = this._dp[DownType.SecondLeft];
                        if (!dd.Active)
                            this._up_point = this.CanvasMain.PointToScreen(this._cp.Point);
                        else
                            this._up_point = MainWindow.__nan;
                    }
                    break;
                // Releasing SecondLeft while FirstRight is held records the press position. So
                // holding FirstRight, lifting SecondLeft and then lifting FirstRight sends a press
                // and then a release at the cursor.
                case DownType.SecondLeft:
                    {
                        var dd = this._dp[DownType.FirstRight];
                        if (dd.Active)
                            this._down_point = this.CanvasMain.PointToScreen(this._cp.Point);
                        else
                            this._down_point = MainWindow.__nan;
                    }
                    break;
            }
            d.Active = false;
            this.Update();
        }
        /// <summary>
        /// A moved marker drags its partner by the stored offset unless the partner is held. Then
        /// the offset is recomputed. With an offset of (200,0) and FirstRight moved to (50,50), an
        /// unheld SecondLeft goes to (250,50) and the offset stays the same.
        /// </summary>
        private void MovePoints(DownType type)
        {
            var dp1 = this._dp[DownType.FirstRight];
            var dp2 = this._dp[DownType.SecondLeft];
            if (type == DownType.FirstRight)
            {
                if (!dp2.Active)
                    dp2.Point = dp1.Point + this._l_to_r;
            }
            else
            {
                if (!dp1.Active)
                    dp1.Point = dp2.Point - this._l_to_r;
            }
            this._l_to_r = dp2.Point - dp1.Point;

            this.VisualUpdate();
        }




        /// <summary>
        /// Refreshes the geometry first. If no marker is both visible and held, all markers are
        /// hidden.
        /// </summary>
        private void Update()
        {
            this.VisualUpdate();
            {
                int ActiveDownCount = this.ActiveDownCount;
                foreach (var dp in this._dp.SelectValue())
                    dp.Visible = ActiveDownCount != 0 && dp.Visible;
                // 未接続のハンドを削除
            }

            {
                int DownCount = this.DownCount;
                // The cursor, finger and hand appear only when both markers are visible. Once none
                // are visible, the click timer starts the synthetic click chain.
                this._cp.Visible = DownCount >= 2;
                this._fp.Visible = this._cp.Visible;
                this._hp.Visible = this._cp.Visible;
                if (this._cp.Visible)
                {
                    this.CanvasMain.Background = this.__trans;
                }
                this.CanvasMain.InvalidateVisual();

                if (DownCount == 0)
                    this._timer_to_click.Enabled = true;
            }
        }



        /// <summary>
        /// Counts visible markers; ActiveDownCount below counts those that are also held.
        /// </summary>
        private int DownCount
        {
            get { return this._dp.Count(pair => pair.Value.Visible); }
        }
        private int ActiveDownCount
        {
            get { return this._dp.Count(pair => pair.Value.Visible && pair.Value.Active); }
        }
    }
}
