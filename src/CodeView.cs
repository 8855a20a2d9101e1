/*
 * A WinForms control that draws its assigned image at the top-left corner and, while the pointer
 * hovers, overlays a magnifier panel beside the pointer. Setting Image or moving the mouse
 * invalidates the control. OnPaint then draws the image and passes the last stored pointer
 * position to DrawMagnifier, which enlarges a 15x15 neighbourhood and prints the ARGB colour under
 * the pointer. MouseEnter and MouseLeave handlers attached in OnCreateControl keep the hover flag
 * that gates the overlay.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VerifyConfigTool
{
    public class CodeView : Control
    {
        private Image _Image;
        public Image Image
        {
            get { return this._Image; }
            set
            {
                // Assigning the same reference again skips a needless repaint.
                if (value == _Image)
                    return;
                _Image = value;
                Invalidate();
            }
        }
        public CodeView()
        {
            //关闭背景擦除，使用OnPaintBackground提供背景绘制，减少闪烁
            SetStyle(ControlStyles.UserPaint, true);
            //调制大小时优化一下，减少闪烁（即使关闭背景擦除）
            SetStyle(ControlStyles.ResizeRedraw, true);

            //所有的绘图工作都在 WM_PAINT 中完成 使用该样式比实现 OnPaintBackground 更有效
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            //将绘图工作通过双缓冲进行缓冲，首先绘制到缓冲区，再显示到屏幕 减少闪烁
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            //支持透明背景颜色（前提是设置了UserPaint样式，并且 Transparent背景颜色（即Alpha = 0）
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }
        protected override void OnCreateControl()
        {
            BackColor = Color.Black;

            base.OnCreateControl();

            // Entering does not repaint; the overlay appears on the next mouse move, which
            // invalidates.
            MouseEnter += (s, e) => m_bMouseHover = true;
            MouseLeave += (s, e) =>
                {
                    // Leaving must invalidate, or the last magnifier stays on screen.
                    m_bMouseHover = false;
                    Invalidate();
                };
        }
        protected override void OnClick(EventArgs e)
        {
            Focus();
            base.OnClick(e);
        }
        private Point m_ptCurrent;
        protected bool m_bMouseHover;
        protected override void OnMouseMove(MouseEventArgs e)
        {
            m_ptCurrent = e.Location;
            Invalidate();
            base.OnMouseMove(e);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            if (null != _Image)
            {
                g.DrawImage(_Image, 0, 0);
                if (m_bMouseHover)
                {
                    DrawMagnifier(g, m_ptCurrent);
                }
            }
            base.OnPaint(e);
        }
        protected virtual void DrawMagnifier(Graphics g, Point pt)
        {
            //编辑区域为15x15,放大7倍 = 105x105
            Color clr = Color.FromArgb(0, 0, 0, 0);
            if (null != _Image && pt.X >= 0 && pt.X < _Image.Width
                && pt.Y >= 0 && pt.Y < _Image.Height)
            {
                // The image is drawn at 0,0, so the pointer position is also the pixel position;
                // off the image the colour stays 0,0,0,0.
                clr = ((Bitmap)_Image).GetPixel(pt.X, pt.Y);//在这里处理，第一次比在绘制放大图片时要快很多
            }
            // Copies the 15x15 source square centred on pt (pt-7 to pt+7). At pt (3,3) the source
            // rectangle starts at (-4,-4), so the part off the image stays blank.
            Bitmap ib = new Bitmap(15, 15);
            using (Graphics igs = Graphics.FromImage(ib))
            {
                igs.DrawImage(_Image, new Rectangle(Point.Empty, ib.Size),
                    new Rectangle(pt.X - 7, pt.Y - 7, 15, 15), GraphicsUnit.Pixel);
            }
            Image im = ImageHelper.ZoomImage(ib, 7);
            // The panel is the zoomed image plus 3px padding on each side, with three font lines
            // of height added for the colour text. A 105x105 zoom gives a panel 111 wide.
            Rectangle rc = new Rectangle(pt.X + 20, pt.Y + 20, im.Width + 3 + 3, im.Height + 3 + 3 + Font.Height * 3);
            // The panel moves to the other side of the pointer when it would overflow. With Width
            // 200 and pt.X 150, Right 281 exceeds 200, so X becomes 150-111-10=29.
            if (rc.Right > Width)
                rc.X = pt.X - rc.Width - 10;
            if (rc.Bottom > Height)
                rc.Y = pt.Y - rc.Height - 10;
            SolidBrush sb = new SolidBrush(Color.FromArgb(125, 0, 0, 0));
            g.FillRectangle(sb, rc); //背景
            g.DrawImage(im, rc.X + 3, rc.Y + 3);//放大后的图片
            using (Pen p = new Pen(Color.FromArgb(125, 0, 255, 255), 5))
            {
                // The two lines cross at the centre of the zoomed image and mark the sampled
                // pixel.
                g.DrawLine(p, rc.X + 3, rc.Y + 3 + (im.Height >> 1), rc.Right - 3, rc.Y + 3 + (im.Height >> 1));//Y水平辅助线
                g.DrawLine(p, rc.X + 3 + (im.Width >> 1), rc.Y + 3, rc.X + 3 + (im.Width >> 1), rc.Y + 3 + im.Height);//X竖直辅助线
                p.Color = Color.White;
                p.Width = 1;
                g.DrawRectangle(p, rc.X + 1, rc.Y + 1, rc.Width - 3, im.Height + 3);//放大镜外框
                p.Color = Color.Cyan;
                g.DrawRectangle(p, rc.Right - (3 + 3 + 1 + 5), rc.Bottom - (3 + 3 + 1 + 5), 5 + 5, 5 + 5);//放大颜色框
                // Each source pixel fills a 7x7 cell; this box outlines the middle cell.
                g.DrawRectangle(p, rc.X + (im.Width >> 1) - 1, rc.Y + (im.Height >> 1) - 1, 8, 8);//中心框（每个单元格是7x7显示）
            }
            // PadLeft keeps two hex digits per channel, e.g. A=255,R=0,G=128,B=10 gives
            // 0xFF00800A.
            string msg = clr.A + "," + clr.R + "," + clr.G + "," + clr.B + "\r\n" + "0x"
                + clr.A.ToString("X").PadLeft(2, '0') + clr.R.ToString("X").PadLeft(2, '0') +
                    clr.G.ToString("X").PadLeft(2, '0') + clr.B.ToString("X").PadLeft(2, '0');
            g.DrawString(msg, Font, Brushes.White, rc.X + 3, rc.Y + 3 + 3 + im.Height);//颜色值
            // The translucent background brush is recoloured to the sampled colour for the swatch
            // and the centre cell.
            sb.Color = clr;
            g.FillRectangle(sb, rc.Right - 5 - 5 - 1, rc.Bottom - 5 - 5 - 1, 5 + 4, 5 + 4);//放大颜色
            g.FillRectangle(sb, rc.X + (im.Width >> 1), rc.Y + (im.Height >> 1), 7, 7);//中心（每个单元格是7x7显示）
            // These objects are created on every paint, so they are disposed here.
            sb.Dispose();
            im.Dispose();
            ib.Dispose();
        }
    }
}
