/*
 * Grows towns around stations and station buildings, extends road heads and places buildings on
 * map cells. It also plans, previews and commits straight rail runs with their cost, and converts
 * between my, ry, sy and py coordinates. develop calls develop_main for each eligible station and
 * station building, then moves each RoadExtend head. Those steps share the Station budgets (m_PDH,
 * m_PDO), the RoadExtend arrays and the map values. extendRail works from the rail start m_iF* and
 * the cursor m_sdwa[12..16]: calling it with s == 0 only previews, and any other s adds the rail
 * and moves both forward.
 */
using System;

using dratanix;
using nstu;
using jp.sytelio.free.stk;

partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// 都市成長
	/// </summary>
	public void develop() {
		int i, y, x;
		// Stations are walked from the last index down. Invalid slots and yards get no growth, and
		// sb = -1 tells develop_main to centre growth on the station's own cell.
		for (i = Station.size() - 1; i >= 0; i--) {
			if (Station.isValid(i) != 0 && Station.isYard(i) == 0)develop_main(i, -1);
		}
		// Station buildings pass st = -1, so develop_main takes the station from the building's
		// m_st and centres growth on the building.
		for (i = StBuild.size() - 1; i >= 0; i--) {
			if (StBuild.isValid(i) != 0)develop_main(-1, i);
		}
		for (i = 0; i < RoadExtend.size(); i++) {
			if (RoadExtend.isValid(i) == 0)continue;
			y = RoadExtend.m_my[i];
			x = RoadExtend.m_mx[i];
			int vy = RoadExtend.m_vy[i];
			int vx = RoadExtend.m_vx[i];
			// t is the type of the cell one step ahead of this head; a station building there ends
			// the head.
			int t = getMapTyp(y + vy, x + vx);
			if (isStBuild(t) != 0) {
				RoadExtend.erase(i);
				continue;
			}
			switch (t) {
				// Map types 7, 8 or 9 ahead make the head try to turn instead of extending; it is
				// erased only when neither turn is open.
				case 7: case 8: case 9:
					extendRoadCurve(i);
					continue;
				default:
					break;
			}
			int nowTyp = getMapTyp(y, x);
			// When the current cell and the one ahead share type 16, 21, 58 or 63, the step is
			// transposed, so (0,1) becomes (1,0), and the head stays put this pass.
			if (nowTyp == t) {
				switch (nowTyp) {
					case 16: case 21: case 58: case 63:
						RoadExtend.m_vy[i] = (sbyte)vx;
						RoadExtend.m_vx[i] = (sbyte)vy;
						continue;
					default:
						break;
				}
			}
			// RND_get(n) serves as an index into an n-long array in rndID, so it yields 0 to n-1,
			// and only about one pass in 16 goes on to extend.
			if (RND_get(16) > 0)continue;
			int sb = RoadExtend.m_sb[i];
			// The head grows only while the cell's map value is at least a quarter of its
			// Manhattan distance to its station building m_sb; a head 12 cells away needs a value
			// of 3 or more.
			if (getMapVal_myx(y, x) < (abs(StBuild.obj[sb].m_my - y) + abs(StBuild.obj[sb].m_mx - x)) / 4)continue;
			if (extendRoad(y, x, vy, vx, getRoadStRank(y, x)) != 0) {
				RoadExtend.advance(i);
				if (Map.isRoadCurve(y + vy, x + vx) != 0)extendRoadCurve(i);
				// If the cell's value trails its highest neighbour by more than m_sba[17], it is
				// raised until the gap is exactly m_sba[17].
				int d = getNeiMapValMax_myx(y, x) - getMapVal_myx(y, x);
				if (d > m_sba[17])addMapVal_myx(y, x, d - m_sba[17]);
			} else {
				RoadExtend.erase(i);
			}
		}
	}
	
	/// <summary>
	/// The left turn is tried first and the right turn only if it fails; if both fail, the head is
	/// dropped.
	/// </summary>
	public void extendRoadCurve(int i) {
		if (extendRoadCurveL(i) == 1)return;
		if (extendRoadCurveR(i) == 0) {
			RoadExtend.erase(i);
		}
	}
	public byte extendRoadCurveL(int i) {
		int vy = RoadExtend.m_vy[i];
		int vx = RoadExtend.m_vx[i];
		// Rotates the step a quarter turn: (0,1) to (1,0) to (0,-1) to (-1,0) to (0,1); any step
		// matching none of the first three tests becomes (0,1).
		if (vx == 1) { vy = 1; vx = 0; } else if (vy == 1) { vy = 0; vx = -1; } else if (vx == -1) { vy = -1; vx = 0; } else { vy = 0; vx = 1; }
		byte ret = extendRoadCurve_main(i, vy, vx);
		return ret;
	}
	public byte extendRoadCurveR(int i) {
		int vy = RoadExtend.m_vy[i];
		int vx = RoadExtend.m_vx[i];
		// The opposite rotation: (0,1) to (-1,0) to (0,-1) to (1,0) to (0,1).
		if (vx == 1) { vy = -1; vx = 0; } else if (vy == 1) { vy = 0; vx = 1; } else if (vx == -1) { vy = 1; vx = 0; } else { vy = 0; vx = -1; }
		byte ret = extendRoadCurve_main(i, vy, vx);
		return ret;
	}
	public byte extendRoadCurve_main(int i, int vy, int vx) {
		byte ret;
		int t, t2;
		// The turn is accepted only when the next cell in the new direction is neither train nor
		// road and the cell after it is not road. Only the stored step changes; the head's
		// position does not move here.
		int y2 = RoadExtend.m_my[i] + vy;
		int x2 = RoadExtend.m_mx[i] + vx;
		t = getMapTyp(y2, x2);
		t2 = getMapTyp(y2 + vy, x2 + vx);
		if (Map.isTrain(t) == 0 && Map.isRoad(t) == 0 && Map.isRoad(t2) == 0) {
			RoadExtend.m_vy[i] = (sbyte)vy;
			RoadExtend.m_vx[i] = (sbyte)vx;
			ret = 1;
		} else {
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// 指定のマップが建設できるか判定する
	/// </summary>
	public byte isConstruct(int my, int mx) {
		byte ret;
		// Types 0, 1, 2 and 10 and any train or road type refuse construction; every other type
		// returns 1, including building types that eviction later scores.
		int t = getMapTyp(my, mx);
		if (t == 0) {
			ret = 0;
		} else if (t == 1) {
			ret = 0;
		} else if (t == 2) {
			ret = 0;
		} else if (t == 10) {
			ret = 0;
		} else if (Map.isTrain(t) != 0) {
			ret = 0;
		} else if (isRoad(t) != 0) {
			ret = 0;
		} else {
			ret = 1;
		}
		return ret;
	}
	/// <summary>
	/// 指定のマップがじゃまかどうか判定する
	/// </summary>
	public byte isJisya(int my, int mx) {
		int t = getMapTyp(my, mx);
		byte ret = 0;
		// Returns 1 for exactly types 2, 7, 8, 9, 10, 27 and 69, and 0 for any other.
		switch (t) {
			case 2:
			case 7:
			case 8:
			case 9:
			case 10:
			case 27:
			case 69:
				ret = 1;
				break;
		}
		return ret;
	}
	
	/// <summary>
	/// 都市成長メイン
	/// </summary>
	public void develop_main(int st, int sb) {
		int dy, dx, direction;
		int zy, zx;
		if (sb >= 0) {
			st = StBuild.obj[sb].m_st;
			zy = StBuild.obj[sb].m_my; zx = StBuild.obj[sb].m_mx;
		} else {
			zy = Station.m_y[st]; zx = Station.m_x[st];
		}
		// A station building whose m_st is negative produces no growth.
		if (st < 0)return;
		// About once in 32 calls the centre's value moves toward sqrt(m_PLM >> 4): +3 below it, -1
		// otherwise. For example, m_PLM 1600 gives a target of 10.
		if (RND_get(32) == 0) {
			if (getMapVal_myx(zy, zx) < Math.Sqrt(Station.m_PLM[st] >> 4)) {
				addMapVal_myx(zy, zx, 3);
			} else {
				addMapVal_myx(zy, zx, -1);
			}
		}
		// z bounds the random offsets, and a larger m_sba[17] shrinks it; m_sba[17] = 4 gives z =
		// 512.
		int z = 2048 / m_sba[17];
		int bkt;
		int my, mx;
		int eviction;
		int roadNeighbor;
		if (Station.m_PDH[st] >= 16) {
			// Each offset is the product of two draws below z, divided by 4096, with a random
			// sign, so small offsets dominate. With z = 512 the magnitude is at most 511*511/4096
			// = 63.
			direction = RND_get(z) * RND_get(z) / 4096 * (RND_get(2) * 2 - 1);
			int direction2 = RND_get(z) * RND_get(z) / 4096 * (RND_get(2) * 2 - 1);
			dy = direction + zy;
			dx = direction2 + zx;
			if (isConstruct(dy, dx) != 0) {
				checkMapVal_myx(dy, dx);
				eviction = this.eviction(dy, dx);
				roadNeighbor = getRoadNeighbor(dy, dx);
				//population pressure in the local
				int pCoef = 10 / (roadNeighbor + 1);
				int maxDH = Station.m_PDH[st];
				// The cap keeps maxDH*500 plus maxDH*400 inside int, since 2386092*900 =
				// 2147482800.
				if (maxDH > 2386092) maxDH = 2386092;
				// density is the fourth root of a random amount between 400 and 900 times maxDH,
				// divided by a distance term, minus the cell's eviction cost. For example, maxDH
				// 16 with a draw of 4000 gives about 10.1; zero offsets make the divisor 5, so the
				// result is 2 when eviction is 0.
				int density = (int)(Math.Sqrt(Math.Sqrt(RND_get(maxDH * 500) + maxDH * 400)) /
						(((abs(direction) + abs(direction2)) * pCoef) / (7 - m_sba[17]) + 5) - eviction);
				// Without a road neighbour density is held to 1.
				if (roadNeighbor == 0 && density > 1)density = 1;
				if (roadNeighbor == 1 && density > 2)density = 3;
				// A building is placed when density is at least 1 and at least the eviction cost,
				// or on type 6 regardless. It is capped at 12 and costs density squared times 128
				// from m_PDH (3 costs 1152), floored at 0, and the type placed is density + 27.
				if (density >= 1 && (density >= eviction || getMapTyp(dy, dx) == 6)) {
					if (density >= 12)density = 12;
					Station.m_PDH[st] -= density * density * 128;
					if (Station.m_PDH[st] < 0)Station.m_PDH[st] = 0;
					constructBuilding(dy, dx, density + 27, -1);
					addMapVal_myx(dy, dx, 1);
				}
			}
		}
		// tuk is -1 unless a four-neighbour has type 40 or more, which makes it 0. Each neighbour
		// of type 41 or more doubles bkc, the budget used for this score.
		int tuk = -1;
		int bkc = Station.m_PDO[st];
		// The second pass uses half the spread and m_PDO, and it adds its offsets to zy and zx in
		// place.
		z = z / 2;
		if (Station.m_PDO[st] >= 16) {
			my = RND_get(z) * RND_get(z) / 4096 * (RND_get(2) * 2 - 1);
			mx = RND_get(z) * RND_get(z) / 4096 * (RND_get(2) * 2 - 1);
			zy = my + zy;
			zx = mx + zx;
			if (isConstruct(zy, zx) != 0) {
				checkMapVal_myx(zy, zx);
				eviction = this.eviction(zy, zx);
				if (getMapTyp(zy - 1, zx) >= 40)tuk = 0;
				if (getMapTyp(zy + 1, zx) >= 40)tuk = 0;
				if (getMapTyp(zy, zx - 1) >= 40)tuk = 0;
				if (getMapTyp(zy, zx + 1) >= 40)tuk = 0;
				if (getMapTyp(zy - 1, zx) >= 41)bkc *= 2;
				if (getMapTyp(zy + 1, zx) >= 41)bkc *= 2;
				if (getMapTyp(zy, zx - 1) >= 41)bkc *= 2;
				if (getMapTyp(zy, zx + 1) >= 41)bkc *= 2;
				roadNeighbor = getRoadNeighbor(zy, zx);
				int pCoef = 10 / (roadNeighbor + 1);
				// Same int cap as maxDH; four doublings can first make bkc 16 times m_PDO.
				if (bkc > 2386092)bkc = 2386092;
				bkt = (int)(Math.Sqrt(Math.Sqrt(RND_get(bkc * 500) + bkc * 400)) /
							((abs(my) + abs(mx)) * pCoef / (7 - m_sba[17]) + 5) - eviction + tuk);
				// A cell without a road neighbour ends the pass with no building. Placed types are
				// bkt + 39, so 40 to 51.
				if (roadNeighbor == 0)return;
				if (roadNeighbor == 1 && bkt > 2)bkt = 2;
				if (bkt >= 1 && (bkt >= eviction || getMapTyp(zy, zx) == 6)) {
					if (bkt >= 12)bkt = 12;
					Station.m_PDO[st] -= bkt * bkt * 128;
					if (Station.m_PDO[st] < 0)Station.m_PDO[st] = 0;
					constructBuilding(zy, zx, bkt + 39, -1);
					addMapVal_myx(zy, zx, 1);
				}
			}
		}
	}
	public byte extendRoad(int my, int mx, int vy, int vx, int rank) {
		// The road at the current cell is created without checking the result; success depends
		// only on the next cell's createRoad being non-negative.
		createRoad(my, mx, rank);
		byte ret;
		if (createRoad(my + vy, mx + vx, rank) >= 0) ret = 1; else ret = 0;
		return ret;
	}
	/// <summary>
	/// DIの算出
	/// </summary>
	public int getDI_dyx(int dy, int dx) {
		// Folds block coordinates into a 49 by 49 index, 0 to 2400 for non-negative input; (50, 3)
		// wraps to 1*49+3 = 52.
		int di = dy % 49 * 49 + dx % 49;
		return di;
	}
	/// <summary>
	/// ry,rxから、DIの算出
	/// </summary>
	public int getDI_ryx(int ry, int rx) {
		int ret = getDI_dyx(ry / 800, rx / 800);
		return ret;
	}
	/// <summary>
	/// my,mxから、DIの算出
	/// </summary>
	public int getDI_myx(int my, int mx) {
		// my and mx are scaled by m_swa[6] to ry and rx, then divided by 800 before folding.
		int ret = getDI_ryx(my * m_swa[6], mx * m_swa[6]);
		return ret;
	}
	/// <summary>
	/// 建物を追加する
	/// </summary>
	public void constructBuilding(int my, int mx, int t, int owner) {
		constructBuilding2(my, mx, t, rndID(t), owner);
	}
	public void constructBuilding2(int my, int mx, int t, int id, int owner) {
		// Sets the map type, registers the building with a random variant from rndID, then clears
		// the cached ground chip of its 8 by 8 group.
		setMapTyp(my, mx, t, 1);
		Building.add(my, mx, t, id, owner);
		clearGroundID(my, mx);
	}
	public void constructBuilding_main(int my, int mx, int t, int id, int owner, int a) {
		// Unlike constructBuilding2, this variant passes a to Building.add_main and resets the
		// m_iaDraw slot from getDI_myx.
		setMapTyp(my, mx, t, 1);
		Building.add_main(my, mx, t, id, owner, a);
		m_iaDraw[getDI_myx(my, mx)] = -1;
	}
	public void constructBuilding_main(int my, int mx, int t, int owner, int a) {
		constructBuilding_main(my, mx, t, rndID(t), owner, a);
	}
	public void checkTanbo(int my, int mx) {
		if (getMapTyp(my, mx) == 5) {
			// On type 5 the call gets the even-aligned corner of the 2 by 2 block holding the
			// cell, so (7, 4) starts at (6, 4).
			setMapTyp(my / 2 * 2, mx / 2 * 2, 2, 2, 4, 5);
		}
	}
	/// <summary>
	/// チップの画像をクリアする
	/// </summary>
	/// <param name="am">map座標配列</param>
	public void clearGroundID(int[] am) {
		// am holds y,x pairs back to back.
		for (int i = 0; i < am.Length; i += 2) {
			clearGroundID(am[i], am[i + 1]);
		}
	}
	public void clearGroundID(int my, int mx) {
		// Cells are grouped 8 by 8, with Map.m_pux as the row width, and the index wraps modulo
		// 2401.
		int ig = my / 8 * Map.m_pux + mx / 8;
		clearGroundID(ig % 2401);
	}
	public void clearGroundID(int ig) {
		m_iaGroundID[ig] = -1;
		if (m_baGroundP_DL != null && m_baGroundP_DL[ig] != 0) {
			m_baGroundP_DL[ig] = 0;
		}
	}
	public void clearGroundID() {
		for (int i = 0; i < 2401; i++) {
			clearGroundID(i);
		}
	}
	public int rndID(int t) {
		int[] aid = null;
		aid = getBuildingList(t);
		// The list always starts with 0, so 0 can be returned alongside matching 65536 + i
		// entries.
		int id = aid[RND_get(aid.Length)];
		return id;
	}
	public int[] getBuildingList(int t) {
		int i;
		int[] ret = null;
		ret = new int[1];
		ret[0] = 0;
		int j, k;
		j = 0; k = 0;
		// Types 40 and up match k = t - 39 with j = 0; lower types match j = t - 27 with k = 0.
		// Type 30 therefore looks for m_iMPHL 3 and m_iMPOL 0.
		if (t >= 40) {
			k = t - 40 + 1;
		} else {
			j = t - 28 + 1;
		}
		for (i = 0; i < m_iMPCnt; i++) {
			if (j == m_iMPHL[i] && k == m_iMPOL[i]) {
				ret = TUJLib.aht(ret, (65536 + i));
			}
		}
		return ret;
	}
	public int diffVector(int a, int b) {
		// Gap between two of eight directions around the circle: 1 and 7 give 2, and 2 and 5 give
		// 3.
		int d = abs(a - b);
		int ret = 0;
		if (d < 4) {
			ret = d;
		} else {
			ret = 8 - d;
		}
		return ret;
	}
	public float distance(int a, int b) {
		float d;
		int dY, dX;
		dY = Station.m_y[a] - Station.m_y[b];
		dX = Station.m_x[a] - Station.m_x[b];
		d = (float)Math.Sqrt(dY * dY + dX * dX);
		return d;
	}
	/// <summary>
	/// ダイヤ表示の列車の所要時間をkm/hで返す
	/// </summary>
	public int getScheduledSpeed(float l, long cnt) {
		// l times 2^(m_sba[17]-1) times 21600, over cnt.
		int result = (int)(l * (double)pow_2(m_sba[17] - 1) * 360 * 60 / cnt);
		return result;
	}
	public void drawArrow() {
		int x, y;
		int[] av;
		int[] apx = null;
		int[] apy = null;
		int aw, ah; //サイズ
		// No arrow when m_sba[5] exceeds 1. The tip sits two vectors from the cursor point, and
		// the two base corners are offset across the vector by half its size.
		if (m_sba[5] > 1)return;
		int m_BlockSize3 = (m_iBlockSize + 1) / 2;
		av = getArrowVYX();
		int vy = av[0] * m_BlockSize3 / 50;
		int vx = av[1] * m_BlockSize3 / 50;
		ah = vy; aw = vx;
		y = getPYfromRY(m_sdwa[13]);
		x = getSXfromRX(m_sdwa[14]);
		apy = new int[3];
		apx = new int[3];
		apy[0] = y - vy * 2;
		apx[0] = x + vx * 2;
		y = y + ah / 4;
		x = x - aw / 4;
		apx[1] = x + ah / 2;
		apy[1] = y + aw / 2;
		apx[2] = x - ah / 2;
		apy[2] = y - aw / 2;
		TUW_Text.setColor(0xff0000);
		TUW_Text.fillPolygon(apx, apy, 3);
	}
	public int eviction(int y, int x) {
		int typ = getMapTyp(y, x);
		int ret;
		// Off-map (-1), train, road and type 2 return int.MaxValue, so no score can reach them.
		// Types 3 to 5 cost 0 and type 6 costs 2. Types up to 39 cost typ - 26 and higher ones typ
		// - 38, so 30 costs 4 and 45 costs 7.
		if (typ == -1) {
			ret = int.MaxValue;
		} else if (Map.isTrain(typ) != 0 || isRoad(typ) != 0 || typ == 2) {
			ret = int.MaxValue;
		} else {
			switch (typ) {
				case 5: case 4: case 3:
					ret = 0;
					break;
				case 6:
					ret = 2;
					break;
				default:
					if (typ <= 39) {
						ret = typ - 28 + 2;
					} else {
						ret = typ - 40 + 2;
					}
					break;
			}
		}
		return ret;
	}
	/// <summary>
	/// 現在の位置、および次の位置から線路方向前方に線路があるとき、角度差を返す
	/// -1ならばその前方に線路なし
	/// -2はその前方に分岐がある
	/// </summary>
	public int getDiffAngle(int z, int y, int x, int w, int v) {
		int[] r = null;
		r = Rail.getAll_RZYX(z, y, x);
		int ret;
		if (r.Length == 0) {
			ret = -1;
		} else if (r.Length == 1) {
			ret = Rail.diffAngleYX360(w, v, r[0]);
		} else {
			ret = -2;
		}
		return ret;
	}
	/// <summary>
	/// 列車線を延伸する
	/// </summary>
	/// <param name="s">実際に延伸するかどうか</param>
	public int extendRail(int s, int typ) {
		// A cursor on the start cell costs nothing and changes nothing. Otherwise the run steps
		// from the start toward the cursor and stops at junctions, station buildings, bounds or
		// height limits. The return value is the length cost, while m_sqwCost adds land.
		if (m_iFY == m_sdwa[13] && m_iFX == m_sdwa[14])return 0;
		int z = m_iCmdPrm;
		m_sqwCost = 0;
		int my = m_iFY / m_swa[7];
		int mx = m_iFX / m_swa[7];
		int ty = m_sdwa[13] / m_swa[7];
		int tx = m_sdwa[14] / m_swa[7];
		int y = ty - my;
		int x = tx - mx;
		// Dividing by the GCD turns a delta of (6, 4) blocks into steps of (3, 2).
		int gcd = TUJLib.getGCD(y, x);
		int vy = y / gcd;
		int vx = x / gcd;
		float af = TUJLib.getAngleYX360f(vy, vx);
		int diffAngle = getDiffAngle(m_iFZ, m_iFY, m_iFX, vy, vx);
		// An angle of 28 to 152 against the single rail at the start refuses the run; -1 (no rail)
		// and -2 (branch) pass.
		if (diffAngle > 27 && diffAngle < 153)return 0;
		int v;
		float f = FastMath.sqrt(vy * vy + vx * vx);
		// z is a height change per unit step, scaled by step length. 32767 means slope toward the
		// cursor height instead, clamped to plus or minus 5 per unit length.
		if (z != 32767) {
			v = (int)(z * (double)f);
		} else {
			int dy, dx;
			dy = m_sdwa[13] - m_iFY;
			dx = m_sdwa[14] - m_iFX;
			v = (int)((m_sdwa[12] - m_iFZ) * Math.Sqrt(vy * m_swa[6] * vy * m_swa[6] + vx * m_swa[6] * vx * m_swa[6]) / Math.Sqrt(dy * dy + dx * dx));
			if (v > 5.0 * f)v = (int)(5.0 * f);
			if (v < -5.0 * f)v = (int)(-5.0 * f);
		}
		// c holds height times hlp, and rail lookups use c / hlp.
		int hlp = m_swa[6] / m_swa[7];
		int c = m_iFZ * hlp;
		int b = m_iFY;
		int a = m_iFX;
		int vuby = vy * m_swa[7];
		int vubx = vx * m_swa[7];
		// Command 1311 needs a start height between -19 and the ground at the first step.
		if (m_iCmdNow == 1311 && (m_iFZ < -19 || m_iFZ > Map.getZ_RYX(b + vuby, a + vubx)))return 0;
		if (my + vy < 0 || my + vy > Map.m_gy || mx + vx < 0 || mx + vx > Map.m_gx)return 0;
		int sumY = 0, sumX = 0;
		for (int i = 0; ; i++, c += v, my += vy, mx += vx) {
			b = my * m_swa[7];
			a = mx * m_swa[7];
			sumY += vy;
			sumX += vx;
			// The run stops once it spans 14000 units on either axis.
			if (abs(sumY * m_swa[7]) >= 14000 || abs(sumX * m_swa[7]) >= 14000)break;
			int[] ends = Rail.searchRailEnd(c / hlp, b, a);
			if (ends != null) {
				// More than two rail ends, or two where one belongs to FoBuild, stop the run one
				// step back, except at the start.
				if (ends.Length > 2) {
					if (i > 0) { my -= vy; mx -= vx; }
					break;
				}
				if (ends.Length == 2 &&
					(FoBuild.searchIndex_rail(ends[0]) >= 0 || FoBuild.searchIndex_rail(ends[1]) >= 0)) {
					if (i > 0) { my -= vy; mx -= vx; }
					break;
				}
				int n;
				// An end more than 30 off, or parallel, stops the run. At the start a sharp end
				// stops it and a parallel one is skipped. Further on, a parallel end that starts
				// here keeps this cell, and anything else steps back.
				for (n = ends.Length - 1; n >= 0; n--) {
					float diff = TUJLib.diffAngle90f(af, Rail.getAngleYX360f(ends[n]));
					if (diff > 30.0f || diff == 0.0f) {
						if (i == 0) {
							if (diff > 30.0f)break;
							continue;
						}
						if (diff == 0.0f && Rail.isStartEnd(ends[n], c / hlp, b, a) != 0)break;
						my -= vy; mx -= vx;
						break;
					}
				}
				if (n >= 0 || i != 0)break;
			}
			// At the start with no ends, or at the target, existing rail there must accept a
			// branch through Bunki.isSet or the run stops.
			if ((i == 0 && ends == null) || (my == ty && mx == tx)) {
				int[] mp = Rail.getAll_RZYX(c / hlp, b, a);
				if (mp.Length > 0 &&
					Bunki.isSet(c / hlp, b, a, af, Rail.getVectorY(mp[0]), Rail.getVectorX(mp[0])) == 0) {
					if (i > 0) { my -= vy; mx -= vx; }
					break;
				}
			} else if (i != 0) {
				int[] ap = Rail.getAll_RZYX(c / hlp, b, a);
				if (ap != null) {
					int m;
					// Mid-run, a parallel rail that neither starts nor ends here makes the run
					// stop one step back.
					for (m = ap.Length - 1; m >= 0; m--) {
						if (TUJLib.diffAngle90f(af, Rail.getAngleYX360f(ap[m])) == 0.0f &&
							Rail.isStartEnd(ap[m], c / hlp, b, a) == 0) {
							my -= vy; mx -= vx;
							break;
						}
					}
					if (m >= 0)break;
				}
			}
			if (i == 0)continue;
			int[] ac = getUseMeshRail_Buy(m_iFY, m_iFX, b, a, 19);
			int l;
			// Scans the 19-wide land pairs from the end; l stays above 0 only if a station
			// building was found.
			for (l = ac.Length; l > 0; l -= 2) {
				if (isStBuild(getMapTyp(ac[l - 2], ac[l - 1])) != 0)break;
			}
			if (l != 0) {
				my -= vy; mx -= vx;
				break;
			}
			if (my == ty && mx == tx)break;
			// nz is the next step's height. Under 1311 it must stay between -19 and the ground;
			// under commands other than 1211 a fixed slope stops when nz + 1 falls below the
			// ground.
			int nz = (c + v) / hlp;
			if (m_iCmdNow == 1311) {
				if (nz < -19 || nz > Map.getZ_RYX(b + y, a + x))break;
			} else if (m_iCmdNow != 1211) {
				if (z != 32767 && nz + 1 < Map.getZ_RYX(b + y, a + x))break;
			}
			if (my + vy < 0 || my + vy > Map.m_gy || mx + vx < 0 || mx + vx > Map.m_gx)break;
		}
		c = c / hlp;
		b = my * m_swa[7];
		a = mx * m_swa[7];
		// Command 1111 raises the end height to the ground.
		if (m_iCmdNow == 1111 && c < Map.getZ_RYX(b, a)) {
			c = (int)Map.getZ_RYX(b, a);
		}
		int t = c - m_iFZ;
		int dY = b - m_iFY;
		int dX = a - m_iFX;
		int cost = getRailCost(t, dY, dX, m_iRailSpd);
		m_sqwCost = cost;
		m_sqwCost += getBuyCost(getUseMeshRail_Buy(m_iFY, m_iFX, b, a, 19), 0);
		if (s == 0) {
			byte select;
			if (z != 32767) select = 1; else select = 0;
			// The preview draws in 0xffff00 and moves only the cursor height and m_iN*.
			putRail(m_iFZ, m_iFY, m_iFX, c, b, a, 0xffff00, select);
			m_sdwa[12] = c;
			m_iNZ = c; m_iNY = b; m_iNX = a;
		} else {
			// The end becomes the new start, and the cursor keeps its offset from it. The cursor
			// and m_sdwa[15..16] are clamped between m_swa[6] and the map size times m_swa[6].
			// m_la[15..16] move by the distance times m_swa[6]*10.
			addRail(typ, m_iRailSpd, m_iFZ, m_iFY, m_iFX, c, b, a);
			m_iFZ = c; m_iFY = b; m_iFX = a;
			m_sdwa[12] = c + t;
			m_sdwa[13] = b + dY;
			m_sdwa[14] = a + dX;
			m_sdwa[15] += dY;
			m_sdwa[16] += dX;
			int maxY = jp.sytelio.free.stk.MapBase.m_my * m_swa[6];
			int maxX = jp.sytelio.free.stk.MapBase.m_mx * m_swa[6];
			if (m_sdwa[13] > maxY) m_sdwa[13] = maxY;
			if (m_sdwa[14] > maxX) m_sdwa[14] = maxX;
			if (m_sdwa[13] < m_swa[6]) m_sdwa[13] = m_swa[6];
			if (m_sdwa[14] < m_swa[6]) m_sdwa[14] = m_swa[6];
			if (m_sdwa[15] > maxY) m_sdwa[15] = maxY;
			if (m_sdwa[16] > maxX) m_sdwa[16] = maxX;
			if (m_sdwa[15] < m_swa[6]) m_sdwa[15] = m_swa[6];
			if (m_sdwa[16] < m_swa[6]) m_sdwa[16] = m_swa[6];
			m_iPutRailFZ = m_iFZ; m_iPutRailFY = m_iFY; m_iPutRailFX = m_iFX;
			m_iPutRailTZ = m_sdwa[12]; m_iPutRailTY = m_sdwa[13]; m_iPutRailTX = m_sdwa[14];
			m_lSCY = m_la[15]; m_lSCX = m_la[16];
			m_la[15] += dY * m_swa[6] * 10;
			m_la[16] += dX * m_swa[6] * 10;
			m_la[17] = m_la[15];
			m_la[18] = m_la[16];
		}
		return cost;
	}
	/// <summary>
	/// 列車線の長さから、線路建設コストを計算する
	/// </summary>
	public int getRailCost(int len, int typ) {
		// Rail.getCost is per 100 length units, so length 250 at cost 40 gives 100.
		int cost = len * Rail.getCost(typ) / 100;
		return cost;
	}
	public int getRailCost(int z, int y, int x, int typ) {
		int cost = getRailCost((int)Math.Sqrt(z * z + y * y + x * x), typ);
		return cost;
	}
	/// <summary>
	/// 列車線を実際に追加する
	/// </summary>
	public void addRail(int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx) {
		float a;
		int d, kx, ky;
		// The direction reduced by the GCD and scaled by 4 gives a probe point along the rail from
		// each end. A point is added wherever Bunki.isSet allows a branch, using the reversed
		// angle at the far end.
		ky = (ty - fy); kx = (tx - fx);
		a = TUJLib.getAngleYX360f(ty - fy, tx - fx);
		d = TUJLib.getGCD(ky, kx);
		ky /= d; kx /= d;
		ky *= 4; kx *= 4;
		if (Bunki.isSet(fz, fy, fx, a, fy + ky, fx + kx) != 0) {
			addPoint(fz, fy, fx, a, 1);
		}
		a = (float)(a + 180.0);
		if (a >= 360.0)a = (float)(a - 360.0);
		if (Bunki.isSet(tz, ty, tx, a, ty - ky, tx - kx) != 0) {
			addPoint(tz, ty, tx, a, 1);
		}
		// Sections, both end signals and train block state are updated before any land is bought.
		Heisoku.addRail(typ, spd, fz, fy, fx, tz, ty, tx);
		Heisoku.checkSignalAntennaHeisoku(fz, fy, fx);
		Heisoku.checkSignalAntennaHeisoku(tz, ty, tx);
		Train.renewHeisoku();
		// typ 3 buys no land, typ 2 buys the exact mesh with flag 1 and others the 19-wide mesh
		// with flag 0; each bought set has its ground chips cleared.
		if (typ == 3) {
		} else if (typ == 2) {
			clearGroundID(buyTochi(Sub.getUseMeshRail(fy, fx, ty, tx, -1), 1));
		} else {
			clearGroundID(buyTochi(getUseMeshRail_Buy(fy, fx, ty, tx, 19), 0));
		}
	}
	public void addRail(int typ, int spd, int fy, int fx, int ty, int tx) {
		addRail(typ, spd, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx);
	}
	public long getBuyCost(int[] am, byte hori) {
		int i;
		long ret = 0;
		int m, n;
		for (i = 0; i < am.Length; i += 2) {
			n = am[i]; m = am[i + 1];
			// Road cells add no price.
			if (Map.isRoad(n, m) != 0) continue;
			ret += getPrice(n, m);
		}
		return ret;
	}
	public int getCostConstructRail(int fz, int fy, int fx, int tz, int ty, int tx) {
		// Doubles the flat length when either end is above 0 and halves it otherwise, so 10
		// becomes 20 or 5.
		int ret = TUJLib.getLength(fy, fx, ty, tx);
		if (fz > 0 || tz > 0) {
			ret = ret * 2;
		} else {
			ret = ret / 2;
		}
		return ret;
	}

	public long getCostBuyGround(int[] am) {
		int i;
		long ret = 0;
		for (i = 0; i < am.Length; i += 2) {
			ret += getPrice(am[i], am[i + 1]);
		}
		return ret;
	}
	public int[] getUseMeshRail_Buy(int fy, int fx, int ty, int tx, int len) {
		int i;
		int[] av = null;
		int[] ap = null;
		av = Sub.getUseMeshRail(fy, fx, ty, tx, len);
		ap = new int[0];
		for (i = 0; i < av.Length; i += 2) {
			int typ = getMapTyp(av[i], av[i + 1]);
			// Keeps only cells that are not train and not type 1 or 10, as y,x pairs.
			if (Map.isTrain(typ) == 0 && typ != 1 && typ != 10) {
				ap = TUJLib.aht(ap, av[i]);
				ap = TUJLib.aht(ap, av[i + 1]);
			}
		}
		return ap;
	}
	public int getAngle(int pa, int pb) {
		int a = getDirection(pa), b, k;
		k = getDirection(pb);
		// With directions 0 to 3 from getDirection, the gap folds to 0 to 2, so 0 and 3 give 1.
		b = abs(a - k);
		if (b < 2) {
			k = b;
		} else {
			k = 4 - b;
		}
		return k;
	}
	public int getClrR(int c) {
		int ret;
		ret = getByteFromInt(c, 2);
		return ret;
	}
	public int getClrG(int c) {
		int ret;
		ret = getByteFromInt(c, 1);
		return ret;
	}
	public int getClrB(int c) {
		int ret;
		ret = getByteFromInt(c, 0);
		return ret;
	}
	public int getByteFromInt(int v, int n) {
		int a;
		// n 0, 1 and other select bits 0-7, 8-15 and 16-23, so 0x123456 gives 0x56, 0x34 and 0x12.
		if (n == 0) {
			a = v & 0xff;
		} else if (n == 1) {
			a = (v >> 8) & 0xff;
		} else {
			a = (v >> 16) & 0xff;
		}
		return a;
	}
	public int getDiaRecordTime() {
		// m_la[0] modulo 36288000 fits an int.
		int result = (int)(m_la[0] % 36288000L);
		return result;
	}
	public int getMYfromSY(int y) {
		int my = getMYfromRY(getRYfromSY(y));
		return my;
	}
	public int getMYfromPY(int y) {
		int my = getMYfromRY(getRYfromPY(y));
		return my;
	}
	public int getMYfromRY(int y) {
		int my = y / m_swa[6];
		return my;
	}
	public int getRYfromSY(int y) {
		// Offsets from the vertical centre, scales by m_swa[6] per m_iBlockSize, then adds
		// m_sdwa[15]. With height 480, block size 16 and m_swa[6] = 100, y 256 gives m_sdwa[15] +
		// 100.
		y -= getHeight() / 2;
		y = y * m_swa[6] / m_iBlockSize;
		y += m_sdwa[15];
		return y;
	}
	public double getRYfromSYf(int y) {
		double dy = y;
		dy -= getHeight() / 2.0;
		dy = dy * m_swa[6] / m_iBlockSize;
		dy += m_sdwa[15];
		return dy;
	}
	public int getRYfromPY(int y) {
		// py counts from the bottom, so it is mirrored with getHeight() - y - 1 first.
		int ry = getRYfromSY(getHeight() - y - 1);
		return ry;
	}
	public double getRYfromPYf(int y) {
		double ry = getRYfromSYf(getHeight() - y - 1);
		return ry;
	}
	public int getRYfromMY(int y) {
		int ry = y * m_swa[6];
		return ry;
	}
	public int getRYfromMYC(int y) {
		// Adds half a cell to reach the cell's centre.
		int ry = getRYfromMY(y) + m_swa[6] / 2;
		return ry;
	}
	public int getSYfromMY(int y) {
		int sy = getSYfromRY(y * m_swa[6]);
		return sy;
	}
	public int getPYfromMY(int y) {
		// Mirrors the sy result so it counts from the bottom.
		int py = getHeight() - getSYfromMY(y) - 1;
		return py;
	}
	public int getPYfromMY_AY() {
		int py = getPYfromMY(m_swa[4]);
		return py;
	}
}
