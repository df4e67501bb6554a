/*
 * Converts positions between screen, RX/RY, map-cell and bitmap coordinates, and maps bit masks to
 * direction indices. It reads the block grid and map cells and sets up, loads and advances a new
 * game in three stages. It also sends travelers out of blocks to destinations and writes the clock
 * and date text while settling daily, monthly and yearly accounts. The conversions share the zoom
 * block size m_iBlockSize, the cell size m_swa[6] and the view centre in m_sdwa[15] and
 * m_sdwa[16]. renewBlockSize changes those, and the game-start stages must run in order:
 * startGame_main1, then startGame_main2, then createScenario while m_iState is 19, then
 * startGame_main3.
 */
using System;
using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;
using DJFont = dratanix.Font;
using Calendar = NSJ_UTIL.Calendar;
internal unsafe partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Scales RY by m_iBlockSize/m_swa[6], subtracts the view centre m_sdwa[15] at the same scale,
    /// then adds half the canvas height so the centre row lands mid-screen. Each term is divided on
    /// its own, so each rounds separately. Example: m_swa[6]=16, block size 32, m_sdwa[15]=160,
    /// height 480 and y=200 give 400-320+240=320.
    /// </summary>
    public int getSYfromRY(int y)
    {
        y = y * m_iBlockSize / (int)m_swa[6];
        y -= m_sdwa[15] * m_iBlockSize / (int)m_swa[6];
        int result = y + getHeight() / 2;
        return result;
    }
    /// <summary>
    /// Mirrors getSYfromRY vertically, so screen row 0 becomes row getHeight()-1.
    /// </summary>
    public int getPYfromRY(int y)
    {
        int result = getHeight() - this.getSYfromRY(y) - 1;
        return result;
    }
    /// <summary>
    /// Goes through RX, so the result depends on the current scroll and zoom.
    /// </summary>
    public int getMXfromSX(int x)
    {
        int result = this.getMXfromRX(this.getRXfromSX(x));
        return result;
    }
    /// <summary>
    /// Integer division gives the cell that contains x; negative x rounds toward zero, not down.
    /// </summary>
    public int getMXfromRX(int x)
    {
        int result = x / (int)m_swa[6];
        return result;
    }
    /// <summary>
    /// Inverse of getSXfromRX: takes the screen column relative to the canvas centre, scales it by
    /// m_swa[6]/m_iBlockSize and adds the centre RX m_sdwa[16].
    /// </summary>
    public int getRXfromSX(int x)
    {
        x -= getWidth() / 2;
        x = x * (int)m_swa[6] / m_iBlockSize;
        int result = x + m_sdwa[16];
        return result;
    }
    /// <summary>
    /// Same steps as getRXfromSX in double precision, so fractions of an RX unit are kept for the
    /// bitmap conversions.
    /// </summary>
    public double getRXfromSXf(int x)
    {
        double rx = (double)x;
        rx -= (double)getWidth() / 2.0;
        rx = rx * (double)m_swa[6] / (double)m_iBlockSize;
        double result = rx + (double)((decimal)m_sdwa[16]);
        return result;
    }
    public int getRXfromMX(int x)
    {
        int result = x * (int)m_swa[6];
        return result;
    }
    /// <summary>
    /// Adds half a cell so the result is the centre of cell x, not its left edge.
    /// </summary>
    public int getRXfromMXC(int x)
    {
        int result = this.getRXfromMX(x) + (int)m_swa[6] / 2;
        return result;
    }
    public int getSXfromMX(int x)
    {
        int result = this.getSXfromRX(x * (int)m_swa[6]);
        return result;
    }
    /// <summary>
    /// m_swa[5] is the column that startGame_main1 multiplies by m_swa[6] to seed the view centre
    /// m_sdwa[16].
    /// </summary>
    public int getSXfromMX_AX()
    {
        int result = this.getSXfromMX((int)m_swa[5]);
        return result;
    }
    /// <summary>
    /// Horizontal counterpart of getSYfromRY, using the view centre m_sdwa[16] and half the canvas
    /// width.
    /// </summary>
    public int getSXfromRX(int x)
    {
        x = x * m_iBlockSize / (int)m_swa[6];
        x -= m_sdwa[16] * m_iBlockSize / (int)m_swa[6];
        int result = x + getWidth() / 2;
        return result;
    }
    public double getBYfromPY(int y)
    {
        double ry = this.getRYfromPYf(y);
        // Bitmap Y runs the other way from map Y, so ry is subtracted from the full map
        // height before scaling to m_iBMPHeight.
        double flippedRY = (double)((int)m_swa[6] * (int)m_swa[0]) - ry;
        double result = flippedRY * (double)m_iBMPHeight / (double)((int)m_swa[6] * (int)m_swa[0]);
        return result;
    }
    public double getBXfromSX(int x)
    {
        double rx = this.getRXfromSXf(x);
        // Scales RX by m_iBMPWidth over the full map width m_swa[6]*m_swa[1]. Unlike getBYfromPY,
        // it needs no flip.
        double result = rx * (double)m_iBMPWidth / (double)((int)m_swa[6] * (int)m_swa[1]);
        return result;
    }
    /// <summary>
    /// h/m_iBlockSize counts cells, and m_iBMPHeight/m_swa[0] is bitmap rows per map row. Because
    /// it scales a length, no offset is applied.
    /// </summary>
    public double getBHfromSH(int h)
    {
        double result = (double)m_iBMPHeight * (double)h / (double)m_iBlockSize / (double)m_swa[0];
        return result;
    }
    public double getBWfromSW(int w)
    {
        double result = (double)m_iBMPWidth * (double)w / (double)m_iBlockSize / (double)m_swa[1];
        return result;
    }
    /// <summary>
    /// Each mask pairs two bits four apart: 17 is bits 0 and 4, 34 is bits 1 and 5, 68 is bits 2
    /// and 6, 136 is bits 3 and 7. The first matching pair in that order wins, so p=0x40 gives 2,
    /// and p=0x41 gives 0. A p with none of the low eight bits also yields 0.
    /// </summary>
    public int getDirection(int p)
    {
        int result;
        if ((p & 17) != 0)
        {
            result = 0;
        }
        else
        {
            if ((p & 34) != 0)
            {
                result = 1;
            }
            else
            {
                if ((p & 68) != 0)
                {
                    result = 2;
                }
                else
                {
                    if ((p & 136) != 0)
                    {
                        result = 3;
                    }
                    else
                    {
                        result = 0;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// A font-size setting m_sba[16] of 0, or any state below 21, uses m_fontM. A setting of 1 uses
    /// m_fontS, and any other value uses m_fontT.
    /// </summary>
    public DJFont getDJFont()
    {
        DJFont result;
        if (m_sba[16] == 0 || m_iState < 21)
        {
            result = m_fontM;
        }
        else
        {
            if (m_sba[16] == 1)
            {
                result = m_fontS;
            }
            else
            {
                result = m_fontT;
            }
        }
        return result;
    }
    /// <summary>
    /// Chooses exactly as getDJFont does.
    /// </summary>
    public DJFont getDJFontBig()
    {
        DJFont result;
        if (m_sba[16] == 0 || m_iState < 21)
        {
            result = m_fontM;
        }
        else
        {
            if (m_sba[16] == 1)
            {
                result = m_fontS;
            }
            else
            {
                result = m_fontT;
            }
        }
        return result;
    }
    /// <summary>
    /// One step smaller than getDJFont at the same setting, and not tied to m_iState: m_fontS at
    /// setting 0, m_fontT otherwise.
    /// </summary>
    public DJFont getDJFontSmall()
    {
        DJFont result;
        if (m_sba[16] == 0)
        {
            result = m_fontS;
        }
        else
        {
            result = m_fontT;
        }
        return result;
    }
    public int getFontSize()
    {
        int result = getDJFont().getHeight();
        return result;
    }
    public int getFontSizeBig()
    {
        int result = getDJFontBig().getHeight();
        return result;
    }
    public int getFontSizeSmall()
    {
        int result = getDJFontSmall().getHeight();
        return result;
    }
    /// <summary>
    /// Reads the height back from s_tug.m_f after setFont, so TUW_Text.s_fSize matches the font
    /// that is actually set. The same order holds in setFontStandard and setFontTiny.
    /// </summary>
    public void setFontSmall()
    {
        s_tug.setFont(getDJFontSmall());
        TUW_Text.s_fSize = s_tug.m_f.getHeight();
    }
    public void setFontStandard()
    {
        s_tug.setFont(getDJFont());
        TUW_Text.s_fSize = s_tug.m_f.getHeight();
    }
    public void setFontTiny()
    {
        s_tug.setFont(m_fontT);
        TUW_Text.s_fSize = s_tug.m_f.getHeight();
    }
    /// <summary>
    /// Integer division of the minute count by 60, truncated to int.
    /// </summary>
    public int getHour(int ac)
    {
        int result = (int)(getMinute(ac) / 60);
        return result;
    }
    public int getHour()
    {
        int result = this.getHour(0);
        return result;
    }
    /// <summary>
    /// The clock m_la[0] plus an offset ac, divided by 60 twice. getMS hands c*1000/60 to
    /// setTimeInMillis, so one count is 1/60 s and this yields whole minutes.
    /// </summary>
    public long getMinute(int ac)
    {
        long result = (m_la[0] + (long)ac) / 60 / 60;
        return result;
    }
    public long getMinute()
    {
        long result = this.getMinute(0);
        return result;
    }
    /// <summary>
    /// Integer halving of v means each pair of values 2k and 2k+1 maps to the same land value.
    /// </summary>
    public long getLandValue(int v)
    {
        long result = pow_2_16(v / 2) / 4;
        return result;
    }
    /// <summary>
    /// Map coordinates are reduced to block coordinates by Map.m_bms, so every cell in a block has
    /// the same value.
    /// </summary>
    public long getLandValue_myx(int my, int mx)
    {
        long result = this.getLandValue(this.getMapVal_byx(my / Map.m_bms, mx / Map.m_bms));
        return result;
    }
    public long getLandValue_byx(int by, int bx)
    {
        long result = this.getLandValue(this.getMapVal_byx(by, bx));
        return result;
    }
    /// <summary>
    /// Approximates how many characters fit across the canvas, taking the half-width character
    /// width as half the font height. Example: width 240 and font height 20 give 24.
    /// </summary>
    public int getTextWidth()
    {
        int result = getWidth() * 2 / getFontSize();
        return result;
    }
    /// <summary>
    /// Returns the index of the lowest set bit among bits 0 to 7, or -1 when none of them is set.
    /// Example: d=12 gives 2.
    /// </summary>
    public int getVector(int d)
    {
        int result;
        if ((d & 1) != 0)
        {
            result = 0;
        }
        else
        {
            if ((d & 2) != 0)
            {
                result = 1;
            }
            else
            {
                if ((d & 4) != 0)
                {
                    result = 2;
                }
                else
                {
                    if ((d & 8) != 0)
                    {
                        result = 3;
                    }
                    else
                    {
                        if ((d & 16) != 0)
                        {
                            result = 4;
                        }
                        else
                        {
                            if ((d & 32) != 0)
                            {
                                result = 5;
                            }
                            else
                            {
                                if ((d & 64) != 0)
                                {
                                    result = 6;
                                }
                                else
                                {
                                    if ((d & 128) != 0)
                                    {
                                        result = 7;
                                    }
                                    else
                                    {
                                        result = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Circular distance among eight directions: a gap over 4 wraps the other way. Example: v=1 and
    /// w=7 give |1-7|=6, so 8-6=2. For inputs 0 to 7 the result lies in 0 to 4.
    /// </summary>
    public int getVectorDiff(int v, int w)
    {
        int diff = Math.Abs(v - w);
        if (diff > 4)
        {
            diff = 8 - diff;
        }
        return diff;
    }
    public int getVectorDiffFromD(int a, int b)
    {
        int result = this.getVectorDiff(this.getVector(a), this.getVector(b));
        return result;
    }
    public int getMapVal_myx(int my, int mx)
    {
        int result = this.getMapVal_byx(my / Map.m_bms, mx / Map.m_bms);
        return result;
    }
    /// <summary>
    /// Returns -1 for any block outside the Sub.m_iBY by Sub.m_iBX grid, and the neighbour helpers
    /// rely on that. Inside the grid, the row-major index by*Sub.m_iBX+bx is passed to
    /// BlockBase.getLandValue.
    /// </summary>
    public int getMapVal_byx(int by, int bx)
    {
        int result;
        if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX)
        {
            result = -1;
        }
        else
        {
            result = jp.sytelio.free.stk.BlockBase.getLandValue(by * Sub.m_iBX + bx);
        }
        return result;
    }
    public float getNeiMapValAvg_myx(int my, int mx)
    {
        float result = this.getNeiMapValAvg_byx(my / Map.m_bms, mx / Map.m_bms);
        return result;
    }
    /// <summary>
    /// Averages only the up, left, right and down neighbours that are inside the grid, since
    /// out-of-range ones return -1 and are skipped. Example: a corner block averages its two
    /// in-grid neighbours.
    /// </summary>
    public float getNeiMapValAvg_byx(int by, int bx)
    {
        int sum = 0;
        int count = 0;
        int mapVal_byx = this.getMapVal_byx(by - 1, bx);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }
        mapVal_byx = this.getMapVal_byx(by, bx - 1);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }
        mapVal_byx = this.getMapVal_byx(by, bx + 1);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }
        mapVal_byx = this.getMapVal_byx(by + 1, bx);
        if (mapVal_byx >= 0)
        {
            sum += mapVal_byx;
            count++;
        }
        float result = (float)sum / (float)count;
        return result;
    }
    /// <summary>
    /// max starts at 0, so an out-of-range neighbour's -1 never wins and the result is never
    /// negative.
    /// </summary>
    public int getNeiMapValMax_byx(int by, int bx)
    {
        int max = 0;
        int mapVal_byx = this.getMapVal_byx(by - 1, bx);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }
        mapVal_byx = this.getMapVal_byx(by, bx - 1);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }
        mapVal_byx = this.getMapVal_byx(by, bx + 1);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }
        mapVal_byx = this.getMapVal_byx(by + 1, bx);
        if (mapVal_byx > max)
        {
            max = mapVal_byx;
        }
        return max;
    }
    public int getNeiMapValMax_myx(int my, int mx)
    {
        int result = this.getNeiMapValMax_byx(my / Map.m_bms, mx / Map.m_bms);
        return result;
    }
    /// <summary>
    /// Works on map cells, bounded by m_swa[0] rows and m_swa[1] columns, not on blocks. Outside
    /// that range it returns -1, and inside it reads MapBase.m_aTyp row-major.
    /// </summary>
    public int getMapTyp(int y, int x)
    {
        int result;
        if (y < 0 || y >= (int)m_swa[0] || x < 0 || x >= (int)m_swa[1])
        {
            result = -1;
        }
        else
        {
            result = jp.sytelio.free.stk.MapBase.m_aTyp[y * (int)m_swa[1] + x];
        }
        return result;
    }
    /// <summary>
    /// Each of the four neighbours that isRoad accepts adds 2 minus its road rank.
    /// </summary>
    public int getRoadNeighbor(int y, int x)
    {
        int score = 0;
        int mapTyp = this.getMapTyp(y - 1, x);
        if (isRoad(mapTyp) != 0)
        {
            score += 2 - this.getRoadRank(y - 1, x);
        }
        mapTyp = this.getMapTyp(y + 1, x);
        if (isRoad(mapTyp) != 0)
        {
            score += 2 - this.getRoadRank(y + 1, x);
        }
        mapTyp = this.getMapTyp(y, x - 1);
        if (isRoad(mapTyp) != 0)
        {
            score += 2 - this.getRoadRank(y, x - 1);
        }
        mapTyp = this.getMapTyp(y, x + 1);
        if (isRoad(mapTyp) != 0)
        {
            score += 2 - this.getRoadRank(y, x + 1);
        }
        return score;
    }
    public int[] getArrowVYX()
    {
        return TUJLib.getVector_Len(m_iArrowY, m_iArrowX, 100);
    }
    /// <summary>
    /// First game-start stage: empties the entity collections, builds the 47 train colours, resets
    /// assets and the clock, creates the map and centres the view. initTimeScale runs before
    /// createMap.
    /// </summary>
    public void startGame_main1()
    {
        Heisoku.resize(0);
        Rail.resize(0);
        Train.resize(0);
        Train_rs.resize(0);
        Antenna.resize(0);
        Signal.resize(0);
        FoBuild.resize(0);
        Form.resize(0);
        Station.resize(0);
        StBuild.resize(0);
        Station.renewMesh();
        RoadExtend.resize(0);
        Traveler.resize(0);
        Car.resize(0);
        Destination.resize(0);
        Transfer.resize(0);
        Route.resize(0);
        // Marks every Bunki entry unused by setting its row to -1.
        int bunkiIdx = 0;
        while (bunkiIdx < Bunki.size())
        {
            Bunki.m_y[bunkiIdx] = -1;
            bunkiIdx++;
        }
        int stationIdx = 0;
        while (stationIdx < Station.size())
        {
            Station.m_y[stationIdx] = -1;
            stationIdx++;
        }
        // Splits the index into three base-3 digits and subtracts each digit times its weight from
        // 16777215 (0xFFFFFF). Example: colorIdx=5 gives digits 2, 1 and 0, so
        // 16777215-4473856-2228258=10075101. Index 46 reaches a top digit of 5.
        int colorIdx = 0;
        while (colorIdx < 47)
        {
            int digit0 = colorIdx % 3;
            int digit1 = (colorIdx / 3) % 3;
            int digit2 = colorIdx / 9;
            BuyTrainClr[colorIdx] = 16777215 - digit0 * 2236928 - digit1 * 2228258 - digit2 * 8738;
            colorIdx++;
        }
        m_lAssetsS = 0L;
        m_lAssetsL = 0L;
        m_lAssetsE = 0L;
        m_la[13] = 0L;
        m_la[11] = 0L;
        m_la[12] = 0L;
        m_la[0] = 468503998L;
        // Starting the clock 165888000 counts earlier leaves that much time for createScenario to
        // run.
        if ((int)m_sba[6] > 0)
        {
            m_la[0] -= 165888000L;
        }
        initTimeScale();
        createMap(Sub.m_iBY, Sub.m_iBX);
        m_sba[3] = m_sba[17];
        m_swa[2] = 12;
        m_swa[3] = 585;
        // The view centre in RX/RY units is the start cell times the cell size m_swa[6]. The
        // m_la[15] to m_la[18] slots keep the same values scaled by 1000.
        m_sdwa[15] = m_swa[6] * m_swa[4];
        m_sdwa[16] = m_swa[6] * m_swa[5];
        m_la[17] = m_sdwa[15] * 1000;
        m_la[15] = m_la[17];
        m_la[18] = m_sdwa[16] * 1000;
        m_la[16] = m_la[18];
        // Starting funds are the map area in whole units of 65536 times a per-unit amount, so an
        // area under 65536 gives 0. Example: area 262144 gives 4 units, so 40000000 when the
        // title-window option is 2 and 4000000 otherwise.
        if (TUWnd2.m_ia2Pos[m_iWndTitleHajime] == 2)
        {
            setFund(Map.getArea() / 65536L * 10000000L);
        }
        else
        {
            setFund(Map.getArea() / 65536L * 1000000L);
        }
        m_sdwa[17] = 0;
        m_la[2] = 0L;
    }
    /// <summary>
    /// m_sba[17] sets the time scale for all three mover classes at once, and also the dia limit:
    /// 4096 at setting 1 and 2048 otherwise. The denominator is pow_2(m_sba[17]-1) multiplied by
    /// itself.
    /// </summary>
    public void initTimeScale()
    {
        Traveler.m_timesc = pow_2(6 - m_sba[17]) * 60;
        Car.m_timesc = Traveler.m_timesc;
        Train.m_timesc = Car.m_timesc;
        Sub.s_iTSDenominator = pow_2((int)(m_sba[17] - 1)) * pow_2((int)(m_sba[17] - 1));
        if (m_sba[17] == 1)
        {
            Train.m_diamax = 4096;
        }
        else
        {
            Train.m_diamax = 2048;
        }
    }
    /// <summary>
    /// Second game-start stage, run on new or loaded data: sets entity caps, trims storage to them,
    /// lays out the screen, and recomputes all asset totals from the existing objects. When an XML
    /// source is set, it also scatters buildings, imports terrain, rail and stations, and switches
    /// to 3D.
    /// </summary>
    public void startGame_main2()
    {
        clearGroundID();
        Building.clearDL();
        byte primitive;
        if (m_sba[5] > 2)
        {
            primitive = 1;
        }
        else
        {
            primitive = 0;
        }
        setPrimitiveBuilding(primitive);
        initTimeScale();
        // A 256-row map caps routes, travelers, transfers and destinations at 7000 each, and any
        // other size caps them at 32768.
        if (jp.sytelio.free.stk.MapBase.m_my == 256)
        {
            Route.m_max = 7000;
            Traveler.m_max = Route.m_max;
            Transfer.m_max = Traveler.m_max;
            Destination.m_max = Transfer.m_max;
        }
        else
        {
            Traveler.m_max = 32768;
            Route.m_max = Traveler.m_max;
            Transfer.m_max = Route.m_max;
            Destination.m_max = Transfer.m_max;
        }
        // The division comes first, so maps under 65536 cells get a Car cap of 0. Example: 512 by
        // 512 gives 4*64=256.
        Car.m_max = jp.sytelio.free.stk.MapBase.m_my * jp.sytelio.free.stk.MapBase.m_mx / 65536 * 64;
        if (Destination.m_swaP.Length > Destination.m_max)
        {
            Destination.resize(Destination.m_max);
        }
        if (Transfer.m_swaP.Length > Transfer.m_max)
        {
            Transfer.resize(Transfer.m_max);
        }
        if (Route.m_sw.Length > Route.m_max)
        {
            Route.resize(Route.m_max);
        }
        // A zoom step of 0 recomputes the block and dia sizes for the current canvas without
        // changing the zoom level.
        renewBlockSize(0);
        this.putDT();
        this.putBalanceName();
        m_lAssetsT = 0L;
        // Rebuilds every asset total from scratch, valued at the current year-month. Station
        // buildings and FoBuild both add into m_lAssetsS, and land counts only cells that isJisya
        // accepts.
        int index = Train.size() - 1;
        while (index >= 0)
        {
            if (Train.isValid(index) != 0)
            {
                m_lAssetsT += Train.getValue(index, this.getYM());
            }
            index--;
        }
        m_lAssetsS = 0L;
        index = StBuild.size() - 1;
        while (index >= 0)
        {
            if (StBuild.isValid(index) != 0)
            {
                m_lAssetsS += StBuild.obj[index].getValue(this.getYM());
            }
            index--;
        }
        index = FoBuild.size() - 1;
        while (index >= 0)
        {
            if (FoBuild.isValid(index) != 0)
            {
                m_lAssetsS += FoBuild.getValue(index, this.getYM());
            }
            index--;
        }
        m_lAssetsL = 0L;
        for (int i = 0; i < Sub.s_iMY; i++)
        {
            for (int j = 0; j < Sub.s_iMX; j++)
            {
                if (isJisya(i, j) != 0)
                {
                    m_lAssetsL += getLandValue_myx(i, j);
                }
            }
        }
        m_lAssetsE = 0L;
        index = Rail.size() - 1;
        while (index >= 0)
        {
            if (Rail.isValid(index) != 0)
            {
                m_lAssetsE += getRailCost(Rail.length_cm(index), (int)Rail.m_spd[index]);
            }
            index--;
        }
        this.addFund(0L, 1, 1);
        if (m_sXML.length() != 0)
        {
            // Each loop counts down to 0 inclusive, so it places area/200+1 and then area/5000+1
            // buildings. If RND_get(2) yields 0 or 1, the first type is 28, 29, 40 or 41, within
            // the isHouse and isOffice ranges. RND_get(24)+28 then spans 28 to 51.
            int i = (int)m_swa[0] * (int)m_swa[1] / 200;
            while (i >= 0)
            {
                this.constructBuilding(RND_get((int)m_swa[0]), RND_get((int)m_swa[1]), RND_get(2) + 28 + RND_get(2) * 12, -1);
                i--;
            }
            i = (int)m_swa[0] * (int)m_swa[1] / 5000;
            while (i >= 0)
            {
                this.constructBuilding(RND_get((int)m_swa[0]), RND_get((int)m_swa[1]), RND_get(24) + 28, -1);
                i--;
            }
            this.loadTopogr(m_sXML._toCP(), 0);
            if (m_sDXF.length() != 0)
            {
                this.loadRail(m_sDXF._toCP());
            }
            if (m_sCSV.length() != 0)
            {
                this.loadStation(m_sCSV._toCP());
            }
            m_b3DView = 1;
            m_swa[2] = 10;
            m_bCursorM = 0;
            m_sba[9] = 0;
            m_bPutDateTime = 0;
            this.to3D();
        }
        // State 19 means the clock is still short of 468503998, and createScenario must then
        // advance it. Otherwise play begins at state 20.
        if (468503998L - m_la[0] > 0L)
        {
            m_iState = 19;
        }
        else
        {
            m_iState = 20;
        }
        m_bRepaint = 1;
    }
    /// <summary>
    /// Advances the clock toward 468503998 in steps of at most 5184000 counts. It returns after
    /// each change of the progress index so the caller can repaint, and it must be called again
    /// until m_iState becomes 20.
    /// </summary>
    public void createScenario()
    {
        while (true)
        {
            long remaining = 468503998L - m_la[0];
            if (remaining <= 0L)
            {
                break;
            }
            // Example: starting 165888000 counts short (32*5184000) gives index 0. It then falls
            // to -1 once the remainder drops below that, and reaches -32 in the last partial step.
            int stepIndex = (int)(remaining / 5184000L) - 32;
            if (m_iIdx != stepIndex)
            {
                m_iIdx = stepIndex;
                this.callPaint();
                return;
            }
            long step;
            if (remaining < 5184000L)
            {
                step = remaining;
            }
            else
            {
                step = 5184000L;
            }
            this.nextFrame((int)step, 1);
        }
        // Replaces the funds left after the run-up: 400000 when m_sba[6] is 0, and 100000 when it
        // is 1.
        this.setFund((long)(400000 - (int)m_sba[6] * 300000));
        m_iAccountWait = 0;
        m_bAccount = 0;
        m_bCStatus = 0;
        m_iState = 20;
        m_bRepaint = 1;
    }
    /// <summary>
    /// Final start stage: rebuilds the rail draw list before entering state 21, which also lets
    /// getDJFont honour the font setting.
    /// </summary>
    public void startGame_main3()
    {
        Rail.renewPutList();
        m_iState = 21;
        this.wm_size();
        if (m_sba[5] >= 2)
        {
            m_iVA = 8050;
        }
        else
        {
            m_iVA = 0;
        }
    }
    /// <summary>
    /// Applies zoom step a to m_swa[2] and recomputes the dia cell sizes, fog range and
    /// m_iBlockSize. It returns 0 without work when the map has no rows or the canvas has no area.
    /// </summary>
    public byte renewBlockSize(int a)
    {
        byte result;
        if ((int)m_swa[0] == 0)
        {
            result = 0;
        }
        else
        {
            // Dia rows and columns are floored at 7 and 2 pixels so they stay drawable on small
            // canvases.
            int rowHeight = (getHeight() - TUWnd.m_iaY[m_iWndDiaM] - this.getFontSizeSmall()) / m_sba[25];
            if (rowHeight < 7)
            {
                rowHeight = 7;
            }
            m_iDiaSizeY = rowHeight;
            int columnWidth = (getWidth() - this.getFontSizeSmall() * 3) / Sub.getDiaColumn();
            if (columnWidth < 2)
            {
                columnWidth = 2;
            }
            m_iDiaSizeX = columnWidth;
            int shorter;
            if (getHeight() < getWidth())
            {
                shorter = getHeight();
            }
            else
            {
                shorter = getWidth();
            }
            int side = shorter;
            if (side == 0)
            {
                result = 0;
            }
            else
            {
                int oldBlockSize = m_iBlockSize;
                m_swa[2] = (short)((int)m_swa[2] + a);
                // The zoom is clamped to at least 1, and to at most 116 when m_sba[5] exceeds 1.
                if ((int)m_swa[2] <= 1)
                {
                    m_swa[2] = 1;
                }
                if ((int)m_swa[2] > 116 && m_sba[5] > 1)
                {
                    m_swa[2] = 116;
                }
                m_fFogStart = m_swa[2] * 20 + 40;
                m_fFogEnd = m_swa[2] * 280 + 280;
                int fitSize;
                // The smallest block size fits every map row on the shorter canvas side, but is
                // never below 1.
                if (1 > side / (int)m_swa[0])
                {
                    fitSize = 1;
                }
                else
                {
                    fitSize = side / (int)m_swa[0];
                }
                int minSize = fitSize;
                // Records where the point at RY m_sdwa[13], RX m_sdwa[14] sits on screen. After
                // the block size changes, the view centre shifts by the drift converted back to R
                // units, so that point stays put.
                int oldSY = this.getSYfromRY(m_sdwa[13]);
                int oldSX = this.getSXfromRX(m_sdwa[14]);
                int blockSize;
                // Example: side 480 at zoom 12 gives 480*8/12/10=32, which is kept when it exceeds
                // the fit size.
                if (side * 8 / (int)m_swa[2] / 10 > minSize)
                {
                    blockSize = side * 8 / (int)m_swa[2] / 10;
                }
                else
                {
                    blockSize = minSize;
                }
                m_iBlockSize = blockSize;
                m_sdwa[15] += (this.getSYfromRY(m_sdwa[13]) - oldSY) * (int)m_swa[6] / m_iBlockSize;
                m_sdwa[16] += (this.getSXfromRX(m_sdwa[14]) - oldSX) * (int)m_swa[6] / m_iBlockSize;
                // Keeps the ×1000 copies in step with the shifted centre.
                m_la[15] = m_sdwa[15] * 1000;
                m_la[16] = m_sdwa[16] * 1000;
                if (a > 0)
                {
                    clearGroundID();
                }
                // Returns 0 only when the block size is unchanged, it is not a zoom-in pinned at
                // the minimum size, and it is not at the 116 cap with m_sba[5] above 1. Every
                // other case returns 1.
                if (oldBlockSize == m_iBlockSize)
                {
                    if (m_iBlockSize != minSize || a <= 0)
                    {
                        if ((int)m_swa[2] != 116 || m_sba[5] <= 1)
                        {
                            result = 0;
                            return result;
                        }
                    }
                }
                result = 1;
            }
        }
        return result;
    }
    public void renewDiaPos()
    {
        m_iDiaPos = Sub.getDiaIndex();
    }
    /// <summary>
    /// With force 0 it makes a single attempt. Otherwise it keeps drawing random blocks until one
    /// destination is freed.
    /// </summary>
    public void renewDestination(byte force)
    {
        while (true)
        {
            int freed = this.renewDestination_main();
            if (freed != 0 || force == 0)
            {
                break;
            }
        }
    }
    /// <summary>
    /// Picks a random block and one of its two destination slots, and deletes that destination only
    /// if no traveler or car uses it. It returns 1 only when a deletion happened.
    /// </summary>
    public byte renewDestination_main()
    {
        int blockCount = Sub.m_iBY * Sub.m_iBX;
        int bi = RND_get(blockCount);
        this.checkMapVal(bi);
        int di = Block.getDestination(bi, RND_get(2));
        byte result;
        if (di < 0)
        {
            result = 0;
        }
        else
        {
            if (Traveler.isUseDestination(di) != 0 || Car.isUseDestination(di) != 0)
            {
                result = 0;
            }
            else
            {
                Destination.del(di);
                Block.delDestination(di);
                result = 1;
            }
        }
        return result;
    }
    /// <summary>
    /// Converts a building index into the row-major index of the block holding its cell, and -1
    /// stays -1.
    /// </summary>
    public int toBl_Bu(int bu)
    {
        int result;
        if (bu < 0)
        {
            result = -1;
        }
        else
        {
            result = Building.obj[bu].m_my / Map.m_bms * Sub.m_iBX + Building.obj[bu].m_mx / Map.m_bms;
        }
        return result;
    }
    /// <summary>
    /// Sends up to p travelers out of block i over at most 4 passes. The block's stored destination
    /// drives each pass: a value below -1 is a back-off counter, -1 asks for a new destination, and
    /// anything else is reused if still valid.
    /// </summary>
    public void departH(int i, int p)
    {
        int pass = 0;
        while (pass < 4 && p > 0)
        {
            int di = Block.getDestinationH(i);
            // A failed creation stores di*8, so -1 becomes -8. Each later call steps it up by one
            // and leaves, and after 7 calls it is back at -1 and a search is tried again.
            if (di < -1)
            {
                Block.setDestinationH(i, di + 1);
                break;
            }
            if (di < 0)
            {
                int slot = Block.getDestinationIdxH(i);
                // Slots above 2 are served only on the first pass.
                if (pass > 0 && slot > 2)
                {
                    break;
                }
                int target;
                if (slot == 3)
                {
                    target = this.rndHouse();
                    // p/2+1 never drops below 1, so the loop still ends through the pass limit or
                    // createTraveler.
                    p = p / 2 + 1;
                }
                else
                {
                    target = this.rndOffice();
                }
                di = this.searchDestinationH(i, this.toBl_Bu(target));
                if (di < 0)
                {
                    byte force;
                    // Creation is forced for slot 0 of a house block, car travel is allowed above
                    // 20 travelers, and slot 1 asks for walking.
                    if (slot == 0 && Block.isHouse(i) != 0)
                    {
                        force = 1;
                    }
                    else
                    {
                        force = 0;
                    }
                    byte car;
                    if (p > 20)
                    {
                        car = 1;
                    }
                    else
                    {
                        car = 0;
                    }
                    byte walk;
                    if (slot == 1)
                    {
                        walk = 1;
                    }
                    else
                    {
                        walk = 0;
                    }
                    di = this.createDestination(this.rndHouse(i), target, walk, car, force);
                    if (di < 0)
                    {
                        Block.setDestinationH(i, di * 8);
                        break;
                    }
                    Block.setDestinationH(i, di);
                }
            }
            else
            {
                if (Destination.isValid(di) == 0)
                {
                    Block.delDestination(i, di);
                    break;
                }
            }
            // Destinations without a train halve the group again before travelers are created.
            if (Destination.isTrain(di) == 0)
            {
                p = p / 2 + 1;
            }
            p = p - this.createTraveler(di, p);
            pass++;
        }
    }
    /// <summary>
    /// Mirror of departH for office blocks: up to 8 passes, houses as normal targets and offices
    /// for slot 3. Creation is forced for slot 0 when the block is not a house.
    /// </summary>
    public void departO(int i, int p)
    {
        int pass = 0;
        while (pass < 8 && p > 0)
        {
            int di = Block.getDestinationO(i);
            if (di < -1)
            {
                Block.setDestinationO(i, di + 1);
                break;
            }
            if (di < 0)
            {
                int slot = Block.getDestinationIdxO(i);
                if (pass > 0 && slot > 2)
                {
                    break;
                }
                int target;
                if (slot == 3)
                {
                    target = this.rndOffice();
                    p = p / 2 + 1;
                }
                else
                {
                    target = this.rndHouse();
                }
                di = this.searchDestinationO(i, this.toBl_Bu(target));
                if (di < 0)
                {
                    byte force;
                    if (slot == 0 && Block.isHouse(i) == 0)
                    {
                        force = 1;
                    }
                    else
                    {
                        force = 0;
                    }
                    byte car;
                    if (p > 20)
                    {
                        car = 1;
                    }
                    else
                    {
                        car = 0;
                    }
                    byte walk;
                    if (slot == 1)
                    {
                        walk = 1;
                    }
                    else
                    {
                        walk = 0;
                    }
                    di = this.createDestination(this.rndOffice(i), target, walk, car, force);
                    if (di < 0)
                    {
                        Block.setDestinationO(i, di * 8);
                        break;
                    }
                    Block.setDestinationO(i, di);
                }
            }
            else
            {
                if (Destination.isValid(di) == 0)
                {
                    Block.delDestination(i, di);
                    break;
                }
            }
            if (Destination.isTrain(di) == 0)
            {
                p = p / 2 + 1;
            }
            p = p - this.createTraveler(di, p);
            pass++;
        }
    }
    /// <summary>
    /// Tries every cell of block bi once, in the shuffled order from Sub.RND_getAry, and returns
    /// the building at the first house cell, or -1 if there is none. Example: m_bms 4, m_iBX 10 and
    /// bi 23 give base row 8 and column 12, so order value 6 probes cell (9,14).
    /// </summary>
    public int rndHouse(int bi)
    {
        int probe = 0;
        int[] order = null;
        int bms = Map.m_bms;
        order = Sub.RND_getAry(bms * bms);
        int baseY = bi / Sub.m_iBX * Map.m_bms;
        int baseX = bi % Sub.m_iBX * Map.m_bms;
        for (probe = 0; probe < Map.m_bms * Map.m_bms; probe++)
        {
            int my = baseY + order[probe] / Map.m_bms;
            int mx = baseX + order[probe] % Map.m_bms;
            if (Map.isHouse(my, mx) != 0)
            {
                return Building.searchIndex_myx(my, mx);
            }
        }
        return -1;
    }
    public int rndHouse()
    {
        int result = Building.nextHouse();
        return result;
    }
    /// <summary>
    /// Same probe as rndHouse(int), testing for offices instead.
    /// </summary>
    public int rndOffice(int bi)
    {
        int probe = 0;
        int[] order = null;
        int bms = Map.m_bms;
        order = Sub.RND_getAry(bms * bms);
        int baseY = bi / Sub.m_iBX * Map.m_bms;
        int baseX = bi % Sub.m_iBX * Map.m_bms;
        for (probe = 0; probe < Map.m_bms * Map.m_bms; probe++)
        {
            int my = baseY + order[probe] / Map.m_bms;
            int mx = baseX + order[probe] % Map.m_bms;
            if (Map.isOffice(my, mx) != 0)
            {
                return Building.searchIndex_myx(my, mx);
            }
        }
        return -1;
    }
    public int rndOffice()
    {
        int result = Building.nextOffice();
        return result;
    }
    /// <summary>
    /// Building types 28 to 39 inclusive count as houses.
    /// </summary>
    public byte isHouse(int t)
    {
        byte result;
        if (t >= 28 && t <= 39)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// Types 40 to 51 inclusive count as offices.
    /// </summary>
    public byte isOffice(int t)
    {
        byte result;
        if (t >= 40 && t <= 51)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }
    /// <summary>
    /// Converts clock counts to milliseconds at 60 counts per second. unchecked lets c*1000 wrap
    /// instead of throwing.
    /// </summary>
    public long getMS(long c)
    {
        long result = unchecked(c * 1000L / 60L);
        return result;
    }
    public long getMS()
    {
        long result = this.getMS(m_la[0]);
        return result;
    }
    /// <summary>
    /// Creates the calendar once and then hands back the same instance, so each caller, putDT
    /// included, overwrites its time.
    /// </summary>
    public Calendar getCalendar()
    {
        if (g_calendar == null)
        {
            g_calendar = Calendar.getInstance();
        }
        Calendar result = g_calendar;
        return result;
    }
    /// <summary>
    /// Writes the clock and date windows from the game clock and settles period-end bookkeeping by
    /// comparing against the values stored at the previous call. It returns 1 only when an annual
    /// account was produced.
    /// </summary>
    public byte putDT()
    {
        int stationIdx = 0;
        int trainIdx = 0;
        int stationDepreciation = 0;
        long trainDepreciation = 0L;
        Calendar calendar = null;
        byte result = 0;
        calendar = this.getCalendar();
        calendar.setTimeInMillis(this.getMS());
        TUWnd.setString(m_iWndTime, 0, this.getTimeChars_main(calendar));
        // The year is shown counted from 1969, and each number is written two wide with space
        // padding before its 年, 月 or 日 character.
        this.IntToJString(g_wca9, 0, calendar.get(1) - 1969, 2, ' ');
        g_wca9[2] = '年';
        this.IntToJString(g_wca9, 3, calendar.get(2) + 1, 2, ' ');
        g_wca9[5] = '月';
        this.IntToJString(g_wca9, 6, calendar.get(3), 2, ' ');
        g_wca9[8] = '日';
        TUWnd.setString(m_iWndDate, 0, g_wca9);
        if (m_iBeforeHour != calendar.get(4))
        {
            m_bRepaint = 1;
        }
        // A stored day of 0 skips the rollover. On a new day, the daily counters move into their
        // previous-day slots and daily upkeep is charged: 20 per non-yard station, 2 per yard, and
        // 60 or 20 per station building of kind 0 or 1.
        if (m_iBeforeDay != 0 && m_iBeforeDay != calendar.get(3))
        {
            m_sdwa[3] = m_sdwa[0];
            m_sdwa[0] = 0;
            m_sdwa[9] = m_sdwa[6];
            m_sdwa[6] = 0;
            for (int i = 0; i < Train.size(); i++)
            {
                Train.m_IncomeD[i] = 0L;
            }
            this.addFund((long)unchecked(-(long)Station.countNoYard() * 20L), 1, 1);
            this.addFund((long)unchecked(-(long)Station.countYard() * 2L), 1, 1);
            this.addFund((long)unchecked(-(long)StBuild.count(0) * 60L), 1, 1);
            this.addFund((long)unchecked(-(long)StBuild.count(1) * 20L), 1, 1);
        }
        // On a new month, each train and station loses its value drop between this month and next,
        // taken from assets and booked as expense and loss.
        if (m_iBeforeMonth != 0 && m_iBeforeMonth != calendar.get(2) + 1)
        {
            for (trainIdx = 0; trainIdx < Train.size(); trainIdx++)
            {
                if (Train.isValid(trainIdx) != 0)
                {
                    trainDepreciation = Train.getValue(trainIdx, this.getYM()) - Train.getValue(trainIdx, this.getYM() + 1);
                    m_lAssetsT -= trainDepreciation;
                    this.addSalesExpense(-trainDepreciation);
                    this.addLoss(trainDepreciation);
                }
            }
            for (stationIdx = 0; stationIdx < Station.size(); stationIdx++)
            {
                if (Station.isValid(stationIdx) != 0)
                {
                    stationDepreciation = Station.getValue(stationIdx, this.getYM()) - Station.getValue(stationIdx, this.getYM() + 1);
                    m_lAssetsS -= (long)stationDepreciation;
                    this.addSalesExpense(-(long)stationDepreciation);
                    this.addLoss((long)stationDepreciation);
                }
            }
            m_sdwa[4] = m_sdwa[1];
            m_sdwa[1] = 0;
            m_sdwa[10] = m_sdwa[7];
            m_sdwa[7] = 0;
            for (int i = 0; i < Train.size(); i++)
            {
                Train.m_IncomeM[i] = 0L;
            }
            // A negative m_la[1] is charged 1 percent of itself. Example: -500000 adds -5000.
            if (m_la[1] < 0L)
            {
                this.addFund(m_la[1] / 100L, 1, 1);
            }
            int j = 0;
            while (j < Station.size())
            {
                if (Station.isYard(j) == 0)
                {
                    Station.m_PLM[j] = Station.m_PTM[j];
                    Station.m_PTM[j] = 0;
                }
                j++;
            }
            // Leaving month 3 closes the year: yearly counters shift, the status and account are
            // produced, and the first such close sets m_bCStatus while later ones set m_bAccount.
            if (m_iBeforeMonth == 3)
            {
                m_sdwa[5] = m_sdwa[2];
                m_sdwa[2] = 0;
                m_sdwa[11] = m_sdwa[8];
                m_sdwa[8] = 0;
                for (int i = 0; i < Train.size(); i++)
                {
                    Train.m_IncomeY[i] = 0L;
                }
                long status = this.putStatus();
                this.putAccount();
                m_la[11] = 0L;
                m_la[12] = 0L;
                m_iAccountWait = 20000;
                if (m_bCStatus != 0)
                {
                    m_bAccount = 1;
                }
                else
                {
                    m_bCStatus = 1;
                }
                result = 1;
                if (m_iCapitalState == 4 && status < 0L)
                {
                    m_iCapitalState = 5;
                }
            }
            // Leaving month 5 pays out m_la[13] and then calls setFund().
            if (m_iBeforeMonth == 5)
            {
                this.addFund(-m_la[13], 1, 0);
                this.setFund();
            }
        }
        // These must be stored last, because every rollover test above compares against the
        // previous call's values.
        m_iBeforeSecond = calendar.get(6);
        m_iBeforeMinute = calendar.get(5);
        m_iBeforeHour = calendar.get(4);
        m_iBeforeDay = calendar.get(3);
        m_iBeforeMonth = calendar.get(2) + 1;
        m_iBeforeYear = calendar.get(1) - 1969;
        return result;
    }
    /// <summary>
    /// Uses a fresh calendar, not the shared one from getCalendar, so the clock display is left
    /// alone. cnt is converted exactly as getMS does.
    /// </summary>
    public void getTimeString(ref J_String a, long cnt)
    {
        Calendar calendar = null;
        calendar = Calendar.getInstance();
        long timeInMillis = unchecked(cnt * 1000L / 60L);
        calendar.setTimeInMillis(timeInMillis);
        this.getTimeString_main(ref a, calendar);
    }
    /// <summary>
    /// Drops fields as the text width shrinks: four at 25 or more, three at 23 or 24, and two below
    /// that.
    /// </summary>
    public void getTimeString_main(ref J_String a, Calendar c)
    {
        int textWidth = getTextWidth();
        if (textWidth >= 25)
        {
            this.createTimeString(ref a, c.get(4), c.get(5), c.get(6), c.get(7));
        }
        else
        {
            if (textWidth >= 23)
            {
                this.createTimeString(ref a, c.get(4), c.get(5), c.get(6));
            }
            else
            {
                this.createTimeString(ref a, c.get(4), c.get(5));
            }
        }
    }
    public char[] getTimeChars_main(Calendar c)
    {
        char[] result;
        int textWidth = getTextWidth();
        if (textWidth >= 25)
        {
            result = this.createTimeChars(c.get(4), c.get(5), c.get(6), c.get(7));
        }
        else
        {
            if (textWidth >= 23)
            {
                result = this.createTimeChars(c.get(4), c.get(5), c.get(6));
            }
            else
            {
                result = this.createTimeChars(c.get(4), c.get(5));
            }
        }
        return result;
    }
    /// <summary>
    /// Appends a dot and one digit of ms/100 to the three-field string, padded with 48 ('0').
    /// Example: ms=473 adds ".4".
    /// </summary>
    public void createTimeString(ref J_String a, int h, int m, int s, int ms)
    {
        J_String timeString = null;
        this.createTimeString(ref timeString, h, m, s);
        timeString += ".";
        J_String msString = default(J_String);
        this.IntToJString(ref msString, ms / 100, 1, (sbyte)48);
        timeString += msString;
        a = new J_String(timeString);
    }
}
