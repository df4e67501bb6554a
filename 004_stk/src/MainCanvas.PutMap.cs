/*
 * Draws the map view. putMap first drains Train.renewRZYX into Traveler.setTrainNonPlacement and
 * refreshes the cursor locks, then either hands off to putMap3D or paints a 2D scene in layers:
 * background, an optional bitmap overlay and sketch lines, terrain cells, then rails, signals,
 * antennas and trains. The Rail/Antenna/Train.isElevated filters put the non-elevated group before
 * the elevated one, followed by travelers, cars, station labels and the rails listed in
 * m_iaRailList. putMapH is the lighter 2D variant used when m_sba[5] is 0, and putMapS draws a
 * one-pixel-per-cell overview with a frame for the visible area. Both 2D paths build
 * Rail.m_iaPutList on demand and split it into two passes at its first record whose leading value
 * is 1.
 */
using System;
using dratanix;
using nstu;
using jp.sytelio.free.stk;

internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Mode is taken from m_sba[5]: values above 1 go to putMap3D, 0 goes to putMapH after the
    /// shared background and sketch steps, and 1 continues through the full cell-by-cell drawing
    /// below.
    /// </summary>
    public unsafe void putMap(Graphics g)
    {
        // A nonzero m_bNoPutMap skips everything, including the train renewal loop and cursor
        // updates, so those only advance while the map is being drawn.
        if (m_bNoPutMap != 0)
        {
            return;
        }
        // Uses the same threshold as the 3D branch below (m_sba[5] > 1), so TUW_Text's GL flag is
        // set exactly when putMap3D will be used.
        TUW_Text.s_bGL = m_sba[5] >= 2;
        // Drains Train.renewRZYX until it reports a negative value; each non-negative result is a
        // train index handed to Traveler.setTrainNonPlacement.
        while (true)
        {
            int train = Train.renewRZYX();
            if (train < 0)
            {
                break;
            }
            Traveler.setTrainNonPlacement(train);
        }
        if (m_bTrainLock != 0)
        {
            setCursorTrain();
        }
        // When setCursorTraveler returns 0 the traveler lock is released, the traveler view is
        // cleared and m_bCursorM is set to 1, all before any drawing happens.
        if (m_bTravelerLock != 0 && setCursorTraveler() == 0)
        {
            m_bTravelerLock = 0;
            m_bTravelerView = 0;
            m_bCursorM = 1;
        }
        if (m_bCarLock != 0)
        {
            setCursorCar();
        }
        // The cursor updates above run before this return, so locked cursors keep following their
        // target in 3D mode too.
        if (m_sba[5] > 1)
        {
            putMap3D();
            return;
        }

        // Only m_sba[5] values 0 and 1 reach this point, so the whole canvas is cleared with one
        // of two fills before the map area is drawn.
        TUW_Text.setColor(m_sba[5] == 0 ? 0 : 102);
        TUW_Text.fillRect(0, 0, getWidth(), getHeight());

        // gap is subtracted from each cell's size, so a value of 1 leaves a one-pixel line between
        // cells that shows the fill drawn underneath.
        int gap = 0;
        // Screen y grows downward while map y grows upward, so the top edge comes from the map
        // height m_my and the bottom from row 0; both are clamped to the canvas.
        int areaTop = Math.Max(0, getPYfromMY(jp.sytelio.free.stk.MapBase.m_my));
        int areaLeft = Math.Max(0, getSXfromMX(0));
        int areaBottom = Math.Min(getHeight(), getPYfromMY(0));
        int areaRight = Math.Min(getWidth(), getSXfromMX(jp.sytelio.free.stk.MapBase.m_mx));
        // Grid mode needs cells larger than 6 pixels, m_sba[11] equal to 1 and no sketch, and it
        // fills the map area with a separate colour that shows through the gaps.
        if (m_iBlockSize > 6 && m_sba[11] == 1 && m_bPutSketch == 0)
        {
            gap = 1;
            if (m_sba[5] != 0)
            {
                TUW_Text.fillRect(areaLeft, areaTop, areaRight - areaLeft, areaBottom - areaTop, 12298820);
            }
        }
        else if (m_bPutSketch == 0 && m_sba[5] != 0)
        {
            // Without grid or sketch the map area gets the same colour that type-5 cells use,
            // which is why the cell loop can skip drawing those cells in that case.
            TUW_Text.fillRect(areaLeft, areaTop, areaRight - areaLeft, areaBottom - areaTop, 6741299);
        }

        if (m_bPutSBMP != 0)
        {
            // A memory DC is created to hold m_hBMP so StretchBlt can copy part of it, and it is
            // deleted again once the copy is done.
            HDC__* memDC = Module1.CreateCompatibleDC(Activity.s_g.m_hDC);
            Module1.SelectObject(memDC, m_hBMP);
            int topMY = getMYfromPY(0);
            int leftMX = getMXfromSX(0);
            // The map row at the top of the screen is converted to a bitmap row with the axis
            // flipped, because bitmap rows run downward; with m_my 100, a bitmap height of 200 and
            // topMY 79, srcY is 200*(100-79-1)/100 = 40.
            int srcY = m_iBMPHeight * (jp.sytelio.free.stk.MapBase.m_my - topMY - 1) / jp.sytelio.free.stk.MapBase.m_my;
            int srcX = m_iBMPWidth * leftMX / jp.sytelio.free.stk.MapBase.m_mx;
            // The bitmap origin is converted back to real coordinates, and from there to screen
            // coordinates, so the blit starts where that bitmap pixel really lies rather than at
            // the screen's top-left.
            double realY = (double)Map.getRYMax() * srcY / m_iBMPHeight;
            double realX = (double)Map.getRXMax() * srcX / m_iBMPWidth;
            realY = Map.getRYMax() - realY;
            int dstY = getPYfromRY((int)realY);
            int dstX = getSXfromRX((int)realX);
            int mapHeight = jp.sytelio.free.stk.MapBase.m_my * m_iBlockSize;
            int mapWidth = jp.sytelio.free.stk.MapBase.m_mx * m_iBlockSize;
            // Ten extra blocks in each direction cover the distance between the aligned start and
            // the screen edge, so the stretched copy still reaches past the canvas.
            int rows = getHeight() / m_iBlockSize + 10;
            int cols = getWidth() / m_iBlockSize + 10;
            int dstHeight = rows * m_iBlockSize;
            int dstWidth = cols * m_iBlockSize;
            // The destination size goes to bitmap pixels and back, so it becomes a whole number of
            // bitmap pixels; with mapHeight 800, a bitmap height of 300 and dstHeight 410,
            // srcHeight is 153 and dstHeight becomes 408.
            int srcHeight = m_iBMPHeight * dstHeight / mapHeight;
            int srcWidth = m_iBMPWidth * dstWidth / mapWidth;
            dstHeight = srcHeight * mapHeight / m_iBMPHeight;
            dstWidth = srcWidth * mapWidth / m_iBMPWidth;
            Module1.StretchBlt(Activity.s_g.m_hDC, dstX, dstY, dstWidth, dstHeight, memDC, srcX, srcY, srcWidth, srcHeight, 13369376u);
            Module1.DeleteDC(memDC);
        }

        // Each sketch segment uses four ints, read backwards from the end as toX, toY, fromX,
        // fromY in real coordinates, and is drawn if either endpoint is within 300 pixels of the
        // visible area.
        if (m_bPutSXMLW != 0)
        {
            int limitX = getWidth() + 300;
            int limitY = getHeight() + 300;
            TUW_Text.setColor(65535);
            for (int idx = m_iaSketchW.Length - 1; idx >= 0; idx -= 4)
            {
                int toX = getSXfromRX(m_iaSketchW[idx]);
                int toY = getPYfromRY(m_iaSketchW[idx - 1]);
                int fromX = getSXfromRX(m_iaSketchW[idx - 2]);
                int fromY = getPYfromRY(m_iaSketchW[idx - 3]);
                if (toY > -300 && toY < limitY && toX > -300 && toX < limitX || fromY > -300 && fromY < limitY && fromX > -300 && fromX < limitX)
                {
                    g.drawLine(fromX, fromY, toX, toY, 5);
                }
            }
        }
        if (m_bPutSXMLR != 0)
        {
            int limitX = getWidth() + 300;
            int limitY = getHeight() + 300;
            TUW_Text.setColor(16777113);
            for (int idx = m_iaSketchR.Length - 1; idx >= 0; idx -= 4)
            {
                int toX = getSXfromRX(m_iaSketchR[idx]);
                int toY = getPYfromRY(m_iaSketchR[idx - 1]);
                int fromX = getSXfromRX(m_iaSketchR[idx - 2]);
                int fromY = getPYfromRY(m_iaSketchR[idx - 3]);
                if (toY > -300 && toY < limitY && toX > -300 && toX < limitX || fromY > -300 && fromY < limitY && fromX > -300 && fromX < limitX)
                {
                    g.drawLine(fromX, fromY, toX, toY, 5);
                }
            }
        }

        // Mode 0 shares the background, bitmap and sketch steps above, but putMapH then draws the
        // rest without cell fills, signals, antennas, travelers or cars.
        if (m_sba[5] == 0)
        {
            putMapH(g);
            return;
        }

        // Rows are walked from map row 0 upward; rows whose screen offset is still below the
        // bottom edge are skipped, and the loop stops at the first row past the top.
        for (int my = 0; my < m_swa[0]; my++)
        {
            int sy = getSYfromMY(my);
            if (sy <= -m_iBlockSize)
            {
                continue;
            }
            if (sy >= getHeight())
            {
                break;
            }
            // sy is measured upward from the canvas bottom, so it is turned into a top-down y;
            // with height 600, sy 0 and size 7, bottom is 599 and the cell is drawn from 592.
            int bottom = getHeight() - sy - 1;
            for (int mx = 0; mx < m_swa[1]; mx++)
            {
                int sx = getSXfromMX(mx);
                if (sx <= -m_iBlockSize)
                {
                    continue;
                }
                if (sx >= getWidth())
                {
                    break;
                }
                // Road types are checked first and coloured by their rank; the switch below
                // handles every other type, and types it does not list stay undrawn.
                int type = getMapTyp(my, mx);
                int size = m_iBlockSize - gap;
                if (isRoad(type) != 0)
                {
                    drawMesh(g, sx + 1, bottom - size, size, getRoadRank(type) * 2236962 + 11184810);
                    continue;
                }
                switch (type)
                {
                    case 0:
                        drawMesh(g, sx + 1, bottom - size, size, 153);
                        break;
                    case 1:
                        drawMesh(g, sx + 1, bottom - size, size, 10092543);
                        break;
                    case 2:
                        drawMesh(g, sx + 1, bottom - size, size, 14535782);
                        break;
                    case 3:
                        drawMesh(g, sx + 1, bottom - size, size, 11180339);
                        break;
                    case 4:
                        drawMesh(g, sx + 1, bottom - size, size, 5618500);
                        break;
                    case 5:
                        // Type-5 cells only need painting when the background does not already
                        // match them, that is in grid mode or while a sketch is shown.
                        if (gap == 1 || m_bPutSketch != 0)
                        {
                            drawMesh(g, sx + 1, bottom - size, size, 6741299);
                        }
                        break;
                    case 6:
                        drawMesh(g, sx + 1, bottom - size, size, 4495701);
                        break;
                    case 7:
                        if (m_bPutSketch != 1)
                        {
                            drawMesh(g, sx + 1, bottom - size, size, 12630160);
                        }
                        break;
                    case 8:
                        {
                            // A station cell with no station index found is left unpainted;
                            // otherwise the colour depends on the smaller of m_PDH and m_PDO for
                            // that station.
                            int station = Station.searchStIndex_myx_0(my, mx);
                            if (station < 0)
                            {
                                break;
                            }
                            // A non-negative minimum gives the fixed colour; a negative one shifts
                            // the value, so pd of -1 gives 16777088 - 513 = 16776575.
                            int pd = Math.Min(Station.m_PDH[station], Station.m_PDO[station]);
                            int color = pd >= 0 ? 13421772 : pd * 513 + 16777088;
                            drawMesh(g, sx + 1, bottom - size, size, color);
                            break;
                        }
                    case 9:
                        drawMesh(g, sx + 1, bottom - size, size, 11193548);
                        break;
                    case 27:
                        drawMesh(g, sx + 1, bottom - size, size, 16777215);
                        break;
                    case 69:
                        drawMesh(g, sx + 1, bottom - size, size, 15654348);
                        break;
                    default:
                        // The two type ranges are graded by offset within the range; type 30 gives
                        // 12303359 - 2*1118464 = 10066431, and type 43 gives 16759739 - 3*4369 =
                        // 16746632.
                        if (type >= 28 && type <= 39)
                        {
                            drawMesh(g, sx + 1, bottom - size, size, 12303359 - (type - 28) * 1118464);
                        }
                        else if (type >= 40 && type <= 51)
                        {
                            drawMesh(g, sx + 1, bottom - size, size, 16759739 - (type - 40) * 4369);
                        }
                        break;
                }
            }
        }

        // The put list is built lazily: setPutArea runs first, so Rail.renewPutList has the area
        // it needs, and the list is reused on later frames until something sets it back to null.
        if (Rail.m_iaPutList == null)
        {
            setPutArea();
            Rail.renewPutList();
        }
        int index = 0;
        // Records are 12 ints each; this pass stops at the first record whose leading value is 1
        // and leaves index there, so the later loop picks up the rest of the list.
        for (; index < Rail.m_iaPutList.Length; index += 12)
        {
            if (Rail.m_iaPutList[index] == 1)
            {
                break;
            }
            putRail2D(index);
        }
        // Each valid non-elevated rail gets two putSignal2D calls: one with its index and one with
        // bit 30 (1073741824) toggled.
        for (int rail = 0; rail < Rail.size(); rail++)
        {
            if (Rail.isValid(rail) == 0 || Rail.isElevated(rail) != 0)
            {
                continue;
            }
            putSignal2D(rail);
            putSignal2D(rail ^ 1073741824);
        }

        TUW_Text.setColor(16777164);
        // The antenna marker is an eighth of a block, kept between 2 and 10 pixels; a 40-pixel
        // block gives 5, and its centre must fall on the canvas for it to be drawn.
        int antennaSize = Math.Min(10, Math.Max(2, m_iBlockSize / 8));
        for (int antenna = 0; antenna < Antenna.size(); antenna++)
        {
            if (Antenna.isValid(antenna) == 0 || Antenna.isElevated(antenna) != 0)
            {
                continue;
            }
            int py = getPYfromRY(Antenna.m_y[antenna]);
            int px = getSXfromRX(Antenna.m_x[antenna]);
            if (py >= 0 && py < getHeight() && px >= 0 && px < getWidth())
            {
                g.fillRect(px - antennaSize / 2, py - antennaSize / 2, antennaSize, antennaSize);
            }
        }
        for (int train = 0; train < Train.size(); train++)
        {
            if (Train.isArrange(train) == 0 || Train.isElevated(train) != 0)
            {
                continue;
            }
            putTrainRS(train);
        }

        // Continues from the index where the first pass stopped, so the records from the first
        // leading 1 onward are drawn after the non-elevated trains and before the elevated
        // signals, antennas and trains.
        for (; index < Rail.m_iaPutList.Length; index += 12)
        {
            putRail2D(index);
        }
        for (int rail = 0; rail < Rail.size(); rail++)
        {
            if (Rail.isValid(rail) == 0 || Rail.isElevated(rail) == 0)
            {
                continue;
            }
            putSignal2D(rail);
            putSignal2D(rail ^ 1073741824);
        }

        TUW_Text.setColor(16777164);
        for (int antenna = 0; antenna < Antenna.size(); antenna++)
        {
            if (Antenna.isValid(antenna) == 0 || Antenna.isElevated(antenna) == 0)
            {
                continue;
            }
            int py = getPYfromRY(Antenna.m_y[antenna]);
            int px = getSXfromRX(Antenna.m_x[antenna]);
            if (py >= 0 && py < getHeight() && px >= 0 && px < getWidth())
            {
                TUW_Text.fillRect(px - antennaSize / 2, py - antennaSize / 2, antennaSize, antennaSize);
            }
        }
        for (int train = 0; train < Train.size(); train++)
        {
            if (Train.isArrange(train) == 0 || Train.isElevated(train) == 0)
            {
                continue;
            }
            putTrainRS(train);
        }

        TUW_Text.setColor(16777062);
        // A traveler is marked only when it has started or is waiting to ride and getRYXq returns
        // a non-negative value, which packs y and x that TUJLib.toInt unpacks.
        for (int traveler = 0; traveler < Traveler.size(); traveler++)
        {
            bool rideWaiting = Traveler.isRideWaiting(traveler);
            if (Traveler.obj[traveler].isStart() == 0 && !rideWaiting)
            {
                continue;
            }
            long pos = Traveler.obj[traveler].getRYXq();
            if (pos < 0L)
            {
                continue;
            }
            int py = getPYfromRY(TUJLib.toInt(pos, 0));
            int px = getSXfromRX(TUJLib.toInt(pos, 1));
            if (py >= 0 && py < getHeight() && px >= 0 && px < getWidth())
            {
                TUW_Text.fillRect(px - 2, py - 2, 5, 5);
            }
        }

        TUW_Text.setColor(16711680);
        for (int car = 0; car < Car.size(); car++)
        {
            // Cars are skipped when invalid or when m_SP is negative; the rest get a 7x7 square
            // centred on their position, slightly larger than a traveler's 5x5.
            if (Car.get(car).isValid() == 0 || Car.get(car).m_SP < 0)
            {
                continue;
            }
            long pos = Car.get(car).getRYXq();
            int py = getPYfromRY(TUJLib.toInt(pos, 0));
            int px = getSXfromRX(TUJLib.toInt(pos, 1));
            if (py >= 0 && py < getHeight() && px >= 0 && px < getWidth())
            {
                TUW_Text.fillRect(px - 3, py - 3, 7, 7);
            }
        }

        // Stations are labelled in reverse index order with the small font, which is restored
        // afterwards; a label is skipped when its anchor falls off the canvas.
        if (m_sba[9] == 1)
        {
            setFontSmall();
            for (int station = Station.size() - 1; station >= 0; station--)
            {
                if (Station.isValid(station) == 0)
                {
                    continue;
                }
                int block = m_iBlockSize;
                // The one-pixel reduction matches the cell size when the gap is used, for blocks
                // larger than 6.
                if (m_iBlockSize > 6)
                {
                    block = block - 1;
                }
                int stationY = Station.m_y[station];
                int stationX = Station.m_x[station];
                // The label sits 2.5 blocks above and one block left of the station's map
                // position; with block 7, textY is the row's screen y minus 17.
                int textY = getPYfromMY(stationY) - block * 5 / 2;
                int textX = getSXfromMX(stationX) - block;
                if (textY < 0 || textX < 0 || textY >= getHeight() || textX >= getWidth())
                {
                    continue;
                }
                // One 32-char buffer is created on first use and reused for every label; length
                // tracks how many chars are filled in.
                if (g_putMap == null)
                {
                    g_putMap = new char[32];
                }
                int length = 0;
                // With m_sba[13] set, a non-yard station's label starts with its waiting count in
                // brackets, and the name is appended after it.
                if (m_sba[13] != 0 && Station.isYard(station) == 0)
                {
                    g_putMap[length] = '[';
                    length = length + 1;
                    length = IntToJString(g_putMap, length, Station.getWaitingNum(station), 1, '0');
                    g_putMap[length] = ']';
                    length = length + 1;
                }
                length = TUJLib.strcat(g_putMap, length, Station.getNameCA(station));
                int pd = Math.Min(Station.m_PDH[station], Station.m_PDO[station]);
                int textColor = 13141;
                int backColor = 31321855;
                if (pd < 0)
                {
                    textColor = pd * 513 + 16777088;
                    backColor = 16790357;
                }
                TUW_Text.drawStringEx(g_putMap, 0, length, textX, textY, 65535, 65535, textColor, backColor);
            }
            setFontStandard();
        }

        // m_iaRailList stores five ints per entry with the rail index first; these rails are drawn
        // last with a fixed colour, so they appear on top of everything else.
        for (int item = 0; m_iaRailList != null && item < m_iaRailList.Length; item += 5)
        {
            int rail = m_iaRailList[item];
            putRail2D(rail, 255, Rail.isElevated(rail), 0);
        }
    }

    /// <summary>
    /// Draws a segment given in real coordinates, offset sideways from the line between its
    /// endpoints by a third of a block; yard segments are thinner and closer to that line.
    /// </summary>
    public void putFormH(int fy, int fx, int ty, int tx, byte yard)
    {
        fy = getPYfromRY(fy);
        fx = getSXfromRX(fx);
        ty = getPYfromRY(ty);
        tx = getSXfromRX(tx);
        // The direction vector is normalised and rotated: drawing from (fx - dy, fy + dx) shifts
        // both ends perpendicular to the segment by m_iBlockSize*2/6 pixels.
        float dy = ty - fy;
        float dx = tx - fx;
        float length = (float)nsj.Math.sqrt((double)dy * dy + (double)dx * dx);
        dy = (float)((double)dy * m_iBlockSize * 2d / 6d / length);
        dx = (float)((double)dx * m_iBlockSize * 2d / 6d / length);
        int width = m_iBlockSize / 2;
        // The width's parity is set against the block size: even blocks give an odd width and odd
        // blocks an even one, so block 8 gives 5, capped to 3, and block 12 gives 7.
        int odd = m_iBlockSize + 1 & 1;
        width = width & 65534;
        width = width | odd;
        width = Math.Min(width, m_iBlockSize - 5);
        width = Math.Max(width, 1);
        // For yard segments the width is cut to about a third, rounded up, and the offset to a
        // third; a width of 3 becomes 1.
        if (yard != 0)
        {
            width = (width + 1) / 3;
            dy = (float)(dy / 3d);
            dx = (float)(dx / 3d);
        }
        TUW_Text.drawLineD(fx - dy, fy + dx, tx - dy, ty + dx, width);
    }

    /// <summary>
    /// Simplified 2D map: optional grid lines, form segments, rails in the same two put-list passes
    /// with trains between them, then plain station names and the rails listed in m_iaRailList.
    /// </summary>
    public void putMapH(Graphics g)
    {
        // Grid lines run every block from the top of map row m_swa[0] to the clamped bottom, and
        // from column 0 to column m_swa[1].
        if (m_sba[11] == 1 && m_iBlockSize > 2)
        {
            int top = getPYfromMY(m_swa[0]);
            int bottom = Math.Min(getHeight(), getPYfromMY(0));
            int left = getSXfromMX(0);
            int right = Math.Min(getWidth(), getSXfromMX(m_swa[1]));
            TUW_Text.setColor(255);
            for (int y = top; y <= bottom; y += m_iBlockSize)
            {
                TUW_Text.drawLine(left, y, right, y);
            }
            for (int x = left; x <= right; x += m_iBlockSize)
            {
                TUW_Text.drawLine(x, top, x, bottom);
            }
        }

        TUW_Text.setColor(16777215);
        for (int form = 0; form < FoBuild.size(); form++)
        {
            if (FoBuild.isValid(form) != 0)
            {
                putFormH(FoBuild.m_fy[form], FoBuild.m_fx[form], FoBuild.m_ty[form], FoBuild.m_tx[form], FoBuild.isYard(form));
            }
        }

        // Same lazy construction and split point as in putMap; non-elevated trains are drawn
        // between the two passes and elevated ones after the second.
        if (Rail.m_iaPutList == null)
        {
            setPutArea();
            Rail.renewPutList();
        }
        int index = 0;
        for (; index < Rail.m_iaPutList.Length; index += 12)
        {
            if (Rail.m_iaPutList[index] == 1)
            {
                break;
            }
            putRail2D(index);
        }
        for (int train = 0; train < Train.size(); train++)
        {
            if (Train.isArrange(train) != 0 && Train.isElevated(train) == 0)
            {
                putTrainRS(train);
            }
        }
        for (; index < Rail.m_iaPutList.Length; index += 12)
        {
            putRail2D(index);
        }
        for (int train = 0; train < Train.size(); train++)
        {
            if (Train.isArrange(train) != 0 && Train.isElevated(train) != 0)
            {
                putTrainRS(train);
            }
        }

        // Labels here carry no waiting count and pass the name straight from getNameCA, with fixed
        // colours, using the same anchor and off-screen test as putMap.
        if (m_sba[9] == 1)
        {
            setFontSmall();
            for (int station = Station.size() - 1; station >= 0; station--)
            {
                if (Station.isValid(station) == 0)
                {
                    continue;
                }
                int block = m_iBlockSize;
                if (m_iBlockSize > 6)
                {
                    block = block - 1;
                }
                int stationY = Station.m_y[station];
                int stationX = Station.m_x[station];
                int textY = getPYfromMY(stationY) - block * 5 / 2;
                int textX = getSXfromMX(stationX) - block;
                if (textY < 0 || textX < 0 || textY >= getHeight() || textX >= getWidth())
                {
                    continue;
                }
                TUW_Text.drawStringEx(Station.getNameCA(station), textX, textY, 65535, 65535, 16777215, 16777471);
            }
            setFontStandard();
        }

        // Same list as at the end of putMap, but with a different colour and 1 instead of 0 as the
        // last argument to putRail2D.
        for (int item = 0; m_iaRailList != null && item < m_iaRailList.Length; item += 5)
        {
            int rail = m_iaRailList[item];
            putRail2D(rail, 39423, Rail.isElevated(rail), 1);
        }
    }

    /// <summary>
    /// Draws the whole map centred on the canvas at one pixel per cell, then rails and trains
    /// scaled down by m_swa[6], then a frame showing the current view.
    /// </summary>
    public void putMapS(Graphics g)
    {
        TUW_Text.setColor(102);
        TUW_Text.fillRect(0, 0, getWidth(), getHeight());
        // The overview is centred, and cell row my is drawn at bottom - my, so row 0 is the lowest
        // line of pixels.
        int top = getHeight() / 2 - jp.sytelio.free.stk.MapBase.m_my / 2;
        int left = getWidth() / 2 - jp.sytelio.free.stk.MapBase.m_mx / 2;
        TUW_Text.setColor(2250001);
        g.fillRect(left, top, jp.sytelio.free.stk.MapBase.m_mx, jp.sytelio.free.stk.MapBase.m_my);
        int bottom = top + jp.sytelio.free.stk.MapBase.m_my - 1;

        for (int my = 0; my < jp.sytelio.free.stk.MapBase.m_my; my++)
        {
            for (int mx = 0; mx < jp.sytelio.free.stk.MapBase.m_mx; mx++)
            {
                int type = getMapTyp(my, mx);
                // -1 means no pixel is set, leaving the base fill; types 0 and 5 and unlisted
                // types stay that way, and the graded ranges use one colour each here.
                int color = -1;
                switch (type)
                {
                    case 1:
                        color = 10092543;
                        break;
                    case 2:
                        color = 14535782;
                        break;
                    case 3:
                        color = 11180339;
                        break;
                    case 4:
                        color = 4495701;
                        break;
                    case 6:
                        color = 1131554;
                        break;
                    case 7:
                        color = 12630160;
                        break;
                    case 8:
                        {
                            int[] found = Station.searchStIndex_myx(my, mx);
                            // As in putMap, a station cell with no station found is left unpainted.
                            if (found == null || found.Length == 0 || found[0] < 0)
                            {
                                break;
                            }
                            int pd = Math.Min(Station.m_PDH[found[0]], Station.m_PDO[found[0]]);
                            color = pd >= 0 ? 13421772 : pd * 513 + 16777088;
                            break;
                        }
                    case 9:
                        color = 11193548;
                        break;
                    case 27:
                        color = 16777215;
                        break;
                    case 69:
                        color = 15654348;
                        break;
                    default:
                        if (type >= 28 && type <= 39)
                        {
                            color = 12303359;
                        }
                        else if (type >= 40 && type <= 51)
                        {
                            color = 16759739;
                        }
                        break;
                }
                if (color >= 0)
                {
                    TUW_Text.setPixel(left + mx, bottom - my, color);
                }
            }
        }

        for (int rail = 0; rail < Rail.size(); rail++)
        {
            if (Rail.isValid(rail) == 0)
            {
                continue;
            }
            int color;
            // Colour priority: with m_sba[12] set and the rail's Heisoku entry holding a train
            // index, the train's colour is used; otherwise getRailColor when m_sba[14] is set,
            // else one fixed colour for elevated rails and another for the rest.
            if (m_sba[12] != 0 && Heisoku.m_ti[Rail.m_iHS[rail]] >= 0)
            {
                color = Train.m_Clr[Heisoku.m_ti[Rail.m_iHS[rail]]];
            }
            else if (m_sba[14] != 0)
            {
                color = getRailColor(rail);
            }
            else if (Rail.isElevated(rail) != 0)
            {
                color = 16772846;
            }
            else
            {
                color = 16777215;
            }
            TUW_Text.setColor(color);
            // Rail endpoints are real coordinates divided by m_swa[6] to get overview pixels, with
            // y flipped around bottom, just like the cell pixels.
            TUW_Text.drawLine(left + Rail.m_iFX[rail] / m_swa[6], bottom - Rail.m_iFY[rail] / m_swa[6], left + Rail.m_iTX[rail] / m_swa[6], bottom - Rail.m_iTY[rail] / m_swa[6]);
        }

        if (m_sba[12] != 0)
        {
            for (int train = 0; train < Train.size(); train++)
            {
                if (Train.isArrange(train) == 0)
                {
                    continue;
                }
                TUW_Text.setColor(Train.m_Clr[train]);
                // Only with m_sba[12] set, each arranged train's cars are plotted as single pixels
                // at their scaled positions, until getRSIndex returns a negative value.
                for (int car = 0; Train.getRSIndex(train, car) >= 0; car++)
                {
                    TUW_Text.setPixel(left + Train.getRCX(train, car) / m_swa[6], bottom - Train.getRCY(train, car) / m_swa[6]);
                }
            }
        }

        // The view frame is centred on m_swa[5], m_swa[4] in overview pixels, with the sizes from
        // getPutSizeX and getPutSizeY.
        int viewHeight = getPutSizeY();
        int viewWidth = getPutSizeX();
        TUW_Text.setColor(16777215);
        TUW_Text.drawRect(left + m_swa[5] - viewWidth / 2, bottom - m_swa[4] - viewHeight / 2, viewWidth, viewHeight);
    }

    /// <summary>
    /// Draws each car of train i as a filled polygon with a dark outline, then optionally a small
    /// label at the first car.
    /// </summary>
    public void putTrainRS(int i)
    {
        for (int car = 0; Train.getRSIndex(i, car) >= 0; car++)
        {
            int py = getPYfromRY(Train.getRCY(i, car)) + 1;
            int px = getSXfromRX(Train.getRCX(i, car)) + 1;
            // A car whose shifted centre is off the canvas has its stored polygon cleared with
            // eraseAS4 and is not drawn.
            if (py < 0 || py >= getHeight() || px < 0 || px >= getWidth())
            {
                Train.eraseAS4(i, car);
                continue;
            }
            TUW_Text.setColor(Train.m_Clr[i]);
            // Car length scales with block size and the train's spec length, at least 2; with
            // block 8 and spec length 400 it is 8*400/200-1 = 15, and the width is 8*2/3 = 5.
            int carLength = Math.Max(2, m_iBlockSize * Train.getSpecLength(i) / 200 - 1);
            int[] polygon = TUJLib.getPolygon_CenterVectorLenD(py - 1, px, -Train.getVY(i, car), Train.getVX(i, car), carLength, m_iBlockSize * 2 / 3);
            TUW_Text.fillPolygon(polygon);
            // setAS4 receives the polygon as filled here, before the two aht calls below reassign
            // the local variable for the outline.
            Train.setAS4(i, car, polygon);
            polygon = TUJLib.aht(polygon, polygon[0]);
            polygon = TUJLib.aht(polygon, polygon[1]);
            TUW_Text.setColor(0);
            TUW_Text.drawPolyline(polygon);
        }

        // The label buffer is created once and reused for every train.
        if (g_putTrainRS == null)
        {
            g_putTrainRS = new char[16];
        }
        int labelLength;
        int textColor;
        int backColor;
        // m_sba[7] takes precedence and labels the train with its one-based number; m_sba[8] shows
        // a test-run mark or the passenger figure, and with neither flag set the method returns
        // after drawing the cars.
        if (m_sba[7] == 1)
        {
            labelLength = IntToJString(g_putTrainRS, 0, i + 1, 2, '0');
            textColor = 0;
            backColor = 33554431;
        }
        else if (m_sba[8] == 1)
        {
            if (Train.isTestRun(i) != 0)
            {
                g_putTrainRS[0] = '試';
                labelLength = 1;
                textColor = 65535;
                backColor = 16777471;
            }
            else
            {
                labelLength = IntToJString(g_putTrainRS, 0, Train.getTakeP(i), 1, '0');
                // The text colour depends on the rate in three bands: 32 gives 32*263168+255 =
                // 8421631, 100 gives 16777215-144 = 16777071, and 200 gives 55*512+16711680 =
                // 16739840.
                int rate = Train.getTakeRate(i);
                if (rate < 64)
                {
                    textColor = rate * 263168 + 255;
                }
                else if (rate < 128)
                {
                    textColor = 16777215 - (rate - 64) * 4;
                }
                else
                {
                    textColor = (255 - rate) * 512 + 16711680;
                }
                backColor = 30198988;
            }
        }
        else
        {
            return;
        }
        setFontSmall();
        TUW_Text.drawStringEx(g_putTrainRS, 0, labelLength, getSXfromRX(Train.getRCX(i, 0)) + 1, getPYfromRY(Train.getRCY(i, 0)) + 1, 65535, 65535, textColor, backColor);
        setFontStandard();
    }

    public void renderObject3D(DrawableObject3D obj, Transform transform)
    {
        Put3D.renderObject3D(obj, transform);
    }

    public void setParallelView(int px, int py)
    {
        // The volume is centred on the origin: px and py give the full width and height, and depth
        // runs from -100 to 32767.
        jp.sytelio.free.tugame.TUGraphicsOGL.setParallelView(-px / 2, px / 2, -py / 2, py / 2, -100d, 32767d);
    }

    public float get3DPosY()
    {
        // m_swa[3] is halved with integer division before FastMath.sin, and the result is scaled
        // by a fixed radius of 13856; get3DPosX uses cosine in the same way.
        float pos = (float)(FastMath.sin(m_swa[3] / 2) * 13856d);
        return pos;
    }

    public float get3DPosX()
    {
        float pos = (float)(FastMath.cos(m_swa[3] / 2) * 13856d);
        return pos;
    }

    public float get3DVY()
    {
        // Integer division rounds the angle down to a multiple of 90 before the sine; m_swa[3] 100
        // gives (50+45)/90*90 = 90.
        float value = FastMath.sin((m_swa[3] / 2 + 45) / 90 * 90);
        return value;
    }
}
