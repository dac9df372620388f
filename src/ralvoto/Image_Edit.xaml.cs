using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using priratro;

namespace ralvoto
{
    /// <summary>
    /// Image_Edit.xaml 的交互逻辑
    /// </summary>
    public partial class Image_Edit : UserControl
    {
        //所在的画板窗口
        Window_InkCanvas _pWin;

        public Image_Edit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dragging of move_thumb is handled by Thumb_Img.
        /// </summary>
        public Thumb GetThumb()
        {
            return move_thumb;
        }
        public Image GetImg()
        {
            return img;
        }
        public void SetPWin(Window_InkCanvas w)
        {
            _pWin = w;
        }

        //显示图片
        public void SetImgSource(BitmapSource bs)
        {
            // The picture keeps its own size, and the 2-pixel frame on each side makes the control
            // 4 wider and 4 taller, so a capture placed 2 up and left covers its own area.
            img.Source = bs;
            img.Width = bs.Width;
            img.Height = bs.Height;
            Width = bs.Width + 2 * border_kuang.BorderThickness.Left;
            Height = bs.Height + 2 * border_kuang.BorderThickness.Top;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        //清空 隐藏
        public void Hide()
        {
            // A hidden control is reused for the next picture.
            img.Source = null;
            Visibility = Visibility.Hidden;
        }
    }
}
