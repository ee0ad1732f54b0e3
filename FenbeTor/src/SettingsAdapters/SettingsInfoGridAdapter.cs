/*
 * Exposes a list of SettingData records to a Windows Forms PropertyGrid as if each record were a
 * property of one object. GetProperties builds one nested descriptor per visible setting, hiding
 * or showing settings by their flags and by the current value of another setting, and reports a
 * row-based height through HeightChanged. Each descriptor reads its SettingData value directly and
 * writes through NodeHost.SetSetting after optional auto-correction and validation, then raises
 * Refresh so filtered rows get re-evaluated. The static helpers recover the config, target objects
 * or panel from a type editor's descriptor context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using MelviLix;
using MelviLix.Data;
using MelviLix.Interfaces;
using MelviLix.NameSpace;
using MelviLix.Validators;

namespace FenbeTor.SettingsAdapters
{
  /// <summary>
  /// The converter lets the grid show this adapter as a collapsible row when it appears as a value
  /// inside another grid.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class SettingsInfoGridAdapter : ICustomTypeDescriptor
  {
    /// <summary>
    /// The same list instance is handed to every descriptor, which scans it after each edit.
    /// </summary>
    public List<SettingData> SettingList;
    /// <summary>
    /// Both counts are recomputed on every GetProperties call and only feed the height sent to
    /// HeightChanged.
    /// </summary>
    private int mVisibleCount = 0;
    private int mCategoryCount = 0;
    public IConfig Config { get; set; }
    public NodeHost Host { get; set; }
    public IThemePanel ThemePanel { get; set; }

    public override string ToString()
    {
      // An empty string keeps the collapsed row's value cell blank, because the expandable
      // converter displays the object's string form.
      return "";
    }

    public delegate void HeightChangedDelegate(int size);

    /// <summary>
    /// Raised at the end of every GetProperties call with a height in pixels.
    /// </summary>
    public event HeightChangedDelegate HeightChanged;

    public delegate void RefreshDelegate();

    /// <summary>
    /// Raised from a descriptor's SetValue so the owner can rebuild the grid and re-apply
    /// value-dependent filters.
    /// </summary>
    public event RefreshDelegate Refresh;

    /// <summary>
    /// host.Config is read right away, so host must be non-null here.
    /// </summary>
    public SettingsInfoGridAdapter(NodeHost host, List<SettingData> d, IThemePanel panel)
    {
      Host = host;
      Config = host.Config;
      SettingList = d;
      ThemePanel = panel;
    }
    public string GetComponentName()
    {
      return TypeDescriptor.GetComponentName(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public string GetClassName()
    {
      return TypeDescriptor.GetClassName(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
      return TypeDescriptor.GetEvents(this, attributes, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents(this, true);
    }

    public TypeConverter GetConverter()
    {
      return TypeDescriptor.GetConverter(this, true);
    }

    /// <summary>
    /// Every descriptor reads from its own SettingData, so the owner returned here is only
    /// informational to them; but Mono's PropertyGrid hands it to type editors as
    /// context.Instance, where they look for this adapter.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
      return this;
    }

    public AttributeCollection GetAttributes()
    {
      return TypeDescriptor.GetAttributes(this, true);
    }

    public object GetEditor(Type editorBaseType)
    {
      return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
      // Returning null means no row is preselected.
      return null;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      // Routes the parameterless overload through the filtering path so both overloads raise
      // HeightChanged the same way.
      return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
    }
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
      var properties = new ArrayList();
      var categories = new List<string>();
      mVisibleCount = 0;
      foreach (var d in SettingList)
      {
        // Without a password flag the caller's array is passed through shared; AddAttribute works
        // on a resized copy, so the caller's array is never altered.
        var newAttributes = attributes;
        if (d.PasswordField)
        {
          newAttributes = AddAttribute(attributes, new PasswordPropertyTextAttribute(true));
        }
        var pd = new DictionaryPropertyDescriptor(d, d.Name, this, SettingList, newAttributes);

        // A setting with a filter is shown only when the named setting's value matches; Hidden and
        // ConfigControl are not checked for such settings.
        if (!String.IsNullOrEmpty(d.FilterPropertyName))
        {
          // The filter target is looked up in Host.Settings, not in SettingList, so it can be a
          // setting this grid does not list.
          var sd = GetSettingData(Host, d.FilterPropertyName);
          if (sd?.Value != null)
          {
            // Enums are matched by numeric value, e.g. a filter value of 2 matches the enum member
            // whose value is 2.
            if (sd.Value is Enum)
            {
              if ((int)sd.Value == (int)d.FilterPropertyValue)
              {
                properties.Add(pd);
              }
            }
            else if (sd.Value.ToString() == d.FilterPropertyValue.ToString())
            {
              properties.Add(pd);
            }
          }
        }
        else
        {
          if (!d.Hidden && String.IsNullOrEmpty(d.ConfigControl))
          {
            properties.Add(pd);
          }
        }
        // Categories are counted for every setting, including hidden ones, so the height can
        // include headers with no rows.
        if (!categories.Contains(d.Category))
        {
          categories.Add(d.Category);
        }
      }
      mVisibleCount = properties.Count;
      mCategoryCount = categories.Count;

      // Each row and category header counts as 16 pixels, e.g. 2 categories and 5 visible settings
      // give 112.
      HeightChanged?.Invoke((mCategoryCount + mVisibleCount) * 16);
      return new PropertyDescriptorCollection((PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));
    }

    public SettingData GetSettingData(NodeHost host, string name)
    {
      // Returns the first setting with that exact name, or null; a null result keeps the dependent
      // setting hidden.
      return host.Settings.FirstOrDefault(si => si.Name == name);
    }

    static Attribute[] AddAttribute(Attribute[] attributes, Attribute attrObj)
    {
      // Array.Resize allocates a new array and assigns it only to this local parameter.
      Array.Resize(ref attributes, attributes.Length + 1);
      attributes[attributes.Length - 1] = attrObj;
      return attributes;
    }

    public void RefreshSettings(string propertyName, object value)
    {

    }

    /// <summary>
    /// Wraps one SettingData; the parent supplies Host and Config for validation and writes.
    /// </summary>
    private class DictionaryPropertyDescriptor : PropertyDescriptor
    {
      private readonly SettingData mSettingInfo;
      private readonly List<SettingData> mList;
      private readonly SettingsInfoGridAdapter mParent;
      /// <summary>
      /// The property name comes from key.ToString(), which GetProperties passes as the setting's
      /// Name.
      /// </summary>
      internal DictionaryPropertyDescriptor(SettingData d, object key, SettingsInfoGridAdapter parent, List<SettingData> dictionary, Attribute[] attributes) : base(key.ToString(), attributes)
      {
        mSettingInfo = d;
        mList = dictionary;
        mParent = parent;
      }
      public override string DisplayName
      {
        // Falls back to the internal name when no display name is set.
        get { return !string.IsNullOrEmpty(mSettingInfo.DisplayName) ? mSettingInfo.DisplayName : mSettingInfo.Name; }
      }

      public override Type PropertyType
      {
        // The grid picks its converter and default editor from this type.
        get { return mSettingInfo.ValueType; }
      }

      /// <summary>
      /// Any validator runs before storing: auto-correction first, then validation of the corrected
      /// value; a failure shows the message and returns without storing anything or raising
      /// Refresh.
      /// </summary>
      public override void SetValue(object component, object value)
      {
        if (!string.IsNullOrEmpty(mSettingInfo.Validator))
        {
          // A validator name that does not resolve to a type skips correction and validation.
          Type t = Type.GetType(mSettingInfo.Validator);
          if (t != null)
          {
            object v = Activator.CreateInstance(t);
            if (v != null)
            {
              // One validator type may implement both interfaces, so both checks run on the same
              // instance.
              if (v is IAutoCorrectAttribute)
              {
                value = ((IAutoCorrectAttribute)v).GetCorrectedValue(value);
              }
              if (v is IValidationAttribute)
              {
                IValidationAttribute vv = (IValidationAttribute)v;
                if (!vv.Validate(mParent.Host,value,mParent.Config.Configuration))
                {
                  MessageBox.Show(vv.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  return;
                }
              }

            }
          }
        }
        if (mParent.Host != null)
        {
          // The host may adjust the value; its returned value is cached so GetValue shows what the
          // host kept.
          value = mParent.Host.SetSetting(mSettingInfo.Name, value);
          mSettingInfo.Value = value;
        }
        // Refresh fires once per filtered setting in the list, e.g. three filtered settings fire
        // it three times, and it also fires when Host is null.
        foreach (SettingData d in mList)
        {
          if (!string.IsNullOrEmpty(d.FilterPropertyName))
          {
            mParent.Refresh?.Invoke();
          }
        }
      }

      public override object GetValue(object component)
      {
        // Reads the cached value, not the host.
        return mSettingInfo.Value;
      }
      public override string Description
      {
        get { return mSettingInfo.Description; }
      }
      public override string Category
      {
        get { return mSettingInfo.Category; }
      }
      public override object GetEditor(Type editorBaseType)
      {
        // When an editor name is set but does not resolve, null is returned and the base default
        // editor is not used.
        if (mSettingInfo.Editor != null)
        {
          Type t = Type.GetType(mSettingInfo.Editor);
          if (t != null)
          {
            return Activator.CreateInstance(t);
          }
        }
        else
        {
          return base.GetEditor(editorBaseType);
        }
        return null;
      }
      public override bool IsReadOnly
      {
        get
        {
          if (mSettingInfo.ReadOnly)
          {
            return true;
          }
          return false;
        }
      }
      public override Type ComponentType
      {
        get { return null; }
      }

      public override bool CanResetValue(
       object component)
      {
        // Reset is disabled, which matches the empty ResetValue.
        return false;
      }

      public override void ResetValue(object component)
      {

      }

      public override bool ShouldSerializeValue(
       object component)
      {
        // Every value counts as differing from its default.
        return true;
      }
    }
  }

  public static class SettingsInfoGridAdapterHelpers
  {
    /// <summary>
    /// Multi-selection arrays use the first element's config; with no context or an unknown
    /// instance type, it falls back to the first open form, which must implement IConfigMain or the
    /// cast throws.
    /// </summary>
    public static IConfig GetIConfigFromContext(ITypeDescriptorContext context)
    {
      if (context != null)
      {
        if (context.Instance is SettingsInfoGridAdapter[])
        {
          return ((SettingsInfoGridAdapter[])context.Instance)[0].Config;
        }
        if (context.Instance is SettingsInfoGridAdapter)
        {
          return ((SettingsInfoGridAdapter)context.Instance).Config;
        }
        if (context.Instance is ControlSettingsInfoGridAdapter[])
        {
          return ((ControlSettingsInfoGridAdapter[])context.Instance)[0].Config;
        }
        if (context.Instance is ControlSettingsInfoGridAdapter)
        {
          return ((ControlSettingsInfoGridAdapter)context.Instance).Config;
        }
      }
      return ((IConfigMain)Application.OpenForms[0]).IConfigPanel;
    }

    /// <summary>
    /// context must be non-null, since Instance is read without a check; for a single adapter
    /// ThemePanel is preferred and Host used only when it is null.
    /// </summary>
    public static List<object> GetObjectsFromContext(ITypeDescriptorContext context)
    {
      var objects = new List<object>();
      if (context.Instance is SettingsInfoGridAdapter[])
      {
        // Array elements add ThemePanel even when it is null.
        foreach (var instance in ((SettingsInfoGridAdapter[])context.Instance))
        {
          objects.Add(instance.ThemePanel);
        }

      }
      if (context.Instance is SettingsInfoGridAdapter)
      {
        if (((SettingsInfoGridAdapter)context.Instance).ThemePanel != null)
        {
          objects.Add(((SettingsInfoGridAdapter)context.Instance).ThemePanel);
        }
        else
        {
          objects.Add(((SettingsInfoGridAdapter)context.Instance).Host);
        }
      }
      if (context.Instance is ControlSettingsInfoGridAdapter[])
      {
        foreach (var instance in ((ControlSettingsInfoGridAdapter[])context.Instance))
        {
          objects.Add(instance.Object);
        }

      }
      if (context.Instance is ControlSettingsInfoGridAdapter)
      {
        objects.Add(((ControlSettingsInfoGridAdapter)context.Instance).Object);
      }
      return objects;
    }
    /// <summary>
    /// Only ControlSettingsInfoGridAdapter instances yield a panel; anything else, including
    /// SettingsInfoGridAdapter, returns null.
    /// </summary>
    public static IThemePanel GetPanelFromContext(ITypeDescriptorContext context)
    {
      if (context.Instance is ControlSettingsInfoGridAdapter[])
      {
        return ((ControlSettingsInfoGridAdapter[])context.Instance)[0].ThemePanel;
      }
      if (context.Instance is ControlSettingsInfoGridAdapter)
      {
        return ((ControlSettingsInfoGridAdapter)context.Instance).ThemePanel;
      }
      return null;
    }
  }
}
