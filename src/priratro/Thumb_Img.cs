/*
 * Shows a captured image inside an Image_Edit on an InkCanvas and lets the user drag it by a thumb
 * taken from that editor. Create must run first: it gets the thumb and image from the editor,
 * hooks the thumb's drag events, adds the editor to the canvas, keeps the canvas and appends this
 * object to the shared list. SetCaptureImgSource fills the image, and SetL_T or SetL_T_Center put
 * thumb and editor at one point and make the editor visible. Each drag step then moves both by the
 * same offset.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using ralvoto;
using System.Windows.Media.Imaging;

namespace priratro
{
    //图片自由拖放功能的实现类
    public class Thumb_Img : Panel
    {
        //背景色
        SolidColorBrush solidColor2 = new SolidColorBrush(Color.FromArgb(40, 0xFF, 0xFF, 0xFF));
        //image(存放捕获的图片)
        public Image_Edit _image_Edit = new Image_Edit();
        //ink
        InkCanvas _inkCanvas;
        //图片集合
        List<Thumb_Img> list;
        //拖动用图标
        public System.Windows.Controls.Primitives.Thumb _thumb;
        //图片
        Image img;
        //初始化 不显示
        public void Create(InkCanvas canvas, List<Thumb_Img> l)
        {
            list = l;
            //创建拖动图标
            _thumb = _image_Edit.GetThumb() ;
            img = _image_Edit.GetImg();
            // The thumb starts with a translucent white brush, and DragCompleted restores it after
            // the gray shown during a drag.
            _thumb.Background = solidColor2;
            _thumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(DragDelta);
            _thumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(DragStarted);
            _thumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(DragCompleted);
            //加载 canvas
            canvas.Children.Add(_image_Edit);
            this._inkCanvas = canvas;
            l.Add(this);
        }

        public void SetWin(Window_InkCanvas w)
        {
            _image_Edit.SetPWin(w);
        }

        //设置捕获的图片
        public void SetCaptureImgSource(BitmapSource bs)
        {
            this._image_Edit.SetImgSource(bs);
        }

        //设置坐标xy为p
        public void SetL_T(Point p)
        {
            //设置拖动图标坐标
            InkCanvas.SetLeft(_thumb, p.X );
            InkCanvas.SetTop(_thumb, p.Y);
            //设置img坐标
            InkCanvas.SetLeft(_image_Edit, p.X );
            InkCanvas.SetTop(_image_Edit, p.Y);
            //设置显示
            _image_Edit.Visibility = Visibility.Visible;
        }
        
        //屏幕居中
        public void SetL_T_Center()
        {
            // Centres on the primary screen using the editor's Width and Height; a 1920 by 1080
            // screen and an 800 by 600 editor give left 560 and top 240.
            double l = (SystemParameters.PrimaryScreenWidth - _image_Edit.Width) / 2;
            double t = (SystemParameters.PrimaryScreenHeight - _image_Edit.Height) / 2;
            //设置拖动图标坐标
            InkCanvas.SetLeft(_thumb, l);
            InkCanvas.SetTop(_thumb, t);
            //设置img坐标
            InkCanvas.SetLeft(_image_Edit, l);
            InkCanvas.SetTop(_image_Edit, t);
            //设置显示
            _image_Edit.Visibility = Visibility.Visible;
        }

        //移动
        public void Move(System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Both new positions are read from the editor's current left and top, so the thumb is
            // snapped to the editor; an editor at (100, 50) dragged by (+5, -3) puts both at (105,
            // 47).
            InkCanvas.SetLeft(_thumb, InkCanvas.GetLeft(_image_Edit) + e.HorizontalChange);
            InkCanvas.SetTop(_thumb, InkCanvas.GetTop(_image_Edit) + e.VerticalChange);
            InkCanvas.SetLeft(_image_Edit, InkCanvas.GetLeft(_image_Edit) + e.HorizontalChange);
            InkCanvas.SetTop(_image_Edit, InkCanvas.GetTop(_image_Edit) + e.VerticalChange);
        }

        //拖动事件
        private void DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            Move(e);
        }


        //拖拽开始
        private void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _thumb.Background = Brushes.Gray;
            // Removing the editor and adding it again moves it to the end of the canvas children,
            // so it draws above the others while dragged.
            _inkCanvas.Children.Remove(_image_Edit);
            _inkCanvas.Children.Add(_image_Edit);
        }
        //拖拽结束
        private void DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            _thumb.Background = solidColor2;
        }

        //隐藏
        public void Hide()
        {
            _image_Edit.Hide();
        }
    }
}
