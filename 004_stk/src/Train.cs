/*
 * Keeps each train as a slot index into parallel static arrays, where obj[i] holds the car count
 * and the first Train_rs record of that train's car chain, and a slot is in use while m_n[i] is
 * not -1. add fills a free slot, and resize grows or shrinks every array together, so any new
 * per-train array must also be resized there. Timetable rows are stored flat at n*m_diamax per
 * train: arrive and leave record or check each stop, and the search methods read those rows to
 * answer connection, route and arrival questions. searchForm, searchForm_checkBD and
 * researchNextCount drive the motion state m_ac, the remaining distance m_NP and the speed m_SP.
 * Position and angle queries pass through to Train_rs using the train's m_rs.
 */
using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;
using JObject = nsj.Object;
using J_String = nsj.String;
using JSystem = nsj.System;

internal partial class Train : JObject
{
	/// <summary>
	/// Slot objects; index i here matches index i in every static array below.
	/// </summary>
	public static Train[] obj;
	public static int m_max;
	public static int m_timesc;
	public static int m_diamax;
	/// <summary>
	/// Train number per slot; -1 marks a free slot, and resize passes -1 as the fill value for this
	/// array only.
	/// </summary>
	public static short[] m_n;
	/// <summary>
	/// Car count; capacity is m_rc*100 and train length is m_rc times the spec length.
	/// </summary>
	public sbyte m_rc;
	/// <summary>
	/// First Train_rs record of the car chain; reverse swaps it with m_re.
	/// </summary>
	public short m_rs;
	/// <summary>
	/// Last record of each chain, found by walking the links in add.
	/// </summary>
	public static short[] m_re;
	/// <summary>
	/// Form index of the next stop; -3 means not placed, -1 makes searchForm search again.
	/// </summary>
	public static short[] m_NF;
	public static int[] m_NP;
	public static short[] m_di;
	/// <summary>
	/// Speed; a negative value is a wait count, which researchNextCount reads as -m_SP ticks.
	/// </summary>
	public static int[] m_SP;
	/// <summary>
	/// Motion state as used here: 0 after placing or reversing, 3 accelerating, 4 cruising, 5
	/// braking.
	/// </summary>
	public static sbyte[] m_ac;
	public static long[] m_lLastMS;
	public static sbyte[] m_Typ;
	public static int[] m_Clr;
	/// <summary>
	/// Signal speed in steps of 50 (getSignalSPkm); negative reads as 5000.
	/// </summary>
	public static sbyte[] m_Signal;
	public static long[] m_IncomeD;
	public static long[] m_IncomeM;
	public static long[] m_IncomeY;
	/// <summary>
	/// Current timetable row; -1 after clearDia.
	/// </summary>
	public static short[] m_DiaIdx;
	/// <summary>
	/// Per-row form, arrival and leave counts at n*m_diamax+row; -2 marks an unrecorded row and a
	/// -1 leave closes a loop.
	/// </summary>
	public static short[] m_aDiaFo;
	public static int[] m_aDiaAr;
	public static int[] m_aDiaLe;
	/// <summary>
	/// 18 name bytes per train.
	/// </summary>
	public static sbyte[] m_sName;
	public static int[] m_iPassenger;
	/// <summary>
	/// Cached tick counts from researchNextCount; a positive entry is reused as is.
	/// </summary>
	public static int[] m_iNextCount;

	public Train(int rc, int gym)
	{
		m_rc = (sbyte)rc;
		m_rs = Train_rs.add(rc, -1, gym);
	}

	public Train()
	{
	}

	/// <summary>
	/// Takes the lowest free slot and grows the arrays by one only when every slot is used; returns
	/// -1 once that index reaches m_max. The new train gets signal 100, zero income, the spec's
	/// name and colour, an empty timetable and the not-placed state.
	/// </summary>
	public static int add(int tn, int tp, int rc, int gym)
	{
		//	◆空き領域番号
		int i = 0;
		while (i < size())
		{
			if (isValid(i) == 0)
			{
				break;
			}
			i++;
		}
		if (i >= m_max)
		{
			return -1;
		}
		if (i == size())
		{
			resize(i + 1);
		}
		obj[i] = new Train(rc, gym);
		m_n[i] = (short)tn;
		m_Typ[i] = (sbyte)tp;
		m_Clr[i] = TrainSpec.getColor(tp);
		m_Signal[i] = 100;
		m_IncomeD[i] = 0L;
		m_IncomeM[i] = 0L;
		m_IncomeY[i] = 0L;
		setName(i, TrainSpec.s_o[tp].m_name);
		clearDia(i);
		// Follows the Train_rs.m_ac links until -1, so m_re ends on the last record of the chain.
		for (int p = obj[i].m_rs; p != -1; p = Train_rs.m_ac[p * 2 + 1])
		{
			m_re[i] = (short)p;
		}
		setNonPlacement(i);
		return i;
	}

	/// <summary>
	/// Takes at most the room left and returns the amount taken. Example: 4 cars give 400*255/100 =
	/// 1020, so with 1000 aboard a request of 50 takes 20.
	/// </summary>
	public static int addPassenger(int n, int p)
	{
		//	◆最大数制限分
		int room = getCapacity(n) * 255 / 100 - m_iPassenger[n];
		if (room < p)
		{
			p = room;
		}
		//	◆積載数積算
		m_iPassenger[n] += p;
		return p;
	}

	/// <summary>
	/// Returns 1 when the train stops this step (no movement asked, stop point reached, or
	/// Train_rs.advance nonzero), else 0.
	/// </summary>
	public static byte advance(int ti, int l)
	{
		//	◆なかったことにする
		if (l <= 0)
		{
			return 1;
		}
		//	◆地面距離補正
		if (l > m_NP[ti])
		{
			l = m_NP[ti];
		}
		m_NP[ti] -= l;
		return (byte)((Train_rs.advance(l, ti, getRE(ti), getSpecLength(ti)) == 0 && m_NP[ti] > 0) ? 0 : 1);
	}

	public static byte arrive(int n, int cnt, int fn)
	{
		// Flat index of the row after the current one.
		int i = n * m_diamax + m_DiaIdx[n] + 1;
		// While recording, the stop is written into the next row; a return of 0 means the last
		// usable row was reached.
		if (isTestRun(n) != 0)
		{
			m_aDiaFo[i] = (short)fn;
			m_aDiaAr[i] = cnt;
			m_DiaIdx[n]++;
			if (m_DiaIdx[n] < m_diamax - 1)
			{
				return 1;
			}
			return 0;
		}
		m_DiaIdx[n]++;
		// A negative leave marks the end of a completed loop, so the row index wraps to 0.
		if (m_aDiaLe[i] < 0)
		{
			m_DiaIdx[n] = 0;
		}
		// When the stop differs from the recorded one in form or in count modulo the 5184000
		// period, the table is cleared; clearDia sets the row to -1, so the recursive call records
		// this stop as a new first row.
		if (m_aDiaFo[i] != fn || m_aDiaAr[i] % 5184000 != cnt % 5184000)
		{
			clearDia(n);
			arrive(n, cnt, fn);
		}
		return 1;
	}

	/// <summary>
	/// Only counts are reset to -2, which isTestRun and getDiaSize read as unrecorded; form entries
	/// keep their old values.
	/// </summary>
	public static void clearDia(int n)
	{
		m_DiaIdx[n] = -1;
		for (int i = 0; i < m_diamax; i++)
		{
			m_aDiaAr[n * m_diamax + i] = -2;
			m_aDiaLe[n * m_diamax + i] = -2;
		}
	}

	/// <summary>
	/// Reallocates when the slot count has changed, otherwise zeroes in place.
	/// </summary>
	public static void clearPassenger()
	{
		int i;
		int length = m_iPassenger.Length;
		if (length != size())
		{
			m_iPassenger = new int[size()];
		}
		else
		{
			for (i = length - 1; i >= 0; i--)
			{
				m_iPassenger[i] = 0;
			}
		}
	}

	public static int count()
	{
		int validCount = 0;
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) != 0)
			{
				validCount++;
			}
		}
		return validCount;
	}

	public static int getCapacity(int ti)
	{
		return obj[ti].m_rc * 100;
	}

	public static int getGYM(int ti)
	{
		return Train_rs.m_gym[obj[ti].m_rs];
	}

	public static int getRS(int i)
	{
		return obj[i].m_rs;
	}

	/// <summary>
	/// Largest number among valid slots; 0 when there is none.
	/// </summary>
	public static int getMaxNo()
	{
		int maxNo = 0;
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) != 0)
			{
				maxNo = ((maxNo <= m_n[i]) ? m_n[i] : maxNo);
			}
		}
		return maxNo;
	}

	public static int getRE(int i)
	{
		return m_re[i];
	}

	public static long getValue(int ti, int ym)
	{
		return Train_rs.getValueAll(TrainSpec.getPrice(m_Typ[ti]), obj[ti].m_rs, ym);
	}

	/// <summary>
	/// クリアされたダイヤの中で、最初に乗車した駅のDiaIdxを返す
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns></returns>
	public static int getStartDiaIdx(int n)
	{
		int diaIdx = m_DiaIdx[n] - 1;
		if (diaIdx < 0)
		{
			diaIdx = getDiaSize(n) - 1;
		}
		return n * m_diamax + diaIdx;
	}

	public static int getStartForm(int n)
	{
		return m_aDiaFo[getStartDiaIdx(n)];
	}

	public static int getStartStation(int n)
	{
		return Form.m_st[getStartForm(n)];
	}

	public static int getStartMS(int n)
	{
		return m_aDiaLe[getStartDiaIdx(n)];
	}

	/// <summary>
	/// Returns 1 (recording) when the row index is unset, at or past m_diamax-1, or the next row's
	/// leave is still -2; returns 0 while the train follows a completed table.
	/// </summary>
	public static byte isTestRun(int n)
	{
		byte result = 0;
		int diaIdx = m_DiaIdx[n];
		if (diaIdx < 0 || diaIdx >= m_diamax - 1)
		{
			result = 1;
		}
		else if (m_aDiaLe[n * m_diamax + diaIdx + 1] == -2)
		{
			result = 1;
		}
		return result;
	}

	public static void init()
	{
		resize(0);
	}

	public static void init_ary()
	{
		m_iNextCount = new int[size()];
	}

	/// <summary>
	/// True when waiting (negative speed), with no distance left and a form set.
	/// </summary>
	public static byte isStopStation(int n)
	{
		return (byte)((m_SP[n] < 0 && m_NP[n] == 0 && m_NF[n] >= 0) ? 1 : 0);
	}

	/// <summary>
	/// Splits rows into half-steps: even means the arrival and odd means the leave of row d2/2. Row
	/// 3 gives 6 while stopped and 7 once under way.
	/// </summary>
	public static int getDiaIdx2(int n)
	{
		int diaIdx2 = m_DiaIdx[n] * 2;
		if (isStopStation(n) == 0 && diaIdx2 > 0)
		{
			diaIdx2++;
		}
		return diaIdx2;
	}

	/// <summary>
	/// Turns a count into a minute of the 1440 by dividing by 60 twice (324000 gives 90); negative
	/// markers are returned unchanged.
	/// </summary>
	public static int getDiaMin2(int n, int d2)
	{
		int ticks;
		int start = n * m_diamax;
		if (d2 % 2 == 0)
		{
			ticks = m_aDiaAr[start + d2 / 2];
		}
		else
		{
			ticks = m_aDiaLe[start + d2 / 2];
		}
		if (ticks >= 0)
		{
			return ticks / 60 / 60 % 1440;
		}
		return ticks;
	}

	/// <summary>
	/// ORs the check over every slot; the same station on both sides gives 0.
	/// </summary>
	public static byte isConnect(int st0, int st1)
	{
		if (st0 == st1)
		{
			return 0;
		}
		byte result = 0;
		for (int i = size() - 1; i >= 0; i--)
		{
			result = (byte)((uint)result | (uint)isConnect(i, st0, st1));
		}
		return result;
	}

	/// <summary>
	/// Only trains in service count, and yard stations never connect. The scan stops at the first
	/// negative leave, so only recorded rows are read.
	/// </summary>
	public static byte isConnect(int n, int st0, int st1)
	{
		if (isService(n) == 0)
		{
			return 0;
		}
		if (Station.isYard(st0) != 0 || Station.isYard(st1) != 0)
		{
			return 0;
		}
		byte hasSt0 = 0;
		byte hasSt1 = 0;
		int start = n * m_diamax;
		for (int i = 0; i < m_diamax && m_aDiaLe[start + i] >= 0; i++)
		{
			int st = Form.m_st[m_aDiaFo[start + i]];
			hasSt0 |= (byte)((st == st0) ? 1 : 0);
			hasSt1 |= (byte)((st == st1) ? 1 : 0);
		}
		return (byte)((uint)hasSt0 & (uint)hasSt1);
	}

	/// <summary>
	/// Breadth-first search over stations joined by any train in service, at most seven hops; levels
	/// holds the hop level of each station and zero for unvisited.
	/// </summary>
	public static int[] searchRoute(int f, int t)
	{
		//	◆初期配列
		int stationCount = Station.size();
		int[] levels = new int[stationCount];
		levels[f] = 1;
		int result_n = 1;
		int i;
		// Up to seven expansions; result_n stays 0 when a level adds no station, which ends the
		// search early.
		for (i = 1; i < 8; i++)
		{
			if (result_n == 0)
			{
				break;
			}
			result_n = 0;
			for (int j = 0; j < stationCount; j++)
			{
				if (levels[j] != i)
				{
					continue;
				}
				for (int k = 0; k < stationCount; k++)
				{
					if (levels[k] > 0)
					{
						continue;
					}
					// Stations are marked with level i+1 on first reach, so each one keeps its
					// shortest hop count.
					if (isConnect(j, k) != 0)
					{
						levels[k] = i + 1;
						result_n = 1;
						if (k == t)
						{
							//	◆終着駅への経路検索
							int[] route = new int[i + 1];
							route[i] = t | 0x4000;
							int st = t;
							for (int hop = i; hop > 0; hop--)
							{
								for (int l = 0; l < stationCount; l++)
								{
									if (levels[l] != hop)
									{
										continue;
									}
									if (isConnect(st, l) != 0)
									{
										st = l;
										route[hop - 1] = l | 0x4000;
										break;
									}
								}
							}
							return route;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns 1 at once while a completed table is being followed. While recording it stores the
	/// leave count in the current row, or closes the table into a loop when the current stop
	/// repeats an earlier one. Returns 0 once recording spans seven periods without a repeat.
	/// </summary>
	public static byte leave(int n, int cnt)
	{
		if (isTestRun(n) == 0)
		{
			return 1;
		}
		//	◆始発と終着
		int start = n * m_diamax;
		// A count earlier than the first recorded leave is moved forward seven periods, so
		// differences with row 0 stay positive.
		if (cnt < m_aDiaLe[start])
		{
			cnt += 5184000 * 7;
		}
		int timeOfDay = cnt % 5184000;
		if (m_DiaIdx[n] < 0)
		{
			m_DiaIdx[n] = 0;
		}
		int cur = start + m_DiaIdx[n];
		//	◆現在の駅「出」はm_DiaIdx[n]=0であるから、駅「着」はm_DiaIdx[n]-1
		for (int i = 0; i < m_DiaIdx[n] - 1; i++)
		{
			// A match needs the same two consecutive forms as the last arrival and the current
			// stop, plus the same leave time within the period.
			if (m_aDiaFo[start + i] != m_aDiaFo[cur - 1] || m_aDiaFo[start + i + 1] != m_aDiaFo[cur] || m_aDiaLe[start + i + 1] % 5184000 != timeOfDay)
			{
				continue;
			}
			//	◆過去のダイヤとの交通。過去ダイヤの消去
			//	◆状況の整理
			int loopLength = m_DiaIdx[n] - i;
			for (int j = 0; j < loopLength; j++)
			{
				m_aDiaFo[start + j] = m_aDiaFo[start + j + i + 1];
				m_aDiaAr[start + j] = m_aDiaAr[start + j + i + 1];
				m_aDiaLe[start + j] = m_aDiaLe[start + j + i + 1];
			}
			m_aDiaLe[start + loopLength] = -1;
			m_aDiaLe[start + loopLength - 1] = -1;
			//	◆開始時間と駅ロング調整
			m_aDiaAr[start] = m_aDiaAr[start + loopLength + i];
			m_DiaIdx[n] = 0;
			return 1;
		}
		m_aDiaLe[cur] = cnt;
		//	◆過去のダイヤとの交通。終了
		if (cnt - m_aDiaLe[start] >= 5184000 * 7)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// Number of rows before the first negative leave; -1 when no row has one.
	/// </summary>
	public static int getDiaSize(int n)
	{
		int start = n * m_diamax;
		for (int i = 0; i < m_diamax; i++)
		{
			if (m_aDiaLe[start + i] < 0)
			{
				return i;
			}
		}
		return -1;
	}

	public static int getSpecLength(int i)
	{
		return TrainSpec.getLength(m_Typ[i]);
	}

	/// <summary>
	/// 車両長の和
	/// </summary>
	///
	/// <param name="ti">The ti.</param>
	///
	/// <returns></returns>
	public static int length_cm(int ti)
	{
		return obj[ti].m_rc * getSpecLength(ti);
	}

	public static int length_um(int ti)
	{
		// Converts the cm length with the fixed factor 103680.
		return length_cm(ti) * 103680;
	}

	/// <summary>
	/// 勾配を越すために必要な最低加速度。
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns>[m/s2]*dm</returns>
	public static int getAcceleration(int n)
	{
		//	◆事前整理
		int acceleration = TrainSpec.getAcceleration(m_Typ[n]) / Sub.s_iTSDenominator;
		acceleration /= 2;
		acceleration *= 2;
		if (acceleration == 0)
		{
			acceleration = 2;
		}
		return acceleration;
	}

	/// <summary>
	/// ブレーキ減速度。非常用。
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns>非常用[m/s2]*dm</returns>
	public static int getBreaking(int n)
	{
		//	◆事前整理
		int braking = TrainSpec.getBreaking(m_Typ[n]) / Sub.s_iTSDenominator;
		braking /= 2;
		braking *= 2;
		if (braking == 0)
		{
			braking = 2;
		}
		return braking;
	}

	/// <summary>
	/// ちょうど駅出、着が0日に移った場合は 0
	/// </summary>
	///
	/// <param name="n">The n.</param>
	/// <param name="i">駅ダイヤのインデックス</param>
	///
	/// <returns>[ms]</returns>
	public static long getArriveDT(int n, int i)
	{
		int offset = getDiaAr(n, i) - getDiaAr(n);
		while (offset < 0)
		{
			offset += 5184000;
		}
		return m_lLastMS[n] + offset;
	}

	public static int getAngleYX360(int ti, int n)
	{
		return Train_rs.getAngleYX360(obj[ti].m_rs, n);
	}

	/// <summary>
	/// n -1 means the last car (m_rc-1).
	/// </summary>
	public float getAngleYX360f(int n)
	{
		if (n < 0)
		{
			//	負の値の場合、最後尾から数える
			return Train_rs.getAngleYX360f(m_rs, m_rc + n);
		}
		return Train_rs.getAngleYX360f(m_rs, n);
	}

	public static int getAngle16(int ti, int n)
	{
		return TUJLib.getAngle16from360(getAngleYX360(ti, n));
	}

	public float getAngleZ(int n)
	{
		if (n < 0)
		{
			//	負の値の場合、最後尾から数える
			return Train_rs.getAngleZ(m_rs, m_rc + n);
		}
		return Train_rs.getAngleZ(m_rs, n);
	}

	public static int getDiaIdx(int n)
	{
		// Slots beyond the array give -1, the same as an unset row.
		if (n >= m_DiaIdx.Length)
		{
			return -1;
		}
		return m_DiaIdx[n];
	}

	public static int getDiaFo(int n, int i)
	{
		return m_aDiaFo[n * m_diamax + i];
	}

	public static int getDiaSt(int n, int i)
	{
		return Form.m_st[getDiaFo(n, i)];
	}

	/// <summary>
	/// 現在の駅のDIAインデックスの着分数
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns></returns>
	public static int getDiaAr(int n)
	{
		return getDiaAr(n, m_DiaIdx[n]);
	}

	/// <summary>
	/// A negative row gives -2, the same value as an unrecorded row.
	/// </summary>
	public static int getDiaAr(int n, int i)
	{
		return (i < 0) ? (-2) : m_aDiaAr[n * m_diamax + i];
	}

	/// <summary>
	/// Current row, or the last recorded row when the index is unset.
	/// </summary>
	public static int getLastDiaAr(int n)
	{
		int diaIdx = m_DiaIdx[n];
		if (diaIdx < 0)
		{
			diaIdx = getDiaSize(n) - 1;
		}
		return getDiaAr(n, diaIdx);
	}

	public static int getDiaLe(int n, int i)
	{
		return (i < 0) ? (-2) : m_aDiaLe[n * m_diamax + i];
	}

	public static int getDiaLe_Last(int n)
	{
		return getDiaLe(n, getDiaSize(n) - 1);
	}

	public static int getMaxSP_km(int n)
	{
		return TrainSpec.getSpeed(m_Typ[n]) * 10;
	}

	/// <summary>
	/// State 3 uses the fixed cap m_timesc*150/4; otherwise the lowest of the spec, rail and signal
	/// limits is scaled by m_timesc/4. Spec 1200, rail 900 and signal 100 (5000) give 900.
	/// </summary>
	public static int getMaxSP_um(int n)
	{
		if (m_ac[n] == 3)
		{
			return m_timesc * 150 / 4;
		}
		int speedKm = ((getMaxSP_km(n) >= Train_rs.getRailMaxSP_km(obj[n].m_rs)) ? Train_rs.getRailMaxSP_km(obj[n].m_rs) : getMaxSP_km(n));
		int limitKm = ((speedKm >= getSignalSPkm(n)) ? getSignalSPkm(n) : ((getMaxSP_km(n) >= Train_rs.getRailMaxSP_km(obj[n].m_rs)) ? Train_rs.getRailMaxSP_km(obj[n].m_rs) : getMaxSP_km(n)));
		return limitKm * m_timesc / 4;
	}

	public static int getSignalSPkm(int i)
	{
		// Default signal 100 gives 5000, the same as a negative value.
		return (m_Signal[i] >= 0) ? (m_Signal[i] * 50) : 5000;
	}

	public static int getMiddle(int n)
	{
		return TrainSpec.getMiddle(m_Typ[n]);
	}

	/// <summary>
	/// 画素単位の列車先端位置
	/// </summary>
	///
	/// <param name="n">The n.</param>
	/// <param name="p"></param>
	///
	/// <returns></returns>
	public static int[] getMYX(int n, int p)
	{
		//	◆図形単位のメモリ長分の余り捨て
		int[] yx = null;
		yx = getRYX(n, p);
		yx[0] /= Map.m_ms;
		yx[1] /= Map.m_ms;
		return yx;
	}

	public static string getName(int n, int m)
	{
		return getJName(n, m)._toString();
	}

	/// <summary>
	/// The name bytes (Shift-JIS) of train n up to the first zero, at most m of them; empty for no
	/// train (n -1), as the train list asks it of every number.
	/// </summary>
	public static J_String getJName(int n, int m)
	{
		if (n < 0)
		{
			return new J_String("");
		}
		int i = 0;
		// Stops at 18 bytes, at m, or at the first zero byte.
		while (i < 18 && i < m && m_sName[n * 18 + i] != 0)
		{
			i++;
		}
		return new J_String(m_sName, n * 18, i);
	}

	public static string getNameFromNo(int no, int m)
	{
		return getName(toIndex(no), m);
	}

	/// <summary>
	/// Whole periods between the first and the last leave, plus 7 if negative, plus 1. A first
	/// leave of 100 and a last of 2*5184000+50 give 1+1 = 2.
	/// </summary>
	public static int getRotationDay(int ti)
	{
		int days = (getDiaLe_Last(ti) - getDiaLe(ti, 0)) / 5184000;
		if (days < 0)
		{
			days += 7;
		}
		return days + 1;
	}

	public static int getRI(int ti, int p)
	{
		return Train_rs.getRI(obj[ti].m_rs, p);
	}

	public static int getRP(int ti, int p)
	{
		return Train_rs.getRP(obj[ti].m_rs, p);
	}

	public static int getRSIndex(int ti, int n)
	{
		return Train_rs.getRSIndex(obj[ti].m_rs, n);
	}

	public static int[] getRYX(int ti, int p)
	{
		return Train_rs.getRYX(obj[ti].m_rs, p);
	}

	/// <summary>
	/// callback時に現在位置の方位が必要だったので、ここで計算
	/// </summary>
	///
	/// <param name="ed"></param>
	///
	/// <returns>The seat.</returns>
	public float[] getSeat(byte ed)
	{
		float[] seat = null;
		float[] neighbour = null;
		if (ed != 0)
		{
			int pointCount = m_rc * 2;
			seat = getRZYXf(pointCount - 1);
			neighbour = getRZYXf(pointCount - 2);
		}
		else
		{
			seat = getRZYXf(0);
			neighbour = getRZYXf(1);
		}
		seat[0] = (float)((seat[0] * 63.0 + neighbour[0]) / 64.0);
		seat[1] = (float)((seat[1] * 63.0 + neighbour[1]) / 64.0);
		seat[2] = (float)((seat[2] * 63.0 + neighbour[2]) / 64.0);
		return seat;
	}

	public float[] getRZYXf(int p)
	{
		return Train_rs.getRZYXf(m_rs, p);
	}

	public static int[] getRCYX(int ti, int n)
	{
		return Train_rs.getRCYX(obj[ti].m_rs, n);
	}

	public static float[] getRCYX(int n)
	{
		return TUJLib.getCenter(getRYX(n, 0), getRYX(n, 1));
	}

	public static long getRCYXq(int ti, int n)
	{
		return Train_rs.getRCYXq(obj[ti].m_rs, n);
	}

	public static float[] getRCYXf(int ti, int n)
	{
		return Train_rs.getRCYXf(obj[ti].m_rs, n);
	}

	public static int getRCZ(int ti, int n)
	{
		return Train_rs.getRCZ(obj[ti].m_rs, n);
	}

	public static float getRCZf(int ti, int n)
	{
		return Train_rs.getRCZf(obj[ti].m_rs, n);
	}

	public static int getRCY(int ti, int n)
	{
		return Train_rs.getRCY(obj[ti].m_rs, n);
	}

	public static float getRCYf(int ti, int n)
	{
		return Train_rs.getRCYf(obj[ti].m_rs, n);
	}

	public static int getRCX(int ti, int n)
	{
		return Train_rs.getRCX(obj[ti].m_rs, n);
	}

	public static float getRCXf(int ti, int n)
	{
		return Train_rs.getRCXf(obj[ti].m_rs, n);
	}

	public static int getRZ(int ti, int n)
	{
		return Train_rs.getRZ(obj[ti].m_rs, n);
	}

	public static int getRY(int ti, int n)
	{
		return Train_rs.getRY(obj[ti].m_rs, n);
	}

	public static int getRX(int ti, int n)
	{
		return Train_rs.getRX(obj[ti].m_rs, n);
	}

	public static int getTakeP(int n)
	{
		return m_iPassenger[n];
	}

	/// <summary>
	/// Load divided by car count, using integer division.
	/// </summary>
	public static int getTakeRate(int n)
	{
		return getTakeP(n) / obj[n].m_rc;
	}

	public static int getType_num(int num)
	{
		return m_Typ[toIndex(num)];
	}

	public static int[] getVectorYX(int ti, int n)
	{
		// Difference between car n's two points, 2n and 2n+1.
		return TUJLib.subVector(getRYX(ti, n * 2), getRYX(ti, n * 2 + 1));
	}

	public static int getVY(int ti, int n)
	{
		return getVectorYX(ti, n)[0];
	}

	public static int getVX(int ti, int n)
	{
		return getVectorYX(ti, n)[1];
	}

	/// <summary>
	/// Places the train first, because setRailb resets speed and state; then sets the form at that
	/// spot and stores a negative wait counted from the form's start row to the current time,
	/// reduced modulo the period.
	/// </summary>
	public static void haichi(int n, int z, int y, int x, int w, int v)
	{
		setRailb(n, z, y, x, w, v, 1);
		int fi = Form.searchIndex(z, y, x);
		int wait = Form.getStartDiaIndex(fi) + 1;
		m_ac[n] = 0;
		m_NP[n] = 0;
		m_NF[n] = (short)fi;
		wait += Sub.getDiaCount();
		wait = Sub.getFrame_di(wait);
		wait -= Sub.getDTDay();
		wait %= 5184000;
		m_SP[n] = -wait;
	}

	public static byte isArrange(int n)
	{
		byte result = 0;
		if (isValid(n) != 0 && m_NF[n] != -3)
		{
			result = 1;
		}
		return result;
	}

	public static byte isService(int n)
	{
		byte result = 0;
		if (isArrange(n) != 0 && isTestRun(n) == 0)
		{
			result = 1;
		}
		return result;
	}

	public static byte isElevated(int n)
	{
		return Train_rs.isElevated_st(obj[n].m_rs);
	}

	/// <summary>
	/// Only inner cars count, never the first or the last, and only when the spec's middle value is
	/// above 1.
	/// </summary>
	public static byte isMiddle(int n, int s)
	{
		if (s <= 0 || s >= obj[n].m_rc - 1 || getMiddle(n) <= 1)
		{
			return 0;
		}
		return 1;
	}

	/// <summary>
	/// 1 for the last car, or for odd cars when the spec's middle value is exactly 1.
	/// </summary>
	public static byte isReverse(int n, int s)
	{
		if (isLast(n, s) == 0 && ((getMiddle(n) != 1) | ((s & 1) != 1)))
		{
			return 0;
		}
		return 1;
	}

	public static byte isLast(int n, int s)
	{
		if (s > 0 && s == obj[n].m_rc - 1)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// index<-index
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns></returns>
	public static byte isValid(int n)
	{
		byte result;
		if (n < 0 || n >= size())
		{
			result = 0;
		}
		else if (m_n[n] == -1)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// The signal is read before the move, with bit 0x40000000 flipped. A failed move leaves a
	/// 60-tick wait. The stored signal changes only when the HS value differs between the old head
	/// rail and rb.
	/// </summary>
	public static byte moveRail(int ti, int rb)
	{
		int prevRi = Train_rs.getRI(obj[ti].m_rs, 0);
		int signal = Rail.getSignalSP(rb ^ 0x40000000);
		if (signal < 0)
		{
			signal = 100;
		}
		if (Train_rs.moveRail(ti, obj[ti].m_rs, rb) == 0)
		{
			//	◆◆停止信号のみ
			m_SP[ti] = -60;
			return 0;
		}
		if (Rail.getHS(prevRi) != Rail.getHS(rb))
		{
			m_Signal[ti] = (sbyte)signal;
		}
		searchForm(ti);
		return 1;
	}

	/// <summary>
	/// Out of range gives 0 here, while isNonPurchase gives 1.
	/// </summary>
	public static byte isNonPlacement(int n)
	{
		byte result;
		if (size() <= n || n < 0)
		{
			result = 0;
		}
		else
		{
			result = (byte)((m_NF[n] == -3) ? 1 : 0);
		}
		return result;
	}

	public static byte isNonPlacementFromNo(int n)
	{
		return isNonPlacement(toIndex(n));
	}

	public static byte isNonPurchase(int n)
	{
		byte result;
		if (size() <= n || n < 0)
		{
			result = 1;
		}
		else
		{
			result = (byte)((m_n[n] == -1) ? 1 : 0);
		}
		return result;
	}

	public static byte isNonPurchaseFromNo(int n)
	{
		return isNonPurchase(toIndex(n));
	}

	/// <summary>
	/// 途中
	/// </summary>
	///
	/// <param name="ti">The ti.</param>
	///
	/// <returns>The on the way.</returns>
	public static byte isOnTheWay(int ti)
	{
		byte result = 0;
		if (isOnTheRail(ti) != 0 && m_NP[ti] > 0)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// True while the head record's first m_arp entry is positive.
	/// </summary>
	public static byte isOnTheRail(int ti)
	{
		return (byte)((Train_rs.m_arp[obj[ti].m_rs * 2] > 0) ? 1 : 0);
	}

	/// <summary>
	/// 現停車中で、ダイヤ上回送で無い場合
	/// </summary>
	///
	/// <param name="ti">The ti.</param>
	///
	/// <returns></returns>
	public static byte isYard(int ti)
	{
		byte result = 0;
		if (isStopStation(ti) != 0 && Station.isYard_fi(m_NF[ti]) != 0)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Every arranged train is removed before any is re-added, so no train is checked against
	/// entries that are about to be rebuilt. A train that cannot be set again becomes not placed.
	/// </summary>
	public static void renewHeisoku()
	{
		for (int i = 0; i < size(); i++)
		{
			if (isArrange(i) != 0)
			{
				Heisoku.delTrain(i);
			}
		}
		for (int j = 0; j < size(); j++)
		{
			if (isArrange(j) != 0)
			{
				//	◆配置済で、設置不能である場合、非配置
				if (Train_rs.setHeisoku(j, obj[j].m_rs, 1) == 0)
				{
					setNonPlacement(j);
				}
			}
		}
	}

	/// <summary>
	/// 配置する。設置不能の場合非配置にして、0を返す。
	/// </summary>
	///
	/// <param name="n">The n.</param>
	///
	/// <returns>The rzyx.</returns>
	public static byte renewRZYX(int n)
	{
		if (isArrange(n) == 0)
		{
			return 1;
		}
		return Train_rs.renewRZYX(obj[n].m_rs);
	}

	/// <summary>
	/// 配置する。設置不能の場合非配置にして、0を返す。
	/// </summary>
	///
	/// <returns>The rzyx.</returns>
	public static int renewRZYX()
	{
		int result = -1;
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && renewRZYX(i) == 0)
			{
				result = i;
			}
		}
		return result;
	}

	/// <summary>
	/// Every array follows n; the timetable arrays use n*m_diamax, so m_diamax must be set before
	/// the first call, and changing it afterwards shifts existing rows out of line. obj keeps the
	/// first min(n, old length) entries.
	/// </summary>
	public static void resize(int n)
	{
		Train[] trains = new Train[n];
		if (n > 0 && obj != null)
		{
			JSystem.arraycopy(obj, 0, trains, 0, (n < obj.Length) ? n : obj.Length);
		}
		obj = trains;
		m_n = TUJLib.arrayresize(m_n, n, -1);
		m_re = TUJLib.arrayresize(m_re, n);
		m_NF = TUJLib.arrayresize(m_NF, n);
		m_NP = TUJLib.ahv(m_NP, n);
		m_di = TUJLib.arrayresize(m_di, n);
		m_SP = TUJLib.ahv(m_SP, n);
		m_ac = TUJLib.arrayresize(m_ac, n);
		m_lLastMS = TUJLib.arrayresize(m_lLastMS, n);
		m_Typ = TUJLib.arrayresize(m_Typ, n);
		m_Clr = TUJLib.ahv(m_Clr, n);
		m_IncomeD = TUJLib.arrayresize(m_IncomeD, n);
		m_IncomeM = TUJLib.arrayresize(m_IncomeM, n);
		m_IncomeY = TUJLib.arrayresize(m_IncomeY, n);
		m_Signal = TUJLib.arrayresize(m_Signal, n);
		m_DiaIdx = TUJLib.arrayresize(m_DiaIdx, n);
		m_aDiaFo = TUJLib.arrayresize(m_aDiaFo, n * m_diamax);
		m_aDiaAr = TUJLib.ahv(m_aDiaAr, n * m_diamax);
		m_aDiaLe = TUJLib.ahv(m_aDiaLe, n * m_diamax);
		m_sName = TUJLib.arrayresize(m_sName, n * 18);
		m_iPassenger = TUJLib.arrayresize(m_iPassenger, n);
		m_iNextCount = TUJLib.arrayresize(m_iNextCount, n);
	}

	/// <summary>
	/// Only grows, and only when the timetable index array is missing or short.
	/// </summary>
	public static void resizeDia()
	{
		if (m_DiaIdx == null || m_DiaIdx.Length < size())
		{
			resize(size());
		}
	}

	public static void resizeAuto(int i)
	{
		if (m_n.Length < i)
		{
			resize(i);
		}
	}

	/// <summary>
	/// Lowers cnt to the fewest ticks until any arranged train changes state, and caches each
	/// train's count in m_iNextCount. Returns 0 when a moving train has no distance left.
	/// </summary>
	public static int researchNextCount(int cnt)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isArrange(i) == 0)
			{
				continue;
			}
			if (m_iNextCount[i] > 0)
			{
				cnt = ((cnt >= m_iNextCount[i]) ? m_iNextCount[i] : cnt);
				continue;
			}
			int speed = m_SP[i];
			// A waiting train limits cnt to its remaining wait.
			if (speed < 0)
			{
				cnt = ((-speed >= cnt) ? cnt : (-speed));
				continue;
			}
			// speedRoom is the speed still to gain; a negative value means the train is over its
			// limit, so speed is clamped and the accelerate or cruise state is re-evaluated.
			int speedRoom = getMaxSP_um(i) - speed;
			if (speedRoom < 0)
			{
				m_SP[i] = getMaxSP_um(i);
				speed = m_SP[i];
				if (m_ac[i] == 4)
				{
					m_NF[i] = -1;
					m_NP[i] = 0;
					searchForm(i);
				}
				else if (m_ac[i] == 5)
				{
					searchForm_checkBD(i, 1);
				}
				// the room of the state found, so a train sent back to accelerating (3) is not
				// taken as cruising
				speedRoom = getMaxSP_um(i) - speed;
			}
			// The distance used is the smaller of the remaining stop distance and the head
			// record's first m_arp value.
			int dist = ((Train_rs.m_arp[obj[i].m_rs * 2] >= m_NP[i]) ? m_NP[i] : Train_rs.m_arp[obj[i].m_rs * 2]);
			if (dist <= 0)
			{
				return 0;
			}
			int accel;
			if (m_ac[i] == 5)
			{
				int braking = getBreaking(i);
				// In braking, the count is the ticks to reach zero speed: speed 40 at braking 4
				// gives 10.
				cnt = ((speed / braking < cnt) ? (speed / braking) : cnt);
				accel = -braking;
			}
			else
			{
				if (speedRoom == 0)
				{
					// Cruising: the ceiling of dist/speed, so 95 at speed 10 gives 10.
					int cruiseTicks = dist / speed;
					if (cruiseTicks * speed != dist)
					{
						cruiseTicks += 1;
					}
					cnt = ((cnt <= cruiseTicks) ? cnt : cruiseTicks);
					if (cruiseTicks < int.MaxValue)
					{
						m_iNextCount[i] = cruiseTicks;
					}
					continue;
				}
				int acceleration = getAcceleration(i);
				// Accelerating: the ceiling of the ticks needed to reach the limit.
				int accelTicks = speedRoom / acceleration;
				if (accelTicks * acceleration != speedRoom)
				{
					accelTicks += 1;
				}
				cnt = ((cnt <= accelTicks) ? cnt : accelTicks);
				accel = acceleration;
			}
			// Kinematics: after t ticks at acceleration a from speed v the squared speed is (v +
			// a*t)^2, and reaching the remaining distance d needs v^2 + 2*a*d; comparing the two
			// tells whether the train covers dist within cnt ticks.
			long sqTarget = (long)dist * 2L * (long)accel + (long)speed * (long)speed;
			// Example: speed 10, accel 2, dist 11 give sqTarget 144; with cnt 5, sqSpeed is 20*20
			// = 400, more than 144, so the distance is covered first and the count is shortened.
			long sqSpeed = cnt * accel + speed;
			//	◆ (ra * t)' = ra * t^2 + 2vat + v^2
			sqSpeed *= sqSpeed;
			if ((accel >= 0 && sqSpeed <= sqTarget) || (accel < 0 && sqSpeed > sqTarget))
			{
				continue;
			}
			int speedGain = TUJLib.sqrti_sqw_up(sqTarget) - speed;
			int ticks = speedGain / accel;
			if (ticks * accel != speedGain)
			{
				ticks += 1;
			}
			cnt = ((cnt <= ticks) ? cnt : ticks);
			// Keeps at least one tick.
			cnt = ((1 <= cnt) ? cnt : 1);
			m_iNextCount[i] = ticks;
		}
		return (cnt >= 0) ? cnt : 1;
	}

	/// <summary>
	/// Swapping m_rs and m_re makes the chain run from the other end. A negative rail position at
	/// the new head returns 0 with speed unchanged, and a waiting train keeps its wait; otherwise
	/// the train stops and searches its next form only when sf is nonzero.
	/// </summary>
	public static byte reverse(int ti, byte sf)
	{
		int head = Train_rs.reverse(obj[ti].m_rs, ti, getSpecLength(ti));
		short re = m_re[ti];
		m_re[ti] = obj[ti].m_rs;
		obj[ti].m_rs = re;
		if (Train_rs.getRailPos(head, 0) < 0)
		{
			//	◆blockの場合
			return 0;
		}
		if (m_SP[ti] < 0)
		{
			return 1;
		}
		m_ac[ti] = 0;
		m_SP[ti] = 0;
		if (sf != 0)
		{
			searchForm(ti);
		}
		return 1;
	}

	/// <summary>
	/// Releases the car records; sell only frees the number.
	/// </summary>
	public static void remove(int ti)
	{
		Train_rs.remove(obj[ti].m_rs);
		m_n[ti] = -1;
	}

	public static int[] searchLeaveSt(int si)
	{
		//	◆必要駅が出のものを検索する。☆現在配置中のみ検索
		int[] trains = null;
		trains = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isService(i) == 0)
			{
				continue;
			}
			if (si != m_NF[i])
			{
				continue;
			}
			//	◆発車準備で停車している場合、以下
			if (m_NP[i] <= 0 && m_SP[i] == 0)
			{
				trains = TUJLib.aht(trains, i);
			}
		}
		return trains;
	}

	/// <summary>
	/// From the current row, which must be at fs, walks forward and wraps after the end row.
	/// Returns the ticks from leaving fs to arriving at ts, modulo the period, or int.MaxValue when
	/// fs comes up again first or no ts is found. Leave 5183000 and arrival 2000 give 3000.
	/// </summary>
	public static int searchTimeRequired(int n, int fs, int ts)
	{
		int startIdx = m_DiaIdx[n];
		if (getDiaSt(n, startIdx) != fs)
		{
			return int.MaxValue;
		}
		int idx = startIdx + 1;
		while (idx != startIdx)
		{
			int diaSt = getDiaSt(n, idx);
			if (diaSt == fs)
			{
				return int.MaxValue;
			}
			//	◆到着駅発見で、必要時間を返す
			if (diaSt == ts)
			{
				int ticks = getDiaAr(n, idx) + 5184000 - getDiaLe(n, startIdx);
				return ticks % 5184000;
			}
			if (getDiaLe(n, idx) < 0)
			{
				// Set to -1 so the step below wraps to row 0.
				idx = -1;
			}
			idx = (idx + 1) % m_diamax;
		}
		return int.MaxValue;
	}

	/// <summary>
	/// Returns 0 when not in service or no path exists, -1 when fs comes up again before ts, else
	/// the time of arrival at ts. The rotation length is added once the walk passes the current
	/// row.
	/// </summary>
	public static long searchArrive(int n, int fs, int ts)
	{
		if (isService(n) == 0)
		{
			return 0L;
		}
		int fromIdx = m_DiaIdx[n];
		// A moving train has already left its current row, so the search starts from the next one.
		if (m_SP[n] > 0)
		{
			fromIdx++;
		}
		while (getDiaSt(n, fromIdx) != fs)
		{
			fromIdx = (fromIdx + 1) % m_diamax;
			if (fromIdx == m_DiaIdx[n])
			{
				return 0L;
			}
			if (getDiaLe(n, fromIdx) < 0)
			{
				fromIdx = 0;
			}
			if (fromIdx == m_DiaIdx[n])
			{
				return 0L;
			}
		}
		long rotation = 0L;
		int fsAgain = 0;
		int i = fromIdx;
		while (true)
		{
			i = (i + 1) % m_diamax;
			if (getDiaLe(n, i) < 0)
			{
				i = 0;
			}
			if (i == m_DiaIdx[n])
			{
				rotation = (long)getRotationDay(n) * 5184000L;
			}
			if (fromIdx == i)
			{
				return 0L;
			}
			int diaSt = getDiaSt(n, i);
			if (diaSt == ts)
			{
				if (fsAgain != 0)
				{
					return -1L;
				}
				return getArriveDT(n, i) + rotation;
			}
			if (diaSt == fs)
			{
				fsAgain = 1;
			}
		}
	}

	/// <summary>
	/// Returns -2 when no train reaches ts. A -1 from a train sets -1, which a train scanned later
	/// (slots run from high to low) with an earlier positive arrival replaces.
	/// </summary>
	public static int searchFirstArrive(int fs, int ts)
	{
		//	◆ts駅へ早いもの検索
		int result = -2;
		long earliest = 0L;
		for (int i = size() - 1; i >= 0; i--)
		{
			long arrival = searchArrive(i, fs, ts);
			if (arrival == -1)
			{
				result = -1;
			}
			else if (earliest > arrival || earliest == 0L)
			{
				if (arrival > 0)
				{
					earliest = arrival;
					result = i;
				}
			}
		}
		return result;
	}

	public static long getBrakingDistance(int n, int ts)
	{
		return Sub.getBrakingDistance(getBreaking(n), m_SP[n], ts);
	}

	/// <summary>
	/// Returns early while a stop is set and distance remains. With no form on the head rail, the
	/// distance becomes that rail's length, so the search runs again on the next rail.
	/// </summary>
	public static void searchForm(int ti)
	{
		//	◆停車位置未決定
		//	◆新規ｏr停車中
		if (m_NF[ti] != -1 && m_NP[ti] > 0)
		{
			return;
		}
		//	◆探索
		int fi = Form.searchIndex_rib(getRI(ti, 0), m_NF[ti]);
		m_NF[ti] = (short)fi;
		if (fi < 0)
		{
			m_NP[ti] = Rail.length_um(getRI(ti, 0));
			return;
		}
		int diaIndex = Sub.getDiaIndex();
		m_di[ti] = (short)diaIndex;
		searchForm_setNP(ti, fi);
		// The braking check runs only when Form.getDD is nonzero for this row and the form is at
		// least as long as the train.
		if (Form.getDD(fi, diaIndex) != 0 && FoBuild.getFormTotalLength(fi) >= length_cm(ti))
		{
			searchForm_checkBD(ti, 1);
		}
	}

	/// <summary>
	/// Distance to the stop point: (form length + train length)/2, plus the head position, minus
	/// the rail length. Form 1000, train 600, position 200 and rail 500 give 800+200-500 = 500.
	/// </summary>
	public static void searchForm_setNP(int ti, int fi)
	{
		//	◆駅の先端基準の距離
		m_NP[ti] = (int)Form.getLength_um(fi);
		//	◆停車座標を基準に変更
		m_NP[ti] += length_um(ti);
		m_NP[ti] /= 2;
		m_NP[ti] += getRP(ti, 0);
		m_NP[ti] -= Rail.length_um(getRI(ti, 0));
	}

	/// <summary>
	/// 制動距離と残距離から、ac設定。制動距離内でなかった場合行進度を設定
	/// </summary>
	///
	/// <param name="ti">The ti.</param>
	/// <param name="ac">The ac.</param>
	public static void searchForm_checkBD(int ti, byte ac)
	{
		long brakingDistance = getBrakingDistance(ti, 0);
		if (brakingDistance < m_NP[ti])
		{
			if (ac != 0 && m_SP[ti] < m_timesc * 150 / 4)
			{
				//	◆まだ加速の余地あり
				m_ac[ti] = 3;
			}
			else
			{
				m_ac[ti] = 4;
				m_NP[ti] -= (int)brakingDistance;
			}
		}
		else
		{
			//	◆制動距離に入る
			m_ac[ti] = 5;
		}
	}

	/// <summary>
	/// Arranged trains set their records and the rest erase them.
	/// </summary>
	public static void setAS4R()
	{
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			if (isArrange(i) != 0)
			{
				Train_rs.setAS4R(obj[i].m_rs, getSpecLength(i));
			}
			else
			{
				Train_rs.eraseAS4R(obj[i].m_rs);
			}
		}
	}

	public static void eraseAS4(int ti, int n)
	{
		Train_rs.eraseAS4(obj[ti].m_rs, n);
	}

	public static void setAS4(int ti, int n, int[] syx)
	{
		Train_rs.setAS4(obj[ti].m_rs, n, syx);
	}

	public static int fromTRS(int rs)
	{
		return searchIndex_rs(Train_rs.getSI(rs));
	}

	/// <summary>
	/// Maps Train_rs hits to train slots and drops repeats; a record of no valid train maps to -1.
	/// </summary>
	public static int[] searchIndex_myx(int my, int mx)
	{
		int i = 0;
		int[] indices = null;
		indices = Train_rs.searchIndex_myx(my, mx);
		while (i < indices.Length)
		{
			indices[i] = fromTRS(indices[i]);
			i++;
		}
		return TUJLib.eraseRepeat(indices);
	}

	public static int[] searchIndex_syx(int sy, int sx)
	{
		int i = 0;
		int[] indices = null;
		indices = Train_rs.searchIndex_syx(sy, sx);
		while (i < indices.Length)
		{
			indices[i] = fromTRS(indices[i]);
			i++;
		}
		return TUJLib.eraseRepeat(indices);
	}

	public static int searchIndex_rs(int st)
	{
		if (st < 0)
		{
			return -1;
		}
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && obj[i].m_rs == st)
			{
				return i;
			}
		}
		return -1;
	}

	public static int searchStIndex(int n)
	{
		return Form.searchIndex_ri(getRI(n, 0) & 0x3FFFFFFF);
	}

	public static void sell(int ti)
	{
		m_n[ti] = -1;
	}

	/// <summary>
	/// Releases blocks, clears distance and load, and marks -3, which isArrange and isNonPlacement
	/// test.
	/// </summary>
	public static void setNonPlacement(int ti)
	{
		Heisoku.delTrain(ti);
		m_NP[ti] = 0;
		m_NF[ti] = -3;
		m_iPassenger[ti] = 0;
		Train_rs.setNonPlacement(obj[ti].m_rs);
	}

	/// <summary>
	/// Rail numbers sit at every fifth entry.
	/// </summary>
	public static void setNonPlacement_Rail(int[] rn)
	{
		for (int i = 0; i < rn.Length; i += 5)
		{
			setNonPlacement_Rail(rn[i]);
		}
	}

	/// <summary>
	/// 線路削除の際にこの線路上の列車を削除する。
	/// </summary>
	///
	/// <param name="rn">The rn.</param>
	public static void setNonPlacement_Rail(int rn)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
			{
				continue;
			}
			for (int rs = obj[i].m_rs; rs != -1; rs = Train_rs.m_ac[rs * 2 + 1])
			{
				if ((Train_rs.m_ari[rs * 2] & 0x3FFFFFFF) == rn || (Train_rs.m_ari[rs * 2 + 1] & 0x3FFFFFFF) == rn)
				{
					setNonPlacement(i);
				}
			}
		}
	}

	public static void setName(int n, string s)
	{
		TUJLib.toByteAryNull(m_sName, n * 18, s, 18);
	}

	/// <summary>
	/// Copies up to 18 bytes and stops after a zero byte; invalid slots are skipped.
	/// </summary>
	public static unsafe void setName(int n, sbyte* s)
	{
		if (isValid(n) == 0)
		{
			return;
		}
		for (int i = 0; i < 18; i++)
		{
			m_sName[n * 18 + i] = s[i];
			if (s[i] == 0)
			{
				break;
			}
		}
	}

	public static void setName(int n, J_String s)
	{
		TUJLib.toByteAryNull(m_sName, n * 18, s, 18);
	}

	public static byte setRail(int n, int y, int x, int w, int v)
	{
		return setRailb(n, y, x, Rail.getRB_ryxwv(y, x, w, v), 0);
	}

	/// <summary>
	/// Places the train again at the midpoint of its head record's two points, on that record's
	/// rail.
	/// </summary>
	public static byte setRail(int n)
	{
		if (n < 0)
		{
			return 0;
		}
		int p = obj[n].m_rs * 2;
		return setRailb(n, (Train_rs.m_ay[p] + Train_rs.m_ay[p + 1]) / 2, (Train_rs.m_ax[p] + Train_rs.m_ax[p + 1]) / 2, Train_rs.m_ari[p], 0);
	}

	/// <summary>
	/// Returns 0 for a negative rb. Otherwise it resets speed, state and load before searchForm,
	/// and ignores the result of renewRZYX.
	/// </summary>
	public static byte setRailb(int n, int y, int x, int rb, byte center)
	{
		if (rb < 0)
		{
			return 0;
		}
		int ri = rb & 0x3FFFFFFF;
		Heisoku.setTI_Rail(ri, n);
		Train_rs.setTrain(obj[n].m_rs, getSpecLength(n), rb, y, x, center);
		m_SP[n] = 0;
		m_ac[n] = 0;
		m_iPassenger[n] = 0;
		searchForm(n);
		renewRZYX(n);
		return 1;
	}

	public static byte setRailb(int n, int z, int y, int x, int w, int v, byte center)
	{
		return setRailb(n, y, x, Rail.getRB_rzyxwv(z, y, x, w, v), center);
	}

	public static int size()
	{
		return m_n.Length;
	}

	/// <summary>
	/// Slot of a train number, or -1; passing -1 finds the first free slot.
	/// </summary>
	public static int toIndex(int a)
	{
		for (int i = 0; i < size(); i++)
		{
			if (m_n[i] == a)
			{
				return i;
			}
		}
		return -1;
	}

	public static sbyte[] getAry_rc()
	{
		int i = 0;
		sbyte[] result = null;
		result = new sbyte[obj.Length];
		while (i < obj.Length)
		{
			result[i] = obj[i].m_rc;
			i++;
		}
		return result;
	}

	public static short[] getAry_rs()
	{
		int i = 0;
		short[] result = null;
		result = new short[obj.Length];
		while (i < obj.Length)
		{
			result[i] = obj[i].m_rs;
			i++;
		}
		return result;
	}

	/// <summary>
	/// Creates bare objects with no chain; setAry_rc and setAry_rs then fill them, and a source
	/// array longer than obj throws.
	/// </summary>
	public static void setAry(int size)
	{
		resize(size);
		for (int i = 0; i < size; i++)
		{
			obj[i] = new Train();
		}
	}

	public static void setAry_rc(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_rc = src[i];
		}
	}

	public static void setAry_rs(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			obj[i].m_rs = src[i];
		}
	}
}
