/*
 * Unity-serializable user profile data with public fields, delivered by GetProfileHandler;
 * ToString yields only the login.
 */
using System;
using UnityEngine;

namespace ClientToServer.Contract
{
	[Serializable]
	public class Profile
	{
		[SerializeField]
		public string login;
		[SerializeField]
		public string firstName;
		[SerializeField]
		public string lastName;
		[SerializeField]
		public string licence;
		[SerializeField]
		public string dueTo;

		public override string ToString()
		{
			return login;
		}
	}
}
