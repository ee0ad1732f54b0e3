/*
 * A user account that hides its Enabled and Privileges settings from configuration and forces
 * Administrator privileges each time it initialises.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.Validators;
using System;

namespace DorroFen
{
    [NodeInfo(DisplayName = "User Remote Support", Icon = "DorroFen.Icons.User.svg", Info = "User account, which is enabled only when remote support is activated.", Parents = "DorroFen.Users, DorroFen")]
    [Serializable]
    public class UserRemoteSupport : User
    {
        [SettingInfo(Hidden = true)]
        public override bool Enabled { get; set; }

        [SettingInfo(Hidden = true)]
        public override UserType Privileges { get; set; }

        public override void Init()
        {
            // Set before base.Init, so the base initialisation already sees Administrator.
            Privileges = UserType.Administrator;
            base.Init();
        }
    }
}
