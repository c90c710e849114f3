/*
 * Builds a two-column grid with one label and one text box per user setting, each box named after
 * its setting and filled with its current value. OK converts every box back to its setting's
 * current type and saves. A failed conversion restores the stored values, shows the error and
 * keeps the dialog open.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace AlneRel
{
    /// <summary>
    /// Edits the NCAT fit settings. OK saves them and returns DialogResult.OK; Cancel keeps them.
    /// </summary>
    public class FitSettings : Form
    {
        private readonly TableLayoutPanel table = new TableLayoutPanel();

        public FitSettings()
        {
            Text = "Fit settings";
            ClientSize = new Size(360, 560);
            table.Bounds = new Rectangle(10, 10, 340, 500);
            table.ColumnCount = 2;
            table.AutoScroll = true;
            foreach (SettingsProperty p in Properties.Settings.Default.Properties.Cast<SettingsProperty>().OrderBy(x => x.Name))
            {
                table.Controls.Add(new Label { Text = p.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                // The box Name is the key Save uses; invariant culture lets "0.0006" round-trip on
                // any locale.
                table.Controls.Add(new TextBox { Name = p.Name, Width = 150, Text = Convert.ToString(Properties.Settings.Default[p.Name], CultureInfo.InvariantCulture) });
            }
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(180, 520, 80, 28) };
            Button cancel = new Button { Text = "Cancel", Bounds = new Rectangle(270, 520, 80, 28), DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => Save();
            Controls.AddRange(new Control[] { table, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void Save()
        {
            Properties.Settings settings = Properties.Settings.Default;
            try
            {
                // Each text converts to the type of the setting's current value, so "1000.5" fails
                // for an int setting such as LevenIter.
                foreach (Control c in table.Controls)
                    if (c is TextBox)
                        settings[c.Name] = Convert.ChangeType(c.Text.Trim(), settings[c.Name].GetType(), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // Reload discards values already assigned from earlier boxes before the failing
                // one.
                settings.Reload();
                MessageBox.Show(ex.Message, "Fit settings");
                return;
            }
            settings.Save();
            // Only this closes the dialog; the OK button itself carries no DialogResult.
            DialogResult = DialogResult.OK;
        }
    }
}
