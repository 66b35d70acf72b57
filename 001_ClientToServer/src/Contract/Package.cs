/*
 * Package metadata as a Unity-serializable class with public fields, used by the package list
 * callback and by the client's statistics, exception and load requests; ToString yields only the
 * id.
 */
using System;
using UnityEngine;

namespace ClientToServer.Contract
{
	[Serializable]
	public class Package
	{
		[SerializeField]
		public string id;
		[SerializeField]
		public string name;
		[SerializeField]
		public string description;
		[SerializeField]
		public string fileUrl;
		[SerializeField]
		public string encryptUrl;
		[SerializeField]
		public string key;
		[SerializeField]
		public string hash;
		[SerializeField]
		public string ext;
		[SerializeField]
		public int version;
		[SerializeField]
		public bool available;
		[SerializeField]
		public string image;

		public override string ToString()
		{
			return id;
		}
	}
}
