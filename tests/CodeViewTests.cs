/*
 * Shows a CodeView filling a 300x300 form, with a text box holding the focus, and paints it into
 * bitmaps. The tests check the image over black, a magnifier that follows the pointer with 7x
 * cells and an ARGB reading, its removal on leave, focus on click, and the panel's flip at the
 * edges. xUnit builds a fresh form for each test and Dispose closes it; the tests run one at a
 * time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VerifyConfigTool
{
    public class CodeViewTests : IDisposable
    {
        // Sends the pointer's events and a click as a host would, and paints into a bitmap.
        class View : CodeView
        {
            public void Hover(int x, int y) { OnMouseEnter(EventArgs.Empty); OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
            public void Unhover() { OnMouseLeave(EventArgs.Empty); }
            public void ClickOn() { OnClick(EventArgs.Empty); }
            /// <summary>
            /// Paints the background and then the foreground into a bitmap the size of the control,
            /// so pixels can be read without the screen.
            /// </summary>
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
        private readonly Bitmap image = new Bitmap(40, 40);
        /// <summary>
        /// Counts Invalidated events raised after the handler is attached; a test resets it to
        /// count a single action.
        /// </summary>
        private int invalidated;

        public CodeViewTests()
        {
            form.ClientSize = new Size(300, 300);
            view.Dock = DockStyle.Fill;
            form.Controls.Add(view);
            form.Controls.Add(other);
            form.Show();
            // Takes the focus off the view, so the click test can see it gain focus.
            other.Focus();
            view.Invalidated += (s, e) => invalidated++;
            // Each pixel of its own opaque colour; the blue byte needs a padded hex digit.
            for (int y = 0; y < 40; y++)
                for (int x = 0; x < 40; x++)
                    image.SetPixel(x, y, Color.FromArgb(255, x * 6, y * 6, 10));
        }

        public void Dispose()
        {
            form.Dispose();
        }

        // Paints with the pointer at x,y; the two text lines of the panel at left,top stand
        // over black.
        private Bitmap AssertReading(int x, int y, int left, int top, string msg)
        {
            // Only the two text lines are compared: rows from top+111 over two font heights and
            // columns left+3 to left+111.
            view.Hover(x, y);
            Bitmap painted = view.PaintToBitmap();
            Bitmap expected = new Bitmap(300, 300);
            using (Graphics g = Graphics.FromImage(expected))
            {
                g.Clear(Color.Black);
                g.DrawString(msg, view.Font, Brushes.White, left + 3, top + 111);
            }
            for (int j = top + 111; j < top + 111 + view.Font.Height * 2; j++)
                for (int i = left + 3; i < left + 111; i++)
                    Assert.Equal(expected.GetPixel(i, j), painted.GetPixel(i, j));
            return painted;
        }

        [Fact]
        public void ShowsTheImageOverBlackOnce()
        {
            Assert.Equal(Color.Black.ToArgb(), view.PaintToBitmap().GetPixel(5, 5).ToArgb());
            view.Image = image;
            view.Image = image;
            // Setting the same image a second time must not invalidate again.
            Assert.Equal(1, invalidated);
            Bitmap painted = view.PaintToBitmap();
            Assert.Equal(image.GetPixel(30, 10), painted.GetPixel(30, 10));
            // 100,100 lies outside the 40x40 image, so it stays black.
            Assert.Equal(Color.Black.ToArgb(), painted.GetPixel(100, 100).ToArgb());
        }

        [Fact]
        public void MagnifierShowsTheCellsAndTheColourUnderThePointer()
        {
            view.Image = image;
            // Pixel 20,20 is 255,120,120,10, which is 0xFF78780A. The panel sits 20 pixels right
            // of and below the pointer, at 40,40.
            Bitmap painted = AssertReading(20, 20, 40, 40, "255,120,120,10\r\n0xFF78780A");
            Color clr = image.GetPixel(20, 20);
            // 43+7*7+3 is the middle of centre cell 7, which holds pixel 13+7 = 20, the one under
            // the pointer.
            Assert.Equal(clr, painted.GetPixel(43 + 7 * 7 + 3, 43 + 7 * 7 + 3));
            // 151 is 40+111, so this point is 7 pixels in from the panel's lower right corner,
            // below the text.
            Assert.Equal(clr, painted.GetPixel(151 - 7, 151 + view.Font.Height * 3 - 7));
            // Cell i,j shows pixel 13+i,13+j; cross lines and centre frame cover rows and columns 6 to 8.
            for (int j = 0; j < 105; j++)
                for (int i = 0; i < 105; i++)
                    if (Math.Abs(i / 7 - 7) > 1 && Math.Abs(j / 7 - 7) > 1)
                        Assert.Equal(image.GetPixel(13 + i / 7, 13 + j / 7), painted.GetPixel(43 + i, 43 + j));
        }

        [Fact]
        public void LeavingRemovesTheMagnifierAndClickingFocuses()
        {
            view.Image = image;
            view.Hover(20, 20);
            invalidated = 0;
            view.Unhover();
            Assert.Equal(1, invalidated);
            // 95,95 lay inside the panel but past the image, so black shows the panel is gone.
            Assert.Equal(Color.Black.ToArgb(), view.PaintToBitmap().GetPixel(95, 95).ToArgb());
            Assert.False(view.Focused);
            view.ClickOn();
            Assert.True(view.Focused);
        }

        [Fact]
        public void PanelFlipsAtTheRightAndBottomEdgesAndReadsZeroOffTheImage()
        {
            view.Image = image;
            // At x 280 the panel ends 10 pixels left of the pointer; the pointer is off the image,
            // so every channel reads 0.
            AssertReading(280, 20, 280 - 10 - 111, 40, "0,0,0,0\r\n0x00000000");
            // At y 280 the panel, 111 plus three font heights tall, ends 10 pixels above the
            // pointer.
            AssertReading(20, 280, 40, 280 - 10 - 111 - view.Font.Height * 3, "0,0,0,0\r\n0x00000000");
            // A drag that holds capture goes on past the left and top edges.
            AssertReading(-5, -5, 15, 15, "0,0,0,0\r\n0x00000000");
        }
    }
}
