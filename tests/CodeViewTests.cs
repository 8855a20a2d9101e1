using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VerifyConfigTool
{
    public class CodeViewTests : IDisposable
    {
        // Drives the control as a host program would: the pointer's events, a click, and a paint
        // into a bitmap.
        class View : CodeView
        {
            public void Hover() { OnMouseEnter(EventArgs.Empty); }
            public void HoverAt(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
            public void Unhover() { OnMouseLeave(EventArgs.Empty); }
            public void ClickOn() { OnClick(EventArgs.Empty); }
            public Bitmap PaintToBitmap()
            {
                Bitmap bmp = new Bitmap(Width, Height);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    PaintEventArgs pe = new PaintEventArgs(g, ClientRectangle);
                    OnPaintBackground(pe);
                    OnPaint(pe);
                }
                return bmp;
            }
        }

        private readonly Form form = new Form();
        private readonly TextBox other = new TextBox();
        private readonly View view = new View();
        private int invalidated;

        public CodeViewTests()
        {
            form.ClientSize = new Size(300, 300);
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Controls.Add(other);
            form.Show();
            other.Focus();
            view.Invalidated += (s, e) => invalidated++;
        }

        public void Dispose()
        {
            form.Dispose();
        }

        // 40x40 opaque pixels, each of its own colour; the blue byte needs a padded hex digit.
        private static Bitmap Gradient()
        {
            Bitmap bmp = new Bitmap(40, 40);
            for (int y = 0; y < 40; y++)
                for (int x = 0; x < 40; x++)
                    bmp.SetPixel(x, y, Color.FromArgb(255, x * 6, y * 6, 10));
            return bmp;
        }

        // Paints with the pointer at x,y and checks the two text lines below the zoomed image in
        // the panel rc, where they stand over black.
        private Bitmap AssertReading(int x, int y, Rectangle rc, string msg)
        {
            view.HoverAt(x, y);
            Bitmap painted = view.PaintToBitmap();
            Bitmap expected = new Bitmap(painted.Width, painted.Height);
            using (Graphics g = Graphics.FromImage(expected))
            {
                g.Clear(Color.Black);
                g.DrawString(msg, view.Font, Brushes.White, rc.X + 3, rc.Y + 3 + 3 + 105);
            }
            for (int j = rc.Y + 111; j < rc.Y + 111 + view.Font.Height * 2; j++)
                for (int i = rc.X + 3; i < rc.Right; i++)
                    Assert.Equal(expected.GetPixel(i, j).ToArgb(), painted.GetPixel(i, j).ToArgb());
            return painted;
        }

        [Fact]
        public void ShowsTheImageOverBlackOnce()
        {
            Assert.Equal(Color.Black.ToArgb(), view.PaintToBitmap().GetPixel(5, 5).ToArgb());
            Bitmap image = Gradient();
            view.Image = image;
            view.Image = image;
            Assert.Equal(1, invalidated);
            Bitmap painted = view.PaintToBitmap();
            Assert.Equal(image.GetPixel(30, 10).ToArgb(), painted.GetPixel(30, 10).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), painted.GetPixel(100, 100).ToArgb());
        }

        [Fact]
        public void MagnifierShowsTheCellsAndTheColourUnderThePointer()
        {
            Bitmap image = Gradient();
            view.Image = image;
            view.Hover();
            Rectangle rc = new Rectangle(40, 40, 111, 111 + view.Font.Height * 3);
            Bitmap painted = AssertReading(20, 20, rc, "255,120,120,10\r\n0xFF78780A");
            int argb = image.GetPixel(20, 20).ToArgb();
            Assert.Equal(argb, painted.GetPixel(43 + 7 * 7 + 3, 43 + 7 * 7 + 3).ToArgb());
            Assert.Equal(argb, painted.GetPixel(rc.Right - 7, rc.Bottom - 7).ToArgb());
            // Cell i,j shows source pixel 13+i,13+j; the cross lines and centre frame cover rows
            // and columns 6 to 8.
            for (int j = 0; j < 15 * 7; j++)
                for (int i = 0; i < 15 * 7; i++)
                    if (Math.Abs(i / 7 - 7) > 1 && Math.Abs(j / 7 - 7) > 1)
                        Assert.Equal(image.GetPixel(13 + i / 7, 13 + j / 7).ToArgb(), painted.GetPixel(43 + i, 43 + j).ToArgb());
        }

        [Fact]
        public void LeavingRemovesTheMagnifierAndClickingFocuses()
        {
            view.Image = Gradient();
            view.Hover();
            view.HoverAt(20, 20);
            invalidated = 0;
            view.Unhover();
            Assert.Equal(1, invalidated);
            Assert.Equal(Color.Black.ToArgb(), view.PaintToBitmap().GetPixel(95, 95).ToArgb());
            Assert.False(view.Focused);
            view.ClickOn();
            Assert.True(view.Focused);
        }

        [Fact]
        public void PanelFlipsAtTheRightAndBottomEdgesAndReadsZeroOffTheImage()
        {
            view.Image = Gradient();
            view.Hover();
            int height = 111 + view.Font.Height * 3;
            AssertReading(280, 20, new Rectangle(280 - 10 - 111, 40, 111, height), "0,0,0,0\r\n0x00000000");
            AssertReading(20, 280, new Rectangle(40, 280 - 10 - height, 111, height), "0,0,0,0\r\n0x00000000");
        }
    }
}
