/*
 * Builds and pays for map structures on MainCanvas (tunnel and surface rail, rail laid through
 * constructMorido, stations and station-premises buildings) and plans trips between two map
 * points. Construction methods register objects with helpers such as Rail, Station and Heisoku,
 * stamp cell types with setMapTyp, add the cost to one asset total (m_lAssetsE, m_lAssetsL or
 * m_lAssetsS) and subtract it through addFund. createDestination tries a walk first, then a train
 * route between nearby stations, then a road route through crossings, registering each leg as a
 * Transfer and removing earlier legs when a later one fails. createTransferW builds walk legs with
 * a breadth-first wave on the shared m_sbaMapWork grid. The pending start and end points (m_iF*,
 * m_iN*) feed the overloads that take no coordinates.
 */
using System;

using jp.sytelio.free;
using nstu;
using jp.sytelio.free.stk;

partial class MainCanvas : CanvasEx {

    /// <summary>
    /// Lays rail from the pending start (m_iF*) to the pending end (m_iN*), then moves the start to
    /// that end, projects a new end one equal step further, clamps it and the scroll point into the
    /// map, and charges m_sqwCost.
    /// </summary>
    public void constructTunnel() { //トンネル登録
        int i;
        int[] adwaW = null;
        // The result is a flat list of Z, Y, X triples; each pair of consecutive triples is one
        // segment.
        adwaW = Sub.divisionMesh(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX); //相対で線形を引く
        int mk, my, mx, mZ, nx, nZ;
        int gt = 0;

        // Triple i is the segment start and triple i+3 its end, so n triples give n-1 segments and
        // fewer than two triples add no rail.
        for (i = 0; i < adwaW.Length - 3; i += 3) {
            short wr;
            int mZ_my_mx;

            mZ = adwaW[i + 0];
            my = adwaW[i + 1];
            mx = adwaW[i + 2];

            mZ_my_mx = adwaW[i + 3];
            nx = adwaW[i + 4];
            nZ = adwaW[i + 5];

            // The test below picks the segment type: if the ground at either end is less than 50
            // above that end's rail Z, gt becomes 2, otherwise 3.
            wr = 0;
            //接続したブロックはトンネルなので、Z座標のチェックを行う
            if (Map.getZ_RYX(my, mx) < mZ + 50 || Map.getZ_RYX(nx, nZ) < mZ_my_mx + 50) {
                // Cells are stamped only when the type switches from 3 to 2; gt 0 means this is
                // the first segment and gt 2 means no switch.
                switch (gt) {
                    case 0:
                    case 2:
                        break;
                    default:
                        // adwaW[i-2] and adwaW[i-1] are the previous triple's Y and X; using both
                        // (sum-1)/2 and sum/2 stamps the 2x2 cells around the midpoint. With
                        // Map.m_ms = 1, Y values 100 and 100 give rows 99 and 100.
                        setMapTyp((adwaW[i - 2 + 0] + my - 1) / 2 / Map.m_ms, (adwaW[i - 2 + 1] + mx - 1) / 2 / Map.m_ms, 52); //Tunnel1からくる場合だけ、顔を付ける
                        setMapTyp((adwaW[i - 2 + 0] + my - 1) / 2 / Map.m_ms, (adwaW[i - 2 + 1] + mx) / 2 / Map.m_ms, 52); //Tunnel1からくる場合だけ、顔を付ける
                        setMapTyp((adwaW[i - 2 + 0] + my) / 2 / Map.m_ms, (adwaW[i - 2 + 1] + mx - 1) / 2 / Map.m_ms, 52); //Tunnel1からくる場合だけ、顔を付ける
                        setMapTyp((adwaW[i - 2 + 0] + my) / 2 / Map.m_ms, (adwaW[i - 2 + 1] + mx) / 2 / Map.m_ms, 52); //Tunnel1からくる場合だけ、顔を付ける
                        break;
                }
                gt = 2; //Tunnel2
            } else {
                // A switch from type 2 to 3 is remembered so the stamping happens after this
                // segment's rail is added.
                if (gt == 2) { //Tunnel2からくる場合
                    wr = 1;
                }
                gt = 3; //Tunnel3
            }
            // Every segment gets rail of its own type, at the speed m_iRailSpd.
            addRail(gt, m_iRailSpd, mZ, my, mx, mZ_my_mx, nx, nZ);
            if (wr != 0) { //Tunnel2からくる場合だけ、顔を付ける
                // These cells surround the midpoint of the current segment's start (my, mx) and
                // end (nx, nZ).
                setMapTyp((my + nx - 1) / 2 / Map.m_ms, (mx + nZ - 1) / 2 / Map.m_ms, 52);
                setMapTyp((my + nx - 1) / 2 / Map.m_ms, (mx + nZ) / 2 / Map.m_ms, 52);
                setMapTyp((my + nx) / 2 / Map.m_ms, (mx + nZ - 1) / 2 / Map.m_ms, 52);
                setMapTyp((my + nx) / 2 / Map.m_ms, (mx + nZ) / 2 / Map.m_ms, 52);
            }
        }

        // The step is taken before m_iF* is overwritten; for example start Y 10 and end Y 30 give
        // ty 20.
        int ty = m_iNY - m_iFY;
        int tx = m_iNX - m_iFX;

        // The finished end becomes the next start, so repeated calls chain segments.
        m_iFZ = m_iNZ;
        m_iFY = m_iNY;
        m_iFX = m_iNX;
        // m_iFZ already equals m_iNZ here, so this yields m_iNZ; Y and X move one more step, e.g.
        // end Y 30 plus ty 20 gives 50.
        m_sdwa[12] = (m_iNZ + m_iNZ - m_iFZ); //終点Z
        m_sdwa[13] = (m_iNY + ty); //終点Y
        m_sdwa[14] = (m_iNX + tx); //終点X
        m_sdwa[15] = m_sdwa[15] + ty; //Ｃ座標
        m_sdwa[16] = m_sdwa[16] + tx; //Ｂ座標

        //終点をマップ内に収める
        if (m_sdwa[13] < jp.sytelio.free.stk.MapBase.m_my * m_swa[6]) {
            // The projected end is clamped to the range m_swa[6] to map size times m_swa[6], upper
            // bound first; with m_swa[6] = 10 and MapBase.m_my = 100, 1050 becomes 1000 and 4
            // becomes 10. The locals are reused as scratch.
            mk = m_sdwa[13];
        } else {
            mk = jp.sytelio.free.stk.MapBase.m_my * m_swa[6];
        }
        m_sdwa[13] = mk;
        if (m_sdwa[14] < jp.sytelio.free.stk.MapBase.m_mx * m_swa[6]) {
            my = m_sdwa[14];
        } else {
            my = jp.sytelio.free.stk.MapBase.m_mx * m_swa[6];
        }
        m_sdwa[14] = my;
        if (m_sdwa[13] > m_swa[6]) {
            mx = m_sdwa[13];
        } else {
            mx = m_swa[6];
        }
        m_sdwa[13] = mx;
        if (m_sdwa[14] > m_swa[6]) {
            mZ = m_sdwa[14];
        } else {
            mZ = m_swa[6];
        }
        m_sdwa[14] = mZ;

        //スクロール座標を修正しなきゃだめ！
        if (m_sdwa[15] < jp.sytelio.free.stk.MapBase.m_my * m_swa[6]) {
            // The scroll point in m_sdwa[15] and m_sdwa[16] gets the same clamp.
            nx = m_sdwa[15];
        } else {
            nx = jp.sytelio.free.stk.MapBase.m_my * m_swa[6];
        }
        m_sdwa[15] = nx;
        if (m_sdwa[16] < jp.sytelio.free.stk.MapBase.m_mx * m_swa[6]) {
            nZ = m_sdwa[16];
        } else {
            nZ = jp.sytelio.free.stk.MapBase.m_mx * m_swa[6];
        }
        m_sdwa[16] = nZ;
        if (m_sdwa[15] > m_swa[6]) {
            mk = m_sdwa[15];
        } else {
            mk = m_swa[6];
        }
        m_sdwa[15] = mk;
        if (m_sdwa[16] > m_swa[6]) {
            my = m_sdwa[16];
        } else {
            my = m_swa[6];
        }
        m_sdwa[16] = my;

        // The put-rail markers hold the new start and the clamped projected end.
        m_iPutRailFZ = m_iFZ;
        m_iPutRailFY = m_iFY;
        m_iPutRailFX = m_iFX;
        m_iPutRailTZ = (int)m_sdwa[12];
        m_iPutRailTY = (int)m_sdwa[13];
        m_iPutRailTX = (int)m_sdwa[14];
        // The old scroll values are saved before m_la is shifted by the step scaled by m_swa[6] *
        // 10.
        m_lSCY = m_la[15];
        m_lSCX = m_la[16];

        m_la[15] = m_la[15] + ty * m_swa[6] * 10; //Ｃ座標
        m_la[16] = m_la[16] + tx * m_swa[6] * 10; //Ｂ座標
        // The asset total rises by the same amount the fund drops.
        m_lAssetsE = m_lAssetsE + m_sqwCost;
        addFund( -m_sqwCost, 1, 1); //建設する
    }

    /// <summary>
    /// Sets sea level z on every cell overlapping the 100-unit square from (y, x), then rechecks
    /// cell types around each.
    /// </summary>
    public void changeSeaLevel(int z, int y, int x) { //座標に海抜を設定していく(100mと100mの範囲内で)
        int i;
        int j;

        // Rows run from the cell holding y while the cell start is below y + 100; with m_swa[6] =
        // 50 and y = 120, rows 2, 3 and 4.
        for (i = y / m_swa[6]; i * m_swa[6] < y + 100; i++) {
            for (j = x / m_swa[6]; j * m_swa[6] < x + 100; j++) {
                Map.setSLv(i, j, (short)(z));
                // Each changed cell and its upper, left and upper-left neighbours go through
                // toKusamura.
                toKusamura(i - 1, j - 1);
                toKusamura(i - 1, j);
                toKusamura(i, j - 1);
                toKusamura(i, j);
            }
        }
    }

    /// <summary>
    /// Changes type 5 to type 4 only where Map.isHorizontal returns 0; any other cell is left as it
    /// is.
    /// </summary>
    public void toKusamura(int my, int mx) {
        if (jp.sytelio.free.stk.MapBase.getTyp(my, mx) == (short)5 && Map.isHorizontal(my, mx) == 0) {
            jp.sytelio.free.stk.MapBase.setTyp(my, mx, 4);
        }
    }

    /// <summary>
    /// Adds rail with explicit ends and type, then sets m_iFY to -1; nothing is charged here.
    /// </summary>
    public void constructRail(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx) { //地上(番号、速度、始点Z、始点Y、始点X、終点Z、終点Y、終点X)
        addRail(typ, spd, fz, fy, fx, tz, ty, tx);
        m_iFY = -1;
    }

    public void constructRail() { //地上(始点Z、始点Y、始点X、終点Z、終点Y、終点X)
        int cost;

        // extendRail returns the cost, which is booked as rail assets and debited from the fund.
        cost = extendRail(1, m_iFT);
        m_lAssetsE = m_lAssetsE + cost;
        addFund( -(cost), 0, 0);
    }

    /// <summary>
    /// Runs constructMorido over the span first, then adds the rail and books the cost of each new
    /// rail entry into m_lAssetsE; addFund is not called here.
    /// </summary>
    public void constructRailMorido(int typ, int spd, int fy, int fx, int ty, int tx) {
        int i;
        constructMorido(fy, fx, ty, tx);
        // The size is read before addRail so the loop below starts at the first new entry.
        int first = Rail.size();
        addRail(typ, spd, fy, fx, ty, tx);
        // Only the rail entries that this call created are added to the assets here.
        for (i = first; i < Rail.size(); i++) {
            // Each entry's cost comes from its length in cm and its speed.
            long cost = getRailCost(Rail.length_cm(i), (int)Rail.m_spd[i]);
            m_lAssetsE = m_lAssetsE + cost;
        }
    }

    /// <summary>
    /// Returns the new station index, or -1 if the cell is negative or Station.addStBuild refuses.
    /// </summary>
    public int constructStation(byte yard, int my, int mx, int si, int rank) { //(停車場？,駐my,駐mx,ST号,ランク)
        int istindex;
        int ret;
        if (my < 0 || mx < 0) {
            return -1;
        }
        //建設工事
        istindex = Station.addStBuild(yard, my, mx, si, getYM());
        // On refusal nothing has been removed, stamped or charged yet.
        if (istindex == -1) {
            return -1;
        }

        Building.remove(my, mx); //建物削除

        // Land is bought only when isJisya returns 0.
        if (isJisya(my, mx) == 0) {
            long tochi = getLandValue_myx(my, mx);
            m_lAssetsL = m_lAssetsL + tochi;
            addFund( -(tochi), 0, 0); //土地費
        }

        // Rank 0 stamps type 27, any other rank type 69.
        int sz = 27; //ドアーマンが立った停車場
        if (rank != 0) {
            sz = 69; //お立ち台がある停車場
        }
        setMapTyp(my, mx, sz, 1);
        m_lAssetsS = m_lAssetsS + StBuild.getCost(rank);
        addFund( -(StBuild.getCost(rank)), 0, 0); //設備費

        clearGroundID(my, mx);

        //道路拡張の地下街
        if (Map.isTrain(getMapTyp(my + 1, mx)) != 0) {
            // The first adjacent train cell, checked below, above, right, then left, moves the
            // point one cell away from it; e.g. a train cell at my+1 gives my-1. With none, the
            // point stays.
            my = my - 1;
        } else if (Map.isTrain(getMapTyp(my - 1, mx)) != 0) {
            my = my + 1;
        } else if (Map.isTrain(getMapTyp(my, mx + 1)) != 0) {
            mx = mx - 1;
        } else if (Map.isTrain(getMapTyp(my, mx - 1)) != 0) {
            mx = mx + 1;
        }
        // One road-extension entry goes out in each of the four directions from that point.
        RoadExtend.add(istindex, my, mx, -1, 0);
        RoadExtend.add(istindex, my, mx, 0, -1);
        RoadExtend.add(istindex, my, mx, 1, 0);
        RoadExtend.add(istindex, my, mx, 0, 1);

        ret = istindex;
        return ret;
    }

    /// <summary>
    /// Uses the first station found around the cell, or -1 if none, as the station number.
    /// </summary>
    public int constructStation(byte yard, int my, int mx, int rank) { //(停車場？,駐my,駐mx,ランク)
        int[] adwaW = null;
        adwaW = searchStIndexNeighbor(my, mx); //(my ,mx)の近隣座標にある駅の一覧

        int wk = -1;
        if (adwaW.Length > 0) { //もし駅があれば
            wk = adwaW[0];
        }

        int ret = constructStation(yard, my, mx, wk, rank);
        return ret;
    }

    public int constructStation() { //停車場登録
        int i;
        i = 0;
        // Command 2010 gives rank 1, otherwise rank 0; the cell comes from m_swa[4] and m_swa[5].
        if (m_iCmdNow == 2010) { //地下鉄
            i = 1;
        }

        int ret = constructStation(0, m_swa[4], m_swa[5], i);

        return ret;
    }

    /// <summary>
    /// Collects station indexes for the 3x3 cells around (my, mx) in row order from upper-left; the
    /// caller above takes the first.
    /// </summary>
    public int[] searchStIndexNeighbor(int my, int mx) { //(my ,mx)の$(近隣3駐)座標(3駐)にある駅の$(TS)一覧
        int[] adwaW = null;
        adwaW = new int[0];
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my - 1, mx - 1)); //(my ,mx)の$(近隣3駐)座標(3駐)にある駅の$(TS)
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my - 1, mx));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my - 1, mx + 1));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my, mx - 1));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my, mx));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my, mx + 1));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my + 1, mx - 1));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my + 1, mx));
        adwaW = TUJLib.arrayadd(adwaW, Station.searchStIndex_myx(my + 1, mx + 1));
        int[] ret = adwaW;
        return ret;
    }

    /// <summary>
    /// Returns the new index, or the negative value from Heisoku.addFoBuild unchanged, in which
    /// case nothing is stamped or charged.
    /// </summary>
    public int constructFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx, int si, int fi) { //駅構内登録(停車場Ｃ座標,始点Z,始点Y,始点X,終点Z,終点Y,終点X,駅の駅号)
        int ifbindex;
        int ret;
        long fobkk;

        ifbindex = Heisoku.addFoBuild(yard, fz, fy, fx, tz, ty, tx, si, fi, getYM());
        if (ifbindex < 0) {
            ret = ifbindex;
        } else {
            if (yard != 0) { // 停車場のとき
                // The building's cells become type 9 when yard is nonzero, else type 8.
                setMapTyp(FoBuild.getUseMesh(ifbindex), 9, 1);
            } else {
                setMapTyp(FoBuild.getUseMesh(ifbindex), 8, 1);
            }

            fobkk = FoBuild.getCost(ifbindex);
            m_lAssetsS = m_lAssetsS + fobkk;
            addFund( -(fobkk), 0, 0);
            ret = ifbindex;
        }
        return ret;
    }

    public int constructFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx) { //駅構内登録
        int i;
        // Station and second number default to -1.
        i = constructFoBuild(yard, fz, fy, fx, tz, ty, tx, -1, -1);
        return i;
    }

    public int constructFoBuild(byte yard, int fy, int fx, int ty, int tx) { //駅構内登録
        int i;
        // Each end's Z is the ground height at that cell.
        i = constructFoBuild(yard, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx, -1, -1);
        return i;
    }

    public int constructFoBuild(byte yard) { //駅構内登録
        int i;
        // Uses the pending start and end points.
        i = constructFoBuild(yard, m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);
        return i;
    }

    /// <summary>
    /// Each origin bf owns eight slots in Block.m_swaDH; bf = 3 scans entries 24 to 31 and returns
    /// the first destination whose BI field 1 equals bt, else -1.
    /// </summary>
    public int searchDestinationH(int bf, int bt) { //(現地*８＋駅号)Ｈ
        int i;
        for (i = 0; i < 8; i++) {
            int j = Block.m_swaDH[bf * 8 + i];
            if (bt == Destination.getBI(j, 1)) {
                return j;
            }
        }
        return -1;
    }

    /// <summary>
    /// Same scan over Block.m_swaDO.
    /// </summary>
    public int searchDestinationO(int bf, int bt) { //(現地*８＋駅号)Ｏ
        int i;
        for (i = 0; i < 8; i++) {
            int j = Block.m_swaDO[bf * 8 + i];
            if (bt == Destination.getBI(j, 1)) {
                return j;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns a Destination index, -4000 when the transfer limit is hit without force, or -1 when
    /// no route can be made.
    /// </summary>
    public int createDestination(int fmy, int fmx, int tmy, int tmx, byte walk, byte car, byte force) { //(始点my,始点mx,終点my,終点mx,歩かせる,車使う,強制)
        int[] adwaW = null;
        int osex, oO, odwa, oex, osexI, oexI, owa, oI, omnsIcg, oIg, oIec;
        int[] dwa = null;
        int oa, ob;
        int mnsI, mng, ow, og;
        int offv;
        int oh, oi, m, n;
        int t, u, v, w, ab, ad;
        int[] adwa = null, adwaa = null, offb = null, offwaa = null, offwa1 = null;
        int psch;

        if (force == 0 && Transfer.isMax() != 0) { //探索上限
            return -4000;
        }

        // Cell coordinates are scaled by m_swa[6] because createTransferW divides them back; with
        // walk 0 it only checks range.
        adwaW = createTransferW(0, fmy * m_swa[6], fmx * m_swa[6], tmy * m_swa[6], tmx * m_swa[6], walk);
        if (adwaW != null) {
            // A destination in walking range but with walking off is refused, so trains and roads
            // are not tried.
            if (walk != 0) {
                return Destination.add(fmy, fmx, tmy, tmx, adwaW); //行き先登録
            }
            return -1; //行けまへんで
        }
        //ここから電車の案内

        int w1 = ((9 - m_sba[17]) * 5);
        // The station search radius is (9 - m_sba[17]) * 5, e.g. 30 when m_sba[17] is 3.
        adwa = Station.getStList(fmy, fmx, w1);
        adwaa = Station.getStList(tmy, tmx, w1);

        // The first station pair with a train route is used; the method returns inside the loop
        // whether its walk legs succeed or not.
        for (v = 0; v < adwa.Length; v++) {
            for (t = 0; t < adwaa.Length; t++) {
                n = adwa[v];
                m = adwaa[t];

                offwaa = Train.searchRoute(n, m); //案内行程
                if (offwaa == null) {
                    continue;
                }

                // The trip is three legs: walk to station n, train from n to m, walk from m to the
                // target.
                adwaW = new int[3];
                dwa = createTransferW(1, fmy * m_swa[6], fmx * m_swa[6], (int)(Station.m_y[n] * m_swa[6]), (int)(Station.m_x[n] * m_swa[6]), 1);
                if (dwa == null) {
                    return -1;
                }
                adwaW[0] = dwa[0];
                dwa = createTransferW(1, (int)(Station.m_y[m] * m_swa[6]), (int)(Station.m_x[m] * m_swa[6]), tmy * m_swa[6], tmx * m_swa[6], 1);
                if (dwa == null) {
                    // Legs already registered are removed before failing.
                    Transfer.remove(adwaW[0]);
                    return -1;
                }
                adwaW[2] = dwa[0];
                adwaW[1] = Transfer.add(6, (int)Station.m_y[n], (int)Station.m_x[n], (int)Station.m_y[m], (int)Station.m_x[m], offwaa);
                if (adwaW[1] < 0) {
                    Transfer.remove(adwaW[0]);
                    Transfer.remove(adwaW[2]);
                    return -1;
                }
                psch = Destination.add(fmy, fmx, tmy, tmx, adwaW);
                // When the table answers -2 and force is set, renewDestination(1) runs and the add
                // is tried once more.
                if (psch == -2 && force != 0) {
                    renewDestination(1);
                    psch = Destination.add(fmy, fmx, tmy, tmx, adwaW);
                }
                return psch;
            }
        }
        if (car == 0) {
            return -1; //闇雲に探索できません
        }
        // Road search is skipped when the Manhattan distance exceeds 1000 cells.
        if (abs(fmy - tmy) + abs(fmx - tmx) > 1000) {
            return -1; //闇雲は無駄です
        }

        //ここから道路
        og = Map.searchRoadNei4(fmy, fmx, 0);
        // og and ow are direction indexes of a road next to each end; Sub.getVY4 and getVX4 turn
        // them into offsets.
        ow = Map.searchRoadNei4(tmy, tmx, 0);

        if (og < 0) {
            return -1;
        }
        if (ow < 0) {
            return -1;
        }

        osex = fmy + Sub.getVY4(og);
        osexI = fmx + Sub.getVX4(og);
        oexI = tmy + Sub.getVY4(ow);
        owa = tmx + Sub.getVX4(ow);

        offb = Crossing.getViaList(osex, osexI, oexI, owa);
        if (offb == null) {
            return -1; //仕方ないよ
        }

        // In offb, entries 1 to Length-2 are crossing indexes and the last entry is a direction
        // from the final crossing.
        oex = offb[offb.Length - 1];
        oO = offb[1];
        odwa = offb[offb.Length - 2];
        oI = Crossing.m_my[oO];
        omnsIcg = Crossing.m_mx[oO];

        oIg = Crossing.m_my[odwa];
        oIec = Crossing.m_mx[odwa];
        mnsI = oIg + Sub.getVY4(oex);
        ob = oIec + Sub.getVX4(oex);

        u = Route.add(fmy, fmx, osex, osexI);
        if (u < 0) {
            return -1;
        }

        // Leg one (type 2) goes from the origin to its road cell; each later failure removes every
        // leg registered before it.
        int offc = Transfer.add(2, fmy, fmx, osex, osexI, u, -2);
        if (offc < 0) {
            return -1;
        }

        w = Route.add(osex, osexI, oI, omnsIcg);
        if (w < 0) {
            Destination.removeTransfer(offc);
            return -1;
        }

        offv = Transfer.add(3, osex, osexI, oI, omnsIcg, w, -2);
        if (offv < 0) {
            Route.remove(w);
            Destination.removeTransfer(offc);
            return -1;
        }
        offwa1 = new int[0];
        // Consecutive crossings are joined; with Length 5, offb[1] to offb[2] and offb[2] to
        // offb[3].
        for (oa = 1; oa < offb.Length - 2; oa++) {
            v = Route.add(Crossing.m_my[offb[oa]], Crossing.m_mx[offb[oa]], Crossing.m_my[offb[oa + 1]], Crossing.m_mx[offb[oa + 1]]);
            if (v < 0) {
                Transfer.removeRoute(offwa1);
                Destination.removeTransfer(offc);
                Destination.removeTransfer(offv);
                return -1;
            }
            offwa1 = TUJLib.aht(offwa1, v);
        }

        oi = Transfer.add(5, oI, omnsIcg, oIg, oIec, offwa1);
        if (oi < 0) {
            Destination.removeTransfer(offc);
            Destination.removeTransfer(offv);
            return -1;
        }

        mng = Route.add(oIg, oIec, mnsI, ob);
        // The arguments read mnsI as a coordinate before it is overwritten with the route index.
        mnsI = Route.add(mnsI, ob, oexI, owa);
        if (mng < 0 || mnsI < 0) {
            Destination.removeTransfer(offc);
            Destination.removeTransfer(offv);
            Destination.removeTransfer(oi);
            return -1;
        }

        // Type 4 covers the last crossing to the road cell beside the target, by two routes.
        oh = Transfer.add(4, oIg, oIec, oexI, owa, mng, mnsI);
        if (oh < 0) {
            Destination.removeTransfer(offc);
            Destination.removeTransfer(offv);
            Destination.removeTransfer(oi);
            return -1;
        }

        ab = Route.add(oexI, owa, tmy, tmx);
        if (ab < 0) {
            Destination.removeTransfer(offc);
            Destination.removeTransfer(offv);
            Destination.removeTransfer(oi);
            Destination.removeTransfer(oh);
            return -1;
        }

        ad = Transfer.add(2, oexI, owa, tmy, tmx, ab, -2);
        if (ad < 0) {
            Destination.removeTransfer(offc);
            Destination.removeTransfer(offv);
            Destination.removeTransfer(oi);
            Destination.removeTransfer(oh);
            return -1;
        }

        // The five legs, in travel order, form the destination.
        adwaW = new int[5];
        adwaW[0] = offc;
        adwaW[1] = offv;
        adwaW[2] = oi;
        adwaW[3] = oh;
        adwaW[4] = ad;
        int offa1 = Destination.add(fmy, fmx, tmy, tmx, adwaW);
        return offa1;
    }

    public int createDestination(int f, int t, byte walk, byte car, byte force) { //(建物id,建物id,歩かせる,車使う,強制)
        int i;

        // A trip from a building to itself or with a negative id returns -1.
        if (f == t || f < 0 || t < 0) { //同じ建物行きは禁止
            i = -1;
        } else {
            i = createDestination((int)Building.obj[f].m_my, (int)Building.obj[f].m_mx, (int)Building.obj[t].m_my, (int)Building.obj[t].m_mx, walk, car, force);
        }

        return i;
    }

    /// <summary>
    /// Finds a 4-way walking path between two points and registers it as one Transfer; returns an
    /// 8-slot array with the index in slot 0 and -1 elsewhere, an empty array when make is 0 and
    /// the target is in range, or null.
    /// </summary>
    public int[] createTransferW(int typ, int fy, int fx, int ty, int tx, byte make) { //相対で線形を引く
        int alt;
        int big;
        int iI;
        int isdwa;
        int isdwacsp;
        int isdwacsp1;
        sbyte[] la;
        int[] wa;
        int[] wa1;
        int[] adwa;
        int wd;
        int fZ;
        int y;
        int bottom;
        int right;
        int lseast;
        int lssouth;
        int x;
        int width;
        int[] adwaW = null;

        la = null;
        wa = null;
        wa1 = null;
        width = fy / m_swa[6];
        x = fx / m_swa[6];
        lseast = ty / m_swa[6];
        lssouth = tx / m_swa[6];

        // The step limit is (7 - m_sba[17]) * 16, e.g. 80 for m_sba[17] = 2; a larger Manhattan
        // distance fails at once.
        int mps = ((7 - m_sba[17]) * 16);
        if (abs(width - lseast) + abs(x - lssouth) > mps) {
            return null;
        }
        if (make == 0) {
            adwaW = new int[0];
            return adwaW;
        }

        fZ = width;
        y = x;
        bottom = width;
        right = x;
        // The shared work grid is reused and zeroed, or made on first use with m_swa[0] rows of
        // m_swa[1] cells.
        if (m_sbaMapWork != null) {
            System.Array.Clear(m_sbaMapWork, 0, m_sbaMapWork.Length);
        } else {
            m_sbaMapWork = new sbyte[m_swa[0] * m_swa[1]];
        }
        la = m_sbaMapWork;
        // The start cell is 1 and 0 marks an unvisited cell; no cell is treated as blocked.
        la[width * m_swa[1] + x] = (sbyte)1;
        //値１からカウントスタート
        for (iI = 1; iI < mps; iI++) {
            // Pass iI scans a box grown one cell per pass from the start and gives each zero
            // neighbour of a cell holding iI the value iI + 1.
            for (alt = fZ; alt <= bottom; alt++) {
                for (big = y; big <= right; big++) {
                    if (la[alt * m_swa[1] + big] != iI) {
                        continue;
                    }
                    wd = (alt - 1) * m_swa[1] + big;
                    if (alt > 0 && la[wd] == 0) {
                        la[wd] = (sbyte)(iI + 1); //値を+1にしておく
                    }
                    isdwacsp1 = (alt + 1) * m_swa[1] + big;
                    if (alt < m_swa[0] - 1 && la[isdwacsp1] == 0) {
                        la[isdwacsp1] = (sbyte)(iI + 1); //値を+1にしておく
                    }
                    isdwacsp = alt * m_swa[1] + big - 1;
                    if (big > 0 && la[isdwacsp] == 0) {
                        la[isdwacsp] = (sbyte)(iI + 1);
                    }
                    isdwacsp = alt * m_swa[1] + big + 1;
                    if (big < m_swa[1] - 1 && la[isdwacsp] == 0) {
                        la[isdwacsp] = (sbyte)(iI + 1);
                    }
                }
            }
            // The wave stops once the target cell has a value.
            isdwa = lseast * m_swa[1] + lssouth;
            if (la[isdwa] > 0) {
                break;
            }
            if (fZ > 0) {
                fZ = fZ - 1;
            }
            if (y > 0) {
                y = y - 1;
            }
            if (bottom < m_swa[0] - 1) {
                bottom = bottom + 1;
            }
            if (right < m_swa[1] - 1) {
                right = right + 1;
            }
        }

        // Reaching the step limit means the target never got a value.
        if (iI == mps) {
            return null;
        }

        // Waypoints are stored as Y, X pairs from the target back toward the start.
        adwa = new int[mps + 2];
        alt = 0;
        adwa[alt] = lseast;
        alt = alt + 1;
        adwa[alt] = lssouth;
        alt = alt + 1;
        iI = lseast;
        isdwacsp = lssouth;
        // Each step follows the longest run of strictly falling values in one direction, ties
        // going up, down, left, right, so waypoints sit only at turns.
        while (iI != width || isdwacsp != x) {
            isdwa = createRoute_len(la, iI, isdwacsp, -1, 0);
            isdwacsp1 = createRoute_len(la, iI, isdwacsp, 1, 0);
            int createi = createRoute_len(la, iI, isdwacsp, 0, -1);
            int createii = createRoute_len(la, iI, isdwacsp, 0, 1);

            wd = (isdwa > isdwacsp1) ? isdwa : isdwacsp1;
            wd = (wd > createi) ? wd : createi;
            wd = (wd > createii) ? wd : createii;
            if (wd == isdwa) {
                iI = iI - isdwa;
            } else if (wd == isdwacsp1) {
                iI = iI + isdwacsp1;
            } else if (wd == createi) {
                isdwacsp = isdwacsp - createi;
            } else {
                isdwacsp = isdwacsp + createii;
            }
            adwa[alt] = iI;
            alt = alt + 1;
            adwa[alt] = isdwacsp;
            alt = alt + 1;
            // A full waypoint buffer ends the search with null.
            if (alt == mps + 2) {
                return null;
            }
        }
        wa = new int[0];
        wa1 = wa;
        // Pairs are read from the start end, so routes are added in travel order; waypoints
        // target, P, start give start to P, then P to target.
        big = alt - 2;
        while (big > 0) {
            isdwa = big;
            int add = Route.add(adwa[isdwa], adwa[isdwa + 1], adwa[isdwa - 2], adwa[isdwa - 1]);
            if (add < 0) {
                Transfer.removeRoute(wa1); //ルート削除
                return null;
            }

            wa1 = TUJLib.aht(wa1, add); //整数配列後追加

            big = big - 2;
        }

        // A -1 ends the route list before it is stored.
        wa1 = TUJLib.aht(wa1, (int) - 1);
        // The transfer keeps the unscaled endpoints; if it fails, its routes are removed.
        iI = Transfer.add(typ, fy, fx, ty, tx, wa1); //片道のみの登録
        if (iI < 0) {
            Transfer.removeRoute(wa1);
            return null;
        }
        wa = new int[8];
        wa[0] = iI;
        fZ = 1;
        while (fZ < 8) {
            wa[fZ] = -1;
            fZ = fZ + 1;
        }
        return wa;
    }

    /// <summary>
    /// Counts how many cells a walk in direction (w, v) can take while each next cell is nonzero
    /// and lower; from values 5, 4, 3, 0 the count is 2.
    /// </summary>
    public int createRoute_len(sbyte[] ma, int y, int x, int w, int v) {
        int i;
        int ret;
        //値が広がっている数
        i = 0;
        while (createRoute_min(ma, y, x, w, v) != 0) {
            i = i + 1;
            y = y + w;
            x = x + v;
        }
        ret = i;
        return ret;
    }

    /// <summary>
    /// Returns 1 when the next cell is inside the grid, nonzero and below the current cell, else 0.
    /// </summary>
    public byte createRoute_min(sbyte[] ma, int y, int x, int w, int v) {
        byte ret;
        int wk;
        int wx;
        sbyte ie;

        wk = y + w;
        wx = x + v;

        if (wk < 0 || wk >= m_swa[0] || wx < 0 || wx >= m_swa[1]) {
            ret = 0;
        } else {
            ie = ma[wk * m_swa[1] + wx];
            if (ie == 0) {
                ret = 0;
            } else if (ie < ma[y * m_swa[1] + x]) {
                ret = 1;
            } else {
                ret = 0;
            }
        }

        return ret;
    }

    // -- データ初期化(すべての座標をtに設定)
    public void setMapTypAll(int t) {
        int i;
        int j;
        // Covers every cell of the m_swa[0] by m_swa[1] grid.
        for (i = 0; i < m_swa[0]; i++) {
            for (j = 0; j < m_swa[1]; j++) {
                setMapTyp(i, j, t);
            }
        }
    }

    /// <summary>
    /// A normal game (m_sba[6] == 0) builds the map once; otherwise it is rebuilt until
    /// createScenarioMap returns nonzero.
    /// </summary>
    public void createMap(int by, int bx) { //整地作成
        if (m_sba[6] == 0) { // NORMAL ゲーム
            createMapMain(by, bx);
        } else { // SCENARIO ゲーム
            do {
                createMapMain(by, bx); //マップ作成依頼
            } while (createScenarioMap() == 0); //Ｍシナリオからマップ作成
        }
    }

}
