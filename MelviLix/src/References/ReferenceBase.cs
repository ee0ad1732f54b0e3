/*
 * A serializable reference from one node host (Host) to another node, found by path (ObjectName)
 * in the configuration reached through Host.MainNode. RegisterReference resolves the path through
 * Init. On success it records the link in the target's Usages and the host's References; when a
 * path is set but not found it records it in ReferencesInError. ClearReference undoes these
 * entries. Only ObjectName and HostPath are serialized, so a deserialized or cloned reference has
 * no live links until RegisterReference runs again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Runtime.Serialization;
using MelviLix;
using MelviLix.Data;
using MelviLix.Helpers;
using System.Runtime.Serialization.Formatters.Binary;

namespace MelviLix.References
{
	[Serializable]
	public abstract class ReferenceBase : IReference, ISerializable
	{
		public abstract event CMObjectPropertyChangedDelagate PropertyChanged;

		public abstract void ObjectValueChanged(string path, string objectProperty, object data);

		/// <summary>
		/// Path kept while unresolved. Once the target is resolved, the ObjectName getter returns
		/// the target's current Path instead.
		/// </summary>
		private string mObjectName;

		[System.Web.Script.Serialization.ScriptIgnore()]
        public Data.NodeHost Configuration { get; set; }

		[System.Web.Script.Serialization.ScriptIgnore()]
        public Data.NodeHost ReferencedHost { get; set; }

		[System.Web.Script.Serialization.ScriptIgnore()]
        public Data.NodeHost Host { get; set; }

		public ReferenceBase()
		{
		}
		/// <summary>
		/// Each value is read only when SerCheck.HasValue reports it. Any exception is ignored and
		/// leaves the rest unset.
		/// </summary>
		public ReferenceBase(SerializationInfo info, StreamingContext ctxt)
		{
			try
			{
				if (SerCheck.HasValue(info, "ObjectName", typeof(string)))
				{
					this.ObjectName = (string)info.GetValue("ObjectName", typeof(string));
				}
				if (SerCheck.HasValue(info, "HostPath", typeof(string)))
				{
					HostPath = (string)info.GetValue("HostPath", typeof(string));
				}
			}
			catch(Exception ex)
			{ }
		}

		/// <summary>
		/// Reads ObjectName through its getter, so a resolved reference stores the target's current
		/// path.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ObjectName", this.ObjectName);
			info.AddValue("HostPath", HostPath);
		}

		[System.Web.Script.Serialization.ScriptIgnore()]
		public string Info
		{
			get
			{
				return HostPath + " (" + ToString() + ")";
			}
		}

		[System.Web.Script.Serialization.ScriptIgnore()]
		public string HostPath { get; set; }

		public string ObjectName
		{
			get
			{
				if (ReferencedHost != null)
					return ReferencedHost.Path;
				return mObjectName;
			}
			set
			{
				mObjectName = value;
			}
		}

		/// <summary>
		/// A null host leaves everything unchanged. Host, HostPath and Configuration are set before
		/// the lookup, and an exception from the lookup is swallowed with those already set.
		/// </summary>
		public virtual void Init(Data.NodeHost host)
		{
			try
			{
				if (host == null)
					return;
				Host = host;
				HostPath = host.Path;
				Configuration = Host.MainNode;
				if (string.IsNullOrEmpty(ObjectName))
					return;
				ReferencedHost = Configuration.GetNode(ObjectName);
			}
			catch (Exception)
			{ }
		}

		public virtual void ObjectDeleted()
		{
			ReferencedHost = null;
			ReInit();
		}

		/// <summary>
		/// The resolved path is copied into mObjectName before ReferencedHost is dropped, so the
		/// new lookup uses the target's latest path.
		/// </summary>
		public void ReInit()
		{
			if (Host != null)
			{
				if (ReferencedHost != null)
				{
					mObjectName = ReferencedHost.Path;
					ReferencedHost = null;
				}
				RegisterReference(Host);
			}
		}

		public virtual void RegisterReference(Data.NodeHost host)
		{
			Init(host);
			if (Configuration != null)
			{
				if (ReferencedHost != null)
				{
					// Saves the resolved path so that it survives once ReferencedHost is later
					// cleared.
					mObjectName = ObjectName;
					// The Contains checks keep each list free of duplicates when registration
					// repeats. LastReferenceChange is updated whenever Configuration is set,
					// whether or not the target was found.
					if (!ReferencedHost.Usages.Contains(this))
						ReferencedHost.Usages.Add(this);
					if (!Host.References.Contains(this))
						Host.References.Add(this);
					if (Host.ReferencesInError.Contains(this))
						Host.ReferencesInError.Remove(this);
				}
				else if (!string.IsNullOrEmpty(ObjectName) && !Host.ReferencesInError.Contains(this))
				Host.ReferencesInError.Add(this);
				Host.LastReferenceChange = DateTime.Now;
			}
		}

		/// <summary>
		/// Does nothing before Init has set Configuration. Only a resolved reference is removed
		/// from Usages and References, while the error entry is removed in either case.
		/// </summary>
		public virtual void ClearReference()
		{
			if (Configuration == null)
				return;
			if ((ReferencedHost != null))
			{
				if (ReferencedHost.Usages.Contains(this))
				    ReferencedHost.Usages.Remove(this);
				if (Host.References.Contains(this))
				    Host.References.Remove(this);
			}
			if (Host.ReferencesInError.Contains(this))
			    Host.ReferencesInError.Remove(this);
			
			Host.LastReferenceChange = DateTime.Now;
		}
		/// <summary>
		/// Returns the target's name when resolved, the stored path when only the host is known,
		/// and "[Error]" before Init.
		/// </summary>
		public override string ToString()
		{
			if (ReferencedHost != null)
			    return ReferencedHost.Name;
			
			if (Host != null)
                return ObjectName;
			
			return "[Error]";
		}
		public virtual string ToInfoString()
		{
			if (Host != null)
				return Host.Path;

			return "[Error]";
		}

		/// <summary>
		/// The round trip goes through GetObjectData and the serialization constructor, so the copy
		/// carries only the serialized values and must be registered again to have live links.
		/// </summary>
		public object Clone()
		{
			// DeepClone clones an object and its members.
			using (MemoryStream ms = new MemoryStream())
			{
				BinaryFormatter bf = new BinaryFormatter();

				// Serialize the object into the stream.
				bf.Serialize(ms, this);

				// Deserialize into a second object.
				ms.Position = 0;

				return (bf.Deserialize(ms));
			}
		}
		public virtual void ApplyChanges()
		{}

        /// <summary>
        /// Clears the list entries first, so they are removed before the path changes; ReInit then
        /// registers under the new path. For oldPath "A/B", ObjectName "A/B/C" becomes newPath +
        /// "/C".
        /// </summary>
        public void RenameReferenceBase(string oldPath, string newPath)
        {
			ClearReference();
            if (ObjectName.IndexOf(oldPath) == 0)
            {
                ObjectName = ObjectName.Replace(oldPath, newPath);
            }
			ReferencedHost = null;
			ReInit();
        }
	}
}
