/*
 * Holds a list of Person recipients, saves it under the serialization key "Persons", and links
 * each Person back to this list when the host node tree initializes or registers references. An
 * empty list stands for everyone: ToString shows "[Everyone]" and HasUser accepts any path. Init
 * and RegisterReference set each Person's Addresses back-pointer before delegating to it, which is
 * what lets a deleted Person remove itself from this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using MelviLix.References;
using MelviLix.Data;
using System.Drawing.Design;
using MelviLix.Helpers;
using MelviLix;
using System.Runtime.Serialization;

namespace DorroFen.Helpers
{
    [Serializable]
    public class Addresses : ISerializable, IReference
    {
        public List<Person> Persons { get; set; }

        public override string ToString()
        {
            if (Persons.Count > 0)
            {
                string persons = "";
                foreach (Person p in Persons)
                {
                    // Each name is followed by ", ", and the TrimEnd below strips the last
                    // separator, so two persons give "Ann, Bob".
                    persons += p + ", ";
                }
                return persons.TrimEnd(new char[] { ',', ' ' });
            }
            return "[Everyone]";
        }

        #region construction
        public Addresses()
        {
            Persons = new List<Person>();
        }

        /// <summary>
        /// Deserialization constructor; it reads the list that GetObjectData wrote under the same
        /// key.
        /// </summary>
        public Addresses(SerializationInfo info, StreamingContext ctxt)
        {
            Persons = (List<Person>)info.GetValue("Persons", typeof(List<Person>));
        }
        #endregion

        #region ISerializable interface
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Persons", Persons);
        }
        #endregion

        #region IReference interface
        public void Init(NodeHost host)
        {
            foreach (Person p in Persons)
            {
                // The back-pointer is set before the Person's own Init, so Person.ObjectDeleted
                // can later find and edit this list.
                p.Addresses = this;
                p.Init(host);
            }
        }
        public void RegisterReference(NodeHost host)
        {
            foreach (Person p in Persons)
            {
                p.Addresses = this;
                p.RegisterReference(host);
            }
        }
        public void ClearReference()
        {
            foreach (Person p in Persons)
            {
                p.ClearReference();
            }
        }
        #endregion


        /// <summary>
        /// Determines whether or not a user is recipient based on its user id.
        /// </summary>
        /// <param name="userPath">User id</param>
        /// <returns>true if the user is on the list or if the list is empty. False if the user doesn't exist. </returns>
        public bool HasUser(string userPath)
        {
            if (Persons.Count > 0)
            {
                // The match is an exact, case-sensitive comparison against each Person's
                // ObjectName; the first hit is enough.
                if (Persons.FirstOrDefault(x => x.ObjectName == userPath) != null)
                {
                    return true;
                }
                return false;
            }
            else //if no addresses where specified its returns true
            {
                return true;
            }
        }
    }

}
