/// <summary>
/// Shared constants: booleans as bytes, short limits, element sizes of saved arrays, the type
/// codes of run-length coded save segments, and slot numbers of the account and boarding arrays.
/// </summary>
internal class TUDef {
	public const byte	TRUE = 1;
	public const byte	FALSE = 0;
	public const int	MAX_SHORT = 32767;
	public const int	MIN_SHORT = -32768;
	public const int	SB_SIZE = 1;
	public const int	SW_SIZE = 2;
	public const int	SDW_SIZE = 4;
	public const int	SQW_SIZE = 8;
	/// <summary>
	/// Segment types whose sbyte or short array is stored compressed (TUJLib.compressSB/SW).
	/// </summary>
	public const int	SB_INC_A = 0x11;
	public const int	SW_INC_A = 0x12;
	/// <summary>
	/// MainCanvas.m_la: funds, then this year's purchases and sales.
	/// </summary>
	public const int	MAT_FUND = 1;
	public const int	MAT_PURCHASE = 11;
	public const int	MAT_SALES = 12;
	/// <summary>
	/// Traveler.takeTrain result: people boarded, of whom new trips from houses and from offices.
	/// </summary>
	public const int	MAT_TOTAL_PASSENGER = 0;
	public const int	MAT_DEMAND_H = 1;
	public const int	MAT_DEMAND_O = 2;
}
