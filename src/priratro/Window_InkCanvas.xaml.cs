/*
 * Shows a full-screen, topmost overlay window whose InkCanvas holds freehand ink, shapes, check
 * and cross marks, text boxes and images. ChangeInkCanvasModel records the DrawMode in _mode,
 * picks the InkCanvas editing mode and decides whether mouse input passes through the window by
 * swapping its extended window style. The mouse handlers then branch on _mode: a left press stamps
 * a mark or starts a shape, each move replaces the previous preview stroke, and in Image mode a
 * right-button drag marks a screen region that is captured into an image item. Held keys build up
 * in _pressKey, which the drawing and wheel handlers search for Shift and Ctrl, and a 10 ms timer
 * fades the on-screen indicators.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ralvoto.Utils;

namespace priratro
{
    /// <summary>
    /// 父窗口 - inkCanvas画板
    /// </summary>
    public partial class Window_InkCanvas : Window
    {
        /// <summary>
        /// Static flag checked only by the left-button handler; while it is false, left clicks on
        /// the canvas place nothing and start no shape.
        /// </summary>
        public static bool _myInk_CanTouch = true;

        /// <summary>
        /// Used to overwrite the window's extended style (GWL_EXSTYLE) when turning mouse
        /// pass-through on or off.
        /// </summary>
        [DllImport("user32", EntryPoint = "SetWindowLong")]
        private static extern uint SetWindowLong(nint hwnd, int nIndex, uint dwNewLong);

        [DllImport("user32", EntryPoint = "GetWindowLong")]
        private static extern uint GetWindowLong(nint hwnd, int nIndex);

        /// <summary>
        /// Frees the GDI bitmap handle that GetHbitmap creates during a screen capture.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Pen opacity as a percentage. Alpha is computed as _opacity * 255 / 100 in integer math,
        /// so 50 gives 127; a value above 100 goes past 255, and Convert.ToByte then throws
        /// OverflowException.
        /// </summary>
        public int _opacity = 50;

        /// <summary>
        /// Current tool. None matches no case in ChangeInkCanvasModel, so choosing it changes no
        /// editing mode or pass-through state.
        /// </summary>
        public DrawMode _mode = DrawMode.None;
        /// <summary>
        /// Preview stroke added on the last mouse move. It is removed before the next preview is
        /// added, and it is set to null on a new press so the finished shape stays on the canvas.
        /// </summary>
        private Stroke _drawerLastStroke;
        /// <summary>
        /// Copy of the strokes taken when drawing is hidden. It is null whenever no hidden strokes
        /// are waiting to be restored.
        /// </summary>
        private StrokeCollection _strokeCollectionBackUp;
        /// <summary>
        /// Canvas point where the left button went down. Shapes are anchored here, and check and
        /// cross marks are centred on it.
        /// </summary>
        private Point _drawerIntPos;
        /// <summary>
        /// True from a left press in Line, Arrow, Rectangle or Circle mode until the left button is
        /// released; only while it is true does mouse move build preview strokes.
        /// </summary>
        private bool _drawerIsMove = false;
        /// <summary>
        /// Cleared in Text and Image modes, where the wheel handler must not resize the pen or
        /// change its colour or opacity.
        /// </summary>
        public bool _pen_w_h_CanChange = true;
        // 窗口穿透需要的参数
        private const uint WS_EX_LAYERED = 0x00080000u;

        /// <summary>
        /// The overlay is fixed in size, kept above other windows and left off the taskbar; its
        /// size and position are set later, in initUI.
        /// </summary>
        public Window_InkCanvas()
        {
            InitializeComponent();
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Set through PutMainWin. The wheel handler calls it, so it must be set before the first
        /// wheel event or that handler throws NullReferenceException.
        /// </summary>
        MainWindow mWin;
        public void PutMainWin(MainWindow mw)
        {
            mWin = mw;
        }

        private const int WS_EX_TRANSPARENT = 0x00000020;
        private const int GWL_EXSTYLE = (-20);
        /// <summary>
        /// Filled in by SetPenetrate. ToggleFormPenetrate, SetUIPenetrate and CancelUIPenetrate
        /// read the current style through it.
        /// </summary>
        private nint hwnd;
        /// <summary>
        /// The window's extended style as read before pass-through was first applied. Zero means it
        /// has not been read yet; once set it is never read again, so every restore returns to that
        /// first value.
        /// </summary>
        private uint OldState = 0;

        /// <summary>
        /// Saves the original style the first time it runs, then replaces the whole extended style
        /// with only transparent and layered. Mouse clicks then reach the windows underneath, and
        /// any other extended-style bits stay off until OldState is written back.
        /// </summary>
        public void SetPenetrate()
        {

            hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            OldState = OldState == 0 ? GetWindowLong(hwnd, GWL_EXSTYLE) : OldState;
            SetWindowLong(hwnd, GWL_EXSTYLE, WS_EX_TRANSPARENT | WS_EX_LAYERED);

            // 获取和设置窗体属性 WS_EX_TRANSPARENT, WS_EX_TOOLWINDOW, WS_EX_APPWINDOW, WS_EX_LAYERED
            // GetWindowLong()，SetWindowLong()
        }
        /// <summary>
        /// The window is treated as not passing input through when its current style equals the
        /// saved one. In that case pass-through is applied; otherwise the saved style is restored.
        /// </summary>
        public void ToggleFormPenetrate()
        {

            if (OldState == GetWindowLong(hwnd, GWL_EXSTYLE))
            {
                SetPenetrate();
            }
            else
            {
                SetWindowLong(hwnd, GWL_EXSTYLE, OldState);
            }
        }

        /// <summary>
        /// Applies pass-through only when the saved style is still in place, so repeated calls
        /// leave an already pass-through window as it is.
        /// </summary>
        public void SetUIPenetrate()
        {

            if (OldState == GetWindowLong(hwnd, GWL_EXSTYLE))
            {
                SetPenetrate();
            }
        }

        /// <summary>
        /// Writes the saved style back only when the current style differs from it, which makes the
        /// window receive mouse input again.
        /// </summary>
        public void CancelUIPenetrate()
        {
            if (OldState != GetWindowLong(hwnd, GWL_EXSTYLE))
            {
                SetWindowLong(hwnd, GWL_EXSTYLE, OldState);
            }
        }

        /// <summary>
        /// Covers the work-area width and the full primary-screen height from the top-left corner.
        /// The window starts in pass-through, so the desktop stays usable until a drawing tool is
        /// chosen.
        /// </summary>
        private void initUI()
        {
            Width = SystemParameters.WorkArea.Width;
            Height = SystemParameters.PrimaryScreenHeight;
            Top = 0;
            Left = 0;
            SetUIPenetrate();
            initStyle();
        }

        /// <summary>
        /// Default pen: red at _opacity percent (127 alpha for 50), a 5×5 rectangular tip, and no
        /// curve fitting or pressure.
        /// </summary>
        private void initStyle()
        {
            var targetColor = Colors.Red;
            targetColor.A = Convert.ToByte(_opacity * 255 / 100);
            myInk.DefaultDrawingAttributes = new DrawingAttributes
            {
                Color = targetColor,
                Width = 5,
                Height = 5,
                StylusTip = StylusTip.Rectangle,
                FitToCurve = false,
                IsHighlighter = false,
                IgnorePressure = true,
            };
        }

        /// <summary>
        /// Every call first clears the previous mode's side effects: the custom cursor, text and
        /// image editing, the wheel lock and the capture grid. The selected case then sets only
        /// what that tool needs.
        /// </summary>
        public void ChangeInkCanvasModel(DrawMode mode)
        {
            _mode = mode;
            myInk.UseCustomCursor = false;
            Change_thumb_rtb_style(false);
            Change_thumb_Img_style(false);
            _pen_w_h_CanChange = true;
            _grid_capture.Visibility = Visibility.Hidden;
            switch (mode)
            {
                // Cursor mode leaves EditingMode as it was and only turns pass-through on, so
                // clicks go to the windows underneath.
                case DrawMode.Cursor:
                    SetUIPenetrate();
                    break;

                case DrawMode.Pen:
                    myInk.EditingMode = InkCanvasEditingMode.Ink;
                    myInk.UseCustomCursor = true;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Select:
                    myInk.EditingMode = InkCanvasEditingMode.Select;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Rubber:
                    myInk.EditingMode = InkCanvasEditingMode.EraseByStroke;
                    CancelUIPenetrate();
                    break;

                // Re-enables editing on all text items and gives focus to the most recently added
                // one.
                case DrawMode.Text:
                    Change_thumb_rtb_style(true);
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    ////最后一个增加后自动选中
                    if (_all_thumb_rtb.Count > 0)
                    {
                        _all_thumb_rtb[_all_thumb_rtb.Count - 1].GotFocusFunc();
                    }

                    _pen_w_h_CanChange = false;
                    CancelUIPenetrate();
                    break;

                // Images become clickable again, the capture border elements are reset, and the
                // capture grid is shown so a right-button drag can mark a screen region.
                case DrawMode.Image:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    _pen_w_h_CanChange = false;
                    Change_thumb_Img_style(true);
                    initCapture();
                    _grid_capture.Visibility = Visibility.Visible;
                    CancelUIPenetrate();
                    break;

                // In the shape and mark modes the InkCanvas collects no ink by itself; the
                // left-press and mouse-move handlers build the strokes.
                case DrawMode.Line:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Arrow:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Rectangle:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Circle:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Cha:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                case DrawMode.Gou:
                    myInk.EditingMode = InkCanvasEditingMode.None;
                    CancelUIPenetrate();
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Pool of text items. GetThumb_Rtb reuses hidden ones before making new ones, and each new
        /// item is handed this list in Create.
        /// </summary>
        List<Thumb_rtb> _all_thumb_rtb = new List<Thumb_rtb>();
        /// <summary>
        /// Puts every text item into or out of focus style according to show; items added later are
        /// not affected until the next call.
        /// </summary>
        public void Change_thumb_rtb_style(bool show)
        {
            foreach (var click_rtb in _all_thumb_rtb)
            {
                if (show)
                {
                    click_rtb.text_Edit.Is_focus();
                }
                else
                {
                    click_rtb.text_Edit.Is_no_focus();
                }
            }
        }

        List<Thumb_Img> _all_thumb_Img = new List<Thumb_Img>();
        /// <summary>
        /// Images receive mouse input only while show is true, which lets clicks in other modes
        /// fall through to the canvas.
        /// </summary>
        public void Change_thumb_Img_style(bool show)
        {
            foreach (var click_Thumb_Img in _all_thumb_Img)
            {
                if (show)
                {
                    click_Thumb_Img._image_Edit.IsHitTestVisible = true;
                }
                else
                {
                    click_Thumb_Img._image_Edit.IsHitTestVisible = false;
                }
            }
        }



        /// <summary>
        /// Clears only the Strokes collection; text and image items are not touched.
        /// </summary>
        public void CleanAll()
        {
            myInk.Strokes.Clear();
        }
        /// <summary>
        /// Changes the default attributes in place, so the new size applies to strokes drawn after
        /// the call.
        /// </summary>
        public void ChangePenSize(double w, double h)
        {
            DrawingAttributes InkAttr = myInk.DefaultDrawingAttributes;
            InkAttr.Width = w;
            InkAttr.Height = h;
        }
        /// <summary>
        /// The colour's own alpha is replaced by the current _opacity, so only its RGB values are
        /// used.
        /// </summary>
        public void ChangePenColor(Color c)
        {
            DrawingAttributes InkAttr = myInk.DefaultDrawingAttributes;
            c.A = Convert.ToByte(_opacity * 255 / 100);
            InkAttr.Color = c;
        }
        /// <summary>
        /// Keeps the pen's RGB values and recomputes only alpha; for example, 80 gives 80 * 255 /
        /// 100 = 204.
        /// </summary>
        public void ChangePenOpacity(int opacityNum)
        {
            _opacity = opacityNum;

            DrawingAttributes InkAttr = myInk.DefaultDrawingAttributes;
            Color c = InkAttr.Color;
            c.A = Convert.ToByte(_opacity * 255 / 100);
            InkAttr.Color = c;

        }
        /// <summary>
        /// 黑白板模式切换
        /// </summary>
        /// <param name="type"></param>
        public void ChangeBoard_W_B(string type)
        {
            switch (type)
            {
                case "White":  //白板
                    border_kuang.Opacity = 1;
                    border_kuang.Background = Brushes.White;
                    break;
                case "Black":  //黑板
                    border_kuang.Opacity = 1;
                    border_kuang.Background = Brushes.Black;
                    break;
                case "Transparent": //透明
                    border_kuang.Opacity = 0.1;
                    Color targetColor = Colors.White;
                    targetColor.A = 10;
                    border_kuang.Background = new SolidColorBrush(targetColor);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hiding clones the strokes into _strokeCollectionBackUp and clears the canvas. Showing
        /// adds the backup back and clears it, so strokes drawn while hidden remain as well. The
        /// backup always holds what was on the canvas at the latest hide call.
        /// </summary>
        public void Hide_Show_Draw(bool Hide)
        {
            if (Hide)
            {
                _strokeCollectionBackUp = myInk.Strokes.Clone();
                myInk.Strokes.Clear();
            }
            else
            {
                if (_strokeCollectionBackUp != null)
                {
                    myInk.Strokes.Add(_strokeCollectionBackUp);
                    _strokeCollectionBackUp = null;
                }
            }
        }

        /// <summary>
        /// Text and Image modes place an item and return at once. Shape modes only record the
        /// anchor for mouse move. Check and cross marks are added as complete strokes right here.
        /// </summary>
        private void myInk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_myInk_CanTouch) return;
            var intPos = e.GetPosition(myInk);
            if (_mode == DrawMode.Text)
            {
                Thumb_rtb click_rtb = GetThumb_Rtb();
                click_rtb.SetL_T(intPos);
                click_rtb.Show();
                return;
            }

            // If the dialog is cancelled, ShowDialog returns false and nothing is placed. The
            // chosen path is loaded into a reused or new image item at the click point.
            if (_mode == DrawMode.Image)
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "图像文件|*.jpg;*.png;*.jpeg;*.bmp;*.gif|所有文件|*.*"
                };
                bool? result = dlg.ShowDialog();
                if ((bool)result)
                {
                    Thumb_Img Thumb_Img_item = GetThumb_Img();
                    Thumb_Img_item._image_Edit.SetImgSource(new BitmapImage(new Uri(dlg.FileName)));
                    Thumb_Img_item.SetL_T(intPos);
                }
                return;
            }


            if (_mode == DrawMode.Line || _mode == DrawMode.Arrow || _mode == DrawMode.Rectangle || _mode == DrawMode.Circle)
            {
                _drawerIntPos = intPos;
                _drawerLastStroke = null;
                _drawerIsMove = true;
            }

            // Mark size scales with pen width pw but the shape is fixed, and the stroke uses an
            // ellipse tip on a copy of the pen so the default pen is unchanged.
            if (_mode == DrawMode.Gou || _mode == DrawMode.Cha)
            {
                _drawerIntPos = intPos;
                var attr = myInk.DefaultDrawingAttributes.Clone();
                Stroke stroke = null;
                attr.StylusTip = StylusTip.Ellipse;
                attr.IgnorePressure = true;
                double pw = attr.Width;

                switch (_mode)
                {
                    // For pw = 5 the points are (−5.5, +1.67), (0, +10) and (+15, −5) relative to
                    // the click: a short stroke down, then a long one up to the right. The colour
                    // becomes green, keeping the pen's alpha.
                    case DrawMode.Gou:
                        var lp = new List<Point>
                        {
                            new Point(_drawerIntPos.X- pw*1.1, _drawerIntPos.Y+pw/3),
                            new Point(_drawerIntPos.X,_drawerIntPos.Y+pw*2),
                            new Point(_drawerIntPos.X+pw*3, _drawerIntPos.Y-pw)        
                        };
                        var targetColorGou = Colors.Green;
                        targetColorGou.A = attr.Color.A;
                        attr.Color = targetColorGou;
                        var sp = new StylusPointCollection(lp);
                        stroke = new Stroke(sp)
                        {
                            DrawingAttributes = attr,
                        };
                        break;
                    // With d = 1.3 × pw (6.5 for pw = 5), one stroke runs along one diagonal, back
                    // to the centre, then along the other diagonal, which draws an X in red at the
                    // pen's alpha.
                    case DrawMode.Cha:
                        var d = (pw * 1.3);
                        var lp2 = new List<Point>
                        {
                            new Point(_drawerIntPos.X-d, _drawerIntPos.Y-d),
                            new Point(_drawerIntPos.X+d, _drawerIntPos.Y+d),
                            new Point(_drawerIntPos.X, _drawerIntPos.Y),
                            new Point(_drawerIntPos.X-d, _drawerIntPos.Y+d),
                            new Point(_drawerIntPos.X+d,_drawerIntPos.Y-d),
                        };
                        var targetColorCha = Colors.Red;
                        targetColorCha.A = attr.Color.A;
                        attr.Color = targetColorCha;
                        var sp2 = new StylusPointCollection(lp2);
                        stroke = new Stroke(sp2)
                        {
                            DrawingAttributes = attr,
                        };
                        break;
                }

                myInk.Strokes.Add(stroke);
            }

            return;
        }
        /// <summary>
        /// Places a captured bitmap in a reused or new image item at canvas point p.
        /// </summary>
        public void ShowCaptureImg(BitmapSource bs, Point p)
        {
            Thumb_Img Thumb_Img_item = GetThumb_Img();
            Thumb_Img_item.SetCaptureImgSource(bs);
            Thumb_Img_item.SetL_T(p);
        }
        /// <summary>
        /// Returns the first text item whose editor is hidden; only when none is hidden is a new
        /// item created on myInk.
        /// </summary>
        public Thumb_rtb GetThumb_Rtb()
        {
            for (int i = 0; i < _all_thumb_rtb.Count; i++)
            {
                if (_all_thumb_rtb[i].text_Edit.Visibility == Visibility.Hidden)
                {
                    return _all_thumb_rtb[i];
                }
            }
            Thumb_rtb click_rtb = new Thumb_rtb();
            click_rtb.Create(myInk, _all_thumb_rtb);
            return click_rtb;
        }

        /// <summary>
        /// Same reuse rule as for text items; a newly created image item also gets a reference to
        /// this window and keyboard focus.
        /// </summary>
        public Thumb_Img GetThumb_Img()
        {
            for (int i = 0; i < _all_thumb_Img.Count; i++)
            {
                if (_all_thumb_Img[i]._image_Edit.Visibility == Visibility.Hidden)
                {
                    return _all_thumb_Img[i];
                }
            }
            Thumb_Img click_Thumb_Img = new Thumb_Img();
            click_Thumb_Img.Create(myInk, _all_thumb_Img);
            click_Thumb_Img.SetWin(this);
            click_Thumb_Img._image_Edit.Focus();
            return click_Thumb_Img;
        }
        /// <summary>
        /// The message appears at full opacity, and the timer lowers it by 0.04 per tick, so it
        /// fades over 25 ticks.
        /// </summary>
        public void ShowMessage(string info)
        {
            _Message.Opacity = 1;
            _Message_text.Text = info;
        }

        /// <summary>
        /// Ends the drag. The last preview stroke stays on the canvas as the finished shape.
        /// </summary>
        private void myInk_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_drawerIsMove)
            {
                _drawerIsMove = false;
            }
        }
        /// <summary>
        /// In Image mode a right-button drag updates the capture rectangle instead of drawing.
        /// Otherwise, while a shape drag is active, a stroke is built from the anchor to the cursor
        /// and it replaces the previous preview.
        /// </summary>
        private void inkCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed && _mode == DrawMode.Image)
            {
                border_kuang_MouseMove(sender, e);
                return;
            }

            if (!_drawerIsMove) return;
            // The attributes are cloned so the tip, size and fill changes made for previews never
            // alter the default pen.
            var attr = myInk.DefaultDrawingAttributes.Clone();
            Stroke stroke = null;
            attr.StylusTip = StylusTip.Ellipse;
            attr.IgnorePressure = true;
            var intPos = e.GetPosition(myInk);

            switch (_mode)
            {
                case DrawMode.Line:
                    var lp = new List<Point>
                    {
                        new Point(_drawerIntPos.X, _drawerIntPos.Y),
                        new Point(intPos.X, intPos.Y)
                    };
                    // With LeftShift held, the line snaps by the slope k = |dy| / |dx|: below 0.5
                    // it becomes horizontal, between 0.5 and 1.5 it becomes diagonal, and above
                    // 1.5 it becomes vertical.
                    if (Regex.IsMatch(_pressKey, "LeftShift"))
                    {
                        var x = _drawerIntPos.X - intPos.X;
                        var y = _drawerIntPos.Y - intPos.Y;
                        double absX = Math.Abs(x);//水平增变量
                        double absY = Math.Abs(y);//垂直增变量
                        double k = absY / absX;
                        if (k < 0.5)
                        {//水平增变量
                            lp = new List<Point>
                            {
                                new Point(_drawerIntPos.X, _drawerIntPos.Y),
                                new Point(intPos.X, _drawerIntPos.Y)
                            };
                        }
                        // The diagonal end point keeps the cursor's X and moves |x| vertically
                        // toward the cursor. For a drag from (0,0) to (100,−80): x = −100, y = 80,
                        // k = 0.8, q1 = −1 and q2 = 1, so the end is (100, −100).
                        if (k > 0.5 && k < 1.5)
                        {
                            double q1 = 1;
                            double q2 = 1;
                            if (x != 0)
                            {
                                q1 = x / absX;
                            }
                            if (y != 0)
                            {
                                q2 = y / absY;
                            }
                            lp = new List<Point>
                            {
                                new Point(_drawerIntPos.X, _drawerIntPos.Y),
                                new Point(intPos.X, _drawerIntPos.Y + (-x)*q1*q2)
                            };
                        }
                        if (k > 1.5)
                        {
                            lp = new List<Point>
                            {
                                new Point(_drawerIntPos.X, _drawerIntPos.Y),
                                new Point(_drawerIntPos.X, intPos.Y)
                            };

                        }
                    }
                    var sp = new StylusPointCollection(lp);
                    stroke = new Stroke(sp)
                    {
                        DrawingAttributes = attr
                    };
                    break;
                case DrawMode.Arrow:
                    // The arrowhead is at least 12 units in each direction. alpha is the direction
                    // from the tip back to the start, and the two wings are (w, h) and (w, −h)
                    // rotated by alpha. For a drag from (0,0) to (100,0) with w = h = 12, the
                    // wings end at (88, −12) and (88, 12). A single stroke traces the shaft, one
                    // wing, back to the tip, then the other wing.
                    double w = Math.Max(attr.Width * 2, 12);   //总宽度
                    double h = Math.Max(attr.Height * 2, 12);  //总高度
                    var alpha = Math.Atan2(_drawerIntPos.Y - intPos.Y, _drawerIntPos.X - intPos.X);
                    var sina = Math.Sin(alpha);
                    var cosa = Math.Cos(alpha);
                    var lp2 = new List<Point>
                    {
                        new Point(_drawerIntPos.X, _drawerIntPos.Y),
                        new Point(intPos.X, intPos.Y),
                        new Point(intPos.X + (w * cosa - h * sina),intPos.Y + (w * sina + h * cosa)),
                        new Point(intPos.X, intPos.Y),
                        new Point(intPos.X + (w * cosa + h * sina),intPos.Y - (h * cosa - w * sina))
                    };
                    var sp2 = new StylusPointCollection(lp2);
                    attr.FitToCurve = false;

                    stroke = new Stroke(sp2)
                    {
                        DrawingAttributes = attr
                    };

                    break;
                case DrawMode.Rectangle:

                    // With LeftShift held, the shape is a square whose side equals the horizontal
                    // drag and which extends downward by that amount. For example, (10,10) to
                    // (60,30) gives the corner (60,60); dragging left makes the side negative, so
                    // the square extends upward.
                    if (Regex.IsMatch(_pressKey, "LeftShift"))
                    {
                        var lp3 = new List<Point>
                        {
                            new Point(_drawerIntPos.X, _drawerIntPos.Y),
                            new Point( intPos.X, _drawerIntPos.Y),
                            new Point(intPos.X, _drawerIntPos.Y + intPos.X- _drawerIntPos.X),
                            new Point(_drawerIntPos.X, _drawerIntPos.Y + intPos.X- _drawerIntPos.X),
                            new Point(_drawerIntPos.X, _drawerIntPos.Y)
                        };
                        // Adding LeftCtrl fills the square. Both points share the midpoint X, so
                        // the stroke is a vertical segment min_WH long drawn with a tip min_WH
                        // wide and 1 high. min_WH is never smaller than the pen width.
                        if (Regex.IsMatch(_pressKey, "LeftCtrl"))
                        {
                            var d = intPos.X - _drawerIntPos.X;
                            double min_WH = Math.Max(Math.Abs(d), attr.Width);
                            lp3 = new List<Point>
                            {
                                new Point(_drawerIntPos.X + d/2, _drawerIntPos.Y),
                                new Point(intPos.X - d/2, _drawerIntPos.Y + min_WH)
                            };
                            attr.Height = 1;
                            attr.Width = min_WH;
                        }
                        var sp3 = new StylusPointCollection(lp3);
                        attr.FitToCurve = false;
                        stroke = new Stroke(sp3)
                        {
                            DrawingAttributes = attr
                        };

                    }
                    else
                    {

                        // Without Shift, the outline is a closed five-point loop through the
                        // drag's corners.
                        var lp3 = new List<Point>
                        {
                            new Point(_drawerIntPos.X, _drawerIntPos.Y),
                            new Point(_drawerIntPos.X, intPos.Y),
                            new Point(intPos.X, intPos.Y),
                            new Point(intPos.X, _drawerIntPos.Y),
                            new Point(_drawerIntPos.X, _drawerIntPos.Y)
                        };
                        // LeftCtrl fills the rectangle with a horizontal segment at mid-height
                        // drawn with a tip |dy| high (at least the pen height) and 1 wide. For
                        // example, (0,0) to (100,40) gives points (0,20) and (100,20) with a
                        // 40-high tip.
                        if (Regex.IsMatch(_pressKey, "LeftCtrl"))
                        {
                            var d = intPos.Y - _drawerIntPos.Y;
                            lp3 = new List<Point>
                            {
                                new Point(_drawerIntPos.X, _drawerIntPos.Y+d/2),
                                new Point(intPos.X, intPos.Y - d/2),
                            };
                            attr.Height = Math.Max(Math.Abs(d), attr.Height);
                            attr.Width = 1;
                        }

                        var sp3 = new StylusPointCollection(lp3);
                        attr.FitToCurve = false;
                        stroke = new Stroke(sp3)
                        {
                            DrawingAttributes = attr
                        };
                    }



                    break;
                // The drag box gives the radii and centre. delta_radius works out to sqrt(rx² +
                // ry²), half the box diagonal; for (0,0) to (60,80), rx = 30, ry = 40 and
                // delta_radius = 50. The angle step of 0.01 from 0 to 2π yields 629 outline
                // points. With LeftShift held the outline is a circle of radius delta_radius;
                // otherwise it is the ellipse inscribed in the box.
                case DrawMode.Circle:
                    double radius_x = 0.5 * (intPos.X - _drawerIntPos.X);
                    double radius_y = 0.5 * (intPos.Y - _drawerIntPos.Y);
                    double center_x = 0.5 * (intPos.X + _drawerIntPos.X);
                    double center_y = 0.5 * (intPos.Y + _drawerIntPos.Y);
                    double delta_radius = Math.Sqrt(4 * radius_x * radius_x + 4 * radius_y * radius_y) / 2;
                    var lp4 = new List<Point>();
                    for (double theta = 0; theta <= 2 * Math.PI; theta += 0.01)
                    {
                        if (Regex.IsMatch(_pressKey, "LeftShift"))
                        {
                            lp4.Add(new Point(center_x + delta_radius * Math.Cos(theta),
                                        center_y + delta_radius * Math.Sin(theta)));
                        }
                        else
                        {
                            lp4.Add(new Point(0.5 * (_drawerIntPos.X + intPos.X) + radius_x * Math.Cos(theta),
                                        0.5 * (_drawerIntPos.Y + intPos.Y) + radius_y * Math.Sin(theta)));


                        }
                    }

                    // Ctrl replaces the outline with one point whose ellipse tip has the circle's
                    // diameter, which draws a filled disc. A diameter of 0, before any drag, is
                    // rejected by the ink API, so the outline is kept then.
                    if (Regex.IsMatch(_pressKey, "LeftCtrl") && delta_radius > 0)
                    {
                        lp4 = new List<Point>
                        {
                            new Point(center_x , center_y )
                        };
                        attr.Height = delta_radius * 2;
                        attr.Width = delta_radius * 2;
                        attr.StylusTip = StylusTip.Ellipse;
                    }

                    var sp4 = new StylusPointCollection(lp4);
                    stroke = new Stroke(sp4)
                    {
                        DrawingAttributes = attr
                    };

                    break;
            }
            // Removing the previous preview before adding the new one keeps only one stroke per
            // drag on the canvas.
            if (_drawerLastStroke != null) myInk.Strokes.Remove(_drawerLastStroke);
            if (stroke != null) myInk.Strokes.Add(stroke);
            _drawerLastStroke = stroke;
        }
        /// <summary>
        /// Names of the held keys, joined into one string, for example "LeftCtrlLeftShift". Every
        /// check on it is a Regex substring match, so the wheel handler's "Shift" pattern matches
        /// either Shift key.
        /// </summary>
        private string _pressKey = "";
        /// <summary>
        /// When an IME has consumed the key, the real key is taken from ImeProcessedKey. A name is
        /// appended only if the string does not already contain it, so auto-repeat does not add
        /// duplicates.
        /// </summary>
        public void myInk_KeyDown(object sender, KeyEventArgs e)
        {
            string key1 = e.Key.ToString();
            if (key1 == "ImeProcessed")
            {
                key1 = e.ImeProcessedKey.ToString();
            }
            if (!Regex.IsMatch(_pressKey, key1))
            {
                _pressKey += key1;
            }
        }
        /// <summary>
        /// Removes every occurrence of the released key's name from _pressKey.
        /// </summary>
        public void myInk_KeyUp(object sender, KeyEventArgs e)
        {
            string key1 = e.Key.ToString();
            if (key1 == "ImeProcessed")
            {
                key1 = e.ImeProcessedKey.ToString();
            }
            _pressKey = Regex.Replace(_pressKey, key1, "");
        }

        System.Windows.Threading.DispatcherTimer _dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// initUI runs after load, when the window has a native handle for the style calls. The 10
        /// ms timer then drives all the indicator fades.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            initUI();
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            _dispatcherTimer.Tick += _dispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// The pen-size indicator fades by 0.02 per tick, which is 50 ticks from full. A key label
        /// longer than one character is cleared once its opacity reaches 0.5, and any label longer
        /// than 12 characters is cleared while it is still fading.
        /// </summary>
        private void _dispatcherTimer_Tick(object sender, EventArgs e)
        {
            if (_Pen_W_H_Show.Opacity > 0)
            {
                _Pen_W_H_Show.Opacity -= 0.02;
            }

            if (_Key_Press_Show.Opacity > 0)
            {
                _Key_Press_Show.Opacity -= 0.02;
                if (_Key_Press_Show.Opacity <= 0.5 && _Key_Press_Label.Content.ToString().Length > 1)
                {
                    _Key_Press_Label.Content = "";
                }
                if (_Key_Press_Label.Content.ToString().Length > 12)
                {
                    _Key_Press_Label.Content = "";
                }

            }
            if (_Message.Opacity > 0)
            {
                _Message.Opacity -= 0.04;
            }
        }

        /// <summary>
        /// LeftCtrl is checked before Shift, so Ctrl+Shift changes colour. With neither key held,
        /// each wheel notch changes the pen width and height by 2 in the direction of the scroll,
        /// with a minimum of 1: a width of 2 scrolled down would become 0, so both become 1. In
        /// every case the size indicator is then refreshed at full opacity.
        /// </summary>
        private void myInk_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!_pen_w_h_CanChange) return;
            DrawingAttributes InkAttr = myInk.DefaultDrawingAttributes;
            if (Regex.IsMatch(_pressKey, "LeftCtrl"))
            {
                mWin.ChangeColor(e.Delta > 0);
            }
            else
            if (Regex.IsMatch(_pressKey, "Shift"))
            {
                mWin.ChangeOpacity(e.Delta > 0);
            }
            else
            {

                if (InkAttr.Width + (e.Delta / Math.Abs(e.Delta)) * 2 < 1)
                {
                    InkAttr.Width = 1;
                    InkAttr.Height = 1;
                }
                else
                {
                    InkAttr.Width += (e.Delta / Math.Abs(e.Delta)) * 2;
                    InkAttr.Height += (e.Delta / Math.Abs(e.Delta)) * 2;
                }
                mWin.ChangePenW_H(InkAttr.Width);
            }
            _Pen_W_H_Show.Opacity = 1;
            _Pen_W_H_Show.Width = InkAttr.Width;
            _Pen_W_H_Show.Height = InkAttr.Height;
            _Pen_W_H_Show.Background = new SolidColorBrush(InkAttr.Color);
        }

        /// <summary>
        /// In Image mode a right press starts the capture rectangle. In other modes it removes the
        /// newest stroke (the last one in the collection), including shapes and marks; text and
        /// image items are not affected.
        /// </summary>
        private void myInk_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_mode == DrawMode.Image)
            {
                border_kuang_MouseDown(sender, e);
                return;
            }
            if (myInk.Strokes.Count > 0)
            {
                myInk.Strokes.RemoveAt(myInk.Strokes.Count - 1);
            }
        }
        private void myInk_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_mode == DrawMode.Image)
                border_kuang_MouseUp(sender, e);
        }
        public void HideCaptureBorder(){
            Capture_border.Visibility = Visibility.Hidden;
            _capture_border_L.Visibility = Visibility.Hidden;
            _capture_border_T.Visibility = Visibility.Hidden;
            _capture_border_R.Visibility = Visibility.Hidden;
            _capture_border_B.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// True between a right press and its release in Image mode; it enables capture-rectangle
        /// updates on mouse move.
        /// </summary>
        bool _canMove = false;
        Point _StartP;
        Point _EndP;
        /// <summary>
        /// Margins of the selection rectangle inside the window. Left and Top are measured from the
        /// window's left and top edges, Right and Bottom from its right and bottom edges.
        /// </summary>
        Thickness _capture = new Thickness();
        /// <summary>
        /// Ignored while the left button is down. The press point is stored in window coordinates,
        /// and the four border elements are shown with zero width until the first move sizes them.
        /// </summary>
        private void border_kuang_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }
            _StartP = e.GetPosition(this);
            _capture.Left = e.GetPosition(this).X;
            _capture.Top = e.GetPosition(this).Y;
            Capture_border.Visibility = Visibility.Visible;
            _capture_border_L.Visibility = Visibility.Visible;
            _capture_border_T.Visibility = Visibility.Visible;
            _capture_border_R.Visibility = Visibility.Visible;
            _capture_border_B.Visibility = Visibility.Visible;
            _capture_border_L.Margin = new Thickness(0, 0, Width, 0);
            _capture_border_T.Margin = new Thickness(0, 0, Width, 0);
            _capture_border_R.Margin = new Thickness(0, 0, Width, 0);
            _capture_border_B.Margin = new Thickness(0, 0, Width, 0);
            _canMove = true;
        }
        /// <summary>
        /// Shrinks each of the four border elements to zero size along one axis, so none of them
        /// shows before a drag begins.
        /// </summary>
        private void initCapture()
        {
            _capture_border_L.Margin = new Thickness(0, 0, Width, 0);
            _capture_border_T.Margin = new Thickness(0, 0, 0, Height);
            _capture_border_R.Margin = new Thickness(Width, 0, 0, 0);
            _capture_border_B.Margin = new Thickness(0, Height, 0, 0);
        }
        /// <summary>
        /// Turns the drag into a screen rectangle by normalising the two corners and adding the
        /// window's Left and Top, with decimals truncated. For example, a start of (200,150) and an
        /// end of (50,100) give x = Left + 50, w = 150, y = Top + 100 and h = 50. The border
        /// elements are hidden first, and a selection under 5 pixels in either direction captures
        /// nothing.
        /// </summary>
        private void border_kuang_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_canMove) return;
            _canMove = false;
            _EndP = e.GetPosition(this);
            int x = 0;
            int y = 0;
            int w = 0;
            int h = 0;
            if (_StartP.X > _EndP.X)
            {
                x = (int)(Left + _EndP.X);
                w = (int)(_StartP.X - _EndP.X);
            }
            else
            {
                x = (int)(Left + _StartP.X);
                w = (int)(_EndP.X - _StartP.X);
            }
            if (_StartP.Y > _EndP.Y)
            {
                y = (int)(Top + _EndP.Y);
                h = (int)(_StartP.Y - _EndP.Y);
            }
            else
            {
                y = (int)(Top + _StartP.Y);
                h = (int)(_EndP.Y - _StartP.Y);
            }
            Capture_border.Visibility = Visibility.Hidden;
            _capture_border_L.Visibility = Visibility.Hidden;
            _capture_border_T.Visibility = Visibility.Hidden;
            _capture_border_R.Visibility = Visibility.Hidden;
            _capture_border_B.Visibility = Visibility.Hidden;
            if (w < 5 || h < 5) return;
            System.Drawing.Bitmap bitmap = CaptureScreen.GetCaptureImage(w, h, x, y);
            // GetHbitmap creates a new GDI bitmap. After it is copied into a WPF BitmapSource, the
            // handle is freed with DeleteObject and the GDI+ bitmap is disposed.
            IntPtr hBitmap = bitmap.GetHbitmap();//创建Ibitmap句柄，  
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            bitmap.Dispose();
            // The captured image is placed 2 units up and left of the selection's top-left corner
            // in window coordinates.
            ShowCaptureImg(bitmapSource, new Point(Math.Min(_StartP.X - 2, _EndP.X - 2), Math.Min(_StartP.Y - 2, _EndP.Y - 2)));
        }

        /// <summary>
        /// Builds the selection margins from the press point and the cursor, whichever way the drag
        /// goes. For a window 1920 wide, dragging from x = 100 to x = 300 gives Left = 100 and
        /// Right = 1620.
        /// </summary>
        private void border_kuang_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_canMove) return;
            Point endP = e.GetPosition(this);
            if (_StartP.X > endP.X)
            {
                _capture.Left = endP.X;
                _capture.Right = Width - _StartP.X;
            }
            else
            {
                _capture.Left = _StartP.X;
                _capture.Right = Width - endP.X;
            }
            if (_StartP.Y > endP.Y)
            {
                _capture.Top = endP.Y;
                _capture.Bottom = Height - _StartP.Y;
            }
            else
            {
                _capture.Top = _StartP.Y;
                _capture.Bottom = Height - endP.Y;
            }
            Capture_border.Margin = _capture;
            // The four border elements surround the selection: the top and bottom ones span the
            // full width above and below it, and the left and right ones fill the side strips
            // between them.
            _capture_border_L.Margin = new Thickness(0, _capture.Top, Width - _capture.Left, _capture.Bottom);
            _capture_border_T.Margin = new Thickness(0, 0, 0, Height - _capture.Top);
            _capture_border_R.Margin = new Thickness(Width - _capture.Right, _capture.Top, 0, _capture.Bottom);
            _capture_border_B.Margin = new Thickness(0, Height - _capture.Bottom, 0, 0);
        }
    }
}
