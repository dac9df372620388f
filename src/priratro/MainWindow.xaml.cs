/*
 * Runs the toolbar that opens the full-screen drawing overlay and drives it. On load it reads the
 * saved opacity, colour list and colour index, builds one swatch per colour, and only then hooks
 * the slider handlers. Swatches, sliders, buttons and the public Change methods all end in calls
 * on the overlay, and colour and opacity changes are saved back. Closing the toolbar ends the
 * program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ralvoto.Utils;

namespace priratro
{
    /// <summary>
    /// 工具栏 - 启动并控制画板
    /// </summary>
    public partial class MainWindow : Window
    {
        //画板窗口
        Window_InkCanvas _inkWin;
        //调色板颜色, 格式 #AARRGGBB
        List<string> _colors;
        //当前颜色序号
        int _colorIndex = 0;
        //笔迹是否隐藏
        bool _drawHidden = false;

        public MainWindow()
        {
            InitializeComponent();
            _inkWin = new Window_InkCanvas();
            _inkWin.PutMainWin(this);
            // The overlay's own Loaded handler runs initStyle first, which resets the pen, so the
            // saved settings are applied in a handler added after it.
            _inkWin.Loaded += InkWin_Loaded;
            // The overlay is shown before it becomes Owner, because WPF refuses to make a window
            // the owner of another until it has been shown.
            _inkWin.Show();
            // An owned window stays above its owner, so the toolbar is never covered by the
            // full-screen overlay.
            Owner = _inkWin;
        }

        //应用保存的设置
        private void InkWin_Loaded(object sender, RoutedEventArgs e)
        {
            // The opacity handler is not hooked yet, so the next line pushes the saved value to
            // the overlay by hand.
            _opacitySlider.Value = Date_xml.GetDefaultOpacity();
            _inkWin.ChangePenOpacity((int)_opacitySlider.Value);
            _colors = Date_xml.GetAllColors();
            for (int i = 0; i < _colors.Count; i++)
            {
                // Tag holds the list index that the click handlers and SelectColor read back; the
                // 3-pixel border leaves room for the black selection frame.
                Border swatch = new Border
                {
                    Tag = i,
                    Width = 22,
                    Height = 22,
                    Margin = new Thickness(1),
                    BorderThickness = new Thickness(3),
                    Background = new SolidColorBrush(GetColor(i)),
                };
                swatch.MouseLeftButtonUp += Color_Click;
                swatch.MouseRightButtonUp += Color_RightClick;
                _colorPanel.Children.Add(swatch);
            }
            // The saved index must fall within the colour list, since GetColor indexes _colors
            // directly.
            SelectColor(Date_xml.GetDefaultColorIndex());
            // Hooked only now, so setting the sliders above neither saves nor shows anything.
            _penSizeSlider.ValueChanged += PenSize_ValueChanged;
            _opacitySlider.ValueChanged += Opacity_ValueChanged;
        }

        Color GetColor(int i)
        {
            return (Color)ColorConverter.ConvertFromString(_colors[i]);
        }

        //选中颜色, 设置画笔
        void SelectColor(int i)
        {
            // This only applies the choice; callers that want it kept save _colorIndex themselves
            // afterwards.
            _colorIndex = i;
            _inkWin.ChangePenColor(GetColor(i));
            // The current swatch gets a black frame, the others none.
            foreach (Border swatch in _colorPanel.Children)
            {
                swatch.BorderBrush = (int)swatch.Tag == i ? Brushes.Black : Brushes.Transparent;
            }
        }

        private void Color_Click(object sender, MouseButtonEventArgs e)
        {
            SelectColor((int)(sender as Border).Tag);
            Date_xml.SaveDefaultColor(_colorIndex.ToString());
        }

        //右键 重新选择该色块的颜色
        private void Color_RightClick(object sender, MouseButtonEventArgs e)
        {
            Border swatch = sender as Border;
            int i = (int)swatch.Tag;
            Color c = GetColor(i);
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog
            {
                Color = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B),
                FullOpen = true
            };
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            // The dialog carries no alpha, so the new colour is stored fully opaque;
            // Color.ToString writes it as #AARRGGBB, for example red as #FFFF0000.
            c = Color.FromArgb(255, dlg.Color.R, dlg.Color.G, dlg.Color.B);
            _colors[i] = c.ToString();
            Date_xml.SaveAllColors(_colors);
            swatch.Background = new SolidColorBrush(c);
            // Only the selected swatch drives the pen, so editing another swatch changes its fill
            // but not the current ink.
            if (i == _colorIndex)
            {
                _inkWin.ChangePenColor(c);
            }
        }

        /// <summary>
        /// Ctrl+滚轮: 切换到下一个或上一个颜色, 首尾相接.
        /// </summary>
        public void ChangeColor(bool next)
        {
            // Adding the count keeps the dividend non-negative, because the C# remainder takes its
            // sign; with 6 colours, stepping back from 0 gives (0 - 1 + 6) % 6 = 5.
            SelectColor((_colorIndex + (next ? 1 : -1) + _colors.Count) % _colors.Count);
            Date_xml.SaveDefaultColor(_colorIndex.ToString());
        }

        /// <summary>
        /// Shift+滚轮: 透明度加减 10, 滑块把它限制在 0 到 100.
        /// </summary>
        public void ChangeOpacity(bool up)
        {
            // Changing the slider fires Opacity_ValueChanged, which applies, saves and announces
            // the value; at a limit the value stays put, so no event follows.
            _opacitySlider.Value += up ? 10 : -10;
        }

        //滚轮改变画笔大小后同步滑块
        public void ChangePenW_H(double w)
        {
            // Setting the slider raises PenSize_ValueChanged, which sends the same size back to
            // the overlay; an unchanged value raises nothing.
            _penSizeSlider.Value = w;
        }

        private void PenSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _inkWin.ChangePenSize(_penSizeSlider.Value, _penSizeSlider.Value);
        }

        private void Opacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider snaps to whole steps, which ChangePenOpacity and GetDefaultOpacity need.
            int opacity = (int)_opacitySlider.Value;
            _inkWin.ChangePenOpacity(opacity);
            Date_xml.SaveDefaultOpacity(opacity.ToString());
            _inkWin.ShowMessage("透明度 " + opacity);
        }

        //工具栏按钮
        private void Tool_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Every button wired to this handler needs a Tag, because the Tag is read with
            // ToString.
            string tag = button.Tag.ToString();
            switch (tag)
            {
                case "White":
                case "Black":
                case "Transparent":
                    _inkWin.ChangeBoard_W_B(tag);
                    break;
                case "Clean":
                    _inkWin.CleanAll();
                    break;
                case "HideShow":
                    _drawHidden = !_drawHidden;
                    _inkWin.Hide_Show_Draw(_drawHidden);
                    button.Content = _drawHidden ? "显示笔迹" : "隐藏笔迹";
                    break;
                case "Penetrate":
                    _inkWin.ToggleFormPenetrate();
                    break;
                case "Save":
                    SaveDesktopImage();
                    break;
                default:
                    // The other Tags are the names of the drawing modes.
                    _inkWin.ChangeInkCanvasModel((DrawMode)Enum.Parse(typeof(DrawMode), tag));
                    break;
            }
        }

        //保存屏幕截图
        void SaveDesktopImage()
        {
            // The screen is taken before the dialog opens, so the dialog is not in the picture.
            System.Drawing.Bitmap bitmap = CaptureScreen.GetDesktopImage();
            // GetHbitmap makes a GDI handle that the managed bitmap does not free, so DeleteObject
            // releases it once the BitmapSource is built.
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            PlatformInvokeGDI32.DeleteObject(hBitmap);
            bitmap.Dispose();
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "PNG图片|*.png|JPG图片|*.jpg",
                FileName = DateTime.Now.ToString("yyyyMMddHHmmss")
            };
            // Cancelling drops the capture without saving or showing a message.
            if (dlg.ShowDialog() != true) return;
            CaptureScreen.SaveImageToFile(bitmapSource, dlg.FileName);
            _inkWin.ShowMessage("已保存 " + Path.GetFileName(dlg.FileName));
        }

        //关闭工具栏即退出程序
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }
    }
}
