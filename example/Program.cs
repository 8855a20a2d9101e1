/*
 * Opens a window filled by a CodeView showing the image file named by the first command-line
 * argument, and runs it until closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VerifyConfigTool
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            CodeView view = new CodeView();
            view.Dock = DockStyle.Fill;
            view.Image = Image.FromFile(args[0]);
            form.Controls.Add(view);
            Application.Run(form);
        }
    }
}
