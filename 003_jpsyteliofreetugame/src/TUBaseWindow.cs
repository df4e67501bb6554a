/*
 * Keeps a window position, an enabled flag and a list of 2D drawables, and draws every drawable
 * offset by the window position. draw() starts from the origin and draw(x, y) walks the list in
 * order. Each item goes through the virtual draw(d, x, y), which adds getX and getY before handing
 * off to TUPanel.s_o. Subclasses can override the getters or the per-item draw to change
 * placement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace jp.sytelio.free.tugame
{

    public class TUBaseWindow : ITUWindow
    {
        public Boolean m_bEnable;
        public float m_fX;
        public float m_fY;

        protected List<TU2DDraw> m_vDraw;

        public TUBaseWindow(float x, float y)
        {
            this.m_fX = x;
            this.m_fY = y;
            this.m_bEnable = true;
            this.m_vDraw = new List<TU2DDraw>();
        }

        /// <summary>
        /// Position stays at 0,0, the float default.
        /// </summary>
        public TUBaseWindow()
        {
            this.m_bEnable = true;
            this.m_vDraw = new List<TU2DDraw>();
        }

        public virtual void draw(TU2DDraw d, float x, float y)
        {
            // Example: a window at (10, 20) drawn with offset (5, 5) passes (15, 25).
            TUPanel.s_o.draw(d, x + getX(), y + getY());
        }

        public virtual void draw(float x, float y)
        {
            for (int i = 0; i < m_vDraw.Count; i++)
            {
                draw(m_vDraw[i], x, y);
            }
        }

        public virtual void draw()
        {
            draw(0f, 0f);
        }

        public virtual float getX()
        {
            return m_fX;
        }

        public virtual float getY()
        {
            return m_fY;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean isEnable()
        {
            return m_bEnable;
        }

        /// <summary>
        /// This only replaces an existing slot. idx must be below the list's Count, or the List
        /// indexer throws.
        /// </summary>
        public void set(int idx, TU2DDraw tu2dd)
        {
            m_vDraw[idx] = tu2dd;
        }

        public virtual void setEnable([MarshalAs(UnmanagedType.U1)] Boolean b)
        {
            m_bEnable = b;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual Boolean wmTimer()
        {
            return false;
        }


    }

}
