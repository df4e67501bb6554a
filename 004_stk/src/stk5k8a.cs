/*
 * Forwards window messages (timer, mouse buttons, movement, wheel) to the view TUScreen currently
 * holds, and does nothing when no view is current. The button handlers first record their state in
 * shared TUBase flags. createListView pushes its new view as current, so later messages go to it.
 */
using System.Runtime.CompilerServices;
using DJFont = dratanix.Font;
using nstu;

internal class stk5k8a : IApplication
{
    /// <summary>
    /// Sets m_start and m_pos before setAdapter, then makes the view current.
    /// </summary>
    public ListViewEx createListView(string[] sa, DJFont font, int start, int pos)
    {
        ListViewEx lv = null;
        lv = new ListViewEx(font);
        lv.m_start = start;
        lv.m_pos = pos;
        lv.setAdapter(sa);
        setCurrentListView(lv);

        return lv;
    }

    public void setCurrentListView(ListViewEx lv)
    {
        TUScreen.pushCurrent(lv);
    }

    public unsafe void terminate()
    {
        Module1.SendMessage(Activity.s_hWnd, 2u, 0u, 0);
    }

    public int wm_timer()
    {
        int num;
        if (TUScreen.s_vCurrent == null)
        {
            // With no current view, the timer result is 300.
            num = 300;
        }
        else
        {
            int result = TUScreen.s_vCurrent.wm_timer();
            // When the view raises the close flag during its timer step, the flag is cleared, the
            // view is popped, and the view underneath has m_bWaitingPaint reset. The popped view's
            // result is still returned.
            if (TUScreen.s_bClose != 0)
            {
                TUScreen.s_bClose = 0;
                TUScreen.popCurrent();
                TUScreen.s_vCurrent.m_bWaitingPaint = 0;
            }
            num = result;
        }
        return num;
    }

    public void wm_LButtonDown()
    {
        TUBase.m_iMouseL = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_LButtonDown();
        }
    }

    public void wm_LButtonUp()
    {
        // Release is stored as -1, while a press is stored as 1.
        TUBase.m_iMouseL = -1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_LButtonUp();
        }
    }

    public void wm_MButtonDown()
    {
        TUBase.m_iMouseM = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_MButtonDown();
        }
    }

    public void wm_RButtonDown()
    {
        TUBase.m_iMouseR = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_RButtonDown();
        }
    }

    public void wm_MouseMove()
    {
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_MouseMove();
        }
    }

    public void wm_MouseWheel(int n)
    {
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_MouseWheel(n);
        }
    }

    public static stk5k8a s_o;

    public ListViewEx m_lvTrainList;

    public ListViewEx m_lvBuyTrain;
}
