/*
 * Property-grid drop-down editor that lists port names fetched by calling "GetCOMPorts" on the
 * config found through the grid context. It preselects the current value and returns whatever item
 * is selected when the drop-down closes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using FenbeTor.SettingsAdapters;

namespace DorroFen.TypeEditors
{
    public class COMPortSelector : UITypeEditor
    {
        private IWindowsFormsEditorService wfes = null;
        /// <summary>
        /// One ListBox serves every edit; its data source is replaced on each call.
        /// </summary>
        private ListBox comboBoxDescriptions = new ListBox();
        private string mValue;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            wfes = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as IWindowsFormsEditorService;

            if (wfes != null)
            {
                List<string> comPorts = (List<string>)SettingsInfoGridAdapterHelpers.GetIConfigFromContext(context).CallFunction("", "GetCOMPorts");
                // A fresh BindingContext lets the list bind its DataSource before it is shown.
                comboBoxDescriptions.BindingContext = new BindingContext();
                comboBoxDescriptions.DataSource = comPorts;
                comboBoxDescriptions.Dock = DockStyle.Fill;
                comboBoxDescriptions.SelectedIndexChanged += new System.EventHandler(comboBoxLanguage_SelectedIndexChanged);
                comboBoxDescriptions.SelectedItem = value;
                wfes.DropDownControl(comboBoxDescriptions);
                // If nothing is selected, as with an empty list, this returns null.
                mValue = (string)comboBoxDescriptions.SelectedItem;
                return mValue;
            }

            // Without the editor service the value is left unchanged.
            return value;
        }

        /// <summary>
        /// Closing on any selection change makes a single click commit the choice.
        /// </summary>
        private void comboBoxLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (wfes != null)
            {
                mValue = (string)comboBoxDescriptions.SelectedItem;
                wfes.CloseDropDown();
            }
        }
    }
}
