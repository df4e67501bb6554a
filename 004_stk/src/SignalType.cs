/// <summary>
/// Signal.m_st aspects as the map draws them: 0 stop (red lamp), 1 caution (yellow lamp), 5 clear
/// (green lamp).
/// </summary>
internal class SignalType {
	public const int	Green = 0;
	public const int	Yellow = 1;
	public const int	Caution = 5;
}
