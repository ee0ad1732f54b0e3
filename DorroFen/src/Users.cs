/*
 * Holds the building's user accounts as child nodes and fans messages out to them. Each broadcast
 * function walks every child, casts its object to User and calls the matching User method. Email
 * and SMS gateway calls go through the Messaging node reached via MessagesHost. The static helpers
 * scan a users node for duplicate names and for remaining administrators, and the validators call
 * them before a change is accepted.
 */
using MelviLix;
using MelviLix.Attributes;
using MelviLix.Data;
using MelviLix.Plugin;
using MelviLix.ValueTypes;
using MelviLix.Validators;
using DorroFen.Validators;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Forms;
using static System.Net.Mime.MediaTypeNames;
using System.Web.Script.Serialization;
using System.Security.Cryptography;
using Newtonsoft.Json;
using MelviLix.References;
using FenbeTor;

namespace DorroFen
{
	[NodeInfo(DisplayName = "Users", Icon = "DorroFen.Icons.Users.svg", Info = "Contains building user accounts.", SystemNode = true)]
	[Serializable]
	public class Users : NodeBase
	{
		private void Initialize()
		{
		}

		public Users()
		{
			Initialize();
		}

		/// <summary>
		/// The serialization constructor reads nothing from info; it only runs the same Initialize
		/// as the default constructor.
		/// </summary>
		public Users(SerializationInfo info, StreamingContext ctxt)
		{
			Initialize();
		}

		/// <summary>
		/// Writes nothing into info, matching the constructor above, which reads nothing back.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
		}

		public NodeHost MessagesHost => Host.MessagesHost;


		#region user functions

		[FunctionInfo(DisplayName = "Send Alert", Description = "Send alert message to all users in the folder.", FunctionTaskRun = true)]
		public void SendAlert(CMString message)
		{
			// Every child must hold a User; a child of another type makes the cast throw, and the
			// remaining children receive nothing.
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).SendAlert(message);
			}
		}

		[FunctionInfo(DisplayName = "Send Event", Description = "Send event message to all users in the folder.", FunctionTaskRun = true)]
		public void SendEvent(CMString message)
		{
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).SendEvent(message);
			}
		}

		[FunctionInfo(Hidden = true, DisplayName = "Send Event Message", Description ="Send alert message to user.", FunctionTaskRun = true)]
		public void SendEventMessage(EventType type, CMString subject, ImageReference image, CMString message, PlaySound sound, CMString ttsText, int ttsDelay)
		{
			// All parameters are passed unchanged to each user's SendEventMessage.
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).SendEventMessage(type, subject, image, message, sound, ttsText, ttsDelay);
			}
		}
	

        [FunctionInfo(DisplayName = "Send Email", Description = "Send email message to all users in the folder.", FunctionTaskRun = true)]
        public void SendEmail(CMString subject, CMString message)
        {
            foreach (NodeHost child in Host.Nodes)
            {
                ((User)child.NodeObject).SendEmail(subject, message);
            }
        }

        [FunctionInfo(DisplayName = "Send SMS", Description = "Send SMS message to all users in the folder.", FunctionTaskRun = true)]
        public void SendSMS(CMString message)
        {
            foreach (NodeHost child in Host.Nodes)
            {
                ((User)child.NodeObject).SendSMS(message);
            }
        }

        [FunctionInfo(DisplayName = "Send Push", Description = "Send SMS message to all users in the folder.", FunctionTaskRun = true)]
        public void SendPush(CMString message)
        {
            foreach (NodeHost child in Host.Nodes)
            {
                ((User)child.NodeObject).SendPush(message);
            }
        }

        [FunctionInfo(DisplayName = "Play Sound", Description = "Plays audio file on all user accounts and connected client devices.", FunctionTaskRun = true)]
		public void PlaySound(PlaySound sound)
		{
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).PlaySound(sound);
			}
		}

		[FunctionInfo(DisplayName = "Speak Text", Description = "Starts text to speech on all user accounts and connected client devicess.", FunctionTaskRun = true)]
		public void SpeakText(CMString text)
		{
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).SpeakText(text);
			}
		}

		[FunctionInfo(DisplayName = "Show Panel", Description = "Shows a theme panel on all user accounts and connected client devicess.", FunctionTaskRun = true)]
		public void ShowPanel(ThemePanelReference panelPath)
		{
			foreach (NodeHost child in Host.Nodes)
			{
				((User)child.NodeObject).ShowPanel(panelPath);
			}
		}
		#endregion

		/// <summary>
		/// If MessagesHost or its node object is null, the call does nothing; an object that is not
		/// a Messaging makes the cast throw.
		/// </summary>
		public void SendEmailThroughGateway(string email, string subject, string message)
        {
            ((Messaging)MessagesHost?.NodeObject)?.SendEmail(email, subject, message);
        }

        /// <summary>
        /// Same null handling as SendEmailThroughGateway.
        /// </summary>
        public void SendSMSThroughGateway(string smsnumber, string message)
        {
            ((Messaging)MessagesHost?.NodeObject)?.SendSMS(smsnumber, message);
		}


		/// <summary>
		/// Gets list of all users in the folder
		/// </summary>
		/// <returns>List of users</returns>
		public List<User> GetAllUsers()
        {
			// Order follows Host.Nodes, and each cast requires every child to hold a User.
			List<User> users = new List<User>();
			foreach (NodeHost userHost in Host.Nodes)
            {
                users.Add((User)userHost.NodeObject);
            }
			return users;
        }

        public  void OnGSMModemIncomingSMS(string number, string text)
        {
            foreach (NodeHost userHost in Host.Nodes)
            {
                User user = (User)userHost.NodeObject;
                // The comparison is an exact string match against GSMNumber, and every user with
                // that number receives the text.
                if (user.GSMNumber == number)
                    user.IncommingSMS(text);
            }
        }

        #region static functions

        /// <summary>
        /// Checks if user name exists in user list.
        /// </summary>
        /// <param name="users">users</param>
        /// <param name="name">user name</param>
        /// <param name="myhost">exception name (used when editing user)</param>
        /// <returns>result</returns>
        public static bool UserNameExists(NodeHost users, string name, NodeHost myhost)
        {
            // The comparison is exact and case-sensitive, and myhost is skipped so a user keeping
            // its own name is not reported. Example: with users alice and bob, editing bob with
            // the name alice returns true.
            foreach (NodeHost host in users.Nodes)
            {
                if (host != myhost)
                    if ((string)host.GetSetting("Username") == name)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if any enabled administrator exists in users, other than the remote support account.
        /// </summary>
        /// <param name="users">users</param>
        /// <param name="user">exception user (used when editing user)</param>
        /// <returns>result</returns>
        public static bool EnabledAdministratorExists(NodeHost users, NodeHost user)
        {
            foreach (NodeHost host in users.Nodes)
            {
                // The excluded node is compared by reference; UserRemoteSupport accounts never
                // count, so they cannot stand in as the remaining administrator.
                if (host != user)
                {
                    User u = (User)host.NodeObject;
                    if (!(u is UserRemoteSupport) && u.Enabled && u.Privileges == UserType.Administrator)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like EnabledAdministratorExists but ignores Enabled, so a disabled administrator still
        /// counts.
        /// </summary>
        public static bool AdministratorExists(NodeHost users, NodeHost user)
        {
            foreach (NodeHost host in users.Nodes)
            {
                if (host != user)
                {
                    User u = (User)host.NodeObject;
                    if (!(u is UserRemoteSupport) && u.Privileges == UserType.Administrator)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the stored Privileges and Enabled settings through GetSetting instead of the User
        /// object, and excludes the remote support account by its type name string. The validators
        /// use it to require an enabled administrator other than component.
        /// </summary>
        public static bool AdministratorExistsEnabledValidator(NodeHost users, NodeHost component)
        {
            foreach (NodeHost host in users.Nodes)
            {
                if (host.NodeObjectType != "DorroFen.UserRemoteSupport, DorroFen" && host != component && (UserType)host.GetSetting(nameof(User.Privileges)) == UserType.Administrator && (bool)host.GetSetting(nameof(User.Enabled)))
                    return true;
            }
            return false;
        }

        #endregion
    }
}
