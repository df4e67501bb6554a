/*
 * Keeps every car in one shared static list and moves the cars along map cells in steps. Each car
 * holds a destination index plus transfer and route indices, which Destination turns into route
 * targets. It also holds a from-point and a to-point in map units, and m_RP, the distance left
 * before the to-point. advance subtracts travel from each car; when that goes below zero, it picks
 * the next to-point from Crossing or Map and carries the overshoot forward, or drops the car when
 * its path ends. The getAry_/setAry_ pairs copy each field out as a column array and back, and
 * setAry must run first so the list holds enough cars.
 */
using Route = jp.sytelio.free.stk.Route;
using Crossing = jp.sytelio.free.stk.Crossing;
using MapBase = jp.sytelio.free.stk.MapBase;
using Destination = jp.sytelio.free.stk.Destination;
using Sub = jp.sytelio.free.stk.Sub;
using TUJLib = nstu.TUJLib;

namespace jp.sytelio.free.stk
{
	using JObject = nsj.Object;
	
	internal class Car:JObject
	{
		
		// 全体
		public static System.Collections.Generic.List<Car> m_list = new System.Collections.Generic.List<Car>();
		//外部変数
		public static int m_max; // 台数
		/// <summary>
		/// Multiplied by 40 and the tick count to give how far every car moves in one advance call.
		/// </summary>
		public static int m_timesc; // 速度倍率
		// 内部変数
		public short m_swDI; // 目的 dest. indicator
		public sbyte m_sbDTI; // 目的地移送index dest.transfer i
		public sbyte m_sbTRI; // 移送経路index transfer route i
		public short m_swNP; // 現在位置
		public int m_fy; // from
		public int m_fx; // from
		public int m_ty; // to
		public int m_tx; // to
		/// <summary>
		/// A negative value is a wait in ticks that advance counts up toward zero before the car
		/// moves; advance reads no other meaning from this field.
		/// </summary>
		public int m_SP; // 速度 posion(m)
		/// <summary>
		/// Distance still to go before the to-point, in the units getLength_um returns; getRYX
		/// turns it into a position.
		/// </summary>
		public long m_RP; // 現在位置 position(am)

		public Car(int di, int ms, short np)
		{
			m_swDI = (short) di;
			m_sbDTI = (sbyte) 0;
			m_sbTRI = (sbyte) 0;
			// The route at the current indices (all zero here) gives the starting cell and
			// direction, so the three indices must be set before this call.
			int ri = getRouteIndex();

			int ry = Route.getFY(ri) * Map.m_ms;
			int rx = Route.getFX(ri) * Map.m_ms;
			// From and to sit 50 units either side of the cell offset plus 50, along the route's
			// direction sign. Example: cell x 3, sign +1 and cell size M give fx 3M and tx 3M+100;
			// with sign 0 both are 3M+50.
			m_fy = ry + 50 - Route.getVYS(ri) * 50;
			m_fx = rx + 50 - Route.getVXS(ri) * 50;
			m_ty = ry + 50 + Route.getVYS(ri) * 50;
			m_tx = rx + 50 + Route.getVXS(ri) * 50;

			m_SP = ms;
			m_RP = getLength_um() / 2; // 0 から始める、ただし最初なのでそのサイズの半分
			m_swNP = (short) np;
		}
		
		// Constructor
		public Car()
		{

		}

		// 車の追加
		public static int add(int di, int ms, short np)
		{
			int ssi = add(new Car(di, ms, np));
			return ssi;
		}

		// 車の追加
		public static int add(Car car)
		{
			int ssi;

			// Returns -1 when full, otherwise the new count, which is the car's index plus one.
			if (m_list.Count >= m_max)
			{
				ssi = - 1;
			}
			else
			{
				m_list.Add(car);
				ssi = m_list.Count;
			}

			return ssi;
		}

		// 全車両
		public static void  advance(int cnt)
		{
			Car car = null;
			long ya;
			int mx, my;
			
			for (int index = 0; index < size(); index += 1)
			{
				car = (Car) m_list[index];
				
				// Cars already marked with a negative destination are skipped.
				if ((int) car.isValid() == 0)
				{
					// エラー
					continue;
				}
				int cc = cnt;
				// 指定時間待機
				if (car.m_SP < 0)
				{
					// Example: m_SP -5 with cnt 8 becomes 3, so the car moves only for the 3 ticks
					// left after its wait, and m_SP stays non-negative from then on.
					car.m_SP = car.m_SP + cnt;
					if (car.m_SP < 0)
						continue;
					cc = car.m_SP;
				}
				// m_RP may drop below zero; the loop below uses up each segment the car has run
				// past.
				car.m_RP = car.m_RP - m_timesc * 40L * cc; // 間隔
				
				while (car.m_RP < 0)
				{
					my = car.getMY();
					mx = car.getMX();
					
					// Leaving the map grid ends the car, and its destination too if no other car
					// uses it.
					if (my < 0 || my >= MapBase.m_my || mx < 0 || mx >= MapBase.m_mx)
					{
						// サイズ外対応
						car.delDestination();
						break;
					}
					
					if (car.isToCrossing() != 0)
					{
						// 終点が交差点
						int ta = car.getRouteTYXAddress();
						// ta and ta+1 hold the target's y and x in Route.m_sw.
						if (ta >= Route.m_sw.Length)
						{
							car.delDestination();
							break;
						}
						ya = Crossing.getRoadNextRYX(my, mx, (int) Route.m_sw[ta], (int) Route.m_sw[ta + 1]);
						// With no next point toward this target, the car moves to the next route
						// leg and tries again with that leg's target; failing either step ends the
						// car.
						if (ya == - 1)
						{
							car.nextRoute();
							long yak = car.getRouteTYX();
							if (yak == - 1)
							{
								car.delDestination();
								break;
							}
							ya = Crossing.getRoadNextRYX(my, mx, TUJLib.toInt(yak, 0), TUJLib.toInt(yak, 1));
							if (ya == - 1)
							{
								car.delDestination();
								break;
							}
						}
						else
						{
							// A next point was found, but a cell that Map.isRoadCross flags still
							// ends the car here.
							if (Map.isRoadCross(my, mx) != 0)
							{
								car.delDestination();
								break;
							}
						}
					}
					else
					{
						// rl is the cell distance to the route target, or -1 when there is no
						// target, which takes the plain-road branch.
						int rl = car.getGoalLen();
						if (rl == 0)
						{
							// At the target, a further leg restarts the loop with the same
							// negative m_RP; with no leg left, the car is removed but its
							// destination is kept.
							if (car.nextRoute() != 0)
							{
								continue;
							}
							car.remove();
							break;
						}
						else if (rl == 1)
						{
							// One cell away: when the road step toward the target equals the
							// current to-point, the from-point moves to this cell's centre and the
							// loop restarts; otherwise the returned point is used below.
							int ta = car.getRouteTYXAddress();
							ya = Map.getRoadRTYX(my, mx, (int)Route.m_sw[ta], (int) Route.m_sw[ta + 1]);
							if (car.m_ty == TUJLib.toInt(ya, 0) && car.m_tx == TUJLib.toInt(ya, 1))
							{
								car.m_fy = my * Map.m_ms + 50;
								car.m_fx = mx * Map.m_ms + 50;
								continue;
							}
						}
						else
						{
							// 説明：東西南北に向かって進む場合
							if (Map.isRoadCross(my, mx) != 0)
							{
								// 自動車ならここで目的地削除
								car.delDestination();
								break;
							}
							if (Map.isRoad(my, mx) == 0)
							{
								((Car) m_list[index]).delDestination();
								break;
							}
							// Straight travel takes the next point in the four-way direction that
							// getD4 gives.
							ya = Map.getRoadNextRYX(my, mx, car.getD4());
						}
					}

					// A next point equal to the current to-point means there is no way forward.
					if (car.m_ty == TUJLib.toInt(ya, 0) && car.m_tx == TUJLib.toInt(ya, 1))
					{
						// 行き止まり対応
						car.delDestination();
						break;
					}
					// 次の交差点又は道

					car.m_fy = car.m_ty;
					car.m_fx = car.m_tx;
					car.m_ty = TUJLib.toInt(ya, 0); // y
					car.m_tx = TUJLib.toInt(ya, 1); // x
					// Overshoot carries into the new segment: m_RP -30 plus a length of 100 gives
					// 70.
					car.m_RP = car.m_RP + car.getLength_um();
				} // while H
				// A car taken off the list leaves the next one at this index.
				if (car.isValid() == 0)
				{
					index -= 1;
				}
			} // for 車 fin
		}

		// 車の総数を数える
		public static int count()
		{
			int nat = m_list.Count;
			return nat;
		}


		// 車の削除 目的地を使用していない車が無ければ、削除
		public void  delDestination()
		{
			int index;
			// di is saved before remove sets m_swDI to -1.
			int di = this.m_swDI;
			
			remove();
			
			if (di < 0)
				return ;
			
			// The destination is deleted only when no remaining car refers to it.
			for (index = 0; index < size(); index += 1)
			{
				if (((Car) m_list[index]).m_swDI == di)
					return ;
			}
			
			Destination.del(di);
		}

		// 車のy 進行方向の角度 degree
		public float getAngle()
		{
			float nat = TUJLib.getAngle(getVY(), getVX());
			return nat;
		}
		
		// 車の向き error
		public int getAngleZ()
		{
			// Returns 0 whatever the car's state.
			int nat = 0;
			return nat;
		}


		// 方角（0～3）4段階
		public int getD4()
		{
			int nat;
			// Offset of the to-point within the cell that getMY/getMX give. The checks run in
			// order: x offset 0 gives 0, else y offset 0 gives 1, else x offset equal to m_ms
			// gives 2, else 3.
			int vY = m_ty - getMY() * Map.m_ms;
			int vX = m_tx - getMX() * Map.m_ms;
			if (vX == 0)
			{
				nat = 0;
			}
			else if (vY == 0)
			{
				nat = 1;
			}
			else if (vX == Map.m_ms)
			{
				nat = 2;
			}
			else
			{
				nat = 3;
			}
			return nat;
		}
	
		// 目的地IDの取得
		public int getDI()
		{
			int DI = this.m_swDI;
			return DI;
		}

		// 取得 get/getObj
		public static Car get(int i)
		{
			Car c;
			// Indexes past the end give null; a negative index makes the list indexer throw.
			if (i >= size())
			{
				c = null;
			}
			else
			{
				c = (Car) m_list[i];
			}
			return c;
		}
		
		/// <summary>
		/// Gives the same result as get.
		/// </summary>
		public static Car getObj(int i)
		{
			Car c;
			if (i >= size())
			{
				c = null;
			}
			else
			{
				c = (Car) m_list[i];
			}
			return c;
		}

		public int getMY()
		{
			// The to-point is nudged one unit along the travel sign before integer division, so a
			// to-point on a cell edge maps to the cell being entered.
			int mY = (m_ty + getVYS()) / Map.m_ms;
			return mY;
		}

		public int getMX()
		{
			int mX = (m_tx + getVXS()) / Map.m_ms;
			return mX;
		}

		public int getVY()
		{
			// Travel vector from the from-point to the to-point; getVYS and getVXS reduce it to
			// its sign through TUJLib.getSign.
			int vY = m_ty - m_fy;
			return vY;
		}

		public int getVX()
		{
			int vX = m_tx - m_fx;
			return vX;
		}

		public int getVYS()
		{
			int vYs = TUJLib.getSign(getVY());
			return vYs;
		}

		public int getVXS()
		{
			int vXs = TUJLib.getSign(getVX());
			return vXs;
		}
		
		public byte nextRoute()
		{
			// Moves to the next route of the current transfer, or, when there is none, to route 0
			// of the next transfer. Returns 1 while a route or transfer exists and 0 when all are
			// used, which leaves DTI one past the last.
			m_sbTRI++;
			byte ssi;
			if (getRouteIndex() >= 0)
			{
				ssi = (byte) 1;
			}
			else
			{
				m_sbTRI = (sbyte) 0;
				m_sbDTI++;
				if (getTransferIndex() >= 0)
				{
					ssi = (byte) 1;
				}
				else
				{
					ssi = (byte) 0;
				}
			}
			return ssi;
		}


		public int getGoalLen()
		{
			long yx = getRouteTYX();
			int roadLen;
			if (yx == - 1)
			{
				roadLen = - 1;
			}
			else
			{
				// Manhattan distance in cells from the current cell to the route target: target
				// (5,7) seen from (5,4) gives 3.
				roadLen = TUJLib.abs(TUJLib.toInt(yx, 0) - getMY()) + TUJLib.abs(TUJLib.toInt(yx, 1) - getMX());
			}
			return roadLen;
		}

		public long getRouteTYX()
		{
			int iw = getRouteTYXAddress();
			long yx;
			// Out-of-range addresses give -1; otherwise the y and x entries are packed by
			// TUJLib.toLong.
			if (iw < 0 || iw >= Route.m_sw.Length)
			{
				yx = - 1;
			}
			else
			{
				yx = TUJLib.toLong(Route.m_sw[iw], Route.m_sw[iw + 1]);
			}
			return yx;
		}
		
		public int getRouteIndex()
		{
			int ri = Destination.getRouteIndex(m_swDI, m_sbDTI, m_sbTRI);
			return ri;
		}

		public int getRouteTYXAddress()
		{
			int iw = Destination.getRouteTYXAddress(m_swDI, m_sbDTI, m_sbTRI);
			return iw;
		}

		public int getTransferIndex()
		{
			int ti = Destination.getTI(m_swDI, m_sbDTI);
			return ti;
		}

		public int getTransferTyp()
		{
			int tt = Destination.getTransferTyp(m_swDI, m_sbDTI);
			return tt;
		}

		// 目指す交差点までの道の長さ length_um
		public long getLength_um()
		{
			long nat = Sub.getLength_um(m_fy, m_fx, m_ty, m_tx);
			return nat;
		}

		public int[] getRYX()
		{
			int[] ryx = null;
			ryx = new int[2];
			ryx[0] = m_ty;
			ryx[1] = m_tx;
			// Position is the to-point minus the travel vector scaled by m_RP/length. Example:
			// from x 0 to x 100 with m_RP at 30% of the length gives x 70.
			float szr = (float) m_RP / (float) getLength_um();
			ryx[0] = (int) (ryx[0] - (m_ty - m_fy) * szr);
			ryx[1] = (int) (ryx[1] - (m_tx - m_fx) * szr);
			return ryx;
		}

		public long getRYXq()
		{
			int r = m_ty;
			int x;
			x = m_tx;
			// Same interpolation as getRYX, packed into one long.
			float szr = (float) m_RP / (float) getLength_um();
			r = (int) (r - (m_ty - m_fy) * szr);
			x = (int) (x - (m_tx - m_fx) * szr);
			long yx = TUJLib.toLong(r, x);
			return yx;
		}


		public static void init()
		{
			m_list.Clear();
		}

		// 終点が交差点フラグ CA
		public byte isToCrossing()
		{
			byte cFRG;
			int tt = getTransferTyp();
			switch (tt)
			{
				
				// Transfer types 3 and 5 end at a crossing and send advance through
				// Crossing.getRoadNextRYX.
				case 3: 
				case 5: 
					cFRG = (byte) 1;
					break;
				
				default: 
					cFRG = (byte) 0;
					break;
				
			} // switch
			return cFRG;
		}


		// 車は使っているかどうか
		public static byte isUseDestination(int di)
		{
			// Returns 1 as soon as any car in the list carries this destination index.
			for (int index = size() - 1; index >= 0; index -= 1)
			{
				if (((Car) m_list[index]).m_swDI == di)
				{
					return (byte) 1;
				}
			}
			return (byte) 0;
		}


		public static byte isValid(int i)
		{
			byte sfg;
			// Checks a list index, unlike isValid(), which checks the destination.
			if (i >= 0 && i < size())
			{
				sfg = (byte) 1;
			}
			else
			{
				sfg = (byte) 0;
			}
			return sfg;
		}
		
		public byte isValid()
		{
			byte sfg;
			// remove sets m_swDI to -1, so a removed car reads as invalid.
			if (m_swDI >= 0)
			{
				sfg = (byte) 1;
			}
			else
			{
				sfg = (byte) 0;
			}
			return sfg;
		}


		public void  remove()
		{
			// List.Remove does nothing for a car not in the list; the fields are still reset.
			m_list.Remove(this);
			// 車の目的地
			m_swDI = - 1;
			m_RP = 0;
		}

		public static void  resize(int n)
		{
			// n is ignored; the list is only emptied.
			m_list.Clear();
		}
		
		// Car.searchIndex 2次元で探索
		public static int[] searchIndex(int y, int x, int s)
		{
			int[] ryx;
			int index;
			int[] found = null;
			ryx = null;
			found = new int[0];
			
			// Scans from the last car, so indices come out in descending order; a match is a
			// position within s of (y,x) on both axes, edges included.
			for (index = size() - 1; index >= 0; index -= 1)
			{
				// 描画判断
				ryx = ((Car) m_list[index]).getRYX();
				
				if (ryx == null)
				{
					// 'null' 取得対策
					continue;
				}
				
				if (ryx[0] >= y - s && ryx[0] <= y + s && ryx[1] >= x - s && ryx[1] <= x + s)
				{
					// found is replaced by what TUJLib.aht returns for it and index.
					found = TUJLib.aht(found, index);
				}
			}
			
			return found;
		}

		public static int size()
		{
			int swi = m_list.Count;
			return swi;
		}


		public static short[] getAry_DI()
		{
			int index;
			short[] ary = null;
			// Each getAry_ copies one field of every car in list order, the same order in which
			// setAry_ writes it back.
			ary = new short[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_swDI;
			}
			
			return ary;
		}
		
		public static sbyte[] getAry_DTI()
		{
			int index;
			sbyte[] ary = null;
			ary = new sbyte[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_sbDTI;
			}
			
			return ary;
		}
		
		public static sbyte[] getAry_TRI()
		{
			int index;
			sbyte[] ary = null;
			ary = new sbyte[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_sbTRI;
			}
			
			return ary;
		}
		
		public static short[] getAry_NP()
		{
			int index;
			short[] ary = null;
			ary = new short[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_swNP;
			}
			
			return ary;
		}

		public static int[] getAry_fy()
		{
			int index;
			int[] ary = null;
			ary = new int[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_fy;
			}
			
			return ary;
		}
		
		public static int[] getAry_fx()
		{
			int index;
			int[] ary = null;
			ary = new int[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_fx;
			}
			
			return ary;
		}
		
		public static int[] getAry_ty()
		{
			int index;
			int[] ary = null;
			ary = new int[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_ty;
			}
			
			return ary;
		}
		
		public static int[] getAry_tx()
		{
			int index;
			int[] ary = null;
			ary = new int[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_tx;
			}
			
			return ary;
		}
		
		public static int[] getAry_SP()
		{
			int index;
			int[] ary = null;
			ary = new int[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_SP;
			}
			
			return ary;
		}
		
		public static long[] getAry_RP()
		{
			int index;
			long[] ary = null;
			ary = new long[size()];
			
			for (index = 0; index < size(); index += 1)
			{
				ary[index] = ((Car) m_list[index]).m_RP;
			}
			
			return ary;
		}


		public static void  setAry(int size)
		{
			m_list.Clear();
			// Fills the list with default cars whose fields are all zero, so m_swDI 0 reads as
			// valid until setAry_DI overwrites it.
			for (int index = 0; index < size; index += 1)
			{
				m_list.Add(new Car());
			}
		}
		
		public static void  setAry_DI(short[] src)
		{
			// Writes by position: a src longer than the list throws, and a shorter one leaves the
			// later cars unchanged.
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_swDI = src[index];
			}
		}

		public static void  setAry_DTI(sbyte[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_sbDTI = src[index];
			}
		}

		public static void  setAry_TRI(sbyte[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_sbTRI = src[index];
			}
		}
		
		public static void  setAry_NP(short[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_swNP = src[index];
			}
		}
		
		public static void  setAry_fy(int[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_fy = src[index];
			}
		}

		public static void  setAry_fx(int[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_fx = src[index];
			}
		}

		public static void  setAry_ty(int[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_ty = src[index];
			}
		}
		
		public static void  setAry_tx(int[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_tx = src[index];
			}
		}
		
		public static void  setAry_SP(int[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_SP = src[index];
			}
		}
		
		public static void  setAry_RP(long[] src)
		{
			for (int index = 0; index < src.Length; index += 1)
			{
				((Car) m_list[index]).m_RP = src[index];
			}
		}
	}
}
