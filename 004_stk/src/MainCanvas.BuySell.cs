/*
 * Runs part of the simulation and its controls: it steps trains through time and charges their
 * running costs, builds the cursor and marker shapes, sets the function-key labels, buys and sells
 * land and trains against the funds, and reads keys and mouse for choosing an arrow and for
 * scrolling and zooming the map. advanceTrain_nextCount moves time in chunks and charges each
 * train through addExpense, which debits the shared total in m_la[2] and that train's day, month
 * and year income together. Purchases and sales go through addFund and keep m_lAssetsL or
 * m_lAssetsT in step with the money moved. checkArrowKey and checkCursorKeyS both return 1 on
 * confirm, -1 on cancel and 0 otherwise.
 */
using dratanix;
using nstu;
using jp.sytelio.free.stk;

internal partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Uses up to cnt ticks in chunks whose length comes from Train.researchNextCount, adding each
	/// chunk to m_la[0] and to the returned total. It stops after the first chunk in which any
	/// train ends its wait or Train.advance reports nonzero, so the result can be smaller than cnt.
	/// </summary>
	public virtual int advanceTrain_nextCount(int cnt)
	{
		int i = (int) 0;
		int u = (int) 0;
		int i2 = (int) 0;
		int i3 = (int) 0;
		int i5 = (int) 0;
		int i6 = (int) 0;
		// i2 counts such events and is never reset, so the first chunk that has one ends the loop.
		while (cnt > 0)
		{
			i5 = Train.researchNextCount(cnt);
			cnt -= i5;
			m_la[(int) 0] += (long) i5;
			// Signals are renewed once per chunk, before any train moves.
			Bunki.renewSignal(Sub.getDiaIndex());
			u += i5;
			for (i = 0; i < Train.size(); i++)
			{
				// Trains whose isArrange is 0 get no countdown, no movement and no expense.
				if (Train.isArrange(i) == 0)
				{
					continue;
				}
				Train.m_iNextCount[i] -= i5;
				i3 = Train.m_SP[i];
				// A negative m_SP counts up by the chunk length toward zero; for example -5 with a
				// chunk of 3 becomes -2, and a later chunk of 4 clamps it to 0 and counts as an
				// event. Yard trains are not charged for this time.
				if (i3 < 0)
				{
					if (Train.isYard(i) == 0)
					{
						addExpense(i, i5);
					}
					Train.m_SP[i] += i5;
					if (Train.m_SP[i] >= 0)
					{
						Train.m_SP[i] = (int) 0;
						// Train.leave runs only when m_NF is not negative, but the event is
						// counted either way.
						if (Train.m_NF[i] >= 0)
						{
							Train.leave(i, getDiaRecordTime());
							if (i == m_iTrainIdx)
							{
								m_bPutTrainStC = (byte) 0;
							}
						}
						i2++;
					}
					// A waiting train neither moves nor pays running cost in this chunk.
					continue;
				}
				i6 = (int) 0;
				// Base cost factor m_rc + 2; it is later multiplied by m_SP terms and charged as
				// iR_acc * i5 / 16384.
				int iR_acc = Train.obj[i].m_rc + ((int) 2);
				// With m_ac at 5, the running cost is zero and m_SP drops by getBreaking times the
				// chunk, floored at 0. i6 is negative, so the distance below shrinks.
				if (Train.m_ac[i] == ((int) 5))
				{
					iR_acc = (int) 0;
					i6 = -Train.getBreaking(i);
					Train.m_SP[i] += i6 * i5;
					if (Train.m_SP[i] < 0)
					{
						Train.m_SP[i] = (int) 0;
					}
				}
				else
				{
					int iMax = Train.getMaxSP_um(i);
					// the driven train (運転): the limit set by its driver, none while it brakes
					if (m_bDrive != 0 && i == m_iDriveAN)
					{
						iMax = (m_iDriveBreak != 0) ? 0 : ((iMax < m_iDriveMaxSpeed) ? iMax : m_iDriveMaxSpeed);
					}
					// iNow is the headroom below the limit. When it is negative, m_SP is cut to
					// iMax at once, but i3 keeps the old value for this chunk's distance.
					int iNow = iMax - i3;
					if (iNow < 0)
					{
						Train.m_SP[i] = iMax;
					}
					// Only with headroom and m_ac other than 4 does the train accelerate; states 0
					// and 2 become 1 first.
					if (iNow > 0 && Train.m_ac[i] != 4)
					{
						if (Train.m_ac[i] == 0 || Train.m_ac[i] == 2)
						{
							Train.m_ac[i] = (sbyte) 1;
						}
						i6 = Train.getAcceleration(i);
						int iNext;
						// The new value is the smaller of iMax and i3 + i6 * i5; for example 10 +
						// 3 * 4 = 22 is capped at an iMax of 20.
						if (iMax < i3 + i6 * i5)
						{
							iNext = iMax;
						}
						else
						{
							iNext = i3 + i6 * i5;
						}
						Train.m_SP[i] = iNext;
						// While accelerating, cost grows with old plus new m_SP, e.g. (0 + 2) *
						// (20 + 10) = 60 when m_rc is 0.
						iR_acc = iR_acc * (Train.m_SP[i] + i3);
						// Reaching the limit steps m_ac up: 1 becomes 2, which the check above
						// turns back into 1 on a later chunk with headroom, and 3 becomes 4, which
						// recomputes the form with searchForm_setNP and searchForm_checkBD.
						if (Train.m_SP[i] == iMax)
						{
							Train.m_ac[i] = (sbyte) (Train.m_ac[i] + ((int) 1));
							if (Train.m_ac[i] == ((int) 4))
							{
								Train.searchForm_setNP(i, Train.m_NF[i]);
								Train.searchForm_checkBD(i, (byte) 0);
							}
						}
					}
					else
					{
						// Without acceleration, cost scales with the current m_SP alone.
						iR_acc = iR_acc * Train.m_SP[i];
					}
				}
				// Distance is i3 * i5 + i6 * i5² / 2; for example 10 * 4 + 3 * 16 / 2 = 64. A
				// nonzero return from Train.advance counts as an event.
				if (Train.advance(i, i3 * i5 + i6 * i5 * i5 / ((int) 2)) != 0)
				{
					i2++;
				}
				// Integer division truncates, so for example 60 * 4 / 16384 charges nothing.
				addExpense(i, iR_acc * i5 / ((int) 16384));
			}
			if (i2 > 0)
			{
				break;
			}
		}
		int iResult = u;
		return iResult;
	}
	
	/// <summary>
	/// The amount a is added to the running total in m_la[2] and subtracted from all three of train
	/// i's income counters.
	/// </summary>
	public virtual void addExpense(int i, int a)
	{
		m_la[(int) 2] += (long) a;
		Train.m_IncomeD[i] -= a;
		Train.m_IncomeM[i] -= a;
		Train.m_IncomeY[i] -= a;
	}
	
	/// <summary>
	/// Divides one of two constants by s, taking the larger one for odd v; for example with s =
	/// 1000, an even v gives 576 and an odd v gives 814. If s is 0, the integer division throws
	/// DivideByZeroException.
	/// </summary>
	public virtual int advanceTrain_timeRequired(int v, int s)
	{
		int iResult;
		if ((v & 1) == 1)
		{
			iResult = 814587 / s;
		}
		else
		{
			iResult = 576000 / s;
		}
		return iResult;
	}
	
	/// <summary>
	/// Always returns 1, whatever readTexture did.
	/// </summary>
	public virtual byte loadResource()
	{
		readTexture();
		byte bResult = (byte) 1;
		return bResult;
	}
	
	/// <summary>
	/// Builds every cursor, arrow, selection and grid primitive. Vertex values are written in
	/// groups of three, and the third value of each group is the height, 0 to 8000 for the tall
	/// shapes.
	/// </summary>
	public virtual void setPrimitiveCursor()
	{
		int[] ba9 = null;
		int iDA = 0;
		int[] ba2;
		int[] ba11;
		int[] ba5;
		int[] ba3;
		int[] ba10;
		int[] ba12;
		int[] ba6;
		int[] ba1;
		int[] ba7;
		int[] ba8;
		int[] ba4;
		int[] ba13;
		{
			ba2 = null;
			ba11 = null;
			ba5 = null;
			ba3 = null;
			ba10 = null;
			ba12 = null;
			ba6 = null;
			ba1 = null;
			ba7 = null;
			ba8 = null;
			ba4 = null;
			ba13 = null;
			{
				// Two crossing vertical rectangles, one on each axis, spanning -50 to 50 and
				// height 0 to 8000. Each is written twice in opposite vertex order.
				m_prCursorRA = new PrimitiveEx(4, 1024, 4);
				m_prCursorRA.getColorArray()[(int) 0] = 16768290;
				ba9 = m_prCursorRA.getVertexArray();
				ba9[(int) 0] = -50;
				ba9[(int) 1] = (int) 0;
				ba9[(int) 2] = (int) 0;
				ba9[(int) 3] = 50;
				ba9[(int) 4] = (int) 0;
				ba9[(int) 5] = (int) 0;
				ba9[(int) 6] = 50;
				ba9[(int) 7] = (int) 0;
				ba9[(int) 8] = 8000;
				ba9[(int) 9] = -50;
				ba9[(int) 10] = (int) 0;
				ba9[(int) 11] = 8000;
				ba9[(int) 12] = (int) 0;
				ba9[(int) 13] = -50;
				ba9[(int) 14] = (int) 0;
				ba9[(int) 15] = (int) 0;
				ba9[(int) 16] = 50;
				ba9[(int) 17] = (int) 0;
				ba9[(int) 18] = (int) 0;
				ba9[(int) 19] = 50;
				ba9[(int) 20] = 8000;
				ba9[(int) 21] = (int) 0;
				ba9[(int) 22] = -50;
				ba9[(int) 23] = 8000;
				ba9[(int) 24] = 50;
				ba9[(int) 25] = (int) 0;
				ba9[(int) 26] = (int) 0;
				ba9[(int) 27] = -50;
				ba9[(int) 28] = (int) 0;
				ba9[(int) 29] = (int) 0;
				ba9[(int) 30] = -50;
				ba9[(int) 31] = (int) 0;
				ba9[(int) 32] = 8000;
				ba9[(int) 33] = 50;
				ba9[(int) 34] = (int) 0;
				ba9[(int) 35] = 8000;
				ba9[(int) 36] = (int) 0;
				ba9[(int) 37] = 50;
				ba9[(int) 38] = (int) 0;
				ba9[(int) 39] = (int) 0;
				ba9[(int) 40] = -50;
				ba9[(int) 41] = (int) 0;
				ba9[(int) 42] = (int) 0;
				ba9[(int) 43] = -50;
				ba9[(int) 44] = 8000;
				ba9[(int) 45] = (int) 0;
				ba9[(int) 46] = 50;
				ba9[(int) 47] = 8000;
			}
			// Blend mode and transparency are set after the geometry and colour are filled.
			m_prCursorRA.setBlendMode(32);
			m_prCursorRA.setTransparency((float) 25);
			{
				// A single vertical segment from height 0 to 8000 at the origin.
				m_prCursorRB = new PrimitiveEx(2, 1024, 1);
				m_prCursorRB.getColorArray()[(int) 0] = 16777011;
				ba11 = m_prCursorRB.getVertexArray();
				ba11[(int) 0] = (int) 0;
				ba11[(int) 1] = (int) 0;
				ba11[(int) 2] = (int) 0;
				ba11[(int) 3] = (int) 0;
				ba11[(int) 4] = (int) 0;
				ba11[(int) 5] = 8000;
			}
			{
				// Three concentric squares at height 1 with half-sizes 9, 6 and 3, each written as
				// four edges of two corners, giving 12 edges.
				m_prCursorRW = new PrimitiveEx(2, 2048, 12);
				ba2 = m_prCursorRW.getVertexArray();
				ba2[(int) 0] = -9;
				ba2[(int) 1] = -9;
				ba2[(int) 2] = (int) 1;
				ba2[(int) 3] = 9;
				ba2[(int) 4] = -9;
				ba2[(int) 5] = (int) 1;
				ba2[(int) 6] = 9;
				ba2[(int) 7] = -9;
				ba2[(int) 8] = (int) 1;
				ba2[(int) 9] = 9;
				ba2[(int) 10] = 9;
				ba2[(int) 11] = (int) 1;
				ba2[(int) 12] = 9;
				ba2[(int) 13] = 9;
				ba2[(int) 14] = (int) 1;
				ba2[(int) 15] = -9;
				ba2[(int) 16] = 9;
				ba2[(int) 17] = (int) 1;
				ba2[(int) 18] = -9;
				ba2[(int) 19] = 9;
				ba2[(int) 20] = (int) 1;
				ba2[(int) 21] = -9;
				ba2[(int) 22] = -9;
				ba2[(int) 23] = (int) 1;
				ba2[(int) 24] = -6;
				ba2[(int) 25] = -6;
				ba2[(int) 26] = (int) 1;
				ba2[(int) 27] = (int) 6;
				ba2[(int) 28] = -6;
				ba2[(int) 29] = (int) 1;
				ba2[(int) 30] = (int) 6;
				ba2[(int) 31] = -6;
				ba2[(int) 32] = (int) 1;
				ba2[(int) 33] = (int) 6;
				ba2[(int) 34] = (int) 6;
				ba2[(int) 35] = (int) 1;
				ba2[(int) 36] = (int) 6;
				ba2[(int) 37] = (int) 6;
				ba2[(int) 38] = (int) 1;
				ba2[(int) 39] = -6;
				ba2[(int) 40] = (int) 6;
				ba2[(int) 41] = (int) 1;
				ba2[(int) 42] = -6;
				ba2[(int) 43] = (int) 6;
				ba2[(int) 44] = (int) 1;
				ba2[(int) 45] = -6;
				ba2[(int) 46] = -6;
				ba2[(int) 47] = (int) 1;
				ba2[(int) 48] = -3;
				ba2[(int) 49] = -3;
				ba2[(int) 50] = (int) 1;
				ba2[(int) 51] = (int) 3;
				ba2[(int) 52] = -3;
				ba2[(int) 53] = (int) 1;
				ba2[(int) 54] = (int) 3;
				ba2[(int) 55] = -3;
				ba2[(int) 56] = (int) 1;
				ba2[(int) 57] = (int) 3;
				ba2[(int) 58] = (int) 3;
				ba2[(int) 59] = (int) 1;
				ba2[(int) 60] = (int) 3;
				ba2[(int) 61] = (int) 3;
				ba2[(int) 62] = (int) 1;
				ba2[(int) 63] = -3;
				ba2[(int) 64] = (int) 3;
				ba2[(int) 65] = (int) 1;
				ba2[(int) 66] = -3;
				ba2[(int) 67] = (int) 3;
				ba2[(int) 68] = (int) 1;
				ba2[(int) 69] = -3;
				ba2[(int) 70] = -3;
				ba2[(int) 71] = (int) 1;
			}
			{
				// One colour per edge: the outer and inner squares share one value and the middle
				// square's four edges get 0.
				ba10 = m_prCursorRW.getColorArray();
				ba10[(int) 0] = 16777215;
				ba10[(int) 1] = 16777215;
				ba10[(int) 2] = 16777215;
				ba10[(int) 3] = 16777215;
				ba10[(int) 4] = 0;
				ba10[(int) 5] = (int) 0;
				ba10[(int) 6] = (int) 0;
				ba10[(int) 7] = (int) 0;
				ba10[(int) 8] = 16777215;
				ba10[(int) 9] = 16777215;
				ba10[(int) 10] = 16777215;
				ba10[(int) 11] = 16777215;
			}
			{
				// Groups the three R-cursor parts so they are handled as one element.
				m_grCursorR = new Group();
				m_grCursorR.addElement(m_prCursorRA);
				m_grCursorR.addElement(m_prCursorRB);
				m_grCursorR.addElement(m_prCursorRW);
			}
			{
				// Four side faces of a square column from height 0 to 8000, with half-width iDA =
				// m_swa[6] / 2; for example m_swa[6] = 20 gives ±10.
				m_prCursorMA = new PrimitiveEx(4, 2048, 4);
				m_prCursorMA.getColorArray()[(int) 0] = 16768290;
				m_prCursorMA.getColorArray()[(int) 1] = 16768290;
				m_prCursorMA.getColorArray()[(int) 2] = 16768290;
				m_prCursorMA.getColorArray()[(int) 3] = 16768290;
				iDA = m_swa[6] / ((int) 2);
				ba12 = m_prCursorMA.getVertexArray();
				ba12[(int) 0] = -iDA;
				ba12[(int) 1] = -iDA;
				ba12[(int) 2] = (int) 0;
				ba12[(int) 3] = iDA;
				ba12[(int) 4] = -iDA;
				ba12[(int) 5] = (int) 0;
				ba12[(int) 6] = iDA;
				ba12[(int) 7] = -iDA;
				ba12[(int) 8] = 8000;
				ba12[(int) 9] = -iDA;
				ba12[(int) 10] = -iDA;
				ba12[(int) 11] = 8000;
				ba12[(int) 12] = iDA;
				ba12[(int) 13] = -iDA;
				ba12[(int) 14] = (int) 0;
				ba12[(int) 15] = iDA;
				ba12[(int) 16] = iDA;
				ba12[(int) 17] = (int) 0;
				ba12[(int) 18] = iDA;
				ba12[(int) 19] = iDA;
				ba12[(int) 20] = 8000;
				ba12[(int) 21] = iDA;
				ba12[(int) 22] = -iDA;
				ba12[(int) 23] = 8000;
				ba12[(int) 24] = iDA;
				ba12[(int) 25] = iDA;
				ba12[(int) 26] = (int) 0;
				ba12[(int) 27] = -iDA;
				ba12[(int) 28] = iDA;
				ba12[(int) 29] = (int) 0;
				ba12[(int) 30] = -iDA;
				ba12[(int) 31] = iDA;
				ba12[(int) 32] = 8000;
				ba12[(int) 33] = iDA;
				ba12[(int) 34] = iDA;
				ba12[(int) 35] = 8000;
				ba12[(int) 36] = -iDA;
				ba12[(int) 37] = iDA;
				ba12[(int) 38] = (int) 0;
				ba12[(int) 39] = -iDA;
				ba12[(int) 40] = -iDA;
				ba12[(int) 41] = (int) 0;
				ba12[(int) 42] = -iDA;
				ba12[(int) 43] = -iDA;
				ba12[(int) 44] = 8000;
				ba12[(int) 45] = -iDA;
				ba12[(int) 46] = iDA;
				ba12[(int) 47] = 8000;
			}
			m_prCursorMA.setBlendMode(32);
			m_prCursorMA.setTransparency((float) 25);
			{
				m_prCursorMB = new PrimitiveEx(2, 1024, 4);
				m_prCursorMB.getColorArray()[(int) 0] = 16777011;
				ba3 = m_prCursorMB.getVertexArray();
				// Four vertical edges at the corners of the same column, using the same
				// half-width.
				iDA = m_swa[6] / ((int) 2);
				ba3[(int) 0] = -iDA;
				ba3[(int) 1] = -iDA;
				ba3[(int) 2] = (int) 0;
				ba3[(int) 3] = -iDA;
				ba3[(int) 4] = -iDA;
				ba3[(int) 5] = 8000;
				ba3[(int) 6] = iDA;
				ba3[(int) 7] = -iDA;
				ba3[(int) 8] = (int) 0;
				ba3[(int) 9] = iDA;
				ba3[(int) 10] = -iDA;
				ba3[(int) 11] = 8000;
				ba3[(int) 12] = iDA;
				ba3[(int) 13] = iDA;
				ba3[(int) 14] = (int) 0;
				ba3[(int) 15] = iDA;
				ba3[(int) 16] = iDA;
				ba3[(int) 17] = 8000;
				ba3[(int) 18] = -iDA;
				ba3[(int) 19] = iDA;
				ba3[(int) 20] = (int) 0;
				ba3[(int) 21] = -iDA;
				ba3[(int) 22] = iDA;
				ba3[(int) 23] = 8000;
			}
			{
				// Three concentric squares at half-widths iDB + 3, iDB and iDB - 3; for example
				// m_swa[6] = 20 gives 13, 10 and 7.
				m_prCursorMW = new PrimitiveEx(2, 2048, 12);
				iDA = m_swa[6] / ((int) 2) + ((int) 3);
				int iDB = m_swa[6] / ((int) 2);
				int iDC = m_swa[6] / ((int) 2) - ((int) 3);
				ba1 = m_prCursorMW.getVertexArray();
				ba1[(int) 0] = -iDA;
				ba1[(int) 1] = -iDA;
				ba1[(int) 2] = (int) 1;
				ba1[(int) 3] = iDA;
				ba1[(int) 4] = -iDA;
				ba1[(int) 5] = (int) 1;
				ba1[(int) 6] = iDA;
				ba1[(int) 7] = -iDA;
				ba1[(int) 8] = (int) 1;
				ba1[(int) 9] = iDA;
				ba1[(int) 10] = iDA;
				ba1[(int) 11] = (int) 1;
				ba1[(int) 12] = iDA;
				ba1[(int) 13] = iDA;
				ba1[(int) 14] = (int) 1;
				ba1[(int) 15] = -iDA;
				ba1[(int) 16] = iDA;
				ba1[(int) 17] = (int) 1;
				ba1[(int) 18] = -iDA;
				ba1[(int) 19] = iDA;
				ba1[(int) 20] = (int) 1;
				ba1[(int) 21] = -iDA;
				ba1[(int) 22] = -iDA;
				ba1[(int) 23] = (int) 1;
				ba1[(int) 24] = -iDB;
				ba1[(int) 25] = -iDB;
				ba1[(int) 26] = (int) 1;
				ba1[(int) 27] = iDB;
				ba1[(int) 28] = -iDB;
				ba1[(int) 29] = (int) 1;
				ba1[(int) 30] = iDB;
				ba1[(int) 31] = -iDB;
				ba1[(int) 32] = (int) 1;
				ba1[(int) 33] = iDB;
				ba1[(int) 34] = iDB;
				ba1[(int) 35] = (int) 1;
				ba1[(int) 36] = iDB;
				ba1[(int) 37] = iDB;
				ba1[(int) 38] = (int) 1;
				ba1[(int) 39] = -iDB;
				ba1[(int) 40] = iDB;
				ba1[(int) 41] = (int) 1;
				ba1[(int) 42] = -iDB;
				ba1[(int) 43] = iDB;
				ba1[(int) 44] = (int) 1;
				ba1[(int) 45] = -iDB;
				ba1[(int) 46] = -iDB;
				ba1[(int) 47] = (int) 1;
				ba1[(int) 48] = -iDC;
				ba1[(int) 49] = -iDC;
				ba1[(int) 50] = (int) 1;
				ba1[(int) 51] = iDC;
				ba1[(int) 52] = -iDC;
				ba1[(int) 53] = (int) 1;
				ba1[(int) 54] = iDC;
				ba1[(int) 55] = -iDC;
				ba1[(int) 56] = (int) 1;
				ba1[(int) 57] = iDC;
				ba1[(int) 58] = iDC;
				ba1[(int) 59] = (int) 1;
				ba1[(int) 60] = iDC;
				ba1[(int) 61] = iDC;
				ba1[(int) 62] = (int) 1;
				ba1[(int) 63] = -iDC;
				ba1[(int) 64] = iDC;
				ba1[(int) 65] = (int) 1;
				ba1[(int) 66] = -iDC;
				ba1[(int) 67] = iDC;
				ba1[(int) 68] = (int) 1;
				ba1[(int) 69] = -iDC;
				ba1[(int) 70] = -iDC;
				ba1[(int) 71] = (int) 1;
			}
			{
				// Same per-edge colour layout as the R-cursor squares.
				ba7 = m_prCursorMW.getColorArray();
				ba7[(int) 0] = 16777215;
				ba7[(int) 1] = 16777215;
				ba7[(int) 2] = 16777215;
				ba7[(int) 3] = 16777215;
				ba7[(int) 4] = 0;
				ba7[(int) 5] = (int) 0;
				ba7[(int) 6] = (int) 0;
				ba7[(int) 7] = (int) 0;
				ba7[(int) 8] = 16777215;
				ba7[(int) 9] = 16777215;
				ba7[(int) 10] = 16777215;
				ba7[(int) 11] = 16777215;
			}
			{
				m_grCursorM = new Group();
				m_grCursorM.addElement(m_prCursorMA);
				m_grCursorM.addElement(m_prCursorMB);
				m_grCursorM.addElement(m_prCursorMW);
			}
			{
				// A vertical segment like the R-cursor's, with its own colour.
				m_prCursorMouse = new PrimitiveEx(2, 1024, 1);
				m_prCursorMouse.getColorArray()[(int) 0] = 16737843;
				ba13 = m_prCursorMouse.getVertexArray();
				ba13[(int) 0] = (int) 0;
				ba13[(int) 1] = (int) 0;
				ba13[(int) 2] = (int) 0;
				ba13[(int) 3] = (int) 0;
				ba13[(int) 4] = (int) 0;
				ba13[(int) 5] = 8000;
			}
			{
				// One triangle at height 60, with its tip at x 100 and its base at x -50 running
				// from -40 to 40.
				m_prArrow = new PrimitiveEx(3, 1024, 1);
				m_prArrow.getColorArray()[(int) 0] = 16711680;
				ba8 = m_prArrow.getVertexArray();
				ba8[(int) 0] = 100;
				ba8[(int) 1] = (int) 0;
				ba8[(int) 2] = (int) 60;
				ba8[(int) 3] = -50;
				ba8[(int) 4] = (int) 40;
				ba8[(int) 5] = (int) 60;
				ba8[(int) 6] = -50;
				ba8[(int) 7] = -40;
				ba8[(int) 8] = (int) 60;
			}
			{
				// A square outline at height 1 from 0 to m_swa[6] on both axes. It is anchored at
				// a corner, unlike the cursor shapes, which are centred on the origin.
				m_prSelectRegion = new PrimitiveEx(2, 1024, 4);
				m_prSelectRegion.getColorArray()[(int) 0] = 6710886;
				ba6 = m_prSelectRegion.getVertexArray();
				ba6[(int) 0] = (int) 0;
				ba6[(int) 1] = (int) 0;
				ba6[(int) 2] = (int) 1;
				ba6[(int) 3] = m_swa[6];
				ba6[(int) 4] = (int) 0;
				ba6[(int) 5] = (int) 1;
				ba6[(int) 6] = m_swa[6];
				ba6[(int) 7] = (int) 0;
				ba6[(int) 8] = (int) 1;
				ba6[(int) 9] = m_swa[6];
				ba6[(int) 10] = m_swa[6];
				ba6[(int) 11] = (int) 1;
				ba6[(int) 12] = m_swa[6];
				ba6[(int) 13] = m_swa[6];
				ba6[(int) 14] = (int) 1;
				ba6[(int) 15] = (int) 0;
				ba6[(int) 16] = m_swa[6];
				ba6[(int) 17] = (int) 1;
				ba6[(int) 18] = (int) 0;
				ba6[(int) 19] = m_swa[6];
				ba6[(int) 20] = (int) 1;
				ba6[(int) 21] = (int) 0;
				ba6[(int) 22] = (int) 0;
				ba6[(int) 23] = (int) 1;
			}
			{
				// A single quad of half-size 2 at height 0, with one colour.
				m_prGrid = new PrimitiveEx(4, 2048, 1);
				ba5 = m_prGrid.getVertexArray();
				ba5[(int) 0] = -2;
				ba5[(int) 1] = -2;
				ba5[(int) 2] = (int) 0;
				ba5[(int) 3] = (int) 2;
				ba5[(int) 4] = -2;
				ba5[(int) 5] = (int) 0;
				ba5[(int) 6] = (int) 2;
				ba5[(int) 7] = (int) 2;
				ba5[(int) 8] = (int) 0;
				ba5[(int) 9] = -2;
				ba5[(int) 10] = (int) 2;
				ba5[(int) 11] = (int) 0;
			}
			{
				ba4 = m_prGrid.getColorArray();
				ba4[(int) 0] = 16711680;
				// The many array locals only hold the arrays being filled, and nothing is
				// returned.
				return;
			}
		}
	}
	
	/// <summary>
	/// Gives slots 0 to 11 a key name and label, in key order from ESC through F11.
	/// </summary>
	public virtual void setBtnStrDef()
	{
		TUBtnMgr.setString((int) 0, "ESC", "戻る");
		TUBtnMgr.setString((int) 1, "F1", "停止");
		TUBtnMgr.setString((int) 2, "F2", "低速");
		TUBtnMgr.setString((int) 3, "F3", "高速");
		TUBtnMgr.setString((int) 4, "F4", "詳細");
		TUBtnMgr.setString((int) 5, "F5", "広域");
		TUBtnMgr.setString((int) 6, "F6", "切替");
		TUBtnMgr.setString((int) 7, "F7", "財務");
		TUBtnMgr.setString((int) 8, "F8", "左回");
		TUBtnMgr.setString((int) 9, "F9", "右回");
		TUBtnMgr.setString((int) 10, "F10", "高空");
		TUBtnMgr.setString((int) 11, "F11", "低空");
	}
	
	/// <summary>
	/// am holds pairs of coordinates. Road cells are skipped entirely; every other cell loses its
	/// building, is priced and then gets map type 10 if hori is nonzero, or 7 otherwise. An
	/// odd-length array throws on its last element.
	/// </summary>
	public virtual int[] buyTochi(int[] am, byte hori)
	{
		int i5 = 0;
		int i3;
		int i4;
		for (i5 = 0; i5 < am.Length; i5 += ((int) 2))
		{
			i4 = am[i5];
			i3 = am[i5 + ((int) 1)];
			if (Map.isRoad(i4, i3) != 0)
			{
				continue;
			}
			Building.remove(i4, i3);
			// The price is read after Building.remove and before setMapTyp changes the cell.
			long lPrice = getPrice(i4, i3);
			if (hori != 0)
			{
				setMapTyp(i4, i3, (int) 10, (byte) 1);
			}
			else
			{
				setMapTyp(i4, i3, (int) 7, (byte) 1);
			}
			// Zero-price cells still change type but cost nothing.
			if (lPrice == 0L)
			{
				continue;
			}
			// The land value lMy is added to assets and taken from fund category 0, and the rest
			// comes from category 1; for example a price of 1000 with lMy of 700 takes 700 and
			// 300. The same array is returned.
			long lMy = getLandValue_myx(i4, i3);
			m_lAssetsL += lMy;
			addFund(- lMy, (int) 0, (int) 0);
			addFund(- (lPrice - lMy), (int) 1, (int) 1);
		}
		int[] result = am;
		return result;
	}
	
	/// <summary>
	/// Uses the precomputed m_sqwCost as the total price and selectRegion in mode 2 for the asset
	/// part, then splits the payment as the array overload does.
	/// </summary>
	public virtual void buyTochi()
	{
		long lPrice = m_sqwCost;
		long lMy = selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], (int) 2);
		m_lAssetsL += lMy;
		addFund(- lMy, (int) 0, (int) 0);
		addFund(- (lPrice - lMy), (int) 1, (int) 1);
	}
	
	/// <summary>
	/// selectRegion's return is ignored here. Assets drop by the full m_sqwCost while the fund gets
	/// 95% truncated, e.g. 1999 gives 1899.
	/// </summary>
	public virtual void sellTochi()
	{
		selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -3);
		m_lAssetsL -= m_sqwCost;
		long lAdd = m_sqwCost * 95L / 100L;
		addFund(lAdd, (int) 1, (int) 1);
	}
	
	public virtual byte buyTrain()
	{
		// The count is m_iBuyTrainCom + 1, so a stored 0 buys one.
		byte bResult = buyTrain_main(m_app.m_lvBuyTrain.m_pos, m_iBuyTrainCom + 1, m_app.m_lvTrainList.m_pos);
		return bResult;
	}
	
	public virtual byte buyTrain_main(int typ, int com, int num)
	{
		byte bResult;
		// The product is computed in long; for example a price of 5000 with com 3 needs 15000 of
		// cash in m_la[1] plus getAssets.
		long n = (long) TrainSpec.getPrice(typ) * (long) com;
		if (m_la[(int) 1] + getAssets() < n)
		{
			bResult = (byte) 0;
		}
		else
		{
			// Funds are deducted only after Train.add succeeds. If the add fails, nothing is
			// charged and 0 is returned.
			bResult = (byte) (Train.add(num, typ, com, getYM()) < 0?0:((int) 1));
			if (bResult != 0)
			{
				m_lAssetsT += n;
				addFund(- n, (int) 0, (int) 0);
			}
		}
		return bResult;
	}
	
	/// <summary>
	/// Months as year * 12 + month - 1; for example year 2, month 3 gives 26.
	/// </summary>
	public virtual int getYM()
	{
		int iResult = m_iBeforeYear * 12 + m_iBeforeMonth - 1;
		return iResult;
	}
	
	/// <summary>
	/// The value is read before Train.sell removes the train. It leaves m_lAssetsT, is booked as a
	/// loss and a negative sales expense, and 80% truncated returns to the fund, e.g. 1005 gives
	/// 804.
	/// </summary>
	public virtual void sellTrain(int n)
	{
		long vl = Train.getValue(n, getYM());
		m_lAssetsT -= vl;
		addLoss(vl);
		addSalesExpense(- vl);
		addFund(vl * 8L / 10L, (int) 1, (int) 1);
		Train.sell(n);
	}
	
	public virtual int checkArrowKey()
	{
		int[] ba = null;
		// Any of keys 0 to 3 or any wheel movement moves the arrow one step forward. The wheel
		// count moves one step toward zero per call.
		if (CanvasEx.m_sbaKey[(int) 0] == 1 || CanvasEx.m_sbaKey[(int) 1] == 1 || CanvasEx.m_sbaKey[(int) 2] == 1 || CanvasEx.m_sbaKey[(int) 3] == 1 || m_iMouseWheel != 0)
		{
			m_iMouseWheel -= getSign(m_iMouseWheel);
			if (m_iArrowR >= 0)
			{
				ba = Rail.getAllDVYX(m_iArrowR);
			}
			else
			{
				// With no rail index, the candidates come from the Bunki point m_iIdx.
				ba = Rail.getAllDVYX((int) Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]);
			}
			// Candidates are coordinate pairs, so adding 2 moves to the next pair; with length 6,
			// a match at 4 gives 6, which wraps to 0.
			int iB = TUJLib.searchIndex2(ba, m_iArrowY, m_iArrowX) + ((int) 2);
			if (iB == ba.Length)
			{
				iB = (int) 0;
			}
			m_iArrowY = ba[iB];
			m_iArrowX = ba[iB + 1];
			m_bRepaint = (byte) 1;
		}
		// Confirm and cancel are checked after the move, so one frame can both move and return.
		if (CanvasEx.m_sbaKey[(int) 4] == 1 || isMouseClickL() != 0)
		{
			int iResult = 1;
			return iResult;
		}
		else
		{
			if (CanvasEx.m_sbaKey[(int) 5] == 1 || TUBase.m_iMouseR == 1)
			{
				int iResult = -1;
				return iResult;
			}
		}
		int iResult2 = 0;
		return iResult2;
	}
	
	/// <summary>
	/// Number of whole cells fitting the height; the remainder is dropped.
	/// </summary>
	public virtual int getPutSizeY()
	{
		int iResult = getHeight() / m_iBlockSize;
		return iResult;
	}
	
	public virtual int getPutSizeX()
	{
		int iResult = getWidth() / m_iBlockSize;
		return iResult;
	}
	
	/// <summary>
	/// Wraps within 9 to 21, or 3 to 100 when plugin 7 is on: going below the minimum jumps to the
	/// maximum and going above the maximum jumps to the minimum, e.g. 21 + 1 becomes 9.
	/// </summary>
	public virtual void addRailSpd(int a)
	{
		int iMax = 21;
		int iMin = 9;
		if (isPlugin(7) != 0)
		{
			iMax = 100;
			iMin = 3;
		}
		m_iRailSpd += a;
		if (a < 0)
		{
			if (m_iRailSpd < iMin)
			{
				m_iRailSpd = iMax;
			}
			return ;
		}
		else
		{
			if (m_iRailSpd > iMax)
			{
				m_iRailSpd = iMin;
			}
		}
	}
	
	/// <summary>
	/// Each press pans by half a screen plus one cell, e.g. 20 rows give sPY 10 and a step of 11.
	/// The result is clamped so that half a screen stays inside the map from sPY to m_my - sPY.
	/// </summary>
	public virtual int checkCursorKeyS(int ms)
	{
		short sPY = (short) (getPutSizeY() / ((int) 2));
		short sPX = (short) (getPutSizeX() / ((int) 2));
		if ((CanvasEx.m_sbaKey[(int) 0] & ((int) 3)) != 0)
		{
			m_swa[4] = (short) (m_swa[4] + (sPY + ((int) 1)));
			m_swa[4] = ((m_swa[4]) < jp.sytelio.free.stk.MapBase.m_my - sPY?m_swa[4]:(short) (jp.sytelio.free.stk.MapBase.m_my - sPY));
			m_bRepaint = (byte) 1;
		}
		if ((CanvasEx.m_sbaKey[(int) 1] & ((int) 3)) != 0)
		{
			m_swa[4] = (short) (m_swa[4] - (sPY + ((int) 1)));
			m_swa[4] = ((m_swa[4]) > sPY?m_swa[4]:sPY);
			m_bRepaint = (byte) 1;
		}
		if ((CanvasEx.m_sbaKey[(int) 2] & ((int) 3)) != 0)
		{
			m_swa[5] = (short) (m_swa[5] - (sPX + ((int) 1)));
			m_swa[5] = ((m_swa[5]) > sPX?m_swa[5]:sPX);
			m_bRepaint = (byte) 1;
		}
		if ((CanvasEx.m_sbaKey[(int) 3] & ((int) 3)) != 0)
		{
			m_swa[5] = (short) (m_swa[5] + (sPX + ((int) 1)));
			m_swa[5] = ((m_swa[5]) < jp.sytelio.free.stk.MapBase.m_mx - sPX?m_swa[5]:(short) (jp.sytelio.free.stk.MapBase.m_mx - sPX));
			m_bRepaint = (byte) 1;
		}
		// The positions are rebuilt on every call from m_swa[4], m_swa[5] and m_swa[6], scaled by
		// 1000 in long form and unscaled in m_sdwa.
		m_la[(int) 17] = ((long) m_swa[4]) * ((long) m_swa[6]) * 1000L;
		m_la[(int) 15] = m_la[(int) 17];
		m_la[(int) 18] = ((long) m_swa[5]) * ((long) m_swa[6]) * 1000L;
		m_la[(int) 16] = m_la[(int) 18];
		m_sdwa[(int) 13] = m_swa[4] * m_swa[6];
		m_sdwa[(int) 14] = m_swa[5] * m_swa[6];
		// the flat maps' view centre, as checkCursorKeyM takes it from m_la[15]/m_la[16]
		m_sdwa[(int) 15] = (int) (m_la[(int) 15] / 1000L);
		m_sdwa[(int) 16] = (int) (m_la[(int) 16] / 1000L);
		// A confirm or cancel returns before the speed, zoom and view handling, which are skipped
		// for that frame.
		if (CanvasEx.m_sbaKey[(int) 4] == 1 || isMouseClickL() != 0)
		{
			int iResult = 1;
			return iResult;
		}
		else
		{
			if (CanvasEx.m_sbaKey[(int) 5] == 1 || TUBase.m_iMouseR == 1)
			{
				int iResult = -1;
				return iResult;
			}
		}
		if (CanvasEx.m_sbaKey[(int) 11] == 1)
		{
			changeStop();
		}
		// GetKeyState is negative while virtual key 16 is down; with it held, a middle click stops
		// instead of switching view.
		if (m_iMouseM > 0 && Module1.GetKeyState(16) < 0)
		{
			m_iMouseM = (int) 0;
			changeStop();
		}
		if (CanvasEx.m_sbaKey[(int) 12] == 1)
		{
			downSpeed();
		}
		if (CanvasEx.m_sbaKey[(int) 13] == 1)
		{
			upSpeed();
		}
		// With key 16 down, the whole wheel count is spent on speed, positive counts lowering it
		// and negative counts raising it.
		while (Module1.GetKeyState(16) < 0 && m_iMouseWheel > 0)
		{
			m_iMouseWheel -= ((int) 1);
			downSpeed();
		}
		while (Module1.GetKeyState(16) < 0 && m_iMouseWheel < 0)
		{
			m_iMouseWheel += ((int) 1);
			upSpeed();
		}
		if ((CanvasEx.m_sbaKey[(int) 14] & ((int) 3)) != 0)
		{
			// All the work is in the condition: renewBlockSize is called until it returns nonzero,
			// m_sba[5] reaches 2 or m_swa[2] drops to 1.
			while (m_swa[2] > ((int) 1) && renewBlockSize(- ((int) 1)) == 0 && m_sba[(int) 5] < 2)
			{
			}
			m_bRepaint = (byte) 1;
		}
		if ((CanvasEx.m_sbaKey[(int) 15] & ((int) 3)) != 0)
		{
			while (renewBlockSize((int) 1) == 0 && m_sba[(int) 5] < 2)
			{
			}
			m_bRepaint = (byte) 1;
		}
		// Without key 16, each wheel notch changes the size by m_swa[2] / 8 + 1, e.g. 6 at a size
		// of 40.
		while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0)
		{
			m_iMouseWheel -= ((int) 1);
			while (m_swa[2] > ((int) 1) && renewBlockSize(- (m_swa[2] / ((int) 8) + ((int) 1))) == 0 && m_sba[(int) 5] < 2)
			{
			}
			m_bRepaint = (byte) 1;
		}
		while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0)
		{
			m_iMouseWheel += ((int) 1);
			while (renewBlockSize(m_swa[2] / ((int) 8) + ((int) 1)) == 0 && m_sba[(int) 5] < 2)
			{
			}
			m_bRepaint = (byte) 1;
		}
		if (CanvasEx.m_sbaKey[(int) 16] == 1)
		{
			change3D();
		}
		// The shift branch above clears m_iMouseM first, so one middle click triggers only one
		// action.
		if (m_iMouseM > 0 && Module1.GetKeyState(16) >= 0)
		{
			m_iMouseM = (int) 0;
			change3D();
		}
		if (CanvasEx.m_sbaKey[(int) 17] == 1)
		{
			// Cycles m_sba[4] through 0 to 3.
			m_sba[(int) 4] = (sbyte) (m_sba[(int) 4] + ((int) 1));
			if (m_sba[(int) 4] == 4)
			{
				m_sba[(int) 4] = (sbyte) 0;
			}
			m_bRepaint = (byte) 1;
		}
		int iResult2 = 0;
		return iResult2;
	}
}
