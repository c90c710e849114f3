using System;
using System.Windows.Forms;

namespace AlneRel
{
    /// <summary>
    /// A print preview whose print action first lets the user pick the printer.
    /// </summary>
    public class PrintPreviewDialogSelectPrinter : PrintPreviewDialog
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Mono's preview has a ToolBar whose print button prints nothing; .NET's has a ToolStrip
            // whose print button prints at once. Either way the first button is print.
            foreach (Control c in Controls)
            {
                if (c is ToolBar bar)
                {
                    bar.ButtonClick += (s, a) => { if (a.Button == bar.Buttons[0]) PrintWithPrinterChoice(); };
                }
                else if (c is ToolStrip strip)
                {
                    ToolStripItem print = strip.Items[0];
                    print.Visible = false;
                    strip.Items.Insert(0, new ToolStripButton(print.Text, print.Image, (s, a) => PrintWithPrinterChoice()) { DisplayStyle = print.DisplayStyle, ToolTipText = print.ToolTipText });
                }
            }
        }

        private void PrintWithPrinterChoice()
        {
            using (PrintDialog dlg = new PrintDialog())
            {
                dlg.Document = Document;
                dlg.UseEXDialog = true;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // Mono leaves the preview's controller on the document; print to the printer.
                    Document.PrintController = new System.Drawing.Printing.StandardPrintController();
                    Document.Print();
                }
            }
        }
    }
}
