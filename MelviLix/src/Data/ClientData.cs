/*
 * UserData holds a user's profile fields, language choices, push setting and image; UserPathInfo
 * is a serializable triple of display name, path and image.
 */
using System;
using MelviLix.Helpers;
using System.Collections.Generic;

namespace MelviLix.Data
{
	using References;
	using Interfaces;

	public class UserData
	{
		public List<LanguageClass> AvailableLanguages;

		public string CurrentLanguage;

		public bool EnablePush { get; set; }

		public string Username;
		public string LastName;
		public string FirstName;
		public string EmailAddress;
		public string GSMNumber;
		public string UserPath;
		public int UserType;

		public ImageReference Image;
	};

	[Serializable]
	public class UserPathInfo
	{
		public string DisplayName { get; set; }
		public string UserPath { get; set; }
		public string Image { get; set; }
	}
}
