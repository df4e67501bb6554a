/*
 * Draws a text string as a shape, built from explicit arguments, from string arrays or from CSV
 * rows. Drawing and width both go through a TU2DCharArray that is built once, from the text and
 * font present on first use. The color is reapplied on each access, and set(string) forwards new
 * text to the array. A shape without its own font takes its height from TUFont.s_o.
 */
namespace jp.sytelio.free.tugame
{
    public class TU2DString : TU2DShape
    {
        private string m_s;
        private TU2DCharArray m_ca;
        private TUFont m_tuf;

        /// <summary>
        /// Row layout: column 0 is the text, and columns 1 and 2 go to the base constructor as in
        /// the (x, y) overloads. Column 3 is the color, and column 4 is an optional font size that
        /// is read only when the row has at least five columns.
        /// </summary>
        public TU2DString(TUCSV csv, int row) : base( csv.get(row, 1), csv.get(row, 2) )
        {
            m_s = csv.get(row, 0);// 文字
            setColor(csv.parseInt(row, 3));// 色
            if (csv.column(row) >= 5)
            {
                setFont(csv.parseInt(row, 4));
            }
        }

        public TU2DString(string s, float x, float y, int argb, float fsize) : base(x,y)
        {
            this.m_s = s;
            setColor(argb);
            set( new TUFont(fsize) );
        }
        public TU2DString(string s, float x, float y, int argb, TUFont tuf) :base(x, y)
        {
            this.m_s = s;
            setColor(argb);
            set(tuf);
        }
        public TU2DString(string s, float x, float y, uint argb, float fsize)
            : base(x, y)
        {
            this.m_s = s;
            setColor(argb);
            set(new TUFont(fsize));
        }
        public TU2DString(string s, float x, float y, uint argb, TUFont tuf)
            : base(x, y)
        {
            this.m_s = s;
            setColor(argb);
            set(tuf);
        }
        /// <summary>
        /// Constructors that set no font leave m_tuf null, so the char array is built without a
        /// font and getHeight uses the fallback.
        /// </summary>
        public TU2DString(string s, float x, float y, uint argb) :base(x, y)
        {
            this.m_s = s;
            setColor(argb);
        }
        public TU2DString(string s, float x, float y, int argb) :base(x, y)
        {
            this.m_s = s;
            setColor(argb);
        }
        public TU2DString(string s, float x, float y) :base(x, y)
        {
            this.m_s = s;
        }
        public TU2DString(string s, TUFont tuf)
        {
            this.m_s = s;
            this.m_tuf = tuf;
        }
        public TU2DString(string s)
        {
            this.m_s = s;
        }
        public TU2DString()
        {
            // Empty rather than null, because getTU2DCharArray calls ToCharArray on m_s.
            this.m_s = "";
        }
        
        public override void draw()
        {
            getTU2DCharArray().draw(m_x, m_y);
        }

        public TU2DCharArray getTU2DCharArray()
        {
            if (m_ca == null)
            {
                // Built only while null, so the text and font used here are fixed at first use;
                // only text changes made through set(string) reach it later.
                m_ca = new TU2DCharArray(m_s.ToCharArray(), m_tuf);
            }
            // The color is pushed on every call, so setColor changes appear on the next draw or
            // width query.
            m_ca.set(m_color);
            TU2DCharArray ret = m_ca;
            return ret;
        }

        public static TU2DString[] create(string[] sa, TUFont tuf)
        {
            int i;
            TU2DString[] tu2dsa = null;
            tu2dsa = new TU2DString[sa.Length];
            for (i = 0; i < sa.Length; i++)
            {
                tu2dsa[i] = new TU2DString( sa[i], tuf);
            }
            TU2DString[] ret = tu2dsa;
            return ret;
        }

        /// <summary>
        /// An empty input array gives an empty result, and each entry gets no font.
        /// </summary>
        public static TU2DString[] create(string[] sa)
        {
            int i;
            TU2DString[] tu2dsa = null;
            tu2dsa = new TU2DString[sa.Length];
            for (i = 0; i < sa.Length; i++)
            {
                tu2dsa[i] = new TU2DString(sa[i]);
            }
            TU2DString[] ret = tu2dsa;
            return ret;
        }
        public static TU2DString[] create(TUCSV csv)
        {
            int i;
            TU2DString[] tu2dsa = null;
            tu2dsa = new TU2DString[csv.row()];
            // One shape is made per CSV row, with the index used as the row number; csv.row() is
            // read again on each loop check.
            for (i = 0; i < csv.row(); i++)
            {
                tu2dsa[i] = new TU2DString( csv, i);
            }
            TU2DString[] ret = tu2dsa;
            return ret;
        }
        /// <summary>
        /// 高さを取得
        /// </summary>
        /// <returns>高さ</returns>
        public override float getHeight()
        {
            float ret;
            if (m_tuf != null)
            {
                ret = m_tuf.getHeight();
            }
            else
            {
                ret = TUFont.s_o.getSize();
            }
            return ret;
        }
        /// <summary>
        /// 横幅を取得
        /// </summary>
        public override float getWidth()
        {
            float ret = getTU2DCharArray().getWidth();
            return ret;
        }
        /// <summary>
        /// アセントラインを取得
        /// </summary>
        /// <returns>アセントライン</returns>
        public static int getAscent()
        {
            int ret = 0;
            return ret;
        }
        /// <summary>
        /// 文字列の取得
        /// </summary>
        /// <returns>文字列</returns>
        public string toString()
        {
            // Named toString with a lower-case t, so it does not override object.ToString, and
            // string formatting of this object does not call it.
            string ret = this.m_s;
            return ret;
        }

        /// <summary>
        /// Forwarding to an existing char array is needed because getTU2DCharArray never rebuilds
        /// it, so without this the old text would stay on screen.
        /// </summary>
        public TU2DString set(string s)
        {
            m_s = s;
            if (m_ca != null)
            {
                m_ca.set(s);
            }
            TU2DString ret = this;
            return ret;
        }
        public TU2DString set(TUFont tuf)
        {
            m_tuf = tuf;
            TU2DString ret = this;
            return ret;
        }

        /// <summary>
        /// Like set(TUFont), this only changes m_tuf; a char array that is already built keeps its
        /// old font.
        /// </summary>
        public TU2DString setFont(float size)
        {
            m_tuf = new TUFont(size);
            TU2DString ret = this;
            return ret;
        }
    }
}
