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
        /// Runs action while a timer answers every other window that opens, as a user would: answer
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
                    seen.Add(w.Text + ": " + string.Join(" ", Texts(w)));
                    if (answer != null) answer(w); else w.Close();
                }
            };
            t.Start();
            try { action(); }
            finally { t.Stop(); t.Dispose(); }
            return seen;
        }

        public static IEnumerable<string> Texts(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x.Text }.Concat(Texts(x))).Where(x => !string.IsNullOrEmpty(x));
    }
}
