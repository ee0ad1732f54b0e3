/*
 * Declares class-level ControlInfo and NodeInfo and method-level FunctionInfo attributes holding
 * display and placement metadata for controls, nodes and functions. ControlInfo and NodeInfo keep
 * related names as one semicolon-separated string and expose it parsed into a list. Each type has
 * a copy constructor; FunctionInfo's routes through its public Init, and NodeInfo's is public
 * where the other two are protected.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace MelviLix.Attributes
{
	/// <summary>
	/// ControlInfo atribute
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ControlInfo : Attribute
	{
		public string DisplayName { get; set; }
		public bool Obsolete { get; set; }
		public string Info { get; set; }
		public string Description { get; set; }
		public string Icon { get; set; }
		/// <summary>
		/// Semicolon-separated names, read as a list through NodeParents.
		/// </summary>
		public string Parents { get; set; }
		public bool InDevelopment { get; set; }

		public ControlInfo() {}

		// copy constructor
		protected ControlInfo(ControlInfo source) 
		{
			DisplayName = source.DisplayName;
			Obsolete = source.Obsolete;
			Info = source.Info;
			Description = source.Description;
			Icon = source.Icon;
			Parents = source.Parents;
			InDevelopment = source.InDevelopment;
			MultipleObjectControl = source.MultipleObjectControl;
		}

		/// <summary>
		/// Builds a new list on each read, so changing the result does not change Parents. Null or
		/// empty gives an empty list; otherwise entries are split on ';' and trimmed without
		/// dropping blanks, e.g. "Room; Floor ;" gives "Room", "Floor" and "".
		/// </summary>
		public List<string> NodeParents {
			get {
				var res = new List<string>();
				if (!String.IsNullOrEmpty(Parents))
				{
					foreach (var str in Parents.Split(';'))
						res.Add(str.Trim());
				}
				return res;
			}
		}

		public bool MultipleObjectControl { get; set; }

		public bool HasTemplates { get; set; }
	}

	/// <summary>
	/// NodeInfo atribute
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class NodeInfo : Attribute
	{
		public NodeInfo() {}

		/// <summary>
		/// Public, unlike the protected copy constructors of ControlInfo and FunctionInfo, so any
		/// caller can clone a NodeInfo.
		/// </summary>
		public NodeInfo(NodeInfo source)
		{
			InDevelopment = source.InDevelopment;
			DisplayName = source.DisplayName;
			Info = source.Info;
			Icon = source.Icon;
			Description = source.Description;
			Parents = source.Parents;
			Controls = source.Controls;
			UnsortedNode = source.UnsortedNode;
			Movable = source.Movable;
			IsObsolete = source.IsObsolete;
			ConfigPanel = source.ConfigPanel;
			PreventDelete = source.PreventDelete;
			PreventRename = source.PreventRename;
			NodeIcon = source.NodeIcon;
			FolderNode = source.FolderNode;
			FileNode = source.FileNode;
			FileTypeFilter = source.FileTypeFilter;
			FileLoadOnAdd = source.FileLoadOnAdd;
			Catergory = source.Catergory;
			Templates = source.Templates;
		}

		public string DisplayName { get; set; }
		public string Icon { get; set; }
		public string Info { get; set; }
		public string Description { get; set; }
		public string Parents { get; set; }
		public string ConfigPanel { get; set; }
		public string ConfigStrip { get; set; }
		/// <summary>
		/// Semicolon-separated names, read as a list through NodeControls.
		/// </summary>
		public string Controls { get; set; }
		public bool InDevelopment { get; set; }
		public bool IsObsolete { get; set; }
		public bool UnsortedNode { get; set; }
		public bool Movable { get; set; }
		public bool PreventDelete { get; set; }
		public bool PreventRename { get; set; }

		public bool FolderNode { get; set; }
		public bool NodeIcon { get; set; }
		public bool FileNode { get; set; }
		public string FileTypeFilter { get; set; }
		public bool FileLoadOnAdd { get; set; }
		public string Catergory { get; set; }
		public string Templates { get; set; }
		public string DefaultTemplate { get; set; }
		public bool SystemNode { get; set; }
		public string AddWizard { get; set; }

		/// <summary>
		/// Same parsing as ControlInfo.NodeParents: a fresh list, empty for null or empty Parents,
		/// entries trimmed and blanks kept.
		/// </summary>
		public List<string> NodeParents {
			get {
				var res = new List<string>();
				if (!String.IsNullOrEmpty(Parents))
				{
					foreach (var str in Parents.Split(';'))
						res.Add(str.Trim());
				}
				return res;
			}
		}

		/// <summary>
		/// Parses Controls by the same rule as NodeParents, so "A;B" gives "A" and "B".
		/// </summary>
		public List<string> NodeControls {
			get {
				var res = new List<string>();
				if (!String.IsNullOrEmpty(Controls))
				{
					foreach (var str in Controls.Split(';'))
						res.Add(str.Trim());
				}
				return res;
			}
		}
	}

	/// <summary>
	/// FunctionInfo attribute
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class FunctionInfo : Attribute
	{
		public FunctionInfo() {}

		// copy constructor
		protected FunctionInfo(FunctionInfo source)
		{
			Init(source);
		}

		/// <summary>
		/// Copies all six properties from the source, so a clone matches it in every field.
		/// </summary>
		public void Init(FunctionInfo source)
		{
			Controls = source.Controls;
			DisplayName = source.DisplayName;
			FunctionTaskRun = source.FunctionTaskRun;
			Description = source.Description;
			Hidden = source.Hidden;
			Image = source.Image;
		}

		public string DisplayName { get; set; }
		public string Description { get; set; }
		public string Controls { get; set; }
		public bool FunctionTaskRun { get; set; }
		public bool Hidden { get; set; }
		public string Image { get; set; }
	}
}
