/*
 * Hosts a resizable rich-text box with a move thumb, color and font-size buttons and a close
 * button. A press on border_kuang starts a resize, the border_bg overlay then takes the mouse
 * moves and the release, and UpdateSize derives the text box and control sizes from border_kuang.
 * Focus and hide methods dim the controls or turn off hit testing, and hiding clears the text.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace priratro
{
    /// <summary>
    /// text_edit.xaml 的交互逻辑
    /// </summary>
    public partial class Text_Edit : UserControl
    {
        /// <summary>
        /// Frame size applied by initSize on load; set these before the control loads, or call
        /// initSize afterwards.
        /// </summary>
        public double init_w = 260;
        public double init_h = 45;
        /// <summary>
        /// True only from a press on border_kuang until the next mouse-up over border_bg; the move
        /// and up handlers do nothing while it is false.
        /// </summary>
        public bool changeSize = false;//改变大小标记
        public Point startPointToWindow;//开始点相对于窗体的坐标
        public Text_Edit()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            initSize();
            input.Focus();
        }

        public void initSize() {
            border_kuang.Width = init_w;
            border_kuang.Height = init_h;
            UpdateSize();
        }
        public Thumb getThumb() {
            return move_thumb;
        }
        public RichTextBox getRTB() {
            return input;
        }

        //开始缩放
        private void border_kuang_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A hidden text box means nothing is being edited, so no resize starts.
            if (input.Visibility== Visibility.Hidden)
            {
                changeSize = false;
                return;
            }
            // During the drag the text box and the static ink flag stop taking input, and the
            // visible border_bg overlay receives the mouse; border_bg_MouseUp undoes each of these
            // steps.
            input.IsHitTestVisible = false;
            Window_InkCanvas._myInk_CanTouch = false;
            border_bg.Visibility = Visibility.Visible;
            border_bg.IsHitTestVisible = true;
            startPointToWindow = Mouse.GetPosition(this);
            startWidth_out = border_kuang.Width;
            startHeight_out = border_kuang.Height;
            changeSize = true;
        }
        //改变大小
        public double startWidth;
        public double startHeight;
        public double startWidth_out;
        public double startHeight_out;
        /// <summary>
        /// The text box and its background are 6 px smaller than border_kuang, and the control is
        /// 10 px wider and 26 px taller. The initial 260 by 45 gives a 254 by 39 text box inside a
        /// 270 by 71 control. At 6 px or less the inner sizes keep their old values.
        /// </summary>
        void UpdateSize() {
            //文本
            if (border_kuang.Width > 6 && border_kuang.Height > 6)
            {
                input.Width = border_kuang.Width - 6;
                input.Height = border_kuang.Height - 6;
                input.Margin = new Thickness(border_kuang.Margin.Left + 1, border_kuang.Margin.Top + 19, border_kuang.Margin.Right - 3, border_kuang.Margin.Bottom - 3);
                input_bg.Width = border_kuang.Width - 6;
                input_bg.Height = border_kuang.Height - 6;
                input_bg.Margin = new Thickness(border_kuang.Margin.Left + 1, border_kuang.Margin.Top + 3, border_kuang.Margin.Right - 3, border_kuang.Margin.Bottom - 3);
            }
            //外框
            Width = border_kuang.Width + 10;
            Height = border_kuang.Height + 26;
        }

        //鼠标移动
        private void border_bg_MouseMove(object sender, MouseEventArgs e)
        {
            if (!changeSize)
                return;

            // The new size is the size at the press plus the pointer's offset from the press
            // point. A 260 by 45 frame pressed at (100, 50) with the pointer now at (140, 40)
            // becomes 300 by 35. A move that would make either side zero or negative is dropped
            // whole.
            Point p = Mouse.GetPosition(this);
            if (startWidth_out + p.X - startPointToWindow.X > 0 && startHeight_out + p.Y - startPointToWindow.Y > 0)
            {
                border_kuang.Width = startWidth_out + p.X - startPointToWindow.X;
                border_kuang.Height = startHeight_out + p.Y - startPointToWindow.Y;
                UpdateSize();
            }
        }
        //鼠标抬起
        private void border_bg_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!changeSize)
                return;

            input.IsHitTestVisible = true;
            border_bg.Visibility = Visibility.Hidden;
            border_bg.IsHitTestVisible = false;
            Window_InkCanvas._myInk_CanTouch = true;
            changeSize = false;
        }

        //小画板 失去焦点
        public void Is_no_focus()
        {
            move_thumb.Opacity = 0.1;
            wp.Opacity = 0.01;
            input.BorderThickness = new Thickness(0);
            IsHitTestVisible = false;
        }
        //小画板 隐藏控制UI
        public void HideShowUI(bool show)
        {
            if (show)
            {   
                move_thumb.Opacity = 1;
                wp.Opacity = 1;
                input.BorderThickness = new Thickness(1);
            }
            else
            {
                move_thumb.Opacity = 0.1;
                wp.Opacity = 0.1;
                input.BorderThickness = new Thickness(0);
                TextRange text = new TextRange(input.Document.ContentStart, input.Document.ContentEnd);
                // Stripping all whitespace first means a box holding only spaces or line breaks
                // also counts as empty, and it is cleared and hidden.
                if (string.IsNullOrEmpty(Regex.Replace(text.Text, @"\s", "")))
                {
                    this.Hide();
                }
            }
        }
        //小画板 获得焦点
        public void Is_focus()
        {
            move_thumb.Opacity = 0.1;
            wp.Opacity = 0.1;
            IsHitTestVisible = true;
        }
        //改变样式
        private void Change_style_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the action. Tags not listed do nothing, and the color and
            // size actions put focus back in the text box.
            switch ((sender as Button).Tag.ToString())
            {
                case "Red":
                    Select_changeColor(sender);
                    input.Focus();
                    break;
                case "Blue":
                    Select_changeColor(sender);
                    input.Focus();
                    break;
                case "White":
                    Select_changeColor(sender);
                    input.Focus();
                    break;
                case "Black":
                    Select_changeColor(sender);
                    input.Focus();
                    break;
                case "+":
                    Change_Size(sender);
                    input.Focus();
                    break;
                case "-":
                    Change_Size(sender);
                    input.Focus();
                    break;
                case "Close":
                    Hide();
                    break;
            }
        }
        //选中的颜色改变
        void Select_changeColor(object sender)
        {
            TextSelection fullText = this.input.Selection;
            var initcolor = new SolidColorBrush(Colors.Black);
            switch ((sender as Button).Tag.ToString())
            {
                case "Black":
                    initcolor = new SolidColorBrush(Colors.Black);
                    break;
                case "Red":
                    initcolor = new SolidColorBrush(Colors.Red);
                    break;
                case "Blue":
                    initcolor = new SolidColorBrush(Colors.Blue);
                    break;
                case "White":
                    initcolor = new SolidColorBrush(Colors.White);
                    break;
            }
            if (fullText.Text == "")
            {
                input.Foreground = initcolor;
            }
            else
            {
                fullText.ApplyPropertyValue(TextElement.ForegroundProperty, initcolor);
            }
        }
        /// <summary>
        /// Steps the size by 2 and never below 2. With no selection the box's FontSize changes;
        /// otherwise the selection's size is read as an integer. For example, 12 becomes 14 on "+",
        /// while 3 on "-" is left at 3.
        /// </summary>
        void Change_Size(object sender)
        {
            int k = 2;
            if ((sender as Button).Tag.ToString() == "-")
            {
                k = -2;
            }
            TextSelection fullText = this.input.Selection;
            if (fullText.Text == "")
            {
                if (input.FontSize + k < 2)
                {
                    return;
                }
                input.FontSize += k;
            }
            else
            {
                // A selection mixing several sizes yields an unset marker that cannot be
                // converted, and the swallowed exception leaves the text unchanged.
                try
                {
                    int size = Convert.ToInt32(fullText.GetPropertyValue(TextElement.FontSizeProperty));
                    size += k;
                    if (size < 2)
                    {
                        return;
                    }
                    fullText.ApplyPropertyValue(TextElement.FontSizeProperty, size.ToString());
                }
                catch (Exception)
                {
                }
            }
        }
        //清空 隐藏
        public void Hide()
        {
            input.Document.Blocks.Clear();
            Visibility = Visibility.Hidden;
        }
    }
}
