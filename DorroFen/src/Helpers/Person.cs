/*
 * A recipient entry that points at a node in the host tree through ReferenceBase and saves a Name
 * next to the base reference data. When the referenced node is present, its name takes over: Init
 * copies it into Name and ToString shows it. The stored Name therefore serves as the fallback when
 * no reference is present. The Addresses back-pointer, set by the owning list, lets ObjectDeleted
 * drop the reference and remove this entry from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MelviLix.References;
using MelviLix.Data;
using System.Xml.Serialization;
using MelviLix.Helpers;
using MelviLix.Plugin;
using MelviLix.NameSpace;
using MelviLix;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace DorroFen.Helpers
{
    [Serializable]
    public sealed class Person : ReferenceBase, ISerializable
    {
        #region Initialize
        public void Initialize()
        {
        }
        #endregion

        #region Construction
        public Person() : base()
        {
            Initialize();
        }
        public Person(SerializationInfo info, StreamingContext ctxt) : base(info, ctxt)
        {
            // Name is read only if the serialized data holds it, so older data without the entry
            // leaves Name null.
            if (MelviLix.Helpers.SerCheck.HasValue(info, "Name", typeof(string)))
                Name = info.GetString("Name");
        }
        #endregion

        #region Serialize
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key must match the one read in the deserialization constructor.
            info.AddValue("Name", Name);
        }
        #endregion

        #region Event PropertyChanged
        public override event CMObjectPropertyChangedDelagate PropertyChanged;
        #endregion

        #region Name Property

        public string Name { get; set; }

        #endregion

        #region Addresses Property
        public Addresses Addresses { get; set;}
        #endregion

        #region Overrides
        public override void  ObjectValueChanged(string path, string objectProperty, object data)
        {
            
        }

        #region ToString Override
        public override string ToString()
        {
            if (ReferencedHost != null)
            {
                return ReferencedHost.Name;
            }
            return Name;
        }
        #endregion
        #region Init

        public override void Init(NodeHost host)
        {
            base.Init(host);
            // Name is refreshed from the referenced node on each Init, so a renamed node updates
            // the saved name.
            if (ReferencedHost != null)
            {
                Name = ReferencedHost.Name;
            }
        }
        #endregion
        #region ObjectDeleted Override
        public override void ObjectDeleted()
        {
            // The reference is cleared first. If Addresses was never set, the entry only loses its
            // reference and stays wherever it is held.
            ReferencedHost = null;
            if (Addresses != null)
            {
                if (Addresses.Persons.Contains(this))
                {
                    Addresses.Persons.Remove(this);
                }
            }
        }
        #endregion
        #endregion
        
    }

}
