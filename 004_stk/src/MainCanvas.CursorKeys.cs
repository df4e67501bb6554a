/*
 * Turns one frame of key, mouse-drag and wheel input into cursor and view movement, and reports
 * whether a select or back input arrived. checkCursorKeyM moves the cursor in whole cells of
 * m_swa[6] units. checkCursorKeyR moves it in steps of m_swa[7] units across the positions in
 * m_sdwa[13] and m_sdwa[14]. When m_sba[5] is 2 or more, both instead move along a direction taken
 * from get3DVY and get3DVX. After moving, each method keeps the cell, unit and thousandths copies
 * of the cursor in m_swa, m_sdwa and m_la consistent, scrolls the view offset
 * m_sdwa[15]/m_sdwa[16] near screen edges, and then handles dragging, wheel zoom and rail speed.
 * Each change that needs redrawing sets m_bRepaint.
 */
using nstu;
using jp.sytelio.free.stk;
internal partial class MainCanvas : CanvasEx 
{
	/// <summary>
	/// Returns 1 when m_sbaKey[4] is 1 or a left click is seen, -1 when m_sbaKey[5] is 1 or
	/// m_iMouseR is 1, and 0 otherwise; ms scales how far a held key moves in this call.
	/// </summary>
	public int checkCursorKeyM(int ms)
	{
	    // Held-key step factor. For example, m_swa[2]=8 and m_sba[23]=1 give 16, so with ms=48 a
	    // held key moves 16*48/384 = 2 cells.
	    int stepScale = m_swa[2] * (m_sba[23] + 1);

	    int stepUp = 0;
	    // A state of exactly 1 moves one cell. Otherwise, once m_swaKey reaches 160, the timed
	    // step applies, and integer division can make it 0 when ms is small.
	    if (m_sbaKey[0] == 1)
	    {
	        stepUp = 1;
	    }
	    else if (m_swaKey[0] >= 160)
	    {
	        stepUp = stepScale * ms / 384;
	    }
	    // (state & 2) >> 1 is 1 when bit 1 is set, so such a state still moves at least one cell
	    // after the timed step rounds down to 0.
	    stepUp = System.Math.Max(stepUp, (m_sbaKey[0] & 2) >> 1);
	    // Keeps the row at or below m_swa[0]-1. With m_swa[0]=100 and m_swa[4]=97, at most 2 cells
	    // are allowed. A result of 0 or less means no upward move.
	    stepUp = System.Math.Min(stepUp, m_swa[0] - m_swa[4] - 1);
	    int stepDown = 0;
	    if (m_sbaKey[1] == 1)
	    {
	        stepDown = 1;
	    }
	    else if (m_swaKey[1] >= 160)
	    {
	        stepDown = stepScale * ms / 384;
	    }
	    stepDown = System.Math.Max(stepDown, (m_sbaKey[1] & 2) >> 1);
	    // Limits the step to the current row so m_swa[4] cannot drop below 0.
	    stepDown = System.Math.Min(stepDown, m_swa[4]);
	    int stepLeft = 0;
	    if (m_sbaKey[2] == 1)
	    {
	        stepLeft = 1;
	    }
	    else if (m_swaKey[2] >= 160)
	    {
	        stepLeft = stepScale * ms / 384;
	    }
	    stepLeft = System.Math.Max(stepLeft, (m_sbaKey[2] & 2) >> 1);
	    // Left is limited by the current column so m_swa[5] stays at 0 or above.
	    stepLeft = System.Math.Min(stepLeft, m_swa[5]);
	    int stepRight = 0;
	    if (m_sbaKey[3] == 1)
	    {
	        stepRight = 1;
	    }
	    else if (m_swaKey[3] >= 160)
	    {
	        stepRight = stepScale * ms / 384;
	    }
	    stepRight = System.Math.Max(stepRight, (m_sbaKey[3] & 2) >> 1);
	    // Right is limited so m_swa[5] stays at or below m_swa[1]-1.
	    stepRight = System.Math.Min(stepRight, m_swa[1] - m_swa[5] - 1);

	    // Values below 2 use flat grid movement; the else branch moves along the get3DVY/get3DVX
	    // direction.
	    if (m_sba[5] < 2)
	    {
	        if (stepUp > 0)
	        {
	            m_swa[4] += (short)stepUp;
	            // When the cursor's screen Y comes within one font height and one block of
	            // getHeight(), the view offset shifts by the same distance in units (cells times
	            // m_swa[6]) so the cursor stays on screen.
	            if (getCursorY(m_swa[4]) >= getHeight() - getFontSize() - m_iBlockSize)
	            {
	                m_sdwa[15] += stepUp * m_swa[6];
	            }
	            // Each move clears m_iMsgWait and requests a repaint.
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepDown > 0)
	        {
	            m_swa[4] -= (short)stepDown;
	            // The edge band is (m_sba[4] & 3) times twice the font size plus one font size.
	            // For example, m_sba[4]=2 and font 12 give 48+12 = 60 pixels.
	            int topMargin = m_sba[4] & 3;
	            topMargin *= getFontSize() * 2;
	            if (getCursorY(m_swa[4]) < topMargin + getFontSize())
	            {
	                m_sdwa[15] -= stepDown * m_swa[6];
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepLeft > 0)
	        {
	            m_swa[5] -= (short)stepLeft;
	            // Scrolls left once the cursor is within one block of the left edge.
	            if (getCursorX(m_swa[5]) < m_iBlockSize)
	            {
	                m_sdwa[16] -= stepLeft * m_swa[6];
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepRight > 0)
	        {
	            m_swa[5] += (short)stepRight;
	            // Scrolls right once the cursor passes two blocks short of getWidth().
	            if (getCursorX(m_swa[5]) > getWidth() - m_iBlockSize * 2)
	            {
	                m_sdwa[16] += stepRight * m_swa[6];
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        // A mouse move places the cursor on the cell under the pointer. The pointer Y is
	        // flipped as getHeight()-m_iMouseY-1 before conversion. m_bMouseMove is consumed here,
	        // so the next call does not repeat the move.
	        if (m_bMouseMove != 0)
	        {
	            if (m_sba[5] < 2)
	            {
	                m_bMouseMove = 0;
	                m_swa[4] = (short)getMYfromSY(getHeight() - TUBase.m_iMouseY - 1);
	                m_swa[5] = (short)getMXfromSX(TUBase.m_iMouseX);

	                // Clamps the cell to 0..MapBase.m_my and 0..MapBase.m_mx.
	                m_swa[4] = (short)System.Math.Max((int)m_swa[4], 0);
	                m_swa[5] = (short)System.Math.Max((int)m_swa[5], 0);
	                m_swa[4] = (short)System.Math.Min(m_swa[4], jp.sytelio.free.stk.MapBase.m_my);
	                m_swa[5] = (short)System.Math.Min(m_swa[5], jp.sytelio.free.stk.MapBase.m_mx);
	            }
	            m_bRepaint = 1;
	        }
	        // Sets m_la[15]/[16] to the cell centre in thousandths of a unit, and m_la[17]/[18] to
	        // the same values. For example, m_swa[6]=10 and row 3 give 30000+5000 = 35000.
	        m_la[15] = m_swa[6] * (m_swa[4] * 1000L) + m_swa[6] * 500;
	        m_la[17] = m_la[15];
	        m_la[16] = m_swa[6] * (m_swa[5] * 1000L) + m_swa[6] * 500;
	        m_la[18] = m_la[16];
	        // Stores the same centre in whole units: row 3 with m_swa[6]=10 gives 35, which equals
	        // 35000/1000.
	        m_sdwa[13] = m_swa[4] * m_swa[6] + m_swa[6] / 2;
	        m_sdwa[14] = m_swa[5] * m_swa[6] + m_swa[6] / 2;
	    }
	    else
	    {
	        // Any key with a nonzero low two bits moves by one cell length in thousandths along
	        // the (stepY, stepX) direction. Up and down use the vector and its negation, left and
	        // right use it turned a quarter turn, and opposite keys cancel.
	        int moveY = 0;
	        int moveX = 0;
	        int cellLength = m_swa[6] * 1000;
	        // cellLength is one cell in thousandths. For example, m_swa[6]=10 gives 10000.
	        int stepY = (int)((double)cellLength * get3DVY());
	        int stepX = (int)((double)cellLength * get3DVX());
	        if ((m_sbaKey[0] & 3) != 0)
	        {
	            moveY += -stepY;
	            moveX += -stepX;
	        }
	        if ((m_sbaKey[1] & 3) != 0)
	        {
	            moveY += stepY;
	            moveX += stepX;
	        }
	        if ((m_sbaKey[2] & 3) != 0)
	        {
	            moveY += -stepX;
	            moveX += stepY;
	        }
	        if ((m_sbaKey[3] & 3) != 0)
	        {
	            moveY += stepX;
	            moveX += -stepY;
	        }
	        // Without a rail type, keys 6 and 7 change m_iVA by 100. The decrease only happens
	        // while m_iVA exceeds 100, so a value of 100 or less is left as it is.
	        if ((m_sbaKey[6] & 3) != 0 && (m_bRailTyp == 0))
	        {
	            m_iVA = m_iVA + 100;
	            m_bRepaint = 1;
	        }
	        if ((m_sbaKey[7] & 3) != 0 && (m_bRailTyp == 0))
	        {
	            if (m_iVA > 100)
	            {
	                m_iVA = m_iVA - 100;
	            }
	            m_bRepaint = 1;
	        }
	        if ((moveY != 0) || (moveX != 0))
	        {
	            m_la[17] += moveY;
	            m_la[18] += moveX;
	            // Snap to the centre of a cell that is cellLength thousandths wide. Example:
	            // cellLength=10000 and 37200 give 35000. Division truncates toward zero, so any value
	            // between -cellLength and 0 snaps to cellLength/2 instead of going negative.
	            m_la[17] = m_la[17] / cellLength * cellLength + cellLength / 2;
	            m_la[18] = m_la[18] / cellLength * cellLength + cellLength / 2;

	            // Clamps after snapping, into 0..m_my*cellLength and 0..m_mx*cellLength.
	            m_la[17] = System.Math.Min(m_la[17], jp.sytelio.free.stk.MapBase.m_my * cellLength);
	            m_la[18] = System.Math.Min(m_la[18], jp.sytelio.free.stk.MapBase.m_mx * cellLength);
	            m_la[17] = System.Math.Max(m_la[17], 0);
	            m_la[18] = System.Math.Max(m_la[18], 0);

	            // In this mode the view offset follows the cursor directly: it is the thousandths
	            // value divided by 1000.
	            m_la[15] = m_la[17];
	            m_la[16] = m_la[18];
	            m_sdwa[15] = (((int)(m_la[15] / 1000L)));
	            m_sdwa[16] = (((int)(m_la[16] / 1000L)));
	            // Cell index is thousandths/m_swa[6]/1000. For example, 35000 with m_swa[6]=10
	            // gives 3.
	            m_swa[4] = (short)(((int)(((m_la[15] / m_swa[6]) / 1000L))));
	            m_swa[5] = (short)(((int)(((m_la[16] / m_swa[6]) / 1000L))));
	            // Rounds the unit position to the nearest multiple of m_swa[7]. For example, 35
	            // with m_swa[7]=4 gives (35+2)/4*4 = 36.
	            m_sdwa[13] = ((int)((((m_la[15] / 1000L) + (m_swa[7] / 2)) / m_swa[7]) * m_swa[7]));
	            m_sdwa[14] = ((int)((((m_la[16] / 1000L) + (m_swa[7] / 2)) / m_swa[7]) * m_swa[7]));
	            // m_lMCZ is the Map.getZ value at the cell times m_swa[6]*10, floored at 0.
	            m_lMCZ = (Map.getZ(m_swa[4], m_swa[5]) * m_swa[6]) * 10;
	            m_lMCZ = System.Math.Max(m_lMCZ, 0);
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (m_bMouseMove != 0)
	        {
	            m_bRepaint = 1;
	        }
	    }
	    // A left-button drag (m_iMouseL above 1) sets the view offset to the anchor in
	    // m_iMouseLRCY/m_iMouseLRCX plus the pointer travel since m_iMouseLY/m_iMouseLX. Y adds
	    // the travel and X subtracts it.
	    if (TUBase.m_iMouseL > 1 && 0 != m_bCursorMap && m_sba[5] < 2)
	    {
	        int viewY;
	        int viewX;
	        // While GetKeyState(16) is negative the drag moves five times as far. For example, 40
	        // pixels with m_swa[6]=10 and m_iBlockSize=20 gives 20 units, or 100 units with the
	        // multiplier.
	        if (Module1.GetKeyState(16) < 0)
	        {
	            viewY = m_iMouseLRCY + (((TUBase.m_iMouseY - m_iMouseLY) * 5) * m_swa[6]) / m_iBlockSize;
	            viewX = m_iMouseLRCX + (((m_iMouseLX - TUBase.m_iMouseX) * 5) * m_swa[6]) / m_iBlockSize;
	        }
	        else
	        {
	            viewY = m_iMouseLRCY + (((TUBase.m_iMouseY - m_iMouseLY) * m_swa[6]) / m_iBlockSize);
	            viewX = m_iMouseLRCX + (((m_iMouseLX - TUBase.m_iMouseX) * m_swa[6]) / m_iBlockSize);
	        }
	        // Writes the offset and requests a repaint only when it actually changed.
	        if (((m_sdwa[15] != viewY) || (m_sdwa[16] != viewX)))
	        {
	            m_sdwa[15] = (viewY);
	            m_sdwa[16] = (viewX);
	            m_bRepaint = 1;
	        }
	    }
	    // Each positive wheel notch calls renewBlockSize with -(m_swa[2]/8+1), for example -3 when
	    // m_swa[2] is 16. The call repeats until it returns nonzero, m_swa[2] is 1 or less, or
	    // m_sba[5] reaches 2. While GetKeyState(16) is negative, the notches stay queued in
	    // m_iMouseWheel.
	    while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0)
	    {
	        m_iMouseWheel--;
	        while (m_swa[2] > 1 && 0 == renewBlockSize(-(m_swa[2] / 8 + 1)) && m_sba[5] < 2) ;
	        m_bRepaint = 1;
	    }
	    // Negative notches grow the block size by m_swa[2]/8+1, using the same retry loop but with
	    // no lower m_swa[2] check.
	    while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0)
	    {
	        m_iMouseWheel++;
	        while (0 == renewBlockSize(m_swa[2] / 8 + 1) && m_sba[5] < 2) ;
	        m_bRepaint = 1;
	    }

	    // Refreshes m_sdwa[12] from Map.getZ_RYX at the unit position on every call.
	    m_sdwa[12] = (int)Map.getZ_RYX(m_sdwa[13], m_sdwa[14]);
	    // With a rail type, keys 6 and 7 call addRailSpd instead of changing m_iVA.
	    if (m_bRailTyp != 0)
	    {
	        if ((m_sbaKey[6] & 3) != 0)
	        {
	            addRailSpd(-1);
	            m_bRepaint = 1;
	        }
	        if ((m_sbaKey[7] & 3) != 0)
	        {
	            addRailSpd(1);
	            m_bRepaint = 1;
	        }
	        // A left click on entry 0 or 1 of m_iWndRailTyp changes the rail speed and returns 0
	        // early, so that click is not also reported as 1 below.
	        if (isMouseClickL() != 0)
	        {
	            int textIndex = TUWnd2.searchTextIndex(m_iWndRailTyp, ((int)(TUBase.m_iMouseY)),
	                                              ((int)(TUBase.m_iMouseX)));
	            if (textIndex == 0)
	            {
	                addRailSpd(-1);
	                m_bRepaint = 1;
	                return 0;
	                
	            }
	            if (textIndex == 1)
	            {
	                addRailSpd(1);
	                m_bRepaint = 1;
	                return 0;
	                
	            }
	        }
	    }

	    // Only a key state of exactly 1 counts, so a key in other states does not report 1 on
	    // every call.
	    if (1 == m_sbaKey[4] || isMouseClickL() != 0)
	    {
	        m_iMsgWait = 0;
	        return 1;
	    }
	    if (1 == m_sbaKey[5] || TUBase.m_iMouseR == 1)
	    {
	        m_iMsgWait = 0;
	        return -1;
	    }
	    return 0;
	}
	/// <summary>
	/// Same results as checkCursorKeyM, but flat movement works on unit positions in steps of
	/// m_swa[7]. Those positions are bounded by Map.getRYMax and Map.getRXMax, so no step counts
	/// are clamped in advance.
	/// </summary>
	public int checkCursorKeyR(int ms)
	{
	    int stepScale = m_swa[2] * (m_sba[23] + 1);
	    int stepUp = 0;
	    if (m_sbaKey[0] == 1)
	    {
	        stepUp = 1;
	    }
	    else if (m_swaKey[0] >= 160)
	    {
	        stepUp = stepScale * ms / 384;
	    }
	    stepUp = System.Math.Max(stepUp, (m_sbaKey[0] & 2) >> 1);
	    int stepDown = 0;
	    if (m_sbaKey[1] == 1)
	    {
	        stepDown = 1;
	    }
	    else if (m_swaKey[1] >= 160)
	    {
	        stepDown = stepScale * ms / 384;
	    }
	    stepDown = System.Math.Max(stepDown, (m_sbaKey[1] & 2) >> 1);
	    int stepLeft = 0;
	    if (m_sbaKey[2] == 1)
	    {
	        stepLeft = 1;
	    }
	    else if (m_swaKey[2] >= 160)
	    {
	        stepLeft = stepScale * ms / 384;
	    }
	    stepLeft = System.Math.Max(stepLeft, (m_sbaKey[2] & 2) >> 1);
	    int stepRight = 0;
	    if (m_sbaKey[3] == 1)
	    {
	        stepRight = 1;
	    }
	    else if (m_swaKey[3] >= 160)
	    {
	        stepRight = stepScale * ms / 384;
	    }
	    stepRight = System.Math.Max(stepRight, (m_sbaKey[3] & 2) >> 1);

	    if (m_sba[5] < 2)
	    {
	        int moveY = 0;
	        int moveX = 0;
	        // The distance is limited to the room left. For example, m_swa[7]=4, stepUp=3,
	        // m_sdwa[13]=90 and getRYMax()=100 give 12, which is limited to 10 and ends at 100.
	        if (stepUp > 0 && m_sdwa[13] < Map.getRYMax())
	        {
	            moveY = stepUp * m_swa[7];
	            if (moveY < Map.getRYMax() - m_sdwa[13])
	            {
	                moveY = System.Math.Min(moveY, Map.getRYMax() - m_sdwa[13]);
	            }
	            else
	            {
	                moveY = System.Math.Min(moveY, Map.getRYMax() - m_sdwa[13]);
	            }
	            m_sdwa[13] += moveY;
	            if (getSYfromRY(m_sdwa[13]) >= getHeight() - getFontSize() - m_iBlockSize)
	            {
	                // The view scrolls by the same unit distance the cursor moved.
	                m_sdwa[15] += moveY;
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepDown > 0 && m_sdwa[13] > 0)
	        {
	            moveY = stepDown * m_swa[7];
	            if (moveY < m_sdwa[13])
	            {
	                moveY = System.Math.Min(moveY, m_sdwa[13]);
	            }
	            else
	            {
	                moveY = System.Math.Min(moveY, m_sdwa[13]);
	            }
	            moveY *= -1;
	            m_sdwa[13] += moveY;
	            // This edge band is 13/12 of the one in checkCursorKeyM. For example, m_sba[4]=2
	            // and font 12 give 2*12*2*13/12 = 52, so the test is against 64.
	            int topMargin = m_sba[4] & 3;
	            topMargin *= getFontSize() * 2 * 13;
	            topMargin /= 12;
	            if (getSYfromRY(m_sdwa[13]) < topMargin + getFontSize())
	            {
	                m_sdwa[15] += moveY;
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepLeft > 0 && m_sdwa[14] > 0)
	        {
	            moveX = stepLeft * m_swa[7];
	            if (moveX < m_sdwa[14])
	            {
	                moveX = System.Math.Min(moveX, m_sdwa[14]);
	            }
	            else
	            {
	                moveX = System.Math.Min(moveX, m_sdwa[14]);
	            }
	            moveX *= -1;
	            m_sdwa[14] += moveX;
	            if (getSXfromRX(m_sdwa[14]) < m_iBlockSize)
	            {
	                m_sdwa[16] += moveX;
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (stepRight > 0 && m_sdwa[14] < Map.getRXMax())
	        {
	            moveX = stepRight * m_swa[7];
	            if (moveX < Map.getRXMax() - m_sdwa[14])
	            {
	                moveX = System.Math.Min(moveX, Map.getRXMax() - m_sdwa[14]);
	            }
	            else
	            {
	                moveX = System.Math.Min(moveX, Map.getRXMax() - m_sdwa[14]);
	            }
	            m_sdwa[14] += moveX;
	            if (getSXfromRX(m_sdwa[14]) > getWidth() - m_iBlockSize * 2)
	            {
	                m_sdwa[16] += moveX;
	            }
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        // The pointer's unit position is rounded to the nearest multiple of m_swa[7] and then
	        // clamped to 0..getRYMax/getRXMax.
	        if (m_bMouseMove != 0)
	        {
	            if (m_sba[5] < 2)
	            {
	                m_bMouseMove = 0;
	                int num4 = getRYfromSY(getHeight() - TUBase.m_iMouseY - 1);
	                int num3 = getRXfromSX(TUBase.m_iMouseX);
	                m_sdwa[13] = ((((num4 + m_swa[7] / 2) / m_swa[7]) * m_swa[7]));
	                m_sdwa[14] = ((((num3 + m_swa[7] / 2) / m_swa[7]) * m_swa[7]));
	                m_sdwa[13] = System.Math.Max(m_sdwa[13], 0);
	                m_sdwa[14] = System.Math.Max(m_sdwa[14], 0);
	                m_sdwa[13] = System.Math.Min(m_sdwa[13], Map.getRYMax());
	                m_sdwa[14] = System.Math.Min(m_sdwa[14], Map.getRXMax());
	            }
	            m_bRepaint = 1;
	        }
	        // Derives the cell from the unit position. For example, 36 with m_swa[6]=10 gives cell
	        // 3.
	        m_swa[4] = (short)(((int)(((m_sdwa[13]) / m_swa[6]))));
	        m_swa[5] = (short)(((int)(((m_sdwa[14]) / m_swa[6]))));
	        if ((moveY != 0) || (moveX != 0))
	        {
	            // After a key move, the thousandths values are set to the cell's start, without
	            // the half-cell offset that checkCursorKeyM adds.
	            m_la[15] = ((m_swa[6] * ((long)m_swa[4])) * 1000L);
	            m_la[17] = m_la[15];
	            m_la[16] = ((m_swa[6] * ((long)m_swa[5])) * 1000L);
	            m_la[18] = m_la[16];
	        }
	    }
	    else
	    {
	        int moveY;
	        int moveX;
	        moveY = 0;
	        moveX = 0;
	        // One step is m_swa[7] units in thousandths; for example, 4 gives 4000.
	        int step = m_swa[7] * 1000;
	        int stepY = (int)(((double)step) * get3DVY());
	        int stepX = (int)((double)step * get3DVX());
	        if ((m_sbaKey[0] & 3) != 0)
	        {
	            moveY += -stepY;
	            moveX += -stepX;
	        }
	        if ((m_sbaKey[1] & 3) != 0)
	        {
	            moveY += stepY;
	            moveX += stepX;
	        }
	        if ((m_sbaKey[2] & 3) != 0)
	        {
	            moveY += -stepX;
	            moveX += stepY;
	        }
	        if ((m_sbaKey[3] & 3) != 0)
	        {
	            moveY += stepX;
	            moveX += -stepY;
	        }
	        if ((m_sbaKey[6] & 3) != 0 && (m_bRailTyp == 0))
	        {
	            m_iVA = m_iVA + 100;
	            m_bRepaint = 1;
	        }
	        if ((m_sbaKey[7] & 3) != 0 && (m_bRailTyp == 0))
	        {
	            if (m_iVA > 100)
	            {
	                m_iVA = m_iVA - 100;
	            }
	            m_bRepaint = 1;
	        }
	        if ((moveY != 0) || (moveX != 0))
	        {
	            // Truncates to a step boundary before adding the move. checkCursorKeyM instead
	            // snaps to a cell centre after the move.
	            m_la[17] = m_la[17] / step * step;
	            m_la[18] = m_la[18] / step * step;
	            m_la[17] += moveY;
	            m_la[18] += moveX;
	            // When m_sba[5] is exactly 2 and m_swa[3] is a multiple of 180, the result is
	            // truncated again. For example, 8000+3999 = 11999 drops back to 8000.
	            if (m_sba[5] == 2 && 0 == (m_swa[3] % 180))
	            {
	                m_la[17] = m_la[17] / step;
	                m_la[17] *= step;
	                m_la[18] = m_la[18] / step;
	                m_la[18] *= step;
	            }

	            // Upper bounds are the map size in cells times m_swa[6]*1000.
	            m_la[17] = System.Math.Min(m_la[17], jp.sytelio.free.stk.MapBase.m_my * m_swa[6] * 1000L);
	            m_la[18] = System.Math.Min(m_la[18], jp.sytelio.free.stk.MapBase.m_mx * m_swa[6] * 1000L);
	            m_la[17] = System.Math.Max(m_la[17], 0);
	            m_la[18] = System.Math.Max(m_la[18], 0);

	            m_la[15] = m_la[17];
	            m_la[16] = m_la[18];
	            m_sdwa[15] = (int)(m_la[15] / 1000L);
	            m_sdwa[16] = (int)(m_la[16] / 1000L);
	            m_swa[4] = (short)(int)(m_la[15] / (m_swa[6] * 1000L));
	            m_swa[5] = (short)(int)(m_la[16] / (m_swa[6] * 1000L));
	            m_sdwa[13] = ((((int)((m_la[15] / 1000L) + (m_swa[7] / 2))) / m_swa[7]) * m_swa[7]);
	            m_sdwa[14] = ((((int)((m_la[16] / 1000L) + (m_swa[7] / 2))) / m_swa[7]) * m_swa[7]);
	            m_lMCZ = (Map.getZ(m_swa[4], m_swa[5]) * m_swa[6]) * 10;
	            m_lMCZ = System.Math.Max(m_lMCZ, 0);
	            m_iMsgWait = 0;
	            m_bRepaint = 1;
	        }
	        if (m_bMouseMove != 0)
	        {
	            m_bRepaint = 1;
	        }
	        if (m_sba[5] < 2)
	        {
	            m_la[15] = System.Math.Max(0, m_la[15]);
	            m_la[16] = System.Math.Max(0, m_la[16]);
	            m_la[15] = System.Math.Min((m_swa[0] * (long)m_swa[6]) * 1000L - 1L, m_la[15]);
	            m_la[16] = System.Math.Min((m_swa[1] * (long)m_swa[6]) * 1000L - 1L, m_la[16]);
	            m_swa[4] = (short)(int)((m_la[15] / m_swa[6]) / 1000L);
	            m_swa[5] = (short)(int)((m_la[16] / m_swa[6]) / 1000L);
	            m_sdwa[13] = ((((int)((m_la[15] / (long)1000L) + m_swa[7] / 2)) / m_swa[7]) * m_swa[7]);
	            m_sdwa[14] = ((((int)((m_la[16] / (long)1000L) + m_swa[7] / 2)) / m_swa[7]) * m_swa[7]);
	        }
	    }
	    if (TUBase.m_iMouseL > 1 && 0 != m_bCursorMap && m_sba[5] < 2)
	    {
	        int viewX;
	        int viewY;
	        if (Module1.GetKeyState(16) < 0)
	        {
	            viewY = m_iMouseLRCY + (((TUBase.m_iMouseY - m_iMouseLY) * 5) * m_swa[6]) / m_iBlockSize;
	            viewX = m_iMouseLRCX + (((m_iMouseLX - TUBase.m_iMouseX) * 5) * m_swa[6]) / m_iBlockSize;
	        }
	        else
	        {
	            viewY = m_iMouseLRCY + (((TUBase.m_iMouseY - m_iMouseLY) * m_swa[6]) / m_iBlockSize);
	            viewX = m_iMouseLRCX + (((m_iMouseLX - TUBase.m_iMouseX) * m_swa[6]) / m_iBlockSize);
	        }
	        if (((m_sdwa[15] != viewY) || (m_sdwa[16] != viewX)))
	        {
	            m_sdwa[15] = (viewY);
	            m_sdwa[16] = (viewX);
	            m_bRepaint = 1;
	        }
	    }
	    while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0)
	    {
	        m_iMouseWheel--;
	        while (m_swa[2] > 1 && 0 == renewBlockSize(-(m_swa[2] / 8 + 1)) && m_sba[5] < 2) ;
	        m_bRepaint = 1;
	    }
	    while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0)
	    {
	        m_iMouseWheel++;
	        while (0 == renewBlockSize(m_swa[2] / 8 + 1) && m_sba[5] < 2) ;
	        m_bRepaint = 1;
	    }

	    // m_sdwa[12] is not refreshed while m_iFT is 300 or 301, so it keeps its earlier value.
	    if (m_iFT != 300 && 301 != m_iFT)
	    {
	        m_sdwa[12] = (int)Map.getZ_RYX(m_sdwa[13], m_sdwa[14]);
	    }
	    if (m_bRailTyp != 0)
	    {
	        if ((m_sbaKey[6] & 3) != 0)
	        {
	            addRailSpd(-1);
	            m_bRepaint = 1;
	        }
	        if ((m_sbaKey[7] & 3) != 0)
	        {
	            addRailSpd(1);
	            m_bRepaint = 1;
	        }
	        if (isMouseClickL() != 0)
	        {
	            // Same rail handling as checkCursorKeyM, with the index held in a long.
	            long textIndex = TUWnd2.searchTextIndex(m_iWndRailTyp, TUBase.m_iMouseY,
	                                               TUBase.m_iMouseX);
	            if (textIndex == 0)
	            {
	                addRailSpd(-1);
	                m_bRepaint = 1;
	                return 0;
	            }
	            if (textIndex == 1)
	            {
	                addRailSpd(1);
	                m_bRepaint = 1;
	                return 0;
	            }
	        }
	    }

	    if (1 == m_sbaKey[4] || isMouseClickL() != 0)
	    {
	        m_iMsgWait = 0;
	        return 1;
	    }
	    if (1 == m_sbaKey[5] || TUBase.m_iMouseR == 1)
	    {
	        m_iMsgWait = 0;
	        return -1;
	    }
	    return 0;
	}

	/// <summary>
	/// Returns 22 when isPlugin(17) is nonzero and 16 otherwise.
	/// </summary>
	public int getMaxSpeed()
	{
	    int speed;
	    if (isPlugin(17) != 0)
	    {
	        speed = 22;
	    }
	    else
	    {
	        speed = 16;
	    }
	    return speed;
	}
}
