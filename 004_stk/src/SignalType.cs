/// <summary>
/// Signal.m_st aspects, named by the lamp the map draws: 0 stop (red), 1 caution (yellow), 5 clear
/// (green).
/// </summary>
internal class SignalType {
	public const int	Red = 0;
	public const int	Yellow = 1;
	public const int	Green = 5;
}
