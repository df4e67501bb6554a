namespace jp.sytelio.free.stk {
    /// <summary>
    /// Tile-type grid of the map, m_my rows by m_mx columns, row-major. Map builds the heights and
    /// everything else on top of it.
    /// </summary>
    class MapBase {
        public static int m_my;
        public static int m_mx;
        public static sbyte[] m_aTyp;

        public static void init(int my, int mx) {
            m_my = my;
            m_mx = mx;
            m_aTyp = new sbyte[my * mx];
        }

        /// <summary>
        /// A tile outside the map reads as -1.
        /// </summary>
        public static int getTyp(int my, int mx) {
            if (my < 0 || my >= m_my || mx < 0 || mx >= m_mx) {
                return -1;
            }
            return m_aTyp[my * m_mx + mx];
        }

        /// <summary>
        /// A tile outside the map is left alone.
        /// </summary>
        public static void setTyp(int my, int mx, int v) {
            if (my < 0 || my >= m_my || mx < 0 || mx >= m_mx) {
                return;
            }
            m_aTyp[my * m_mx + mx] = (sbyte) v;
        }
    }
}
