/*
 * Holds one administrator-panel user account as a serializable node: user name, password hash,
 * impersonation name and user type. Both constructors first apply the built-in administrator
 * defaults. The deserializing constructor then overwrites those defaults field by field from the
 * stored values.
 */
using System;
using MelviLix.Plugin;
using System.Runtime.Serialization;
using MelviLix.Helpers;

namespace MelviLix.Data
{
    [Serializable]
    public class AdminUser : NodeBase
    {
        /// <summary>
        /// Defaults shared by both constructors. The hash is derived from the user name together
        /// with a fixed default password, so UserName has to be assigned before it.
        /// </summary>
        void Initialize()
        {
            this.UserName = "Administrator";
            this.PasswordHash = PassFunctions.EncryptPassword(UserName, "comfort");
            this.ImpersonateUser = String.Empty;
            this.Administrator = true;
            this.UserType = UserType.Administrator;
        }

        public AdminUser()
        {
            this.Initialize();
        }

        public AdminUser(SerializationInfo info, StreamingContext ctxt)
        {
            this.Initialize();
            // Fields are read in order and any exception is swallowed. A record missing a key
            // keeps the stored values read before it and the Initialize defaults for the rest.
            try
            {
                UserName = (String)info.GetValue("UserName", typeof(String));
                PasswordHash = (byte[])info.GetValue("PasswordHash", typeof(byte[]));
                Administrator = (bool)info.GetValue("Administrator", typeof(bool));
                UserType = (UserType)info.GetValue("UserType", typeof(UserType));
                ImpersonateUser = (String)info.GetValue("ImpersonateUser", typeof(String));
            }
            catch (Exception)
            {
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
        }

        public override void Init()
        {
        }

        public bool Administrator { get; set; }
        public String UserName { get; set; }
        public byte[] PasswordHash { get; set; }
        public String ImpersonateUser { get; set; }
        public UserType UserType { get; set; }

        public override string ToString()
        {
            // For the default account with no impersonation this gives "Administrator ()". The
            // parentheses appear even when ImpersonateUser is empty.
            return UserName + " (" + ImpersonateUser + ")";
        }
    }
}
