namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// Gender of a profile (FormFieldGender's values: "0" female, "1" male, anything else unknown).
	/// </summary>
	public enum Genders : byte
	{
		Female = 0,
		Male = 1,
		Unknown = 2
	}
}
