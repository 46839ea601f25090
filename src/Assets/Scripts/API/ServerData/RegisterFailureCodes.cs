/*
 * Byte codes for why registering failed: a general failure or an existing account.
 */
namespace Assets.Scripts.API.ServerData
{
	public enum RegisterFailureCodes : byte
	{
		REGISTER_FAILURE_CODE_COMMON = 0,
		REGISTER_FAILURE_CODE_ALREADY_EXIST = 1
	}
}
