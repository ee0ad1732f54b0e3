/*
 * Validation attributes for user settings: each Validate returns false to reject a value and
 * leaves the reason in Message. The enabled, privilege and username checks consult the Users
 * helpers through configuration.UsersHost, passing the edited node so it is left out of the
 * search.
 */
using MelviLix;
using MelviLix.Data;
using MelviLix.Validators;
using System;
using System.Windows.Forms;

namespace DorroFen.Validators
{
	/// <summary>
	/// Enabling a user always passes. Disabling one passes only when some enabled administrator
	/// other than the node being edited exists, so the last one cannot be disabled.
	/// </summary>
	class EnabledValidator : Attribute, IValidationAttribute
	{
		private string mMessage = "";
		public string Message
		{
			get
			{
				return mMessage;
			}
			set
			{
				mMessage = value;
			}
		}

		public bool Validate(object component, object value, NodeHost configuration)
		{
			// Enabling always passes, as making a user an administrator does in PriviligesValidator.
			if ((bool)value || Users.AdministratorExistsEnabledValidator(configuration.UsersHost, (NodeHost)component))
				return true;
			mMessage = "There must be at least one Administrator enabled.";
			return false;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PasswordValidator : Attribute, IValidationAttribute
	{
		private string mMessage = "";
		public string Message
		{
			get
			{
				return mMessage;
			}
			set
			{
				mMessage = value;
			}
		}

		public bool Validate(object component, object value, NodeHost configuration)
		{
			// An empty or null password is rejected before any dialog is shown.
			string testpassword = (string)value;
			if (string.IsNullOrEmpty(testpassword))
			{
				mMessage = "Password can not be empty.";
				return false;
			}

			// A modal form asks for the password again; the value passes only if the dialog
			// returns OK and the re-entered text matches exactly.
			PasswordValidatorForm pv = new PasswordValidatorForm();
			if(pv.ShowDialog() == DialogResult.OK)
			{
				if(pv.Password != testpassword)
				{
					mMessage = "Passwords don't match.";
					return false;
				}
				return true;
			}
			// Cancelling rejects without setting mMessage, so Message keeps whatever text it held
			// before.
			return false;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class PriviligesValidator : Attribute, IValidationAttribute
	{
		private string mMessage = "";
		public string Message
		{
			get
			{
				return mMessage;
			}
			set
			{
				mMessage = value;
			}
		}

		public bool Validate(object component, object value, NodeHost configuration)
		{
			UserType userPriviliges = (UserType)value;
			// Only a change away from Administrator needs the check. Example: demoting the sole
			// enabled administrator fails, because the helper excludes component and finds no
			// other.
			if (userPriviliges != UserType.Administrator)
			{
				if (Users.AdministratorExistsEnabledValidator(configuration.UsersHost, (NodeHost)component))
					return true;
				mMessage = "There must be at least one Administrator enabled.";
				return false;
			}
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class UsernameValidator : Attribute, IValidationAttribute
	{
		/// <summary>
		/// This initial text is replaced by one of the messages below whenever Validate fails.
		/// </summary>
		private string mMessage = "Username already exists.";
		public string Message
		{
			get
			{
				return mMessage;
			}
			set
			{
				mMessage = value;
			}
		}

		public bool Validate(object component, object value, NodeHost configuration)
		{
			string name = (string)value;
			if(string.IsNullOrEmpty(name))
            {
				mMessage = "Username can not be empty.";
				return false;
			}
			// component is excluded, so saving a user under its current name passes.
			if (Users.UserNameExists(configuration.UsersHost, name, (NodeHost)component))
			{
				mMessage = "Username " + name + " already exists.";
				return false;
			}
			return true;
		}
	}
}
