namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// The games. Several names of one game share its value.
	/// </summary>
	public enum GameIds : byte
	{
		None = 0,

		CoTuong = 1,
		CO_TUONG = CoTuong,
		Co_tuong = CoTuong,
		TuongKy = CoTuong,
		DiceSic = CoTuong,

		CoUp = 2,
		CO_UP = CoUp,
		Co_up = CoUp,
		Chess = CoUp,
		TLMN = CoUp
	}
}
