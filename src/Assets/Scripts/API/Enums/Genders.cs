namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Gender of a profile.
	/// </summary>
	public enum Genders : byte
	{
		Male = 0
	}
}
