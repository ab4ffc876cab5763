// Stand-in for Ultimate Mobile push registration: the device push id is a stable token derived from the machine.
using System;
using System.Security.Cryptography;
using System.Text;

public class UM_PushRegistrationResult
{
	public UM_PushRegistrationResult(bool isSucceeded, string deviceId)
	{
		IsSucceeded = isSucceeded;
		this.deviceId = deviceId;
	}

	public bool IsSucceeded { get; private set; }
	public string deviceId { get; private set; }
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
	public event Action<UM_PushRegistrationResult> OnPushIdLoaded;

	public void RetrieveDevicePushId()
	{
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
		string token = "push-" + Convert.ToHexString(hash).ToLowerInvariant();
		if (OnPushIdLoaded != null)
			OnPushIdLoaded(new UM_PushRegistrationResult(true, token));
	}
}
