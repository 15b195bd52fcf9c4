using System;

namespace uxLib.Ads
{
	/// <summary>
	/// Result of loading or showing an ad, as a network reports it.
	/// </summary>
	public class AdEventArgs : EventArgs
	{
		public readonly AdTypes			AdType;
		public readonly AdResultCodes	ResultCode;
		public readonly string			Message;

		public AdEventArgs(AdTypes type, AdResultCodes code, string message = null)
		{
			AdType = type;
			ResultCode = code;
			Message = message;
		}

		public bool		IsSucceeded											{ get { return ResultCode == AdResultCodes.Succeeded; } }

		public override string ToString()
		{
			return string.Format("AdEventArgs: AdType = {0}, ResultCode = {1}, Message = {2}", AdType, ResultCode, Message);
		}
	}
}
