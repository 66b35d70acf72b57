namespace ClientToServer.Contract
{
	/// <summary>
	/// Values up to ServiceFailure are client-side outcomes; higher ranges mirror HTTP or service
	/// codes.
	/// </summary>
	public enum ResponseStatus
	{
		Success,
		// execution of requestat failed because of unexpected error
		Failed,
		// receieved response message has wrong format
		WrongResponseFormat,
		// user with such login/password is not exists
		WrongParameters,
		// response data is null on success result
		NullResponseData,
		// there is a problem on service side
		ServiceFailure,

		// more then 400
		HttpFail = 404,
		/// <summary>
		/// Kept equal to the HTTP status so raw codes can be cast directly.
		/// </summary>
		RequestTimeout = 408,
		// error code from server equals to -1
		UnexpectedHttpCode = 600,
		// error code from service is not mentioned in RequestMessage
		UnexpectedServiceCode = 601,

		#region server error codes
		/// <summary>
		/// Server codes are cast straight in; unknown ones become UnexpectedServiceCode.
		/// </summary>
		WrongLoginOrPassword = 100001,
		NoProductId = 200001,
		PackageNotAvailable = 300001,
		NotSuccess = 800001,
		SessionAlreadyActive = 800002,
		UnacceptablePlatformType = 800003,
		UnregisteredUserIdOrDeviceId = 800004,
		NoAuthorized = 800006,
		#endregion server error codes
	}
}
