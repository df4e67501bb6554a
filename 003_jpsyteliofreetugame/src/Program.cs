/*
 * Draws and queries tile maps, sprites and text on an OpenGL-backed window, and passes timer, key
 * and mouse events along. TUImageMap holds a column-by-row grid of cell values and turns a scroll
 * location into the visible cells. That location is either fixed or follows a TU2DTransform. Each
 * cell is drawn through a chip chosen from the upper bits of its value, and then the map's
 * attached transforms are drawn at screen positions. TUImageMapMgr keeps several equally sized
 * maps as layers and forwards setup calls to each of them. TU2DSprite moves by its speed on each
 * timer tick, TUPanel draws text and drawables while remembering where the next draw continues,
 * and TUWindowMgr and TUMain hand out draw, timer, key and mouse calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Resources;
using System.Security.Cryptography;

namespace jp.sytelio.free.tugame
{
    /// <summary>
    /// Cell values are stored row by row in m_index, so cell (x, y) is at index y * m_column + x. A
    /// value v is drawn with chip v &gt;&gt; m_bs and frame v &amp; ((1 &lt;&lt; m_bs) - 1). With
    /// m_bs of 10, the value 2051 draws frame 3 of chip 2.
    /// </summary>
    public class TUImageMap<T> : TU2DDraw where T : IConvertible
    {
        private TUImageChip[] m_tuica = null;
        /// <summary>
        /// Shift that splits a cell value into a chip number and a frame; 10 leaves 1024 frames per
        /// chip.
        /// </summary>
        private int m_bs = 10;
        private int m_column;
        private int m_row;
        private List<T> m_index = new List<T>();
        /// <summary>
        /// Optional table used by geti and sett to translate a value before it is stored; while it
        /// is null, values are stored as given.
        /// </summary>
        private List<T> m_type = null;

        /// <summary>
        /// Scroll location in cells; when a tracking transform is set for an axis, this value
        /// becomes an offset added to the centering position.
        /// </summary>
        private float m_fLocationX = 0, m_fLocationY = 0;
        private TU2DTransform m_fLocationTX = null, m_fLocationTY = null;
        private bool m_bLoopX = false, m_bLoopY = false;
        /// <summary>
        /// Scale factors applied to chip 0's pixel size to get the cell size.
        /// </summary>
        public float m_fCellX = 1, m_fCellY = 1;
        /// <summary>
        /// Fraction of a cell by which odd rows shift right (m_fOddX) and odd columns shift down
        /// (m_fOddY).
        /// </summary>
        public float m_fOddX = 0, m_fOddY = 0;
        /// <summary>
        /// A null grid color turns off the grid lines.
        /// </summary>
        public TUColor m_tucGrid = null;
        public float m_fGrid = 0;
        /// <summary>
        /// Transforms drawn on top of the map in map coordinates and ticked by wmTimer; init
        /// creates the list again.
        /// </summary>
        public List<TU2DTransform> m_tf = null;

        public TUImageMap(int column, int row, T t)
        {
            init(column, row, t);
        }
        public void add(TU2DTransform tf)
        {
            m_tf.Add(tf);
        }
        /// <summary>
        /// Overwrites every cell with v; the grid's size is unchanged.
        /// </summary>
        public void clear(T v)
        {
            for (int i = m_index.Count - 1; 0 <= i; --i)
            {
                m_index[i] = v;
            }
        }
        /// <summary>
        /// The fractional part of the wrapped location moves the start left or up by less than one
        /// cell, which gives smooth scrolling. Rows and columns are added until they pass the
        /// window size. For example, a location x of 3.25 with 32-pixel cells starts at x - 8, and
        /// that first column shows map column 3.
        /// </summary>
        public virtual void draw(float x, float y)
        {
            float cw, ch;
            int c, r;
            TU2DTransform tf = null;
            cw = getCellWidth();
            ch = getCellHeight();
            // With zero-sized cells, lx and ry would never grow, so the loops below would never
            // reach the window edge.
            if (cw == 0 || ch == 0) return;
            float ox = getLocationXO();
            float oy = getLocationYO();
            // Only the fraction is used here; whole cells are added through getLocationXI and
            // getLocationYI in the cell lookups.
            x -= (ox - (int)ox) * cw;
            y -= (oy - (int)oy) * ch;
            int index = 0;
            for (r = 0; ; ++r)
            {
                float ry = y + r * ch;
                if (getWindowHeightf() <= ry) break;
                for (c = 0; ; ++c, ++index)
                {
                    float lx = x + c * cw;
                    if (getWindowWidthf() <= lx) break;
                    // getTypei gives -1 outside the map, so those cells draw nothing unless
                    // looping wraps the coordinate into range.
                    int type = getTypei(getLocationXI() + c, getLocationYI() + r);
                    // The row's parity decides the horizontal stagger, and the column's parity
                    // decides the vertical stagger.
                    float clx = lx + ((getLocationYI() + r) & 1) * cw * m_fOddX;
                    float cly = ry + ((getLocationXI() + c) & 1) * ch * m_fOddY;
                    if (0 <= type && m_tuica != null)
                    {
                        m_tuica[type >> m_bs].draw(type & ((1 << m_bs) - 1), clx, cly);
                    }
                    if (m_tucGrid != null)
                    {
                        // The grid is two strips m_fGrid wide, along the right and bottom edges of
                        // each cell.
                        TUGraphicsOGL.setColor((uint)m_tucGrid.getARGB());
                        TUGraphicsOGL.fillRect(clx + cw - m_fGrid, cly, m_fGrid, ch - m_fGrid);
                        TUGraphicsOGL.fillRect(clx, cly + ch - m_fGrid, cw, m_fGrid);
                    }
                }
            }
            // Transforms are drawn after the cells so they appear on top. getScreenX places them
            // relative to the view and does not add this method's x and y.
            foreach (TU2DTransform o in m_tf)
            {
                tf = o as TU2DTransform;
                tf.draw(getScreenX(tf.m_x), getScreenY(tf.m_y));
            }
        }
        public float getCellHeight()
        {
            // Cell size is taken from chip 0 only, so every chip is laid out at chip 0's size.
            float h = (m_tuica != null) ? m_tuica[0].getHeight() * m_fCellY : 0;
            return h;
        }
        public float getCellWidth()
        {
            float w = (m_tuica != null) ? m_tuica[0].getWidth() * m_fCellX : 0;
            return w;
        }
        /// <summary>
        /// Shortest distance between two columns when the map wraps: with 20 columns, columns 2 and
        /// 18 give min(16, 4) = 4.
        /// </summary>
        public float getDistanceX(float x0, float x1)
        {
            float n0 = (x0 - x1 < 0) ? -(x0 - x1) : x0 - x1;
            float xa = (n0 < m_column - n0) ? n0 : m_column - n0;
            return xa;
        }
        public float getDistanceY(float y0, float y1)
        {
            float n0 = (y0 - y1 < 0) ? -(y0 - y1) : y0 - y1;
            float xa = (n0 < m_row - n0) ? n0 : m_row - n0;
            return xa;
        }
        public T geti(T typ)
        {
            // A non-null table is indexed by the value's integer form, so the value must be a
            // valid position in it.
            return (m_type == null) ? typ : m_type[toInt32(typ)];
        }
        /// <summary>
        /// Adds 0.5 before flooring, which rounds to the nearest cell, and wraps first when
        /// looping. For example, x = -0.7 becomes -0.2, which wraps to 19.8 and so cell 19 on a
        /// 20-column looping map. Without looping it floors to -1, and the method returns -1.
        /// </summary>
        public int getIndex(float x, float y)
        {
            int cx = getIM(getLoopIndexX(x + 0.5f));
            int cy = getIM(getLoopIndexY(y + 0.5f));
            return (isIndex(cx, cy)) ? cy * m_column + cx : -1;
        }
        /// <summary>
        /// Floors toward negative infinity, while a plain int cast truncates toward zero: -1.5
        /// gives -2, -2.0 gives -2, and 1.5 gives 1.
        /// </summary>
        public int getIM(float n)
        {
            int ni = (int)n;
            if (ni != n && n < 0) --ni;
            return ni;
        }
        public float getLocationX()
        {
            float x;
            if (m_fLocationTX != null)
            {
                // Centers the tracked transform by subtracting half the number of cells that fit
                // in the window. With a target x of 10, a width of 640 and 32-pixel cells, this
                // gives 10 - 10 + m_fLocationX.
                x = (float)(m_fLocationTX.m_x - ((getWindowWidthf() / getCellWidth()) / 2.0) + m_fLocationX);
            }
            else x = m_fLocationX;
            return x;
        }
        public float getLocationY()
        {
            float y;
            if (m_fLocationTY != null)
            {
                y = (float)(m_fLocationTY.m_y - ((getWindowHeightf() / getCellHeight()) / 2.0) + m_fLocationY);
            }
            else y = m_fLocationY;
            return y;
        }
        public int getLocationXI()
        {
            return getIM(getLocationX());
        }
        /// <summary>
        /// Wraps the location into [0, m_column): -2.5 with 20 columns becomes 17.5. draw uses only
        /// the fraction of this result.
        /// </summary>
        public float getLocationXO()
        {
            float x = getLocationX();
            while (x < 0) x += m_column;
            return x - (int)(x / m_column) * m_column;
        }
        public int getLocationYI()
        {
            return getIM(getLocationY());
        }
        public float getLocationYO()
        {
            float y = getLocationY();
            while (y < 0) y += m_row;
            return y - (int)(y / m_row) * m_row;
        }
        public float getLoopIndexX(float x)
        {
            if (m_bLoopX)
            {
                while (x < 0) x += m_column;
                x -= (int)(x / m_column) * m_column;
            }
            return x;
        }
        public float getLoopIndexY(float y)
        {
            if (m_bLoopY)
            {
                while (y < 0) y += m_row;
                y -= (int)(y / m_row) * m_row;
            }
            return y;
        }
        public float getScreenX(float x)
        {
            // Turns a map x into pixels relative to the view's left edge at the current location.
            float sx = (x - getLocationX()) * getCellWidth();
            return sx;
        }
        public float getScreenY(float y)
        {
            float sy = (y - getLocationY()) * getCellHeight();
            return sy;
        }
        /// <summary>
        /// Sprite positions are in pixels. getXf and getYf divide them by chip 0's unscaled size
        /// and truncate toward zero.
        /// </summary>
        public int getType(TUSprite s)
        {
            return getTypef(s.m_x, s.m_y);
        }
        public int getTypef(float x, float y)
        {
            return getTypei(getXf(x), getYf(y));
        }
        /// <summary>
        /// Returns the cell's raw integer value, or -1 when getIndex rejects the coordinates.
        /// </summary>
        public int getTypei(int x, int y)
        {
            int i = getIndex(x, y);
            return (i < 0) ? -1 : toInt32(m_index[i]);
        }
        public float getWindowHeightf()
        {
            float height = TUPanelOGL.getHeightf();
            return height;
        }

        public float getWindowWidthf()
        {
            float width = TUPanelOGL.getWidthf();
            return width;
        }
        public int getX(TUSprite s)
        {
            return getXf(s.m_x);
        }
        public int getXf(float x)
        {
            return (int)(x / m_tuica[0].getWidth());
        }
        public int getY(TUSprite s)
        {
            return getYf(s.m_y);
        }
        public int getYf(float y)
        {
            return (int)(y / m_tuica[0].getHeight());
        }
        public bool isIndex(int x, int y)
        {
            return 0 <= x && x < m_column && 0 <= y && y < m_row;
        }
        /// <summary>
        /// True if the cell's value equals any entry of sa; an empty array gives false.
        /// </summary>
        public bool isType(int x, int y, T[] sa)
        {
            foreach(T o in sa)
            {
                T t = (T)o;
                int i = toInt32(t);
                if (i == getTypei(x, y))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces the grid with column * row copies of t and starts a new, empty transform list.
        /// </summary>
        public void init(int column, int row, T t)
        {
            m_column = column;
            m_row = row;
            m_index = new List<T>(column * row);
            for (int f = 0; f < column * row; ++f)
            {
                m_index.Add(t);
            }
            m_tf = new List<TU2DTransform>();
        }
        /// <summary>
        /// Scans a square box around (mx, my) from bottom-right to top-left and returns the index
        /// of the nearest matching cell strictly inside range, or -1. When two cells are equally
        /// near, the first one scanned wins. With range 2 at (5, 5), the box covers x and y from 3
        /// to 8, and a match at (6, 5) with d = 1 beats any farther match.
        /// </summary>
        public int search(float mx, float my, T[] sa, float range)
        {
            int best = -1;
            int xn = (int)(mx - range), xm = (int)(mx + range + 1);
            int yn = (int)(my - range), ym = (int)(my + range + 1);
            // Working with squares avoids square roots; range then shrinks to the best distance
            // found, so only closer cells can replace the best one.
            range = range * range;
            for (int y = ym; yn <= y; --y)
            {
                float dry = y - my, drx2 = dry * dry;
                for (int x = xm; xn <= x; --x)
                {
                    if (!isType(x, y, sa)) continue;
                    float drx = x - mx, d = drx * drx + drx2;
                    if (range > d)
                    {
                        range = d;
                        best = getIndex(x, y);
                    }
                }
            }
            return best;
        }
        public void set(TUImageChip tuic)
        {
            m_tuica = new TUImageChip[1];
            m_tuica[0] = tuic;
        }
        public void set(TUImageChip[] tuica)
        {
            m_tuica = tuica;
        }
        public void set(int width, int height, TUColor[] tuca)
        {
            m_tuica = new TUImageChip[1];
            m_tuica[0] = new TUImageChip(width, height, tuca);
        }
        /// <summary>
        /// Copies row-major values up to the shorter of the two lengths; any remaining cells keep
        /// their old values.
        /// </summary>
        public void set(T[] sa)
        {
            for (int i = 0; i < sa.Length && i < m_index.Count; ++i)
            {
                m_index[i] = sa[i];
            }
        }
        public void setGrid(TUColor tuc, float width)
        {
            m_tucGrid = tuc;
            m_fGrid = width;
        }
        /// <summary>
        /// Follows the same transform on both axes; m_fLocationX and m_fLocationY then act as
        /// offsets from the centered view.
        /// </summary>
        public void setLocation(TU2DTransform t)
        {
            m_fLocationTX = t;
            m_fLocationTY = t;
        }
        public void setLocation(float x, float y)
        {
            m_fLocationX = x;
            m_fLocationY = y;
        }
        public void setLocationX(TU2DTransform t)
        {
            m_fLocationTX = t;
        }
        public void setLocationY(TU2DTransform t)
        {
            m_fLocationTY = t;
        }
        public void setLoop(bool x, bool y)
        {
            m_bLoopX = x;
            m_bLoopY = y;
        }
        public void seti(int i, T idx)
        {
            m_index[i] = idx;
        }
        /// <summary>
        /// Goes through getIndex, so rounding and looping apply. Outside the map it returns false
        /// and changes nothing.
        /// </summary>
        public bool seti(int x, int y, T idx)
        {
            int i = getIndex(x, y);
            if (0 <= i)
            {
                seti(i, idx);
            }
            return 0 <= i;
        }
        /// <summary>
        /// Stores the value after translating it through m_type.
        /// </summary>
        public void sett(int i, T typ)
        {
            seti(i, geti(typ));
        }
        /// <summary>
        /// Keeps the caller's list itself, so later changes to that list affect lookups.
        /// </summary>
        public void setType(List<T> vt)
        {
            m_type = vt;
        }
        public void setType(T[] ta)
        {
            m_type = new List<T>(ta.Length);
            for (int i = 0; i < ta.Length; ++i)
            {
                m_type.Add(ta[i]);
            }
        }
        /// <summary>
        /// Uses IConvertible with no format provider to get the value's integer form.
        /// </summary>
        public int toInt32(T t)
        {
            return t.ToInt32(null);
        }
        /// <summary>
        /// Ticks the transforms in order and stops at the first one that returns true, passing that
        /// true on.
        /// </summary>
        public virtual bool wmTimer()
        {
            foreach (TU2DTransform o in m_tf)
            {
                TU2DTransform tf = o as TU2DTransform;
                if (tf.wmTimer()) return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Every layer is created with the same size and starting value; layer 0 supplies the default
    /// cell size.
    /// </summary>
    public class TUImageMapMgr<T> where T : IConvertible
    {
        public List<TUImageMap<T>> m_list = null;
        #region メソッド
        public TUImageMapMgr(int column, int row, int layer, T t)
        {
            m_list = new List<TUImageMap<T>>(layer);
            for (int i = 0; i < layer; ++i)
            {
                m_list.Add(new TUImageMap<T>(column, row, t));
            }
        }
        public void add(int idx, TU2DTransform tr)
        {
            get(idx).add(tr);
        }
        public TUImageMap<T> get(int idx)
        {
            return m_list[idx];
        }
        public float getCellHeight()
        {
            float h = getCellHeight(0);
            return h;
        }
        public float getCellHeight(int idx)
        {
            float h = get(idx).getCellHeight();
            return h;
        }
        public float getCellWidth()
        {
            float w = getCellWidth(0);
            return w;
        }
        public float getCellWidth(int idx)
        {
            float w = get(idx).getCellWidth();
            return w;
        }
        /// <summary>
        /// For each i, calls sett on every layer, so idx[i] is translated through each layer's own
        /// type table and stored at cell i.
        /// </summary>
        public void renewType(List<T> idx)
        {
            for (int i = 0; i < idx.Count; ++i)
            {
                sett(i, idx[i]);
            }
        }
        public void set(TUImageChip tuic)
        {
            foreach(TUImageMap<T> tuim in m_list)
            {
                tuim.set(tuic);
            }
        }
        public void set(int width, int height, TUColor[] tuca)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.set(width, height, tuca);
            }
        }
        public void setGrid(TUColor tuc, float width)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setGrid(tuc, width);
            }
        }
        public void setLocation(TU2DTransform tr)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setLocation(tr);
            }
        }
        public void setLocation(float x, float y)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setLocation(x, y);
            }
        }
        public void setLocationX(TU2DTransform tr)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setLocationX(tr);
            }
        }
        public void setLocationY(TU2DTransform tr)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setLocationY(tr);
            }
        }
        public void setLoop(bool x, bool y)
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                tuim.setLoop(x, y);
            }
        }
        public void sett(int i, T t)
        {
            for (int l = 0; l < size(); ++l)
            {
                get(l).sett(i, t);
            }
        }
        /// <summary>
        /// Needs at least one table per layer; taa[i] goes to layer i.
        /// </summary>
        public void setType(T[][] taa)
        {
            for (int i = 0; i < size(); ++i)
            {
                setType(i, taa[i]);
            }
        }
        public void setType(List<List<T>> vvt)
        {
            for (int i = 0; i < size(); ++i)
            {
                setType(i, vvt[i]);
            }
        }
        public void setType(int layer, T[] ta)
        {
            get(layer).setType(ta);
        }
        public void setType(int layer, List<T> vt)
        {
            get(layer).setType(vt);
        }
        public int size()
        {
            int s = m_list.Count;
            return s;
        }
        /// <summary>
        /// Layers are ticked from 0 upward, and the first one that returns true ends the tick.
        /// </summary>
        public bool wmTimer()
        {
            foreach (TUImageMap<T> tuim in m_list)
            {
                if (tuim.wmTimer()) return true;
            }
            return false;
        }
        #endregion
    }
    /// <summary>
    /// Draws its drawable centered on its position. For a TUImageChip, frame m_idx is selected only
    /// for this draw and the previous index is put back afterwards, so a shared chip keeps its own
    /// setting.
    /// </summary>
    public class TU2DSprite : TU2DTransform
    {
        private TU2DDraw m_draw;
        private int m_idx = -1;
        protected float m_fSpeedX, m_fSpeedY;
        public TU2DSprite(TU2DDraw draw)
        {
            m_draw = draw;
        }
        public TU2DSprite addSpeed(float x, float y)
        {
            m_fSpeedX += x;
            m_fSpeedY += y;
            return this;
        }
        public override void draw(float x, float y)
        {
            TUImageChip tuic = null;
            // Shifts by half the size so that m_x and m_y mark the center.
            x -= (float)(getWidth() / 2);
            y -= (float)(getHeight() / 2);
            if (m_draw is TUImageChip)
            {
                tuic = m_draw as TUImageChip;
                // The value setIndex returns is passed back after drawing.
                int idx = tuic.setIndex(m_idx);
                tuic.draw(x, y);
                tuic.setIndex(idx);
            }
            else m_draw.draw(x, y);
        }
        /// <summary>
        /// Drawables that are not TU2DSize report zero, and then the centering shift is zero.
        /// </summary>
        public float getHeight()
        {
            float h = (m_draw is TU2DSize) ? (m_draw as TU2DSize).getHeight() : 0;
            return h;
        }
        public float getWidth()
        {
            float w = (m_draw is TU2DSize) ? (m_draw as TU2DSize).getWidth() : 0;
            return w;
        }
        public TU2DSprite setIndex(int idx)
        {
            m_idx = idx;
            return this;
        }
        public TU2DSprite setSpeed(float x, float y)
        {
            m_fSpeedX = x;
            m_fSpeedY = y;
            return this;
        }
        public TU2DSprite setSpeedX(float x)
        {
            m_fSpeedX = x;
            return this;
        }
        public TU2DSprite setSpeedY(float y)
        {
            m_fSpeedY = y;
            return this;
        }
        /// <summary>
        /// Moves by the speed once per tick; returning false lets the other transforms be ticked
        /// too.
        /// </summary>
        public override bool wmTimer()
        {
            m_x += m_fSpeedX;
            m_y += m_fSpeedY;
            return false;
        }
    }
    /// <summary>
    /// Panel that draws text and drawables and tracks a continuation point in m_x and m_y; key
    /// events are passed to TUGameWF.s_o.
    /// </summary>
    public class TUPanel : TUPanelOGL
    {
        public static TUPanel s_o = null;
        public TUFont m_tuf = null;

        public TUPanel(TUPanelListener tupl, int width, int height)
            : base(tupl, width, height)
        {
            // Only the first panel constructed becomes s_o.
            if (s_o == null) s_o = this;
            m_tuf = TUFont.s_o;
        }
        public TUPanel(TUPanelListener tupl)
            : base(tupl)
        {
            if (s_o == null) s_o = this;
            m_tuf = TUFont.s_o;
        }
        public override void wmKeyDown(Keys code)
        {
            TUGameWF.s_o.wmKeyDown(code);
        }

        public override void wmKeyUp(Keys code)
        {
            TUGameWF.s_o.wmKeyUp(code);
        }
        public void draw(TUImage tui, float x, float y)
        {
            tui.draw(x, y);
        }
        /// <summary>
        /// Returns the glyph's advance width, which draw(char[]) adds to x for each character.
        /// </summary>
        public float draw(char c, float x, float y)
        {
            float w = getFont().draw(c, x, y, m_uiARGB);
            return w;
        }
        public void draw(char[] ca, float x, float y)
        {
            for (int i = 0; i < ca.Length; ++i)
            {
                x += draw(ca[i], x, y);
            }
        }
        /// <summary>
        /// A null string returns false and leaves the continuation point unchanged. Otherwise the
        /// next draw(String) without coordinates starts at the same x, one font size lower.
        /// </summary>
        public bool draw(String s, float x, float y)
        {
            if (s == null) return false;
            draw(s.ToCharArray(), x, y);
            m_x = x;
            m_y = y + getFontSize();
            return true;
        }
        /// <summary>
        /// ax and ay are fractions of the size used as the anchor: with a width of 100 and ax 0.5,
        /// x moves left by 50, which centers the drawable horizontally.
        /// </summary>
        public bool draw(TU2DDraw d, float x, float y, float ax, float ay)
        {
            if (d is TU2DSize)
            {
                TU2DSize s = d as TU2DSize;
                x -= (float)(s.getWidth() * ax);
                y -= (float)(s.getHeight() * ay);
            }
            return draw(d, x, y);
        }
        public bool draw(TU2DDraw d, float x, float y)
        {
            TU2DSize s = null;
            if (d == null) return false;
            // Makes this panel's font the current font before drawing, so text drawables use it.
            TUFont.setFont(m_tuf);
            d.draw(x, y);
            // Only sized drawables move the continuation point; other drawables leave it
            // unchanged.
            if (d is TU2DSize)
            {
                s = d as TU2DSize;
                m_x = x;
                m_y = y + (float)s.getHeight();
            }
            return true;
        }
        // draw最前回描画の続き
        public bool draw(String s)
        {
            bool b = draw(s, m_x, m_y);
            return b;
        }
        public bool draw(TU2DDraw d)
        {
            bool b = draw(d, m_x, m_y);
            return b;
        }
        public void fillRect(float x, float y, float width, float height)
        {
            TUGraphicsOGL.setColor(m_uiARGB);
            TUGraphicsOGL.fillRect(x, y, width, height);
        }
        public TUFont getFont()
        {
            TUFont tuf = (m_tuf == null) ? TUFont.getTUFont() : m_tuf;
            return tuf;
        }
        public float getFontSize()
        {
            float s = getFont().getSize();
            return s;
        }
        public void set(TUFont tuf)
        {
            if (tuf != null) m_tuf = tuf;

        }
        /// <summary>
        /// If no font is available at that size, the current font is kept.
        /// </summary>
        public void setFont(float size)
        {
            TUFont tuf = TUFont.getTUFont(size);
            if (tuf != null) m_tuf = tuf;
        }
        public void setStartLocation(int x, int y)
        {
            // WinForms uses Location at first show only when StartPosition is Manual.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(x, y);
        }
    }
    /// <summary>
    /// add returns the new item's index; remove shifts later items down, which changes their
    /// indexes.
    /// </summary>
    public class TUWindowMgr<T> where T : ITUWindow
    {
        List<T> m_list;

        public TUWindowMgr()
        {
            m_list = new List<T>();
        }

        public int add(T t)
        {
            m_list.Add(t);
            return m_list.Count - 1;
        }
        /// <summary>
        /// Draws in the order added, skipping null and disabled windows, so later windows are drawn
        /// over earlier ones.
        /// </summary>
        public void draw()
        {
            foreach (T t in m_list)
            {
                if (t != null && t.isEnable()) t.draw();
            }
        }
        public T get(int idx)
        {
            return m_list[idx];
        }
        public bool isEnable(int idx)
        {
            T t = get(idx);
            return t.isEnable();
        }
        public bool remove(T t)
        {
            bool b = m_list.Remove(t);
            return b;
        }
        /// <summary>
        /// Returns false and does nothing for an index at or beyond Count.
        /// </summary>
        public bool setEnable(int idx, bool e)
        {
            bool s = idx < m_list.Count;
            if (s)
            {
                T t = get(idx);
                t.setEnable(e);
            }
            return s;
        }
        public void setEnable(bool[] ba)
        {
            for (int i = ba.Length - 1; 0 <= i; --i)
            {
                setEnable(i, ba[i]);
            }
        }
        /// <summary>
        /// Ticks every window from last added to first, enabled or not, and stops at the first one
        /// that returns true.
        /// </summary>
        public bool wmTimer()
        {
            for (int i = m_list.Count - 1; 0 <= i; --i)
            {
                if (m_list[i].wmTimer()) return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Static lists shared by the whole program; for both input kinds, the entry added last is
    /// asked first.
    /// </summary>
    public class TUMain
    {
        private static TUList<TUFocus> s_focus = new TUList<TUFocus>();
        private static TUList<TUMouseListener> s_mouse = new TUList<TUMouseListener>();

        public static void addFocus(TUFocus tuf)
        {
            s_focus.add(tuf);
        }
        public static void addMouseListener(TUMouseListener tuml)
        {
            s_mouse.add(tuml);
        }
        /// <summary>
        /// Removing and then adding moves tuf to the end, which wmKeyPress checks first.
        /// </summary>
        public static void setFocus(TUFocus tuf)
        {
            removeFocus(tuf);
            addFocus(tuf);
        }
        public static void removeFocus(TUFocus tuf)
        {
            s_focus.remove(tuf);
        }
        /// <summary>
        /// The first listener that returns true consumes the key press.
        /// </summary>
        public static bool wmKeyPress()
        {
            for (int i = s_focus.Count - 1; 0 <= i; --i)
            {
                if (s_focus[i].wmKeyPress()) return true;
            }
            return false;
        }
        /// <summary>
        /// Passes only listeners whose rectangle contains the point, in listener-local coordinates.
        /// For example, a listener at (100, 50) sized 200 by 100 gets a click at (150, 60) as (50,
        /// 10).
        /// </summary>
        public static bool wmMouse(int type, float x, float y)
        {
            TUMouseListener tuml = null;
            for (int i = s_mouse.Count - 1; 0 <= i; --i)
            {
                tuml = s_mouse[i];
                float mx = x - tuml.getX(), my = y - tuml.getY();
                if (0 <= mx && 0 <= my && mx < tuml.getWidth() && my < tuml.getHeight() && tuml.wmMouse(type, mx, my))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
