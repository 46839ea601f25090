namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// The games.
	/// </summary>
	public enum GameIds : byte
	{
		/// <summary>
		/// None (0) is the value an unset GameIds field holds by default.
		/// </summary>
		None = 0,

		CoTuong = 1,

		CoUp = 2
	}
}
