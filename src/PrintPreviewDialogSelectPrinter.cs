using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace AlneRel
{
    /// <summary>
    /// A print preview whose print action first lets the user pick the printer.
    /// </summary>
    public class PrintPreviewDialogSelectPrinter : PrintPreviewDialog
    {
        public new PrintDocument Document
        {
            get { return base.Document; }
            set
            {
                if (base.Document != null)
                    base.Document.BeginPrint -= SelectPrinter;
                base.Document = value;
                if (value != null)
                    value.BeginPrint += SelectPrinter;
            }
        }

        private void SelectPrinter(object sender, PrintEventArgs e)
        {
            // The preview itself prints to the preview controller; only real printing asks.
            if (e.PrintAction != PrintAction.PrintToPrinter)
                return;
            using (PrintDialog dlg = new PrintDialog())
            {
                dlg.Document = base.Document;
                dlg.UseEXDialog = true;
                e.Cancel = dlg.ShowDialog(this) != DialogResult.OK;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Document = null;
            base.OnFormClosed(e);
        }
    }
}
