// Helpers of the configurator tests: the NORSAVANConfig stand-in on a new Building, answers to its dialogs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using NORSAVANConfig;
using Xunit;

namespace norsaVan.Tests.Configurator
{
    internal static class Ui
    {
        /// <summary>The stand-in, shown, over the Building of a data folder (a new Building with its log in a new temp folder by default).</summary>
        public static ConfigForm Open(string data = null)
        {
            var form = new ConfigForm(new[] { "-data:" + (data ?? Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N"))) });
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Runs action; each dialog that opens meanwhile goes to the next answer; there must be one dialog an answer.</summary>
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
                    if (dialog == null) return;
                    seen.Add(dialog);
                    dialogs.Add(dialog);
                    // A dialog more than expected is cancelled, and counted so the test fails.
                    if (next < answers.Length) answers[next++](dialog); else { next++; dialog.DialogResult = DialogResult.Cancel; }
                };
                timer.Start();
                action();
            }
            Assert.Equal(answers.Length, next);
            return dialogs;
        }

        public static Action<Form> Press(DialogResult result) => f => f.DialogResult = result;

        /// <summary>Answers Mono's file dialog with a file name.</summary>
        public static Action<Form> File(string path) => f =>
        {
            f.Controls.OfType<ComboBox>().Last(c => c.GetType() == typeof(ComboBox)).Text = path;
            ((Button)f.AcceptButton).PerformClick();
        };

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            root.Controls.OfType<T>().FirstOrDefault(c => match == null || match(c)) ?? root.Controls.Cast<Control>().Select(c => Find(c, match)).FirstOrDefault(c => c != null);

        /// <summary>Raises a protected event method of a control, e.g. OnDragDrop, as Windows Forms would.</summary>
        public static void Raise(Control control, string method, EventArgs e) =>
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });

        /// <summary>The grid's property rows.</summary>
        public static GridItem[] Rows(PropertyGrid grid)
        {
            var item = grid.SelectedGridItem;
            while (item.Parent != null) item = item.Parent;
            return item.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToArray();
        }

        public static GridItem Row(PropertyGrid grid, string label) => Rows(grid).Single(i => i.Label == label);

        /// <summary>Edits a row with its type editor, as the grid does; the editor's drop-down goes to dropDown.</summary>
        public static object Edit(PropertyGrid grid, string label, Action<Control> dropDown = null)
        {
            var row = Row(grid, label);
            return ((UITypeEditor)row.PropertyDescriptor.GetEditor(typeof(UITypeEditor))).EditValue((ITypeDescriptorContext)row, new EditorService { DropDown = dropDown }, row.Value);
        }
    }

    /// <summary>The grid's drop-down for a type editor.</summary>
    internal class EditorService : IServiceProvider, IWindowsFormsEditorService
    {
        public Action<Control> DropDown;
        public object GetService(Type type) => type == typeof(IWindowsFormsEditorService) ? this : null;
        public void DropDownControl(Control control) => DropDown(control);
        public void CloseDropDown() { }
        public DialogResult ShowDialog(Form dialog) => dialog.ShowDialog();
    }
}
