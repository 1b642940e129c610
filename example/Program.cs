/*
 * Runs a window whose Load handler attaches the editor to the form's client area and loads a small
 * XAML flow document, and whose closing handler saves and detaches it. The PNG rendering runs only
 * after Application.Run returns, once the form and editor are disposed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dorlalix.P5.WPF.Utils.Text;

namespace Dorlalix.P5.WPF.Utils.Example
{
    /// <summary>
    /// A WinForms form that hosts the rich text editor; the document is printed when the form closes.
    /// Then a formatted text is rendered to text.png.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WinForms and WPF both require a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (var form = new Form { Text = "WpfRichTextBox", Width = 640, Height = 400 })
            using (IWpfRichTextBox editor = WpfRichTextBox.CreateInstance())
            {
                form.Load += delegate
                {
                    // Load fires once the window handle exists and before the form is first shown.
                    editor.SetParentWnd(form.Handle, form.ClientRectangle);
                    editor.LoadFlowDocument(
                        "<FlowDocument xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                        "<Paragraph>Hello, <Bold>rich</Bold> text.</Paragraph></FlowDocument>");
                    editor.Activate();
                };
                form.FormClosing += delegate
                {
                    // Saving happens before the parent window is released, while the editor is
                    // still attached.
                    Console.WriteLine(editor.SaveFlowDocument());
                    editor.ReleaseParentWnd();
                };
                Application.Run(form);
            }

            using (var renderer = new WpfTextRenderer())
            using (MemoryStream png = renderer.RenderTextToPng(
                new WpfFormattedText("Rendered by WpfTextRenderer"), 96, 96, new RectangleF(0, 0, 80, 10)))
            {
                // ToArray copies the whole stream regardless of its current position.
                File.WriteAllBytes("text.png", png.ToArray());
            }
        }
    }
}
