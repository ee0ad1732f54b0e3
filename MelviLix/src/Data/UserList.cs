/*
 * Keeps the list of admin users, sorted by name when a user is added. Entries are changed either
 * by index or by name together with a password match.
 */
using System;
using System.Collections.Generic;

namespace MelviLix.Data{
	
	[Serializable]
	public class UserList{
		/// <summary>
		/// Orders users by UserName using culture-sensitive String.Compare, with null names sorting
		/// first.
		/// </summary>
		public class ArraySorter:IComparer<AdminUser>{
			public int Compare(AdminUser x,AdminUser y){
				return String.Compare(x.UserName,y.UserName);
			}
		}

		List<AdminUser> mUserArray = new List<AdminUser>();
		public List<AdminUser> UserArray{
			get{
				return this.mUserArray;
			}set{
				this.mUserArray = value;
			}
		}
	

		/// <summary>
		/// The loop keeps the last entry whose name and old hash both match. newPass is stored as
		/// given, so it must already be a hash. The updated user is moved to the end of the list,
		/// so its index changes and the name order from AddUser no longer holds.
		/// </summary>
		public bool ResetPassword(String userName, byte[] oldPass, byte[] newPass){
			int id = -1;
			for(int i = 0 ; i < this.mUserArray.Count ; i ++){
				if(this.mUserArray[i].UserName == userName && MelviLix.Helpers.PassFunctions.PasswordsMatch(this.mUserArray[i].PasswordHash, oldPass)){
					id = i;
				}
			}

			if(id != -1 && id < this.mUserArray.Count){
				AdminUser user = this.mUserArray[id];
				user.PasswordHash = newPass;
				this.mUserArray.RemoveAt(id);
				this.mUserArray.Add(user);
				return true;
			}else{
				return false;
			}
		}

		public bool AddUser(AdminUser ud){
			this.mUserArray.Add(ud);
			ArraySorter s = new ArraySorter();
			this.mUserArray.Sort(s);
			return true;
		}

		public void RemoveUser(int index){
			this.mUserArray.RemoveAt(index);
		}

		/// <summary>
		/// Rehashes from the new user name and the plain password, so a rename always needs the
		/// password. The index must be in range or the list throws.
		/// </summary>
		public void EditUser(int index, String userName,String password, UserType ut, String themeNameRemote){
			AdminUser user = this.mUserArray[index];
			user.UserName = userName;
			user.PasswordHash = MelviLix.Helpers.PassFunctions.EncryptPassword(userName, password);
			user.ImpersonateUser = themeNameRemote;
			user.UserType = ut;
			this.mUserArray[index] = user;
		}
	}
}
