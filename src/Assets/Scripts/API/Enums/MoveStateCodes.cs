namespace Assets.Scripts.API.Enums
{
	/// <summary>
	/// State reported after a move (INFOR_RETURN).
	/// </summary>
	public enum MoveStateCodes : byte
	{
		LO_MAT_VUA = 0,
		CHIEU = 1,
		CHIEU_HET = 2,
		DAU_HANG = 3,
		HET_GIO = 4,
		LAP_3_LAN = 5,
		LOI_HET_CO = 6
	}
}
