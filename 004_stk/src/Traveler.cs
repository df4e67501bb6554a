/*
 * Keeps a capped pool of traveler groups in the static array obj and moves each group through the
 * legs of its destination. On walking legs, advance adds time to a counter. On train legs, a group
 * waits at a station, rides a train and then gets off. The group's state lives in m_sdwC: a
 * non-negative value is progress along a walking segment, int.MinValue means waiting, -1 - ti
 * means riding train ti, and other negative values are delays that advance counts back up. A
 * negative m_swDI marks a free slot that getNewIndex reuses. takeTrain and trainGetOff run when
 * train ti stands at its station, and the renew methods rebuild the Station and Train lists from
 * obj.
 */
using System;
using ArrayList = System.Collections.ArrayList;
using Hashtable = System.Collections.Hashtable;
using jp.sytelio.free.stk;
using TUJLib = nstu.TUJLib;
using JObject = nsj.Object;
using J_String = nsj.String;
using JSystem = nsj.System;

class Traveler : JObject
{
	/// <summary>
	/// Slot table for all groups; index into it is the group id used by Station and Train. Loops
	/// here call a method on every slot, so every slot must hold an object.
	/// </summary>
	public static Traveler[] obj;
	
	/// <summary>
	/// Upper bound on obj.Length; getNewIndex returns -1 once the table has grown to this size with
	/// no free slot.
	/// </summary>
	public static int m_max;

	public static int m_timesc; //圧縮率
	
	/// <summary>
	/// Index passed to Destination; any negative value marks the slot free. A merged group keeps
	/// its value with bit 15 set, which getMerge strips.
	/// </summary>
	public short m_swDI;
	
	public sbyte m_sbDTI;
	
	public sbyte m_sbTRI;
	
	/// <summary>
	/// Counter whose sign and value encode walking progress, waiting, riding or delay, as the
	/// checks in isWait, isRideTrain and isLeave read it.
	/// </summary>
	public int m_sdwC;
	
	/// <summary>
	/// Number of people the entry stands for; merged and split groups add to or divide this count.
	/// </summary>
	public short m_swNP;

	public int m_x;

	public int m_y;

	public int m_z;
	
	/// <summary>
	/// Copies the leg position and counter of tr, including a waiting int.MinValue, but not the
	/// coordinates; p becomes the head count.
	/// </summary>
	public Traveler(Traveler tr, int p)
	{
		this.m_swDI = tr.m_swDI;
		this.m_sbDTI = tr.m_sbDTI;
		this.m_sbTRI = tr.m_sbTRI;
		this.m_sdwC = tr.m_sdwC;
		this.m_swNP = (short)p;
	}
	
	public Traveler(int di, int c, int np)
	{
		this.m_swDI = (short)di;
		this.m_sdwC = c;
		this.m_swNP = (short)np;
	}

	public Traveler()
	{
	}
	
	/// <summary>
	/// Returns the new slot, or -1 for a negative di, or -2 when the table is full.
	/// </summary>
	public static int add(int di, int ft, int np)
	{
		int result;
		if (di < 0)
		{
			result = -1;
		}
		else
		{
			int newIndex = Traveler.getNewIndex();
			if (newIndex < 0)
			{
				result = -2;
			}
			else
			{
				Traveler.obj[newIndex] = new Traveler(di, ft, np);
				result = newIndex;
			}
		}
		return result;
	}

	public static int count()
	{
		int validCount = 0;
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				validCount++;
			}
		}
		return validCount;
	}

	public static int getMerge(int i)
	{
		return Traveler.obj[i].getMerge();
	}

	/// <summary>
	/// For a merged entry, returns its destination index with the sign bit cleared (stored -32763
	/// gives 5); otherwise returns -1.
	/// </summary>
	public int getMerge()
	{
		int result;
		if (this.m_swDI >= 0)
		{
			result = -1;
		}
		else
		{
			result = (int)(this.m_swDI & 32767);
		}
		return result;
	}

	/// <summary>
	/// Reuses the lowest free slot first, and only grows obj by one slot when none is free and the
	/// size is below m_max.
	/// </summary>
	public static int getNewIndex()
	{
		int i;
		for (i = 0; i < Traveler.size(); i++)
		{
			if (Traveler.obj[i].isValid() == 0)
			{
				return i;
			}
		}
		if (i >= Traveler.m_max)
		{
			return -1;
		}
		// The new slot is null after resize; the caller must put an object there before any loop
		// over obj runs.
		Traveler.resize(i + 1);
		return i;
	}

	/// <summary>
	/// Marks the group as waiting and registers it at station st. The index returned by
	/// Station.addRideWaiting picks a FoBuild segment. The group is then placed at a random
	/// fraction along that segment, offset sideways by 22 plus RND_get(25) along the segment's yaw,
	/// and raised by 12.
	/// </summary>
	public static void addRideWaiting(int st,int idx)
	{
		Traveler.obj[idx].m_sdwC = int.MinValue;
		int fb = Station.addRideWaiting(st, idx);
		// Fraction along the segment: RND_get(4096) scaled by 1/4096.
		float along = (float)((float)Sub.RND_get(4096) / 4096.0);
		float angleYX = (float)(FoBuild.getAngleYX360f(fb) * Math.PI / 180.0);
		Traveler.obj[idx].m_x = (int)((float)FoBuild.m_fx[fb] + (double)(float)FoBuild.getVectorX(fb) * (double)along + Math.Sin((double)angleYX) * (Sub.RND_get(25) + 22));
		Traveler.obj[idx].m_y = (int)((float)FoBuild.m_fy[fb] + (double)(float)FoBuild.getVectorY(fb) * (double)along - Math.Cos((double)angleYX) * (Sub.RND_get(25) + 22));
		Traveler.obj[idx].m_z = (int)((float)FoBuild.m_fz[fb] + (double)(float)FoBuild.getVectorZ(fb) * (double)along + 12.0);
	}

	/// <summary>
	/// One simulation step of ac time units. The loop runs from the top index down, and a step back
	/// with i++ makes the same entry be handled again on its next transfer.
	/// </summary>
	public static void advance(int ac)
	{
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (Destination.isTrain((int)Traveler.obj[i].m_swDI, (int)Traveler.obj[i].m_sbDTI) != 0)
				{
					// A group that has just reached a train leg (counter not negative) either
					// joins an identical waiting group or starts waiting at the first station of
					// the route.
					if (Traveler.obj[i].m_sdwC >= 0 && Traveler.obj[i].integrateWaitingRide() == 0)
					{
						Traveler.addRideWaiting(Traveler.obj[i].getRouteStation(), i);
					}
				}
				else
				{
					// Delays left by trainGetOff are negative, so they must reach zero before
					// isLeave lets the group move.
					Traveler.obj[i].m_sdwC += ac;
					while (Traveler.obj[i].isLeave() != 0)
					{
						// Spends the counter over as many route segments as it covers. For
						// example, with counter 250 and segments of 100, two segments pass and 50
						// remains.
						int scheduledSpeedRoute = Destination.getScheduledSpeedRoute(Traveler.obj[i].m_swDI, Traveler.obj[i].m_sbDTI, Traveler.obj[i].m_sbTRI);
						if (Traveler.obj[i].m_sdwC < scheduledSpeedRoute)
						{
							break;
						}
						Traveler.obj[i].m_sdwC -= scheduledSpeedRoute;
						Traveler.obj[i].m_sbTRI = (sbyte)(Traveler.obj[i].m_sbTRI + 1);
						// Past the last segment of this transfer: the route index goes back to 0
						// and the next transfer begins.
						if (Destination.isEndRoute(Traveler.obj[i].m_swDI, Traveler.obj[i].m_sbDTI, Traveler.obj[i].m_sbTRI) == 0)
						{
							continue;
						}
						Traveler.obj[i].m_sbTRI = 0;
						Traveler.obj[i].m_sbDTI = (sbyte)(Traveler.obj[i].m_sbDTI + 1);
						if (Destination.isEndTransfer(Traveler.obj[i].m_swDI, Traveler.obj[i].m_sbDTI) == 0)
						{
							// Cancels the loop's decrement so this entry is processed again, now
							// under its new transfer.
							i++;
						}
						else
						{
							// No transfers left, so the group has arrived and its slot is freed.
							Traveler.obj[i].m_swDI = -1;
						}
						break;
					}
				}
			}
		}
	}

	public int createClone(int p)
	{
		int newIndex = Traveler.getNewIndex();
		int result;
		if (newIndex < 0)
		{
			result = -1;
		}
		else
		{
			Traveler.obj[newIndex] = new Traveler(this, p);
			result = newIndex;
		}
		return result;
	}

	public float getAngle()
	{
		return Destination.getAngle((int)this.m_swDI, (int)this.m_sbDTI, (int)this.m_sbTRI);
	}

	public int getAngleZ()
	{
		return 0;
	}

	/// <summary>
	/// Lists the slots on a train leg whose counter equals -1 - ti, i.e. groups riding train ti.
	/// </summary>
	public static int[] getTakeTrainList(int ti)
	{
		int[] riding = null;
		riding = new int[0];
		for (int i = 0; i < Traveler.size(); i++)
		{
			if (Destination.isTrain((int)Traveler.obj[i].m_swDI, (int)Traveler.obj[i].m_sbDTI) != 0)
			{
				if (Traveler.obj[i].m_sdwC == -1 - ti)
				{
					riding = TUJLib.aht(riding, i);
				}
			}
		}
		return riding;
	}

	/// <summary>
	/// Station index of the group's current route entry; route values keep it in the low 14 bits.
	/// </summary>
	public static int getRouteStation(int i)
	{
		return (int)Traveler.obj[i].getRoute((int)Traveler.obj[i].m_sbTRI) & 16383;
	}

	/// <summary>
	/// Uses route entry 0, the boarding station of the current transfer, whatever the current route
	/// index is.
	/// </summary>
	public int getRouteStation()
	{
		return (int)this.getRoute(0) & 16383;
	}

	/// <summary>
	/// Transfer values for stations are offset by 16384; subtracting it gives the index passed to
	/// Station.
	/// </summary>
	public int getStationIndex(int tri)
	{
		return Transfer.getRI(this.getTransferIndex(), tri) - 16384;
	}

	public int getStationIndexEnd()
	{
		return Transfer.getRIEnd(this.getTransferIndex()) - 16384;
	}

	public J_String getStationName(int tri)
	{
		return Station.getName(this.getStationIndex(tri));
	}

	public J_String getStationNameEnd()
	{
		return Station.getName(this.getStationIndexEnd());
	}

	public int getTypeStart()
	{
		return Destination.getTypeStart((int)this.m_swDI);
	}

	public int getTypeEnd()
	{
		return Destination.getTypeEnd((int)this.m_swDI);
	}

	public static byte isStation(int i, int si)
	{
		byte result;
		if (Traveler.isValid(i) != 0 && Traveler.isWait(i) != 0 && si == Traveler.getRouteStation(i))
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
	/// Sums the people waiting at si by the end station of their route, and returns them as a flat
	/// array of [station, people] pairs sorted with TUJLib.sortAry.
	/// </summary>
	public static int[] getStationWaitingList(int si)
	{
		int[] people = null;
		int[] pairs = null;
		people = new int[Station.size()];
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.isStation(i, si) != 0)
			{
				// Counts go into a table indexed by every station, so each station occurs once in
				// the pairs.
				people[Traveler.obj[i].getRouteEnd() & 16383] += (int)Traveler.obj[i].m_swNP;
			}
		}
		pairs = new int[Station.size() * 2];
		int length = 0;
		for (int i = 0; i < Station.size(); i++)
		{
			if (people[i] > 0)
			{
				pairs[length++] = i;
				pairs[length++] = people[i];
			}
		}
		return TUJLib.sortAry(TUJLib.arrayresize(pairs, length), 2, 1, 1);
	}

	public static void init()
	{
		Traveler.resize(0);
		Station.clearWaitingRide();
		Train.clearPassenger();
	}

	/// <summary>
	/// Looks for another valid waiting entry on the same destination, transfer and route index. If
	/// one is found, this group's people are added to it and this entry is retired; returns 1 on a
	/// merge, else 0.
	/// </summary>
	public byte integrateWaitingRide()
	{
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (Traveler.obj[i] != this)
				{
					if (Traveler.obj[i].m_sdwC == -2147483648)
					{
						if (Traveler.obj[i].m_swDI == this.m_swDI)
						{
							if (Traveler.obj[i].m_sbDTI == this.m_sbDTI)
							{
								if (Traveler.obj[i].m_sbTRI == this.m_sbTRI)
								{
									Traveler.obj[i].m_swNP += this.m_swNP;
									// Setting bit 15 makes the value negative, so isValid treats
									// the slot as free while getMerge can still read the
									// destination index.
									this.m_swDI = (short)(Traveler.obj[i].m_swDI | -32768);
									return 1;
								}
							}
						}
					}
				}
			}
		}
		return 0;
	}

	public static byte isMax()
	{
		byte result;
		if (Traveler.size() == Traveler.m_max)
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
	/// Same test as isStart: a valid entry whose counter is not negative, i.e. one that is walking.
	/// </summary>
	public byte isLeave()
	{
		byte result;
		if (this.m_swDI >= 0 && this.m_sdwC >= 0)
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
	/// True for any valid entry with a negative counter: waiting, riding, or delayed.
	/// </summary>
	public byte isPrepare()
	{
		byte result;
		if (this.m_swDI >= 0 && this.m_sdwC < 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public byte isTrain()
	{
		return Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI);
	}

	/// <summary>
	/// Rebuilds every station's waiting list from entries whose counter is int.MinValue. The re-add
	/// also picks new random positions. A negative route value makes Destination delete that
	/// destination instead.
	/// </summary>
	public static void renewStationWaitingRide()
	{
		Station.clearWaitingRide();
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.isValid(i) != 0 && Traveler.obj[i].m_sdwC == -2147483648)
			{
				int route = Traveler.obj[i].getRoute((int)Traveler.obj[i].m_sbTRI);
				if (route < 0)
				{
					Destination.del((int)Traveler.obj[i].m_swDI);
				}
				else
				{
					Traveler.addRideWaiting(route & 16383, i);
				}
			}
		}
	}

	public static void renewTrainPassenger()
	{
		Train.clearPassenger();
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			// For riding groups m_sdwC = -1 - ti, so this gives back ti. Waiting (int.MinValue)
			// and walking values fall outside 0..Train.size()-1 and are skipped, as are removed groups.
			int ti = -Traveler.obj[i].m_sdwC - 1;
			if (Traveler.isValid(i) != 0 && ti >= 0 && ti < Train.size())
			{
				Train.addPassenger(ti, (int)Traveler.obj[i].m_swNP);
			}
		}
	}

	public static bool isRideWaiting(int idx)
	{
		return Traveler.obj[idx].isRideWaiting();
	}

	public bool isRideWaiting()
	{
		bool result;
		if (this.m_sdwC == -2147483648)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Boards waiting groups at train ti's current station. Only groups for which
	/// Train.searchFirstArrive to their next station names ti are boarded. Returns [total boarded,
	/// first-leg boarders from a house start, other first-leg boarders].
	/// </summary>
	public static int[] takeTrain(int ti)
	{
		int[] boarded = null;
		boarded = new int[3];
		// The train's current station, as Form.m_st of its Train.m_NF value; trainGetOff reads it
		// the same way.
		int station = Form.m_st[(int)Train.m_NF[ti]];
		int i;
		int seated;
		int waitStation;
		int remainder;

		for (i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (Traveler.isRideWaiting(i))
				{
					waitStation = (int)Traveler.obj[i].getRoute((int)Traveler.obj[i].m_sbTRI) & 16383;
					if (waitStation == station)
					{
						// Route entry after the current one, the station the group wants to reach.
						int sauon_ti = (int)Traveler.obj[i].getRoute((int)Traveler.obj[i].m_sbTRI + 1) & 16383;
						
						int kantan_ti = Train.searchFirstArrive(waitStation, sauon_ti);
						// A result of -2 deletes the group's destination and sets s_bRenew.
						if (kantan_ti == -2)
						{
							Destination.del((int)Traveler.obj[i].m_swDI);
							Traveler.s_bRenew = 1;
						}
						else if (kantan_ti == ti)
						{
							seated = Train.addPassenger(ti, (int)Traveler.obj[i].m_swNP);
							if (seated == 0)
							{
								// Train.addPassenger reported no one seated, so scanning stops for
								// the remaining groups.
								break;
							}
							if (seated != (int)Traveler.obj[i].m_swNP)
							{
								// Train had room for only part of the group: the clone keeps the
								// remainder (m_swNP - seated) and goes back to waiting at the same
								// station, while this entry boards with seated.
								remainder = Traveler.obj[i].createClone((int)Traveler.obj[i].m_swNP - seated);
								if (remainder < 0)
								{
									// When no slot is free for the remainder, the partial seating
									// is taken back from the train's count and boarding stops.
									Train.m_iPassenger[ti] -= seated;
									break;
								}
								Traveler.obj[i].m_swNP = (short)seated;
								Traveler.addRideWaiting(waitStation, remainder);
							}
							Station.delWaitingRide(waitStation, i);
							boarded[0] += (int)Traveler.obj[i].m_swNP;
							// Route index 0 means this is the first ride of the transfer, so the
							// group is counted by start type.
							if (Traveler.obj[i].m_sbTRI == 0)
							{
								if (Map.isHouse(Traveler.obj[i].getTypeStart()) != 0)
								{
									boarded[1] += (int)Traveler.obj[i].m_swNP;
								}
								else
								{
									boarded[2] += (int)Traveler.obj[i].m_swNP;
								}
							}
							// Marks the group as riding ti (ti 3 gives -4) and moves the route
							// index to the station where it will get off.
							Traveler.obj[i].m_sdwC = -1 - ti;
							Traveler.obj[i].m_sbTRI = (sbyte)(Traveler.obj[i].m_sbTRI + 1);
						}
					}
				}
			}
		}

		return boarded;
	}

	/// <summary>
	/// Lets off riders of ti whose current route station is the train's station. Riders with more
	/// route left wait there for another train. The others finish the transfer, are counted by end
	/// type, and get a staggered start delay. Returns the same three-part tally as takeTrain.
	/// </summary>
	public static int[] trainGetOff(int ti)
	{
		int[] alighted = null;
		alighted = new int[3];
		int station = Form.m_st[(int)Train.m_NF[ti]];
		int arrivals = 0;
		for (int i = 0; i < Traveler.size(); i++)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (Traveler.obj[i].m_sdwC == -1 - ti)
				{
					int routeStation = (int)Traveler.obj[i].getRoute((int)Traveler.obj[i].m_sbTRI) & 16383;
					if (routeStation == station)
					{
						alighted[0] += (int)Traveler.obj[i].m_swNP;
						Train.addPassenger(ti, -(int)Traveler.obj[i].m_swNP);
						// Checks whether the route has an entry after the station just reached.
						if (Destination.isEndRoute(Traveler.obj[i].m_swDI, Traveler.obj[i].m_sbDTI, Traveler.obj[i].m_sbTRI + 1) == 0)
						{
							Traveler.addRideWaiting(routeStation, i);
						}
						else
						{
							if (Map.isHouse(Traveler.obj[i].getTypeEnd()) != 0)
							{
								alighted[1] += (int)Traveler.obj[i].m_swNP;
							}
							else
							{
								alighted[2] += (int)Traveler.obj[i].m_swNP;
							}
							Traveler.obj[i].m_sbTRI = 0;
							Traveler.obj[i].m_sbDTI = (sbyte)(Traveler.obj[i].m_sbDTI + 1);
							// Each finishing group starts later than the one before. With m_timesc
							// 32, the first gets 0, the second -3600 and the third -7200, and
							// advance counts these back up to 0.
							Traveler.obj[i].m_sdwC = -arrivals * 60 * 60 * 32 / Traveler.m_timesc;
							arrivals++;
						}
					}
				}
			}
		}
		return alighted;
	}

	public static int[] getPassengerList(int ti)
	{
		int[] passengers = null;
		passengers = new int[0];
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (ti == -1 - Traveler.obj[i].m_sdwC)
				{
					passengers = TUJLib.aht(passengers, i);
				}
			}
		}
		return passengers;
	}

	/// <summary>
	/// Groups riders of ti by their transfer's end station, sums the people for each, and returns
	/// sorted [station, people] pairs.
	/// </summary>
	public static int[] getPassengerListSort(int ti)
	{
		int[] passengers = null;
		int[] pairs = null;
		passengers = Traveler.getPassengerList(ti);
		pairs = new int[0];
		for (int i = passengers.Length - 1; i >= 0; i--)
		{
			int tr = passengers[i];
			int stationIndexEnd = Traveler.obj[tr].getStationIndexEnd();
			int row = TUJLib.searchIndexColumn(pairs, 2, 0, stationIndexEnd);
			if (row < 0)
			{
				pairs = TUJLib.arrayadd(pairs, stationIndexEnd, (int)Traveler.obj[tr].m_swNP);
			}
			else
			{
				// The row already exists for this end station, so only its people count grows.
				pairs[row * 2 + 1] += (int)Traveler.obj[tr].m_swNP;
			}
		}
		return TUJLib.sortAry(pairs, 2, 1, 1);
	}

	public int getRoute(int tri)
	{
		return Destination.getRoute((int)this.m_swDI, (int)this.m_sbDTI, tri);
	}

	public int getRouteEnd()
	{
		return Destination.getRouteEnd((int)this.m_swDI, (int)this.m_sbDTI);
	}

	public int getTransferIndex()
	{
		return Destination.getTI((int)this.m_swDI, (int)this.m_sbDTI);
	}

	public int getTransferEnd()
	{
		return Destination.getTIEnd((int)this.m_swDI);
	}

	/// <summary>
	/// Riding means a negative counter that is not the waiting marker, on a train leg.
	/// </summary>
	public bool isRideTrain()
	{
		bool result;
		if (this.m_sdwC < 0 && this.m_sdwC != -2147483648 && Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI) != 0)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public static int[] getRYX(int i)
	{
		int[] result;
		if (Traveler.isValid(i) != 0)
		{
			result = Traveler.obj[i].getRYX();
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Position of the group. A riding group takes its train's position. Otherwise the position
	/// comes from Destination, and a group on a train leg falls back to its boarding station.
	/// Returns null when none applies.
	/// </summary>
	public int[] getRYX()
	{
		int[] result;
		if (this.m_swDI < 0)
		{
			result = null;
		}
		else
		{
			if (this.isRideTrain())
			{
				result = Train.getRCYX(-this.m_sdwC - 1, 0);
			}
			else
			{
				int[] ryx = Destination.getRYX((int)this.m_swDI, (int)this.m_sbDTI, (int)this.m_sbTRI, this.m_sdwC);
				if (ryx != null)
				{
					result = ryx;
				}
				else
				{
					if (Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI) != 0)
					{
						result = Station.getRYX(this.getRouteStation());
					}
					else
					{
						result = null;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same choice as getRYX with a long result, where -1 means no position.
	/// </summary>
	public long getRYXq()
	{
		long result;
		if (this.m_swDI < 0)
		{
			result = -1L;
		}
		else
		{
			if (this.m_sdwC < 0 && this.m_sdwC != -2147483648 && Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI) != 0)
			{
				result = Train.getRCYXq(-this.m_sdwC - 1, 0);
			}
			else
			{
				long ryx = Destination.getRYXq((int)this.m_swDI, (int)this.m_sbDTI, (int)this.m_sbTRI, this.m_sdwC);
				if (ryx >= 0L)
				{
					result = ryx;
				}
				else
				{
					if (Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI) != 0)
					{
						result = Station.getRYXq(this.getRouteStation());
					}
					else
					{
						result = -1L;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Unlike getRYX and getRYXq, this does not check for a removed entry before asking
	/// Destination.
	/// </summary>
	public float[] getRYXf()
	{
		float[] result;
		if (this.m_sdwC < 0 && this.m_sdwC != -2147483648 && Destination.isTrain((int)this.m_swDI, (int)this.m_sbDTI) != 0)
		{
			result = Train.getRCYXf(-this.m_sdwC - 1, 0);
		}
		else
		{
			result = Destination.getRYXf((int)this.m_swDI, (int)this.m_sbDTI, (int)this.m_sbTRI, this.m_sdwC);
		}
		return result;
	}

	/// <summary>
	/// True for a valid entry with a non-negative counter; searchIndex uses it to pick walking
	/// groups.
	/// </summary>
	public byte isStart()
	{
		byte result;
		if (this.m_swDI >= 0 && this.m_sdwC >= 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public byte isUseDestination(int[] da)
	{
		for (int i = da.Length - 1; i >= 0; i--)
		{
			if ((int)this.m_swDI == da[i])
			{
				return 1;
			}
		}
		return 0;
	}

	public static byte isUseDestination(int di)
	{
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0 && (int)Traveler.obj[i].m_swDI == di)
			{
				return 1;
			}
		}
		return 0;
	}

	public static byte isValid(int i)
	{
		byte result;
		if (i >= 0 && i < Traveler.size() && Traveler.obj[i].m_swDI >= 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public byte isValid()
	{
		byte result;
		if (this.m_swDI >= 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public static byte isWait(int i)
	{
		return Traveler.obj[i].isWait();
	}

	public byte isWait()
	{
		byte result;
		if (this.m_sdwC == -2147483648)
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
	/// Frees the slot by making the destination index negative.
	/// </summary>
	public void remove()
	{
		this.m_swDI = -1;
	}

	public static void remove_Destination(int[] da)
	{
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isUseDestination(da) != 0)
			{
				Traveler.obj[i].remove();
			}
		}
	}

	/// <summary>
	/// Removes the station from transfers and their destinations, then frees all groups using those
	/// destinations. The train and station lists are rebuilt only after that, so freed groups are
	/// left out.
	/// </summary>
	public static void remove_Station(int si)
	{
		Traveler.remove_Destination(Destination.remove_Transfer(Transfer.remove_Station(si)));
		Traveler.renewTrainPassenger();
		Traveler.renewStationWaitingRide();
	}

	/// <summary>
	/// Replaces obj with an array of length n that keeps the first min(n, old length) entries.
	/// Added slots are null, and n = 0 empties the table.
	/// </summary>
	public static void resize(int n)
	{
		Traveler[] resized = null;
		resized = new Traveler[n];
		if (n > 0 && Traveler.obj != null)
		{
			int kept;
			if (n < Traveler.obj.Length)
			{
				kept = n;
			}
			else
			{
				kept = Traveler.obj.Length;
			}
			JSystem.arraycopy(Traveler.obj, 0, resized, 0, kept);
		}
		Traveler.obj = resized;
	}

	/// <summary>
	/// Walking groups whose position lies in a square of half-width s around (y, x); y = 100 and s
	/// = 5 accept rows 95..105.
	/// </summary>
	public static int[] searchIndex(int y, int x, int s)
	{
		int[] found = null;
		int[] ryx = null;
		found = new int[0];
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.obj[i].isValid() != 0)
			{
				if (Traveler.obj[i].isStart() != 0)
				{
					ryx = Traveler.obj[i].getRYX();
					if (ryx != null)
					{
						if (ryx[0] >= y - s && ryx[0] <= y + s && ryx[1] >= x - s && ryx[1] <= x + s)
						{
							found = TUJLib.aht(found, i);
						}
					}
				}
			}
		}
		return found;
	}

	/// <summary>
	/// Highest slot waiting at si whose route ends at station di, or -1.
	/// </summary>
	public static int searchIndex_st(int si, int di)
	{
		for (int i = Traveler.size() - 1; i >= 0; i--)
		{
			if (Traveler.isStation(i, si) != 0 && (Traveler.obj[i].getRouteEnd() & 16383) == di)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Frees every group riding ti before Train.setNonPlacement is called for that train; a
	/// negative ti does nothing.
	/// </summary>
	public static void setTrainNonPlacement(int ti)
	{
		if (ti >= 0)
		{
			for (int i = 0; i < Traveler.size(); i++)
			{
				if (Traveler.obj[i].isValid() != 0)
				{
					if (Traveler.obj[i].m_sdwC == -1 - ti)
					{
						Traveler.obj[i].m_swDI = -1;
					}
				}
			}
			Train.setNonPlacement(ti);
		}
	}

	public static void setTrainNonPlacement_RZYX(int rz, int ry, int rx)
	{
		Traveler.setTrainNonPlacement_Rail(Rail.getAll_RZYX(rz, ry, rx));
	}

	/// <summary>
	/// Walks each valid train's list, starting at m_rs and ending at -1, and compares the low 30
	/// bits of both m_ari values of each entry with rn. A train may match several times, which
	/// repeats setTrainNonPlacement for it.
	/// </summary>
	public static void setTrainNonPlacement_Rail(int rn)
	{
		for (int i = 0; i < Train.size(); i++)
		{
			if (Train.isValid(i) != 0)
			{
				for (int entry = (int)Train.obj[i].m_rs; entry != -1; entry = Train_rs.m_ac[entry * 2 + 1])
				{
					if ((Train_rs.m_ari[entry * 2] & 0x3FFFFFFF) == rn || (Train_rs.m_ari[entry * 2 + 1] & 0x3FFFFFFF) == rn)
					{
						Traveler.setTrainNonPlacement(i);
					}
				}
			}
		}
	}

	public static void setTrainNonPlacement_Rail(int[] rn)
		{
		for (int i = 0; i < rn.Length; i++)
		{
			Traveler.setTrainNonPlacement_Rail(rn[i]);
		}
	}

	/// <summary>
	/// Clears the train recorded for hs and returns its index, which may be negative.
	/// </summary>
	public static int setTrainNonPlacement_HS(int hs)
	{
		int ti = (int)Heisoku.m_ti[hs];
		Traveler.setTrainNonPlacement(ti);
		return ti;
	}

	public static int size()
	{
		return Traveler.obj.Length;
	}

	/// <summary>
	/// The getAry_ methods each copy one field of every slot into a column array, in slot order.
	/// </summary>
	public static short[] getAry_DI()
	{
		short[] array = null;
		array = new short[Traveler.obj.Length];
		for (int i = 0; i < Traveler.obj.Length; i++)
		{
			array[i] = Traveler.obj[i].m_swDI;
		}
		return array;
	}

	public static sbyte[] getAry_DTI()
	{
		sbyte[] array = null;
		array = new sbyte[Traveler.obj.Length];
		for (int i = 0; i < Traveler.obj.Length; i++)
		{
			array[i] = Traveler.obj[i].m_sbDTI;
		}
		return array;
	}

	public static sbyte[] getAry_TRI()
	{
		sbyte[] array = null;
		array = new sbyte[Traveler.obj.Length];
		for (int i = 0; i < Traveler.obj.Length; i++)
		{
			array[i] = Traveler.obj[i].m_sbTRI;
		}
		return array;
	}

	public static int[] getAry_FT()
	{
		int[] array = null;
		array = new int[Traveler.obj.Length];
		for (int i = 0; i < Traveler.obj.Length; i++)
		{
			array[i] = Traveler.obj[i].m_sdwC;
		}
		return array;
	}

	public static short[] getAry_NP()
	{
		short[] array = null;
		array = new short[Traveler.obj.Length];
		for (int i = 0; i < Traveler.obj.Length; i++)
		{
			array[i] = Traveler.obj[i].m_swNP;
		}
		return array;
	}

	/// <summary>
	/// Must run before the setAry_ methods, which write into the objects created here. Each of
	/// those writes src.Length entries.
	/// </summary>
	public static void setAry(int size)
	{
		Traveler.resize(size);
		for (int i = 0; i < size; i++)
		{
			Traveler.obj[i] = new Traveler();
		}
	}

	public static void setAry_DI(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Traveler.obj[i].m_swDI = src[i];
		}
	}

	public static void setAry_DTI(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Traveler.obj[i].m_sbDTI = src[i];
		}
	}

	public static void setAry_TRI(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Traveler.obj[i].m_sbTRI = src[i];
		}
	}

	public static void setAry_FT(int[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Traveler.obj[i].m_sdwC = src[i];
		}
	}

	public static void setAry_NP(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
		{
			Traveler.obj[i].m_swNP = src[i];
		}
	}

	/// <summary>
	/// Set to 1 by takeTrain when a destination is deleted; nothing here resets it.
	/// </summary>
	public static byte s_bRenew = 0;
}
