/*
 * Identifies a client by platform user id, device id and platform type; the constructor rejects
 * null or empty ids, so only the default struct value can be invalid.
 */
namespace ClientToServer
{
	public struct ClientId
	{
		private string _platformUserId;
		private string _platformDeviceId;
		private PlatformType _platformType;

		public ClientId(string platformUserId, string platformDeviceId, PlatformType platformType)
		{
			if (string.IsNullOrEmpty(platformUserId))
			{
				throw new System.ArgumentNullException("platformUserId");
			}
				
			if (string.IsNullOrEmpty(platformDeviceId))
			{
				throw new System.ArgumentNullException("platformDeviceId");
			}

			_platformUserId = platformUserId;
			_platformDeviceId = platformDeviceId;
			_platformType = platformType;
		}

		public string PlatformUserId
		{
			get { return _platformUserId; }
		}

		public string PlatformDeviceId
		{
			get { return _platformDeviceId; }
		}

		public PlatformType PlatformType
		{
			get { return _platformType; }
		}

		/// <summary>
		/// False for default(ClientId), whose string fields are null; any value built through the
		/// constructor passes.
		/// </summary>
		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(_platformUserId) && !string.IsNullOrEmpty(_platformDeviceId); }
		}
	}
}
