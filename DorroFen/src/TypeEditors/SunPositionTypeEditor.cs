using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using DorroFen.Config.Forms;

namespace DorroFen.TypeEditors
{
    /// <summary>
    /// Opens SunPositionForm modally. context.Instance must be a SettingsInfoGridAdapter or the
    /// cast throws. The form sets Latitude and Longitude itself; the property's value as the form
    /// left it is returned, so the grid writing it back keeps the chosen place.
    /// </summary>
    class SunPositionTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            SunPositionForm form = new SunPositionForm(((FenbeTor.SettingsAdapters.SettingsInfoGridAdapter)context.Instance).Host);

            form.ShowDialog();

            return context.PropertyDescriptor.GetValue(context.Instance);
        }
    }
}
