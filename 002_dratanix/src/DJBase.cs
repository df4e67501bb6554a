namespace dratanix
{
	/// <summary>
	/// The DoJa side of the window: soft-key labels along the bottom edge, and the PC key table
	/// (PC set-1 scan codes, +256 for extended keys) read as DoJa keys.
	/// </summary>
	public class DJBase : nsj.Object
	{
		/// <summary>
		/// Indexed by scan code; an entry above zero means that key is held.
		/// </summary>
		public static sbyte[] m_sbaKey = new sbyte[0x200];
		/// <summary>
		/// Pairs of scan code and DoJa key: numpad and F1..F9 give the digits (numpad 0 and Esc give
		/// 0), Enter, Z and numpad Enter select, numpad / and X are soft 1, numpad + soft 2, numpad *,
		/// ' and F10 the asterisk, numpad -, 3 and F11 the pound, and the arrow keys the directions
		/// (the same keys 004's Activity._getKeypadState folds into its mask).
		/// </summary>
		public static int[] s_iaKey = {
			82, 0, 1, 0, 79, 1, 59, 1, 80, 2, 60, 2, 81, 3, 61, 3, 75, 4, 62, 4,
			76, 5, 63, 5, 77, 6, 64, 6, 71, 7, 65, 7, 72, 8, 66, 8, 73, 9, 67, 9,
			28, 20, 44, 20, 284, 20, 309, 21, 45, 21, 78, 22, 55, 10, 40, 10, 68, 10,
			74, 11, 4, 11, 87, 11, 331, 16, 328, 17, 333, 18, 336, 19 };
		public static string[] s_saLabel = new string[4];
		public static SoftListener s_sl;

		/// <summary>
		/// One bit per held DoJa key, bit n for key n.
		/// </summary>
		public static int getKeypadState() {
			int state = 0;
			for (int i = 0; i < s_iaKey.Length; i += 2) {
				if (m_sbaKey[s_iaKey[i]] > 0) {
					state |= 1 << s_iaKey[i + 1];
				}
			}
			return state;
		}
		/// <summary>
		/// The DoJa key of a scan code, or -1 when it has none.
		/// </summary>
		public static int toKey(int scan) {
			for (int i = 0; i < s_iaKey.Length; i += 2) {
				if (s_iaKey[i] == scan) {
					return s_iaKey[i + 1];
				}
			}
			return -1;
		}
		/// <summary>
		/// lParam of WM_KEYDOWN/WM_KEYUP holds the scan code in bits 16..23 and the extended-key flag
		/// in bit 24.
		/// </summary>
		public static int _toScan(int lp) {
			int scan = (lp >> 16 & 255) + (lp >> 24 & 1) * 256;
			return scan;
		}
		public static int wm_keydown(int lp) {
			int scan = _toScan(lp);
			m_sbaKey[scan] = 1;
			return toKey(scan);
		}
		public static int wm_keyup(int lp) {
			int scan = _toScan(lp);
			m_sbaKey[scan] = 0;
			return toKey(scan);
		}
		public static void setSoftLabel(int key, string label) {
			s_saLabel[key] = label;
		}
		public static void setSoftListener(SoftListener sl) {
			s_sl = sl;
		}
		/// <summary>
		/// Soft key k has the k-th quarter of a strip one font high along the bottom edge.
		/// </summary>
		public static int _getLabelH() {
			int h = Graphics.s_o.m_font.getHeight();
			return h;
		}
		public static int _getLabelW() {
			int w = nstu.TUBase.s_getWidth() / s_saLabel.Length;
			return w;
		}
		public static int _getLabelY() {
			int y = nstu.TUBase.s_getHeight() - _getLabelH();
			return y;
		}
		/// <summary>
		/// Draws the labels that are set, white on black, on the latest Graphics.
		/// </summary>
		public static void _drawLabel() {
			for (int i = 0; i < s_saLabel.Length; i++) {
				if (s_saLabel[i] != null) {
					Graphics.s_o.fillRect(i * _getLabelW(), _getLabelY(), _getLabelW(), _getLabelH(), 0);
					Graphics.s_o.drawStringOfRGB(s_saLabel[i], i * _getLabelW(), _getLabelY(), 0xffffff, Graphics.s_o.m_font);
				}
			}
		}
		/// <summary>
		/// A click on a label that is set presses that soft key on the listener.
		/// </summary>
		public static void checkPressSoft(float x, float y) {
			for (int i = 0; i < s_saLabel.Length; i++) {
				if (s_saLabel[i] != null && s_sl != null
				 && i * _getLabelW() <= x && x < (i + 1) * _getLabelW() && _getLabelY() <= y) {
					s_sl._pressSoft(i);
				}
			}
		}
	}
}
