/*
 * Stores a base date and time plus a unit divisor, and set builds a DateTime from them with an
 * offset. get reads fields from that DateTime, and toString formats it with the stored format
 * string. Call set before get or toString, since m_dt is default(DateTime) until then.
 */
using System;

namespace jp.sytelio.free.tugame
{
    public class TUDate
    {
        private int m_iUnit;
        private DateTime m_dt;
        private string m_sFormat;
        private int m_iYear;
        private int m_iMonth;
        private int m_iDay;
        private int m_iHour;
        private int m_iMinute;
        private int m_iSecond;
        public TUDate(
            int unit,
            int year,
            int month,
            int day,
            int hour,
            int minute,
            int second)
        {
            this.m_iUnit = unit;
            this.m_iYear = year;
            this.m_iMonth = month;
            this.m_iDay = day;
            this.m_iHour = hour;
            this.m_iMinute = minute;
            this.m_iSecond = second;
        }
        public int get(
            int field)
        {
            // Fields 0 to 5 give year through second; any other number gives milliseconds.
            if (field == 0x00)
                return this.m_dt.Year;
            else if (field == 0x01)
                return this.m_dt.Month;
            else if (field == 0x02)
                return this.m_dt.Day;
            else if (field == 0x03)
                return this.m_dt.Hour;
            else if (field == 0x04)
                return this.m_dt.Minute;
            else if (field == 0x05)
                return this.m_dt.Second;
            else
                return this.m_dt.Millisecond;
        }
        public TUDate set(
            long t)
        {
            // t counts 1/unit seconds: with unit 1000 and t 1500 the offset is 1500*10000000/1000
            // = 15000000 ticks, which is 1.5 seconds. A unit of 0 throws DivideByZeroException.
            this.m_dt = new DateTime(
                this.m_iYear,
                this.m_iMonth,
                this.m_iDay,
                this.m_iHour,
                this.m_iMinute,
                this.m_iSecond
            ).AddTicks(t * 10000000 / this.m_iUnit);
            return this;
        }
        public void setFormat(
            string s)
        {
            this.m_sFormat = s;
        }
        public string toString()
        {
            return this.m_dt.ToString(this.m_sFormat);
        }
    }
}
