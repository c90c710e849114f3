using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlneRel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlneRel.Tests
{
    /// <summary>Reaches the form's private controls and methods the way its own code does.</summary>
    static class Ui
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Get<T>(this Form1 f, string name) => (T)typeof(Form1).GetField(name, All).GetValue(f);

        public static object Call(this object o, string name, params object[] args) =>
            o.GetType().GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);

        /// <summary>
        /// Runs action while a timer answers each window that opens, once, as a user would: answer
        /// gets the window and does something to it, else it is closed. Returns the windows' texts.
        /// </summary>
        public static List<string> Answering(Action action, Action<Form> answer = null)
        {
            List<string> seen = new List<string>();
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer t = new Timer { Interval = 200 };
            t.Tick += (s, e) =>
            {
                foreach (Form w in Application.OpenForms.Cast<Form>().Where(w => !before.Contains(w) && w.Visible).ToList())
                {
                    // Mono draws a message box's text itself and keeps it in a field.
                    object message = w.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(w);
                    seen.Add(w.Text + ": " + message + string.Join(" ", Texts(w)));
                    before.Add(w);
                    if (answer != null) answer(w); else w.Close();
                }
            };
            t.Start();
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
            return seen;
        }

        /// <summary>
        /// Shows the form as a user sees it past the activation check (only a shown form's controls
        /// are Visible); the test detaches the Load handler, the program keeps it.
        /// </summary>
        public static void Show(Form1 f)
        {
            f.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), f, "Form1_Load");
            f.Show();
        }

        public static string DataFolder => System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public static string Data(string name) => System.IO.Path.Combine(DataFolder, name);

        /// <summary>
        /// File > Open..., answered as a user would: the names typed into the file name box of the
        /// dialog, then Open. Message boxes that follow are closed; their texts are returned.
        /// </summary>
        public static List<string> Open(Form1 f, string folder, params string[] names)
        {
            f.Get<OpenFileDialog>("openFileDialog1").InitialDirectory = folder;
            return Answering(() => f.Call("openToolStripMenuItem_Click", null, EventArgs.Empty), w =>
            {
                if (w.Text != "Open") { w.Close(); return; }
                FileName(w, string.Join(" ", names.Select(n => "\"" + n + "\"")), "Open");
            });
        }

        /// <summary>Types into a file dialog's name box (the upper of its two lists) and presses button.</summary>
        public static void FileName(Form w, string text, string button)
        {
            w.Controls.Cast<Control>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = text;
            w.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        public static IEnumerable<Control> Descendants(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));

        public static IEnumerable<string> Texts(Control c) => Descendants(c).Select(x => x.Text).Where(x => !string.IsNullOrEmpty(x));
    }
}
