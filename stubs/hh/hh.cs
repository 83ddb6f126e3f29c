// A stand-in for hh.exe, the HTML Help viewer, for machines that do not have it. It opens a
// window titled exactly "HH Parent" (the title the main program looks for) that names the help
// file it was asked to open (the first command-line argument) and says whether that file exists.
namespace HhStandIn
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : null;
            string text = file == null
                ? "No help file was given."
                : "Help file: " + file + Environment.NewLine + Environment.NewLine +
                  (File.Exists(file) ? "The file exists." : "The file does not exist.");

            Form form = new Form();
            form.Text = "HH Parent";
            form.ClientSize = new Size(480, 160);
            form.StartPosition = FormStartPosition.CenterScreen;

            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Padding = new Padding(12);
            label.Text = text;
            form.Controls.Add(label);

            Application.EnableVisualStyles();
            Application.Run(form);
        }
    }
}
