/*
 * Wraps a number as a drawable shape whose value is kept as an IConvertible. Drawing and width
 * both go through a cached TU2DCharArray that is refilled from the value on each access, in
 * zenkaku form when that flag is set. Height comes from the font alone, so it does not depend on
 * the digits.
 */
using System;
using System.Collections.Generic;

namespace jp.sytelio.free.tugame
{
    public class TU2DNumber : TU2DShape
    {
        private IConvertible m_n;
        public bool m_bZenkaku;
        public TU2DCharArray m_tuca;
        public TUFont m_tuf;

        public TU2DNumber(IConvertible n, bool zen, TUFont tuf)
        {
            m_n = n;
            m_bZenkaku = zen;
            m_tuf = tuf;
        }

        public TU2DNumber(int n)
        {
            m_n = n;
        }

        public TU2DNumber(IConvertible n)
        {
            m_n = n;
        }
        public override void draw()
        {
            getTU2DCharArray().draw(m_x, m_y);
        }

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

        public override float getWidth()
        {
            float ret = getTU2DCharArray().getWidth();
            return ret;
        }
        /// <summary>
        /// リスト生成
        /// </summary>
        /// <param name="size">リストの要素数</param>
        /// <returns>リスト</returns>
        public static List<TU2DNumber> createList(int size)
        {// static
            // The loop counts size down and adds one zero before the check fails. For size 3 it
            // adds entries at 2, 1 and 0 and stops at -1, giving three entries. A size of zero or
            // less returns an empty list.
            List<TU2DNumber> tun2l = null;
            tun2l = new List<TU2DNumber>();
            while (true)
            {
                size--;
                if (size < 0)
                {
                    break;
                }
                tun2l.Add(new TU2DNumber(0));
            }
            List<TU2DNumber> ret = tun2l;
            return ret;
        }

        public TU2DCharArray getTU2DCharArray()
        {
            // The char array is created only once, with the font held at that moment, so later
            // changes to m_tuf do not reach it.
            if(m_tuca == null){
                m_tuca = new TU2DCharArray(32, m_tuf);
            }
            // The value and zenkaku flag are pushed in on every call, so a new m_n or a setZenkaku
            // call takes effect on the next draw or width query.
            m_tuca.set(m_n, m_bZenkaku);
            TU2DCharArray ret = m_tuca;
            return ret;
        }

        public string getString()
        {
            string ret;
            if (m_bZenkaku)
            {
                ret = new string( TUCharArray.toZenkaku(m_n.ToString()) );
            }
            else
            {
                ret = m_n.ToString();
            }
            return ret;
        }
        /// <summary>
        /// 表示を全角にしているかどうか
        /// </summary>
        /// <param name="zen">全角にするかどうか</param>
        public void setZenkaku(bool zen)
        {
            this.m_bZenkaku = zen;
        }
    }
}
