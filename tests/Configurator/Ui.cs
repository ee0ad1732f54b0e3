// Helpers of the configurator tests: the NORSAVANConfig stand-in on a new Building, answers to its dialogs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NORSAVANConfig;
using Xunit;

namespace ConfiguratorTests
{
    internal static class Ui
    {
        /// <summary>The stand-in, shown, over a new Building with its log in a new temp folder.</summary>
        public static ConfigForm Open()
        {
            var form = new ConfigForm(new[] { "-data:" + Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N")) });
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Runs action; each dialog that opens meanwhile goes to the next answer, and every answer must be used.</summary>
        public static List<Form> Answer(Action action, params Action<Form>[] answers)
        {
            var dialogs = new List<Form>();
            int next = 0;
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => !seen.Contains(f) && f.Visible);
                    if (dialog == null || next >= answers.Length) return;
                    seen.Add(dialog);
                    dialogs.Add(dialog);
                    answers[next++](dialog);
                };
                timer.Start();
                action();
            }
            Assert.Equal(answers.Length, next);
            return dialogs;
        }

        public static Action<Form> Press(DialogResult result) => f => f.DialogResult = result;

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            root.Controls.OfType<T>().FirstOrDefault(c => match == null || match(c)) ?? root.Controls.Cast<Control>().Select(c => Find(c, match)).FirstOrDefault(c => c != null);

        /// <summary>Raises a protected event method of a control, e.g. OnDragDrop, as Windows Forms would.</summary>
        public static void Raise(Control control, string method, EventArgs e) =>
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
    }
}
