/*
 * Places a rich text editor (Text_Edit) on an InkCanvas and lets it be dragged by its thumb,
 * keeping the shared list in stacking order. Create must run first: it hooks the thumb's drag
 * events and the text box's GotFocus, hides the editor, adds it to the canvas and appends this
 * object to the list. SetL_T positions it while still hidden. Show then makes it visible and
 * focuses the text box, which runs GotFocusFunc so only this editor shows its drag UI.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace priratro
{
    public class Thumb_rtb: Panel
    {
        //文字框集合
        List <Thumb_rtb> list;
        //inkCanvas
        InkCanvas inkCanvas;

        SolidColorBrush solidColor2 = new SolidColorBrush(Color.FromArgb(50, 0xFF, 0xFF, 0xFF));
        //文本编辑框
        public Text_Edit text_Edit=new Text_Edit();
        //thumb
        System.Windows.Controls.Primitives.Thumb thumb;
        //富文本框
        RichTextBox rtb;
        //初始化 不显示
        public void Create(InkCanvas canvas, List<Thumb_rtb> l)
        {
            list = l;
            //创建拖动图标
            thumb = text_Edit.getThumb();
            thumb.Background = solidColor2;
            thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(DragDelta);
            thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(DragStarted);
            thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(DragCompleted);
            //创建富文本框
            rtb = text_Edit.getRTB();
            rtb.GotFocus += Rtb_GotFocus;
            text_Edit.Visibility = Visibility.Hidden;
            //加载 canvas
            canvas.Children.Add(text_Edit);
            this.inkCanvas = canvas;
            l.Add(this);
        }

        //获取焦点,代码焦点设置会触发此事件
        private void Rtb_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocusFunc();
        }
        
        /// <summary>
        /// Runs on Show or on user focus. It moves this editor to the end of both the canvas
        /// children and the list, so it draws on top, then turns off the drag UI of every other
        /// editor in the list.
        /// </summary>
        public void GotFocusFunc()
        {
            //更改显示状态为可拖动
            text_Edit.HideShowUI(true);
            //重置zlevel到最上方
            inkCanvas.Children.Remove(text_Edit);
            inkCanvas.Children.Add(text_Edit);
            list.Remove(this);
            list.Add(this);
            foreach(var v in list)
            {
                if (v != this)
                {
                    v.text_Edit.HideShowUI(false);
                }
            }
        }

        //显示富文本框
        public void Show()
        {
            text_Edit.Visibility = Visibility.Visible;
            rtb.Focus();
        }

        //设置坐标xy
        public void SetL_T(Point p)
        {
            // Only a hidden editor is positioned, so after Show later calls leave it where the
            // user put it. With thumb Height 20, point (200, 300) gives left 194 and top 266.
            if (text_Edit.Visibility == Visibility.Hidden)
            {
                //设置坐标
                InkCanvas.SetLeft(thumb, p.X - 6);
                InkCanvas.SetTop(thumb, p.Y - thumb.Height-14);
                InkCanvas.SetLeft(text_Edit, p.X - 6);
                InkCanvas.SetTop(text_Edit, p.Y - thumb.Height - 14);
                //设置大小
                text_Edit.initSize();
            }
        }
        
        //移动
        public void Move(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Each element shifts from its own current position, so thumb and editor keep whatever
            // offset they already had.
            InkCanvas.SetLeft(thumb, InkCanvas.GetLeft(thumb) + e.HorizontalChange);
            InkCanvas.SetTop(thumb, InkCanvas.GetTop(thumb) + e.VerticalChange);
            InkCanvas.SetLeft(text_Edit, InkCanvas.GetLeft(text_Edit) + e.HorizontalChange);
            InkCanvas.SetTop(text_Edit, InkCanvas.GetTop(text_Edit) + e.VerticalChange);
        }

        //拖动事件
        private void DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
           Move(e);
        }
        

        //拖拽开始
        private void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            thumb.Background = Brushes.Gray;
        }

        //拖拽结束
        private void DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // The editor is brought to the front only when a drag ends; DragStarted just changes
            // the thumb colour.
            thumb.Background = solidColor2;
            //重置zlevel到最上方
            inkCanvas.Children.Remove(text_Edit);
            inkCanvas.Children.Add(text_Edit);
        }

        //隐藏
        public void Hide()
        {
            text_Edit.Hide();
        }
    }
}
