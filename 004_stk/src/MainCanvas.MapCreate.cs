/*
 * Generates a random map, and separately sets up a starting rail line on an existing map.
 * createMapMain resets every store and fills all tiles with type 5. It then raises terrain from
 * four random peaks, frames the map edge, scatters type 6 tiles, lays a road network outward from
 * a central tile and places up to 288 buildings. The road walkers work in road coordinates, where
 * a tile spans m_swa[6] units, and lay the tile under the midpoint of each step. createRoad_main
 * gives each road a type of 11 or 53 plus pow_2 terms for its road neighbours. m_swa (extent in
 * [0],[1], cursor in [4],[5], tile size in [6]) and m_iIdx are shared across these steps.
 */
using System;
using dratanix;
using nstu;
using jp.sytelio.free.stk;

partial class MainCanvas : CanvasEx {

   	 //---------------------------------
    //		実装
    //---------------------------------
	public void createMapMain(int by, int bx)
	{
		System.GC.Collect();
		// Every store is reset before anything is written, so a second call starts from an empty
		// map; Map takes its extent and tile size from m_swa.
		Map.init(this.m_swa[0], this.m_swa[1], this.m_swa[6], this.m_swa[7]);
		Block.init(by * bx);
		RoadCross.init();
		Crossing.init(0);
		Building.init();
		this.setFund(10000000L);
		int iy = 0;
		// Clears every block value on the Sub.m_iBY by Sub.m_iBX block grid before terrain is
		// built.
		while (iy < Sub.m_iBY)
		{
			int ix = 0;
			while (ix < Sub.m_iBX)
			{
				this.setMapVal_byx(iy, ix, 0);
				ix++;
			}
			iy++;
		}
		// Type 5 is the blank ground that later steps test for when they place forest, the start
		// tile and buildings.
		this.setMapTypAll(5);
		int[] uar1 = null;
		RoadCross roadCross = null;
		// With this title window setting, generation ends here and leaves a flat map of type 5
		// with no roads or buildings.
		if (TUWnd2.m_ia2Pos[this.m_iWndTitleHajime] == 2)
		{
			return;
		}
		int my;
		int mx;
		// Rejects any first peak in the middle third of either axis; with m_my = 300, row 150
		// gives 450 / 300 = 1 and is redrawn, while row 90 gives 0 and is kept.
		do
		{
			my = this.RND_get(jp.sytelio.free.stk.MapBase.m_my - 4) + 2;
			mx = this.RND_get(jp.sytelio.free.stk.MapBase.m_mx - 4) + 2;
		}
		while (my * 3 / jp.sytelio.free.stk.MapBase.m_my == 1 || mx * 3 / jp.sytelio.free.stk.MapBase.m_mx == 1);
		// myOfs..myMax and mxOfs..mxMax hold the box of changed cells grown by one and clamped to
		// the map, so each relaxation pass scans only that box.
		int myMax = my;
		int mxMax = mx;
		int myOfs = my;
		int mxOfs = mx;
		int by2 = my;
		int bx2 = mx;
		int iCount = 0;
		// Sets four seeds with heights 2000, 1600, 1200 and 800. Each seed after the first is
		// drawn within 128 cells of the first peak, on a cell Map.isSYX accepts, and outside the
		// middle thirds.
		while (iCount < 4)
		{
			Map.setSLv(by2, bx2, (short)(2000 - iCount * 400));
			myOfs = ((myOfs < by2 - 1) ? myOfs : (by2 - 1));
			myOfs = ((0 <= myOfs) ? myOfs : 0);
			mxOfs = ((mxOfs < bx2 - 1) ? mxOfs : (bx2 - 1));
			mxOfs = ((0 <= mxOfs) ? mxOfs : 0);
			myMax = ((myMax > by2 + 1) ? myMax : (by2 + 1));
			myMax = ((jp.sytelio.free.stk.MapBase.m_my < myMax) ? jp.sytelio.free.stk.MapBase.m_my : myMax);
			mxMax = ((mxMax > bx2 + 1) ? mxMax : (bx2 + 1));
			mxMax = ((jp.sytelio.free.stk.MapBase.m_mx < mxMax) ? jp.sytelio.free.stk.MapBase.m_mx : mxMax);
			do
			{
				by2 = my - 128 + this.RND_get(256);
				bx2 = mx - 128 + this.RND_get(256);
			}
			while (Map.isSYX(by2, bx2) == 0 || by2 * 3 / jp.sytelio.free.stk.MapBase.m_my == 1 || bx2 * 3 / jp.sytelio.free.stk.MapBase.m_mx == 1);
			iCount++;
		}
		this.m_iIdx = 0;
		bool own = true;
		// Repeats whole passes until one changes nothing. A cell is raised when its height plus a
		// step of a quarter of its highest neighbour, capped at Map.m_ms, is still below that
		// neighbour. For example, a neighbour at 2000 gives a step of 500 when Map.m_ms is larger,
		// so a cell at 0 drops by RND_get(500) below 2000, and never below 80.
		while (own)
		{
			own = false;
			int rank = Map.m_ms;
			for (int iny = myOfs; iny <= myMax; iny++)
			{
				for (int ibx = mxOfs; ibx <= mxMax; ibx++)
				{
					int highZ = Map.getNeighborHigh(iny, ibx);
					int height = (highZ / 4 < rank) ? (highZ / 4) : rank;
					if (Map.getZ(iny, ibx) + height < highZ)
					{
						own = true;
						int drop = this.RND_get(height);
						int typ = (80 > highZ - drop) ? 80 : (highZ - drop);
						Map.setSLv(iny, ibx, (short)typ);
						// The tile turns to type 6 when RND_get(1000) falls below its new height,
						// so higher ground becomes type 6 more often and low ground becomes type
						// 4.
						if (this.RND_get(1000) < typ)
						{
							this.setMapTyp(iny, ibx, 6, 1);
						}
						else
						{
							this.setMapTyp(iny, ibx, 4, 1);
						}
						myOfs = ((myOfs < iny - 1) ? myOfs : (iny - 1));
						myOfs = ((0 <= myOfs) ? myOfs : 0);
						mxOfs = ((mxOfs < ibx - 1) ? mxOfs : (ibx - 1));
						mxOfs = ((0 <= mxOfs) ? mxOfs : 0);
						myMax = ((myMax > iny + 1) ? myMax : (iny + 1));
						myMax = ((jp.sytelio.free.stk.MapBase.m_my < myMax) ? jp.sytelio.free.stk.MapBase.m_my : myMax);
						mxMax = ((mxMax > ibx + 1) ? mxMax : (ibx + 1));
						mxMax = ((jp.sytelio.free.stk.MapBase.m_mx < mxMax) ? jp.sytelio.free.stk.MapBase.m_mx : mxMax);
					}
				}
			}
			// Repaints after each pass; m_iIdx counts passes here and is reset to 0 later, where
			// it becomes the building index.
			this.callPaint();
			this.m_iIdx++;
		}
		// The height grid runs from 0 to m_my and m_mx inclusive. The outer ring is set to -20 and
		// the next ring to 30, after relaxation so the frame overrides raised terrain.
		for (int iny = jp.sytelio.free.stk.MapBase.m_my; iny >= 0; iny--)
		{
			Map.setSLv(iny, 0, -20);
			Map.setSLv(iny, jp.sytelio.free.stk.MapBase.m_mx, -20);
		}
		for (int ibx = jp.sytelio.free.stk.MapBase.m_mx; ibx >= 0; ibx--)
		{
			Map.setSLv(0, ibx, -20);
			Map.setSLv(jp.sytelio.free.stk.MapBase.m_my, ibx, -20);
		}
		for (int iny = jp.sytelio.free.stk.MapBase.m_my - 1; iny > 0; iny--)
		{
			Map.setSLv(iny, 1, 30);
			Map.setSLv(iny, jp.sytelio.free.stk.MapBase.m_mx - 1, 30);
		}
		for (int ibx = jp.sytelio.free.stk.MapBase.m_mx - 1; ibx > 0; ibx--)
		{
			Map.setSLv(1, ibx, 30);
			Map.setSLv(jp.sytelio.free.stk.MapBase.m_my - 1, ibx, 30);
		}
		for (int iny = jp.sytelio.free.stk.MapBase.m_my - 1; iny >= 0; iny--)
		{
			// Tile rows and columns end at m_my - 1 and m_mx - 1, so this ring is the outermost
			// ring of tiles, made type 4.
			this.setMapTyp(iny, 0, 4);
			this.setMapTyp(iny, jp.sytelio.free.stk.MapBase.m_mx - 1, 4);
		}
		for (int ibx = jp.sytelio.free.stk.MapBase.m_mx - 1; ibx >= 0; ibx--)
		{
			this.setMapTyp(0, ibx, 4);
			this.setMapTyp(jp.sytelio.free.stk.MapBase.m_my - 1, ibx, 4);
		}
		// Turns cnt + 1 blank tiles into type 6 by a random walk from the first peak with steps of
		// up to 4 tiles per axis; a 256 by 256 map gives 2049. A step off the map jumps to a
		// random tile instead.
		int cnt = jp.sytelio.free.stk.MapBase.m_my * jp.sytelio.free.stk.MapBase.m_mx / 32;
		int iydx = my;
		int idbx = mx;
		while (cnt >= 0)
		{
			int iAdy = iydx - this.RND_get(9) + 4;
			int iAdx = idbx - this.RND_get(9) + 4;
			if (Map.isMYX(iAdy, iAdx) != 0)
			{
				iydx = iAdy;
				idbx = iAdx;
				if (this.getMapTyp(iydx, idbx) == 5)
				{
					this.setMapTyp(iydx, idbx, 6, 1);
					cnt--;
				}
			}
			else
			{
				iydx = this.RND_get(jp.sytelio.free.stk.MapBase.m_my);
				idbx = this.RND_get(jp.sytelio.free.stk.MapBase.m_mx);
			}
		}
		// The start tile is drawn from the middle third of each axis until it is blank. It becomes
		// the cursor, and its centre goes into m_sdwa[13] and m_sdwa[14]; with tile size 16, tile
		// (100,120) gives (1608,1928).
		do
		{
			this.m_swa[4] = (short)(this.RND_get(this.m_swa[0] / 3) + this.m_swa[0] / 3);
			by2 = (int)this.m_swa[4];
			this.m_swa[5] = (short)(this.RND_get(this.m_swa[1] / 3) + this.m_swa[1] / 3);
			bx2 = (int)this.m_swa[5];
		}
		while (jp.sytelio.free.stk.MapBase.getTyp(by2, bx2) != 5);
		this.m_sdwa[13] = (int)this.m_swa[4] * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		this.m_sdwa[14] = (int)this.m_swa[5] * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		int y = by2 * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		int x = bx2 * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		// The four arms leave the start tile from the midpoints of its east, south, west and north
		// edges. Each returns its end point and heading, so uar holds 16 ints in arm order.
		this.createRoad(by2, bx2, 0);
		int[] uar = this.createMap_extendRoadN(y, x + (int)this.m_swa[6] / 2, 0, 1);
		uar = TUJLib.arrayadd(uar, this.createMap_extendRoadN(y + (int)this.m_swa[6] / 2, x, 1, 0));
		uar = TUJLib.arrayadd(uar, this.createMap_extendRoadN(y, x - (int)this.m_swa[6] / 2, 0, -1));
		uar = TUJLib.arrayadd(uar, this.createMap_extendRoadN(y - (int)this.m_swa[6] / 2, x, -1, 0));
		// Offsets 0, 4, 8 and 12 pair each arm with the next one, wrapping around the 16 ints. The
		// four extendRoadC calls then cover the quadrants, for example rows m_swa[0]/8 plus
		// RND_get(m_swa[0]/4). uar1 ends with eight tile pairs.
		uar1 = this.createMap_extendRoadP(uar, 0);
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadP(uar, 4));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadP(uar, 8));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadP(uar, 12));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadC((int)this.m_swa[0] / 4, (int)this.m_swa[0] / 8, (int)this.m_swa[1] / 4, (int)this.m_swa[1] / 8));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadC((int)this.m_swa[0] / 4, (int)this.m_swa[0] * 5 / 8, (int)this.m_swa[1] / 4, (int)this.m_swa[1] / 8));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadC((int)this.m_swa[0] / 4, (int)this.m_swa[0] / 8, (int)this.m_swa[1] / 4, (int)this.m_swa[1] * 5 / 8));
		uar1 = TUJLib.arrayadd(uar1, this.createMap_extendRoadC((int)this.m_swa[0] / 4, (int)this.m_swa[0] * 5 / 8, (int)this.m_swa[1] / 4, (int)this.m_swa[1] * 5 / 8));
		// Runs once every road is laid, after all Crossing.add calls from createRoad_main.
		Crossing.setRoadCrossingAll();
		this.m_iIdx = 0;
		// Ten cluster calls place at most 24 buildings each, 240 in all, so m_iIdx stays below the
		// 288 slots before the fill loop runs.
		Building.resize(288);
		this.createMap_building(by2, bx2);
		this.createMap_building(by2, bx2);
		for (int iny = 0; iny < 8; iny++)
		{
			this.createMap_building(uar1[iny * 2], uar1[iny * 2 + 1]);
		}
		// Picks a random road tile and a tile beside it until 288 buildings exist. Only empty,
		// shore or forest tiles next to a road take one. This never ends if no such tile is left.
		while (this.m_iIdx < 288)
		{
			roadCross = RoadCross.rnd();
			int iny = roadCross.m_my + this.RND_get(3) - 1;
			int ibx = roadCross.m_mx + this.RND_get(3) - 1;
			int typ = this.getMapTyp(iny, ibx);
			switch (typ)
			{
			default:
				if (typ != 6)
				{
					continue;
				}
				break;
			case 5:
			case 4:
				break;
			}
			if (this.searchNeiRoad4(iny, ibx, 0) < 0)
			{
				continue;
			}
			// Type 40 is chosen one time in three and 28 otherwise; these are the same two bases
			// createMap_building uses for its clusters.
			typ = 28;
			if (this.RND_get(3) == 0)
			{
				typ = 40;
			}
			this.constructBuilding_main(iny, ibx, typ, -1, this.m_iIdx++);
		}
	}

    //---------------------------------
    public byte createScenarioMap()
	{
		// Moves from the start tile 7 rows down if it is in the top half, else 6 rows up, and 4
		// columns toward the centre. dx holds the row direction back toward the start and dy the
		// column direction toward the centre; for example, with m_my = 256, row 100 becomes 107
		// and dx is -1.
		int tempY = (int)this.m_swa[4];
		int tempX = (int)this.m_swa[5];
		System.GC.Collect();
		this.putDT();
		int dx;
		if (tempY < jp.sytelio.free.stk.MapBase.m_my / 2)
		{
			tempY += 7;
			dx = -1;
		}
		else
		{
			tempY -= 6;
			dx = 1;
		}
		int dy;
		if (tempX < jp.sytelio.free.stk.MapBase.m_mx / 2)
		{
			tempX += 4;
			dy = 1;
		}
		else
		{
			tempX -= 4;
			dy = -1;
		}
		// Makes up to 51 checks, moving each time toward the lower of the two vertical neighbours,
		// to find a cell whose height is exactly 80. If none is found, the method returns 0 and
		// leaves the cursor unchanged.
		for (int i = 50; i >= 0; i--)
		{
			if (Map.getZ(tempY, tempX) == 80)
			{
				break;
			}
			if (Map.getZ(tempY - 1, tempX) < Map.getZ(tempY + 1, tempX))
			{
				tempY--;
			}
			else
			{
				tempY++;
			}
		}
		if (Map.getZ(tempY, tempX) != 80)
		{
			return 0;
		}
		this.m_swa[4] = (short)tempY;
		this.m_swa[5] = (short)tempX;
		this.m_sdwa[13] = (int)this.m_swa[4] * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		this.m_sdwa[14] = (int)this.m_swa[5] * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		// The rail runs along row centre y from 2.5 tiles before the column start to 208 tiles
		// plus 2.5 past it; with tile size 16, column 40 and dy = 1, that is 600 to 4008.
		int y = tempY * (int)this.m_swa[6] + (int)this.m_swa[6] / 2;
		int offset = tempX * (int)this.m_swa[6];
		int fo = offset + (int)this.m_swa[6] * 208 * dy;
		int dy2 = (int)this.m_swa[6] * dx * 5 / 2;
		int hDz2 = (int)this.m_swa[6] * dy * 5 / 2;
		int iY = offset - hDz2;
		int fY = fo + hDz2;
		// Both rail ends must lie on height 80, or nothing is built and 0 is returned.
		if (Map.getZ_RYX(y, iY) != 80.0 || Map.getZ_RYX(y, fY) != 80.0)
		{
			return 0;
		}
		this.constructRailMorido(0, 9, y, iY, y, fY);
		// Builds five FoBuild spans of 5 tiles each, at 50-tile steps along the rail, with every
		// timetable slot set to 3. The first two also get a station one row back toward the start
		// tile.
		for (int i = 0; i < 5; i++)
		{
			int dy3 = (int)this.m_swa[6] * i * 50 * dy;
			int foI = this.constructFoBuild(0, y, offset + dy2 + dy3, y, offset - dy2 + dy3);
			int indx = (int)FoBuild.m_fo[foI];
			for (int j = 0; j < Sub.getDiaCount(); j++)
			{
				Form.m_DD[indx * Sub.getDiaCount() + j] = 3;
			}
			if (i <= 1)
			{
				this.constructStation(0, tempY + dx, tempX + i * 50 * dy, i);
			}
		}
		int foI2 = this.constructFoBuild(1, y, offset + dy2 + (int)this.m_swa[6] * 208 * dy, y, offset - dy2 + (int)this.m_swa[6] * 208 * dy);
		int indx2 = (int)FoBuild.m_fo[foI2];
		// The depot timetable has Sub.getDiaCount() slots. Every 24th slot except the last is set
		// to 33 and all others to 1.
		for (int i = 0; i < Sub.getDiaCount(); i++)
		{
			int set = 1;
			if (i % 24 == 23 && i != Sub.getDiaCount() - 1)
			{
				set = 33;
			}
			Form.m_DD[indx2 * Sub.getDiaCount() + i] = (sbyte)set;
		}
		// Buys the train and places it at the rail start, facing along the first rail found there;
		// returning 1 signals that the scenario was built.
		this.buyTrain_main(0, 2, 0);
		int[] railAll = Rail.getAll_RYX(y, iY);
		Train.setRail(0, y, iY, Rail.getVectorY(railAll[0]), Rail.getVectorX(railAll[0]));
		return 1;
	}

    //---------------------------------------------------------
    public int[] createMap_extendRoadN(int ry, int rx, int vy, int vx)
	{
		int ity = ry;
		int itx = rx;
		int vody = vy;
		int vodx = vx;
		bool extending = true;
		for (int iq = 0; extending; iq++)
		{
			// Each segment lasts RND_get(dis * 4) + dis * 2 steps; with m_sba[17] = 3, dis is 6,
			// giving 12 or more steps.
			int dis = 9 - (int)this.m_sba[17];
			int dx = this.RND_get(dis * 4) + dis * 2;
			// The first two segments keep the starting heading. After that, a straight heading may
			// gain a diagonal component of -1, 0 or 1, and a diagonal heading straightens with a
			// one-in-two chance when its position lies on a tile boundary.
			if (iq > 1)
			{
				if (vy == 0)
				{
					if (vody == 0)
					{
						vody += this.RND_get(3) - 1;
					}
					else if (itx % (int)this.m_swa[6] == 0 && this.RND_get(2) == 0)
					{
						vody = 0;
					}
				}
				else if (vodx == 0)
				{
					vodx += this.RND_get(3) - 1;
				}
				else if (ity % (int)this.m_swa[6] == 0 && this.RND_get(2) == 0)
				{
					vodx = 0;
				}
			}
			while (dx > 0)
			{
				int rMY = ity;
				int rMX = itx;
				// A diagonal step moves half a tile on each axis and a straight step moves a whole
				// tile. Either way, the midpoint tile changes by at most one per axis.
				if (vody != 0 && vodx != 0)
				{
					rMY += vody * ((int)this.m_swa[6] / 2);
					rMX += vodx * ((int)this.m_swa[6] / 2);
				}
				else
				{
					rMY += vody * (int)this.m_swa[6];
					rMX += vodx * (int)this.m_swa[6];
				}
				int mTypY = (ity + rMY) / 2 / (int)this.m_swa[6];
				int mTypX = (itx + rMX) / 2 / (int)this.m_swa[6];
				ity = rMY;
				itx = rMX;
				this.createRoad(mTypY, mTypX, 0);
				// The arm stops on exactly row or column 5 from either edge; an equality test is
				// enough because a step never skips a tile.
				if (mTypY != 5 && mTypY != (int)this.m_swa[0] - 6 && mTypX != 5 && mTypX != (int)this.m_swa[1] - 6)
				{
					dx = dx - 1;
					continue;
				}
				extending = false;
				break;
			}
		}
		return new int[]
		{
			ity,
			itx,
			vody,
			vodx
		};
	}

    //---------------------------------------------------------
    public int[] createMap_extendRoadP(int[] p, int idx)
	{
		// p holds four arms of y, x, vy and vx; d selects the next arm. x is taken from the row
		// entries and bounded by m_swa[0], and y from the column entries and bounded by m_swa[1].
		int d = (idx + 4) % p.Length;
		int x = (p[idx] + p[d]) / 2 / (int)this.m_swa[6];
		int y = (p[idx + 1] + p[d + 1]) / 2 / (int)this.m_swa[6];
		// Pushes the midpoint of the two arm ends outward by up to a quarter of the map and clamps
		// it to the range 3 to size - 4. With m_swa[0] = 256, a midpoint of 60 moves toward the
		// top but never below 3.
		if (x < (int)this.m_swa[0] / 2)
		{
			x -= this.RND_get((int)this.m_swa[0] / 4);
			x = ((x > 3) ? x : 3);
		}
		else
		{
			x += this.RND_get((int)this.m_swa[0] / 4);
			x = ((x < (int)this.m_swa[0] - 4) ? x : ((int)this.m_swa[0] - 4));
		}
		if (y < (int)this.m_swa[1] / 2)
		{
			y -= this.RND_get((int)this.m_swa[1] / 4);
			y = ((y > 3) ? y : 3);
		}
		else
		{
			y += this.RND_get((int)this.m_swa[1] / 4);
			y = ((y < (int)this.m_swa[1] - 4) ? y : ((int)this.m_swa[1] - 4));
		}
		// Turns one arm by +90 and the next by -90, so both connectors walk toward the same target
		// tile.
		this.createMap_extendRoadP_main(this.curve(p, idx, 90), x, y);
		this.createMap_extendRoadP_main(this.curve(p, d, -90), x, y);
		return new int[]
		{
			x,
			y
		};
	}

    //---------------------------------------------------------
    public void createMap_extendRoadP_main(int[] p, int my, int mx)
	{
		// mTypX holds the row and mTypY the column of the tile under each step's midpoint. The
		// walk ends when that tile equals the target.
		int n = 0;
		int ct = p[2];
		int dxt = p[3];
		int ry = p[0];
		int rx = p[1];
		while (true)
		{
			int ry2 = ry;
			int rx2 = rx;
			if (ct == 0)
			{
				rx2 += dxt * (int)this.m_swa[6];
			}
			else if (dxt == 0)
			{
				ry2 += ct * (int)this.m_swa[6];
			}
			else
			{
				ry2 += ct * ((int)this.m_swa[6] / 2);
				rx2 += dxt * ((int)this.m_swa[6] / 2);
			}
			int mTypX = (ry + ry2) / 2 / (int)this.m_swa[6];
			int mTypY = (rx + rx2) / 2 / (int)this.m_swa[6];
			this.createRoad(mTypX, mTypY, 0);
			if (mTypX == my && mTypY == mx)
			{
				break;
			}
			ry = ry2;
			rx = rx2;
			// From the third step, the heading is re-aimed at the target whenever step 10 has been
			// reached or the walk is within 2 tiles of the border; after that it steers toward the
			// target on every step.
			if (n >= 2 && (n >= 10 || mTypX <= 2 || mTypX >= (int)this.m_swa[0] - 3 || mTypY <= 2 || mTypY >= (int)this.m_swa[1] - 3))
			{
				ct = this.getSign(my - mTypX);
				dxt = this.getSign(mx - mTypY);
			}
			n++;
		}
	}

    //---------------------------------------------------------
    public int[] createMap_extendRoadC(int rmy, int smy, int rmx, int smx)
	{
		int iydx;
		int idbx;
		do
		{
			// Redraws until the tile has no road in any of its four neighbours, so each quadrant
			// hub starts apart from existing roads.
			iydx = smy + this.RND_get(rmy);
			idbx = smx + this.RND_get(rmx);
		}
		while (this.searchNeiRoad4(iydx, idbx, 0) >= 0);
		this.createRoad(iydx, idbx, 1);
		// The four branches start at the midpoints of the east, south, west and north edges of the
		// hub tile.
		this.createMap_extendRoadC_main(iydx * (int)this.m_swa[6] + (int)this.m_swa[6] / 2, idbx * (int)this.m_swa[6] + (int)this.m_swa[6], 0, 1);
		this.createMap_extendRoadC_main(iydx * (int)this.m_swa[6] + (int)this.m_swa[6], idbx * (int)this.m_swa[6] + (int)this.m_swa[6] / 2, 1, 0);
		this.createMap_extendRoadC_main(iydx * (int)this.m_swa[6] + (int)this.m_swa[6] / 2, idbx * (int)this.m_swa[6], 0, -1);
		this.createMap_extendRoadC_main(iydx * (int)this.m_swa[6], idbx * (int)this.m_swa[6] + (int)this.m_swa[6] / 2, -1, 0);
		return new int[]
		{
			iydx,
			idbx
		};
	}

    //---------------------------------------------------------
    public void createMap_extendRoadC_main(int ry, int rx, int vy, int vx)
	{
		int vody = vy;
		int vodx = vx;
		int num = 0;
		while (true)
		{
			int rMY = ry;
			int rMX = rx;
			if (vody == 0)
			{
				rMX += vodx * (int)this.m_swa[6];
			}
			else if (vodx == 0)
			{
				rMY += vody * (int)this.m_swa[6];
			}
			else
			{
				rMY += vody * ((int)this.m_swa[6] / 2);
				rMX += vodx * ((int)this.m_swa[6] / 2);
			}
			int mTypY = (rMY + ry) / 2 / (int)this.m_swa[6];
			int mTypX = (rMX + rx) / 2 / (int)this.m_swa[6];
			int newTyp = this.createRoad(mTypY, mTypX, 1);
			// After the first step, the branch stops once the tile it lays becomes one of these
			// types, which are offsets 7, 11, 13, 14 and 15 from both 11 and 53.
			if (num > 0)
			{
				switch (newTyp)
				{
				case 18:
				case 22:
				case 24:
				case 25:
				case 26:
				case 60:
				case 64:
				case 66:
				case 67:
				case 68:
					return;
				}
			}
			ry = rMY;
			rx = rMX;
			// The heading can bend every fourth step once more than five steps are taken, under
			// the same rules as createMap_extendRoadN.
			if (num > 5 && num % 4 == 0)
			{
				if (vy == 0)
				{
					if (vody == 0)
					{
						vody += this.RND_get(3) - 1;
					}
					else if (rx % (int)this.m_swa[6] == 0 && this.RND_get(2) == 0)
					{
						vody = 0;
					}
				}
				else if (vodx == 0)
				{
					vodx += this.RND_get(3) - 1;
				}
				else if (ry % (int)this.m_swa[6] == 0 && this.RND_get(2) == 0)
				{
					vodx = 0;
				}
			}
			// Stops within 3 tiles of the border.
			if (mTypY < 3 || mTypY > (int)this.m_swa[0] - 4 || mTypX < 3 || mTypX > (int)this.m_swa[1] - 4)
			{
				break;
			}
			num++;
		}
	}

    //---------------------------------------------------------
    public int[] curve(int[] p, int idx, int an)
	{
		int[] ip = new int[4];
		// Backs up half a tile against the arm's heading. It then rotates the heading by an
		// degrees, reduces it to -1, 0 or 1 per axis using sin and cos, and moves half a tile
		// along the new heading.
		ip[0] = p[idx] - p[idx + 2] * ((int)this.m_swa[6] / 2);
		ip[1] = p[idx + 1] - p[idx + 3] * ((int)this.m_swa[6] / 2);
		int na = (TUJLib.getAngleYX360(p[idx + 2], p[idx + 3]) + 360 + an) % 360;
		ip[2] = TUJLib.getSign(FastMath.sin(na));
		ip[3] = TUJLib.getSign(FastMath.cos(na));
		ip[0] += ip[2] * ((int)this.m_swa[6] / 2);
		ip[1] += ip[3] * ((int)this.m_swa[6] / 2);
		return ip;
	}

    //---------------------------------------------------------
    public int createRoad(int my, int mx, int rank)
	{
		int result;
		// Returns -2 outside the map and -1 on type 27 or 69, leaving those tiles untouched.
		// Otherwise it lays the road and rebuilds each road neighbour so that neighbour's type
		// reflects the new tile.
		if (my < 0 || my >= jp.sytelio.free.stk.MapBase.m_my || mx < 0 || mx >= jp.sytelio.free.stk.MapBase.m_mx)
		{
			result = -2;
		}
		else if (this.isStBuild(this.getMapTyp(my, mx)) != 0)
		{
			result = -1;
		}
		else
		{
			int value = this.createRoad_main(my, mx, rank);
			for (int j = 0; j < 4; j++)
			{
				int ty = my + this.getVY4(j);
				int tx = mx + this.getVX4(j);
				if (this.isRoad(ty, tx) != 0)
				{
					this.createRoad_main(ty, tx, rank);
				}
			}
			result = value;
		}
		return result;
	}

    //---------------------------------------------------------
    public void createRoad(int[] myx, int rank)
	{
		// Lays the pairs from the last one back to the first and charges m_sqwCost once for the
		// whole batch.
		for (int i = myx.Length - 2; i >= 0; i -= 2)
		{
			this.createRoad(myx[i], myx[i + 1], rank);
		}
		this.addFund(-this.m_sqwCost, 1, 1);
	}

    //---------------------------------------------------------
    public void createRoad()
	{
		// A negative cost means nothing is built or charged; otherwise one tile is laid at the
		// cursor.
		if (this.m_sqwCost < 0L)
		{
			return;
		}
		this.createRoad((int)this.m_swa[4], (int)this.m_swa[5], 0);
		this.addFund(-this.m_sqwCost, 1, 1);
	}

    //---------------------------------------------------------
    public byte isStBuild(int typ)
	{
		byte result;
		if (typ != 27)
		{
			if (typ != 69)
			{
				result = 0;
				return result;
			}
		}
		result = 1;
		return result;
	}

    //---------------------------------------------------------
    public int createRoad_main(int my, int mx, int rank)
	{
		int typ = 0;
		// Directions are 0 east, 1 south, 2 west and 3 north. searchNeiRoad4 jumps i to the next
		// road direction, and the loop's i++ moves past it, so each road neighbour adds pow_2 of
		// its direction once.
		for (int i = 0; i < 4; i++)
		{
			i = this.searchNeiRoad4(my, mx, i);
			if (i < 0)
			{
				break;
			}
			typ += this.pow_2(i);
		}
		Building.remove(my, mx);
		// An existing rank 0 road stays rank 0 even when rank 1 is asked for. Non-road tiles
		// return -1 and keep the requested rank.
		if (this.getRoadRank(this.getMapTyp(my, mx)) == 0)
		{
			rank = 0;
		}
		if (rank == 0)
		{
			typ += 11;
		}
		else
		{
			typ += 53;
		}
		this.setMapTyp(my, mx, typ, 1);
		if (Map.isRoadCross(my, mx) != 0)
		{
			Crossing.add(my, mx);
		}
		this.clearGroundID(my, mx);
		return typ;
	}

    //---------------------------------------------------------
    public void createMap_building(int my, int mx)
	{
		// Makes 8 tries within 3 tiles and 16 within 5, building only on blank tiles. RND_get(5) /
		// 3 is 1 for draws 3 and 4, so the types are 40 or 41 and 28 or 29.
		for (int i = 0; i < 8; i++)
		{
			int iY = my + this.RND_get(7) - 3;
			int iX = mx + this.RND_get(7) - 3;
			if (this.getMapTyp(iY, iX) == 5)
			{
				this.constructBuilding_main(iY, iX, this.RND_get(5) / 3 + 40, -1, this.m_iIdx++);
			}
		}
		for (int i = 0; i < 16; i++)
		{
			int iY2 = my + this.RND_get(11) - 5;
			int iX2 = mx + this.RND_get(11) - 5;
			if (this.getMapTyp(iY2, iX2) == 5)
			{
				this.constructBuilding_main(iY2, iX2, this.RND_get(5) / 3 + 28, -1, this.m_iIdx++);
			}
		}
	}

    //---------------------------------------------------------
    public byte isRoad(int my, int mx)
	{
		byte result = this.isRoad(this.getMapTyp(my, mx));
		return result;
	}

    //---------------------------------------------------------
    public byte isRoad(int t)
	{
		byte result;
		// Rank 0 roads are types 11 to 26 and rank 1 roads are types 53 to 68, 16 types each.
		if ((t >= 11 && t <= 26) || (t >= 53 && t <= 68))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

    //---------------------------------------------------------
    public int getRoadRank(int my, int mx)
	{
		int result = this.getRoadRank(this.getMapTyp(my, mx));
		return result;
	}

    //---------------------------------------------------------
    public int getRoadRank(int typ)
	{
		int result;
		if (this.isRoad(typ) == 0)
		{
			result = -1;
		}
		else if (typ >= 53)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

    //---------------------------------------------------------
    public int getRoadStRank(int my, int mx)
	{
		// Roads return their rank. Other tiles return 0 when they or any of their four neighbours
		// is type 27, and 1 otherwise.
		int result;
		int typ = this.getMapTyp(my, mx);
		int tmp = this.getRoadRank(typ);
		if (tmp >= 0)
		{
			result = tmp;
		}
		else if (typ == 27)
		{
			result = 0;
		}
		else if (this.getMapTyp(my - 1, mx) == 27)
		{
			result = 0;
		}
		else if (this.getMapTyp(my + 1, mx) == 27)
		{
			result = 0;
		}
		else if (this.getMapTyp(my, mx - 1) == 27)
		{
			result = 0;
		}
		else if (this.getMapTyp(my, mx + 1) == 27)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

    //---------------------------------------------------------
    public int searchNeiRoad4(int my, int mx, int d4)
	{
		int i;
		// Returns the first direction from d4 upward that holds a road, or -1 when none does.
		for (i = d4; i < 4; i++)
		{
			if (this.isRoad(this.getMapTyp(my + this.getVY4(i), mx + this.getVX4(i))) != 0)
			{
				break;
			}
		}
		int result;
		if (i >= 4)
		{
			result = -1;
		}
		else
		{
			result = i;
		}
		return result;
	}

    //---------------------------------------------------------
    public int getVY4(int d4)
	{
		int result;
		if (d4 == 1)
		{
			result = 1;
		}
		else if (d4 == 3)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

    //---------------------------------------------------------
    public int getVX4(int d4)
	{
		if (d4 == 0)
		{
			return 1;
		}
		if (d4 == 2)
		{
			return -1;
		}
		return 0;
	}

    //---------------------------------------------------------
    public int getVY8(int d8)
	{
		// Gives the sign of sin and cos of d8 × 45 degrees, which yields the eight unit offsets.
		int result = (int)TUJLib.getSign(FastMath.sin(d8 * 45));
		return result;
	}

    //---------------------------------------------------------
    public int getVX8(int d8)
	{
		int result = (int)TUJLib.getSign(FastMath.cos(d8 * 45));
		return result;
	}

    //---------------------------------------------------------
    public Vector3D createNormalArray(int[] ia, int idx)
	{
		// Forms two edges from the first vertex at ia[idx] to the next two vertices and returns
		// the first edge after cross is applied with the second.
		Vector3D vector3D = new Vector3D((float)(ia[idx + 3] - ia[idx]), (float)(ia[idx + 4] - ia[idx + 1]), (float)(ia[idx + 5] - ia[idx + 2]));
		Vector3D vector3D2 = new Vector3D((float)(ia[idx + 6] - ia[idx]), (float)(ia[idx + 7] - ia[idx + 1]), (float)(ia[idx + 8] - ia[idx + 2]));
		vector3D.cross(vector3D2);
		return vector3D;
	}

    //---------------------------------------------------------
    public void createNormalArray(Primitive pr)
	{
		if (this.m_bBuNorNow == 0)
		{
			return;
		}
		// A primitive uses 12 ints of vertex data, or 9 for primitive type 3. Its normal is scaled
		// by 4096 to integers before Primitive.normalize runs.
		int sDim = 12;
		if (pr.getPrimitiveType() == 3)
		{
			sDim = 9;
		}
		int[] nA = pr.getNormalArray();
		for (int i = 0; i < pr.size(); i++)
		{
			Vector3D v = this.createNormalArray(pr.getVertexArray(), i * sDim);
			nA[i * 3] = (int)(v.getX() * 4096.0);
			nA[i * 3 + 1] = (int)(v.getY() * 4096.0);
			nA[i * 3 + 2] = (int)(v.getZ() * 4096.0);
			Primitive.normalize(nA, i * 3);
		}
	}

    //---------------------------------------------------------
    public void checkMapVal_myx(int my, int mx)
	{
		this.checkMapVal_byx(my / (int)Map.m_bms, mx / (int)Map.m_bms);
	}

    //---------------------------------------------------------
    public void checkMapVal(int i)
	{
		// Splits a block index into row and column; with Sub.m_iBX = 32, index 70 gives (2,6).
		this.checkMapVal_byx(i / Sub.m_iBX, i % Sub.m_iBX);
	}

    //---------------------------------------------------------
    public void checkMapVal_byx(int by, int bx)
	{
		int val = this.getMapVal_byx(by, bx);
		// Only blocks with the low bit set are processed.
		if ((val & 1) == 0)
		{
			return;
		}
		// Raises the value by 1 when the largest neighbour exceeds it by more than m_sba[17],
		// otherwise lowers it by 1. With val 5, a neighbour at 10 and m_sba[17] = 3, 10 > 8, so it
		// rises. All four neighbours are then marked with setMapValBit_byx.
		if (this.getNeiMapValMax_byx(by, bx) > val + (int)this.m_sba[17])
		{
			this.addMapVal_byx(by, bx, 1);
		}
		else
		{
			this.addMapVal_byx(by, bx, -1);
		}
		this.setMapValBit_byx(by - 1, bx, 1);
		this.setMapValBit_byx(by + 1, bx, 1);
		this.setMapValBit_byx(by, bx - 1, 1);
		this.setMapValBit_byx(by, bx + 1, 1);
	}
}
