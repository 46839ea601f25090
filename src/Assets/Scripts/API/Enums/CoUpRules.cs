namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Cờ úp rule: whether a captured hidden piece is turned face up (CoLat, sent as true by CreateTable).
	/// </summary>
	public enum CoUpRules : byte
	{
		KhongLat = 0,
		CoLat = 1
	}
}
