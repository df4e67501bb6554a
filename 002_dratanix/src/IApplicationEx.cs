/*
 * Abstract application base that routes platform callbacks to one running instance and supplies a
 * shared six-step font ladder. start stores the instance in s_iae and IApplication.s_ia before
 * starting it. Each static s_wm_* method and s_processEvent forward to the matching virtual hook,
 * which does nothing unless a subclass overrides it, and are ignored while s_iae is null.
 * getDJFont builds its fonts once from the screen size, and wm_size clears them so the next call
 * rebuilds. timerExpired reschedules itself from the subclass's wm_timer result.
 */
using System;
using nsj;
using nstu;

namespace dratanix
{
    #pragma warning disable 108

    public abstract class IApplicationEx  : IApplication, TimerListener
    {
        public static IApplicationEx s_iae;
        public static Font[] s_djf;
        public static int[] s_fh;
        public static Timer s_tm;
        /// <summary>
        /// Screen pixels per font step: the base step is the smaller of width/60 and height/60.
        /// </summary>
        public static int s_textareaW = 60;
        public static int s_textareaH = 60;

        /// <summary>
        /// Called on every timer expiry; its return value sets the delay until the next one.
        /// </summary>
        public abstract int wm_timer();

        public static int getBBoxWidth(char[] str, int index, int count, int size)
        {
            // Width is measured with the font getDJFont picks for size.
            int ret = getDJFont(size).getBBoxWidth(TUJLib.toString(str, index, count));
            return ret;
        }
        
        public static int getBBoxWidth(string str, int size)
        {
            int ret;
            if (str == null)
            {
                ret = 0;
            }
            else
            {
                ret = getDJFont(size).getBBoxWidth(str);
            }
            return ret;
        }

        public static Font getDJFont(int size)
        {
            int loop;
            int[] ssfs = null; 
            Font ret;
            // The fonts and heights are built only while s_djf is null: on first use and after
            // wm_size.
            if (s_djf == null)
            {
                s_djf = new Font[6];
                s_fh = new int[6];
                try
                {

                    ssfs = Font.getSupportedFontSizes();
                    int m; 
                    if ((Display.getWidth()/s_textareaW) < (Display.getHeight()/s_textareaH))
                    {
                        m = Display.getWidth()/s_textareaW;
                    }
                    else
                    {
                        m = Display.getHeight()/s_textareaH;
                    }
                    // Example: a 240x320 screen gives min(4, 5) = 4, so the tier limits run from
                    // 24 for index 5 down to 4 for index 0.
                    int sp = m;
                    loop = ssfs.Length-1;

                    // Each tier k moves loop down from where the previous tier stopped while the
                    // size exceeds sp*(k+1), but never below index k, so no tier is larger than
                    // the one above it. With sizes {8,10,12,16,20,24,30} and sp 4 the tiers become
                    // 24, 20, 16, 12, 10, 8; tier 1 gets 10, above its limit of 8, because of the
                    // index floor.
                    while (loop > 5 && ssfs[loop] > sp*6)
                    {
                        loop--;
                    }
                    s_djf[5] = Font.getFont(1880096768, ssfs[loop]);
                    
                    while (loop > 4 && ssfs[loop] > sp*5)
                    {   
                        loop--;
                    }
                    s_djf[4] = Font.getFont(1880096768, ssfs[loop]);
                    
                    while (loop > 3 && ssfs[loop] > sp*4)
                    {   
                        loop--;
                    }
                    s_djf[3] = Font.getFont(1880096768, ssfs[loop]);
                    
                    while (loop > 2 && ssfs[loop] > sp*3)
                    {   
                        loop--;
                    }
                    s_djf[2] = Font.getFont(1880096768, ssfs[loop]);
                    
                    while (loop > 1 && ssfs[loop] > sp*2)
                    {   
                        loop--;
                    }
                    s_djf[1] = Font.getFont(1880096768, ssfs[loop]);
                    
                    while (loop > 0 && ssfs[loop] > sp)
                    {
                        loop--;
                    }
                    s_djf[0] = Font.getFont(1880096768, ssfs[loop]);
                }
                catch (nsj.Exception)
                {
                    s_djf[5] = Font.getFont(1880097280);
                    s_djf[4] = Font.getFont(1880097024);
                    s_djf[3] = Font.getFont(1880097024);
                    s_djf[2] = Font.getFont(1880097792);
                    s_djf[1] = Font.getFont(1880097792);
                    s_djf[0] = Font.getFont(1880097792);
                }
                // Heights are cached so the selection below needs no font calls.
                s_fh[5] = s_djf[5].getHeight();
                s_fh[4] = s_djf[4].getHeight();
                s_fh[3] = s_djf[3].getHeight();
                s_fh[2] = s_djf[2].getHeight();
                s_fh[1] = s_djf[1].getHeight();
                s_fh[0] = s_djf[0].getHeight();
            }
            // Picks the largest tier whose height fits within size, and falls back to tier 0 even
            // when that is taller; heights {9,11,13,17,21,25} with size 18 give tier 3.
            if (s_fh[5] <= size)
            {
                ret = s_djf[5];
            }
            else if (s_fh[4] <= size)
            {
                ret = s_djf[4];
            }
            else if (s_fh[3] <= size)
            {
                ret = s_djf[3];
            }
            else if (s_fh[2] <= size)
            {
                ret = s_djf[2];
            }
            else if (s_fh[1] <= size)
            {
                ret = s_djf[1];
            }
            else
            {
                ret = s_djf[0];
            }
            return ret;
        }

        /// <summary>
        /// Argument order is height then width. Clearing s_djf makes the next getDJFont rebuild the
        /// ladder for the new screen, and s_fh is rebuilt with it.
        /// </summary>
        public static void wm_size(int height, int width)
        {
            TUBase._wm_size(height, width);
            Canvas.s_g._wm_size(height, width);
            Font._wm_size();
            s_djf = null;
        }

        public static void start(IApplicationEx iae)
        {
            // Both static references are set before start runs, so hooks forwarded during start
            // reach this instance.
            IApplication.s_ia = iae;
            s_iae = iae;
            s_iae.start();
        }

        public virtual void processEvent(int type, int param)
        {}

        public static void s_processEvent(int type, int param)
        {
            if (s_iae!=null){
                s_iae.processEvent(type, param);
            }
        }

        public virtual void _wm_lbuttondown(float y, float x)
        {}

        public static void s_wm_lbuttondown(float y, float x)
        {
            // Soft-key presses are checked on every left press, even with no instance; this call
            // takes (x, y) while the hooks take (y, x).
            DJBase.checkPressSoft(x, y);
            if (s_iae!=null){
                s_iae._wm_lbuttondown(y, x);
            }
        }

        public virtual void _wm_lbuttonup(float y, float x)
        {}

        public static void s_wm_lbuttonup(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_lbuttonup(y, x);
            }
        }

        public virtual void _wm_mbuttondown(float y, float x)
        {}

        public static void s_wm_mbuttondown(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_mbuttondown(y, x);
            }
        }

        public virtual void _wm_mbuttonup(float y, float x)
        {}

        public static void s_wm_mbuttonup(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_mbuttonup(y, x);
            }
        }

        public virtual void _wm_rbuttondown(float y, float x)
        {}

        public static void s_wm_rbuttondown(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_rbuttondown(y, x);
            }
        }

        public virtual void _wm_rbuttonup(float y, float x)
        {}

        public static void s_wm_rbuttonup(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_rbuttonup(y, x);
            }
        }

        public virtual void _wm_mousemove(float y, float x)
        {}

        public static void s_wm_mousemove(float y, float x)
        {
            if (s_iae!=null){
                s_iae._wm_mousemove(y, x);
            }
        }

        public virtual void _wm_mousewheel(byte up)
        {}

        public static void s_wm_mousewheel(byte up)
        {
            if (s_iae!=null){
                s_iae._wm_mousewheel(up);
            }
        }

        /// <summary>
        /// The first call creates the shared static timer with this object as its listener, so
        /// later expiries come back here. The delay is wm_timer's value divided by three and
        /// rounded up: 100 gives 34, 0 gives 0.
        /// </summary>
        public virtual void timerExpired(Timer source)
        {
            if (s_tm==null){
                s_tm = new Timer();
                s_tm.setRepeat(0);
                s_tm.setListener(this);
            }
            s_tm.setTime((wm_timer()+2)/3);
            s_tm.start();
        }
    }
}
