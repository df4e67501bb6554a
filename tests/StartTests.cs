using System.Windows.Forms;
using jp.sytelio.free.tugame;
using Xunit;

/// <summary>
/// The start: the program's own Main opens the window, boots the game to its title screen and,
/// through the host's keys, quits: numpad '+' asks, Enter on yes ends the program. Main runs in an
/// application domain of its own, since ending the program closes every window of its domain.
/// </summary>
[Collection("stk")]
public class StartTests
{
    public class Run : System.MarshalByRefObject
    {
        public int m_iStep;
        public uint m_uiTitlePaint;
        public long m_lMs;

        public void main()
        {
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += (s, e) =>
            {
                MainCanvas mc = MainCanvas.s_o;
                if (sw.ElapsedMilliseconds > 60000)
                {
                    Application.Exit();
                }
                else if (m_iStep == 0 && mc != null && mc.m_iState == 2 && mc.m_dwPaintTime != 0)
                {
                    // The title has been painted.
                    m_uiTitlePaint = mc.m_dwPaintTime;
                    TUGameWF.s_o.wmKeyDown(Keys.Add);
                    m_iStep = 1;
                }
                else if (m_iStep == 1 && mc.m_bCSystem != 0)
                {
                    TUGameWF.s_o.wmKeyUp(Keys.Add);
                    m_iStep = 2;
                }
                else if (m_iStep == 2)
                {
                    TUGameWF.s_o.wmKeyDown(Keys.Enter);
                    m_iStep = 3;
                }
            };
            t.Start();
            typeof(StkHost).GetMethod("Main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            t.Stop();
            m_lMs = sw.ElapsedMilliseconds;
        }
    }

    [Fact]
    public void BootsToTheTitleScreenThenPlusAndYesQuit()
    {
        System.AppDomain d = System.AppDomain.CreateDomain("stk", null, System.AppDomain.CurrentDomain.SetupInformation);
        try
        {
            Run r = (Run)d.CreateInstanceAndUnwrap(typeof(Run).Assembly.FullName, typeof(Run).FullName);
            r.main();
            Assert.Equal(3, r.m_iStep);
            Assert.NotEqual(0u, r.m_uiTitlePaint);
            Assert.True(r.m_lMs < 60000);
        }
        finally
        {
            System.AppDomain.Unload(d);
        }
    }
}
