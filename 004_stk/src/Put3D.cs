/*
 * Keeps a cache of built 3D scene groups for a tiled map at four levels of detail, with block
 * factors 1, 2, 4 and 8, and builds and draws them with OpenGL calls. Each level has a fixed ring
 * array whose slot is found from block coordinates taken modulo the level's width. A group at
 * level 1 is filled from map data: ground, rails, station buildings, fields, woods, houses and
 * offices. A group at a coarser level is made by joining the four groups one level finer. init
 * must run first to allocate the caches and shared meshes, and start supplies the texture and
 * drawing flags. put and putAll draw what is cached and queue the missing blocks, create(cnt)
 * builds queued blocks later with finer levels first, and deleteObject drops a block together with
 * every coarser group that contains it.
 */
using dratanix;
using nstu;
using jp.sytelio.free.stk;
using TUTexture = jp.sytelio.free.tugame.TUTexture;
internal partial class Put3D
{
  /// <summary>
  /// Ring caches of built blocks, one per level: obj holds level 1 in 32x32 slots, and ob2, ob4 and
  /// ob8 hold levels 2, 4 and 8 in 16x16, 8x8 and 4x4 slots. The sizes are set in init and match
  /// the modulus that getIndex uses.
  /// </summary>
  public static Put3D[] obj = null;
  public static Put3D[] ob2 = null;
  public static Put3D[] ob4 = null;
  public static Put3D[] ob8 = null;
  /// <summary>
  /// Normal flag passed to every addElement call and used by the flat placeholder quad, so built
  /// groups hold the value that was set when they were built.
  /// </summary>
  public static byte s_bNormal;
  /// <summary>
  /// Bit 0 makes houses and offices use a nonzero argb value, and bit 1 does the same for fields
  /// and woods, when a group is built.
  /// </summary>
  public static int s_iTrans;
  public static TUTexture s_tex;
  /// <summary>
  /// Passed unchanged to every getListBYX call when building a block.
  /// </summary>
  public static int[] s_exclusion;
  public static int s_iBlockSize;
  /// <summary>
  /// Centre of the visible area in block units, set by setCYX.
  /// </summary>
  public static int s_iCX;
  public static int s_iCY;
  /// <summary>
  /// Visible radius in blocks around the centre; the visible square has a side of 2 * s_iScope + 1.
  /// </summary>
  public static int s_iScope;
  public static byte s_bRepaint;
  public static byte s_iCreate;
  public static byte s_bRailType;
  public static TU3D s_3dGround = null;
  public static TU3D s_3dHoriwari = null;
  public static TU3D s_3dStBuild = null;
  public static TU3D s_3dStBuil2 = null;
  public static TU3D s_3dTanbo = null;
  public static TU3D s_3dWoods = null;
  public static TU3D s_3dRailFe = null;
  public static TU3D s_3dRailFl = null;
  public static TU3D s_3dRailMG = null;
  public static TU3D s_3dRailME = null;
  public static TU3D s_3dRailMC = null;
  public static TU3D s_3dPier = null;
  public static TU3D s_3dRoadH = null;
  public static TU3D s_3dRoadL = null;
  public static TU3D s_3dRoadT = null;
  public static TU3D s_3dRoadC = null;
  public static TU3D s_3dPoleH = null;
  public static TU3D s_3dPoleL = null;
  public static TU3D[] s_3dHouse = null;
  public static TU3D[] s_3dOffice = null;
  /// <summary>
  /// Pending-build lists, one per level and with the same ring layout as the caches. A slot holds a
  /// block ID (by * getBXMax(bs) + bx) that is waiting to be built, or -1 when nothing is waiting.
  /// </summary>
  public static int[] s_iaCreate1 = null;
  public static int[] s_iaCreate2 = null;
  public static int[] s_iaCreate4 = null;
  public static int[] s_iaCreate8 = null;
  /// <summary>
  /// Scene group for this block. At level 1 it is placed at the block's world origin, and its
  /// elements are given relative to that origin.
  /// </summary>
  public TU3DGroup m_3dg = null;
  /// <summary>
  /// Block coordinates in units of this object's own level. At level 2, block (3, 5) covers level-1
  /// blocks 6..7 by 10..11.
  /// </summary>
  public int m_iBY;
  public int m_iBX;
  public int m_iBS;
  public static int s_iMaterial;
  public static float s_fMaterial;
  
  /// <summary>
  /// Builds the group at once, using the current s_bNormal.
  /// </summary>
  public Put3D(int by, int bx, int bs)
  {
    create(s_bNormal, by, bx, bs);
  }
  
  /// <summary>
  /// Stores the new flags and empties all four caches. The pending lists are left as they are, so
  /// blocks that were queued still get rebuilt by create(cnt).
  /// </summary>
  public static void clear(byte nor, int trans)
  {
    s_bNormal = nor;
    s_iTrans = trans;
    for (int i = obj.Length - 1; i >= 0; i--) {
      obj[i] = null;
    }
    for (int i = ob2.Length - 1; i >= 0; i--) {
      ob2[i] = null;
    }
    for (int i = ob4.Length - 1; i >= 0; i--) {
      ob4[i] = null;
    }
    for (int i = ob8.Length - 1; i >= 0; i--) {
      ob8[i] = null;
    }
    setScope(s_iScope);
  }
  
  /// <summary>
  /// Fills m_3dg for a level-1 block. Ground and rails come first, then each building kind found in
  /// this block, each drawn with its shared mesh. The houses use building types 28..39 and the
  /// offices use types 40..51, in step with s_3dHouse and s_3dOffice.
  /// </summary>
  public void addObject3D(byte nor)
  {
    addObject3DGround(nor, m_iBY, m_iBX);
    addObject3DRail(nor, m_iBY, m_iBX);
    addObject3D(s_3dStBuild, nor, StBuild.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 0), 0);
    addObject3D(s_3dStBuil2, nor, StBuild.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 1), 0);
    // Bit 1 of s_iTrans picks the nonzero argb value for fields and woods.
    if ((s_iTrans & 0x2) == 0)
    {
      addObject3D(s_3dTanbo, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 5), 0);
      addObject3D(s_3dWoods, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 6), 0);
    }
    else
    {
      addObject3D(s_3dTanbo, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 5), 855664128);
      addObject3D(s_3dWoods, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 6), 855664128);
    }
    // House and office mesh i goes with building type i + 28 or i + 40. For example, s_3dHouse[3]
    // is used for type 31.
    for (int i = 0; i < 12; i++) {
      if ((s_iTrans & 0x1) == 0) {
        addObject3D(s_3dHouse[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 28), 0);
      } else {
        addObject3D(s_3dHouse[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 28), 1150917119);
      }
    }
    for (int i = 0; i < 12; i++) {
      if ((s_iTrans & 0x1) == 0) {
        addObject3D(s_3dOffice[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 40), 0);
      } else {
        addObject3D(s_3dOffice[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 40), 1157601689);
      }
    }
  }
  
  /// <summary>
  /// Adds one copy of mesh t3 for each building in ol, read from the end of the list. Positions are
  /// made relative to the block origin because the group is already translated by (getRX(),
  /// getRY()). Height comes from the map at the building's RC coordinates, and the building's own
  /// angle is passed through.
  /// </summary>
  public void addObject3D(TU3D t3, byte nor, Vector ol, int argb)
  {
    for (int i = ol.size() - 1; i >= 0; i--)
    {
      BaseBuild build = (BaseBuild)ol.elementAt(i);
      int ry = build.getRCY();
      int rx = build.getRCX();
      // The arguments after the angle are passed as 0.0, 1.0, 1.0 to every element, and argb is 0
      // unless a caller asks for the alternate value.
      m_3dg.addElement(t3, nor, (int)Map.getZ_RYX(ry, rx), ry - getRY(), rx - getRX(), build.getAngle(), 0.0D, 1.0D, 1.0D, argb);
    }
  }
  
  /// <summary>
  /// Reads the rail segments that cross this block and adds, for each one, a set of meshes placed
  /// at the segment's midpoint, turned by two angles and stretched along its length.
  /// </summary>
  public void addObject3DRail(byte nor, int by, int bx)
  {
    float[] block = null;
    float midA = 0.0F;float midB = 0.0F;float midC = 0.0F;
    float[] pierPos = null;
    int y = by;int x = bx;int size = s_iBlockSize;
    // The result is a flat list of 8-value records: kind, speed, start A/B/C and end A/B/C. The
    // list is ended by a negative value where the next kind would be.
    block = Rail.getBlock(y, x, size, size / 2);
    
    // The loop stops only at that negative marker, so getBlock must always return a list that ends
    // with one.
    for (int m = 0; block[m] >= 0;)
    {
      int kind = (int)block[m];m++;
      int speed = (int)block[m];m++;
      // The m++ in each index moves through the record in order, so the start and end points must
      // each stay three values long.
      float fromA = block[(m++)];float fromB = block[(m++)];float fromC = block[(m++)];
      float toA = block[(m++)];float toB = block[(m++)];float toC = block[(m++)];
      float dA = toA - fromA;
      float dB = toB - fromB;
      float dC = toC - fromC;
      double length = TUJLib.getLength_d(fromA, fromB, fromC, toA, toB, toC);
      midA = (fromA + toA) / 2.0F;midB = (fromB + toB) / 2.0F;midC = (fromC + toC) / 2.0F;
      // angle1 comes from the B/C delta. angle2 comes from the A delta against the full segment
      // length.
      double angle1 = TUJLib.getAngleRd(dB, dC);
      double angle2 = TUJLib.getAngleRd(dA, length);
      // The rail meshes span x from -50 to 50, so they are stretched by the segment length divided
      // by Map.m_ms. For example, with length 150 and Map.m_ms 100 the scale is 1.5.
      double scale = length / Map.m_ms;
      m_3dg.addElement(s_3dRailFe, nor, midA, midB, midC, angle1, angle2, scale);
      if (kind == 1) {
        m_3dg.addElement(s_3dRailFl, nor, midA, midB, midC, angle1, angle2, scale);
      }
      // When s_bRailType is nonzero, speed decides the colour of a single shared mesh and kind is
      // ignored here. Otherwise kind 0 and every other kind get different textured meshes.
      if (s_bRailType != 0)
      {
        s_3dRailMC.setColor(Sub.getRailColor_spd(speed));
        m_3dg.addElement(s_3dRailMC, nor, midA, midB, midC, angle1, angle2, scale);
      }
      else if (kind == 0)
      {
        m_3dg.addElement(s_3dRailMG, nor, midA, midB, midC, angle1, angle2, scale);
      }
      else
      {
        m_3dg.addElement(s_3dRailME, nor, midA, midB, midC, angle1, angle2, scale);
        // Piers are placed every 100 units, counting back from 50 short of the segment end, for
        // every kind other than 0. For length 260 the piers sit at dist 210, 110 and 10. For any
        // length of 50 or less there are no piers.
        for (int dist = (int)length - 50; dist > 0; dist -= 100)
        {
          pierPos = TUJLib.addVector(fromA, fromB, fromC, dA, dB, dC, dist);
          // TUJLib.addVector gets the start point, the delta and dist. The scale given is the
          // pier's A coordinate divided by 100.
          m_3dg.addElement(s_3dPier, nor, pierPos[0], pierPos[1], pierPos[2], angle1, angle2, pierPos[0] / 100.0D);
        }
      }
    }
  }
  
  /// <summary>
  /// Sets the block coordinates and level, then builds the group. Level 1 is built from map data. A
  /// coarser level is built by joining the groups of its four children one level finer, which must
  /// already be cached.
  /// </summary>
  public void create(byte nor, int by, int bx, int bs)
  {
    m_iBY = by;
    m_iBX = bx;
    m_iBS = bs;
    // Any display list of an earlier group is freed before that group is replaced.
    if (bs == 1)
    {
      if (m_3dg != null) {
        m_3dg.deleteDList();
      }
      m_3dg = new TU3DGroup(getRX(), getRY(), 0.0F, s_tex);
      addObject3D(nor);
    }
    else
    {
      by *= 2;
      bx *= 2;
      bs /= 2;
      if (m_3dg != null) {
        m_3dg.deleteDList();
      }
      // Children sit at twice the coordinates on the next finer level. The new group is built from
      // the top-left child's group and then has the four child groups added to it. newObj builds
      // this only when isObj has found all four children.
      m_3dg = new TU3DGroup(getObj(by, bx, bs).m_3dg);
      m_3dg.add(getObj(by, bx, bs).m_3dg);
      m_3dg.add(getObj(by, bx + 1, bs).m_3dg);
      m_3dg.add(getObj(by + 1, bx, bs).m_3dg);
      m_3dg.add(getObj(by + 1, bx + 1, bs).m_3dg);
    }
  }
  
  /// <summary>
  /// Builds a block right away and stores it in its ring slot. If newObj returns null because
  /// children are missing, the slot is cleared.
  /// </summary>
  public static void create(int by, int bx, int bs)
  {
    setObj(getIndex(by, bx, bs), bs, newObj(by, bx, bs));
  }
  
  /// <summary>
  /// Goes through the pending list for level bs from the end and builds the queued IDs until cnt
  /// builds have succeeded. It returns the count still unused, which shows the caller whether
  /// anything was built.
  /// </summary>
  public static int create(int bs, int cnt)
  {
    int[] list = null;
    list = getCreate(bs);
    for (int i = list.Length - 1; i >= 0; i--) {
      if (list[i] >= 0)
      {
        int id = list[i];
        // A failed build leaves the entry queued, so a coarse block whose children are not ready
        // is tried again on a later call.
        if (create_id(bs, id) != 0)
        {
          setCreate_i(i, bs, -1);
          cnt--;
          // Stops early once the budget is used up. Entries not yet reached stay pending.
          if (cnt <= 0) {
            break;
          }
        }
      }
    }
    return cnt;
  }
  
  /// <summary>
  /// Builds up to cnt queued blocks, but from one level only: the first level from 1, 2, 4 and 8
  /// that builds anything ends the call with 1. For example, cnt 3 with two level-1 builds returns
  /// 1 before level 2 is tried. The result is 0 only when no level built anything.
  /// </summary>
  public static byte create(int cnt)
  {
    int i = create(1, cnt);
    if (i != cnt) {
      return 1;
    }
    cnt = i;
    i = create(2, cnt);
    if (i != cnt) {
      return 1;
    }
    cnt = i;
    i = create(4, cnt);
    if (i != cnt) {
      return 1;
    }
    cnt = i;
    i = create(8, cnt);
    if (i != cnt) {
      return 1;
    }
    return 0;
  }
  
  /// <summary>
  /// Turns a pending ID back into coordinates, builds the block and stores it in its ring slot. It
  /// returns 1 if a block was stored and 0 if the slot was cleared.
  /// </summary>
  public static byte create_id(int bs, int id)
  {
    byte b = setObj(getIndex(bs, id), bs, newObj(bs, id));
    return b;
  }
  
  /// <summary>
  /// Drops the level-1 block at (by, bx) and then its parents at levels 2, 4 and 8, found by
  /// integer division. For example, (13, 6) clears (6, 3), then (3, 1), then (1, 0).
  /// </summary>
  public static byte deleteObject(int by, int bx)
  {
    int i = getIndex(by, bx, 1);
    if ((i < 0) || (obj[i] == null)) {
      return 0;
    }
    obj[i] = null;
    // The walk up stops at the first level whose slot is empty. The result is 1 whenever the
    // level-1 slot held an object, even if no parent was cleared.
    i = getIndex(by / 2, bx / 2, 2);
    if ((i < 0) || (ob2[i] == null)) {
      return 1;
    }
    ob2[i] = null;
    i = getIndex(by / 4, bx / 4, 4);
    if ((i < 0) || (ob4[i] == null)) {
      return 1;
    }
    ob4[i] = null;
    i = getIndex(by / 8, bx / 8, 8);
    if ((i < 0) || (ob8[i] == null)) {
      return 1;
    }
    ob8[i] = null;
    return 1;
  }
  
  /// <summary>
  /// Reads the array as (my, mx) pairs, starting from the last pair. With an odd length, element 0
  /// is never read. A null array does nothing.
  /// </summary>
  public static void deleteObject_myx(int[] myx)
  {
    if (myx == null) {
      return;
    }
    for (int i = myx.Length - 2; i >= 0; i -= 2) {
      deleteObject_myx(myx[i], myx[(i + 1)]);
    }
  }
  
  /// <summary>
  /// Changes map-cell coordinates into level-1 block coordinates. For example, with Map.m_ms 100
  /// and block size 800, cell 17 becomes block 1700 / 800 = 2.
  /// </summary>
  public static byte deleteObject_myx(int my, int mx)
  {
    byte b = deleteObject(my * Map.m_ms / s_iBlockSize, mx * Map.m_ms / s_iBlockSize);
    return b;
  }
  
  /// <summary>
  /// Decodes a block ID row by dividing by the level's width in blocks. getBX takes the remainder.
  /// </summary>
  public static int getBY(int bs, int id)
  {
    int i = id / getBXMax(bs);
    return i;
  }
  
  public static int getBX(int bs, int id)
  {
    int i = id % getBXMax(bs);
    return i;
  }
  
  /// <summary>
  /// Number of blocks across the map at this level, using integer division. Map rows left over past
  /// a whole block are not counted.
  /// </summary>
  public static int getBYMax(int bs)
  {
    int i = Map.getRYMax() / s_iBlockSize / bs;
    return i;
  }
  
  public static int getBXMax(int bs)
  {
    int i = Map.getRXMax() / s_iBlockSize / bs;
    return i;
  }
  
  /// <summary>
  /// Any bs other than 1, 2 or 4 is treated as level 8. The same rule holds in getObj, setCreate_i
  /// and setObj.
  /// </summary>
  public static int[] getCreate(int bs)
  {
    int[] list;
    if (bs == 1) {
      list = s_iaCreate1;
    } else if (bs == 2) {
      list = s_iaCreate2;
    } else if (bs == 4) {
      list = s_iaCreate4;
    } else {
      list = s_iaCreate8;
    }
    return list;
  }
  
  /// <summary>
  /// Returns the cached block only if its slot really holds these coordinates. Ring slots are
  /// shared by blocks 32 / bs apart, so the stored m_iBY and m_iBX are checked. Out-of-range
  /// coordinates give null.
  /// </summary>
  public static Put3D getObj(int by, int bx, int bs)
  {
    Put3D found = null;
    int i = getIndex(by, bx, bs);
    if (i < 0) {
      return null;
    }
    found = getObj(i, bs);
    // For example, at level 1, blocks (2, 5) and (34, 5) share slot 69. A request for one while
    // the other is stored returns null.
    if ((found != null) && 
      ((found.m_iBY != by) || (found.m_iBX != bx))) {
      return null;
    }
    return found;
  }
  
  /// <summary>
  /// Reads the raw slot with no coordinate check; i must already be a valid index for the level.
  /// </summary>
  public static Put3D getObj(int i, int bs)
  {
    Put3D found;
    if (bs == 1) {
      found = obj[i];
    } else if (bs == 2) {
      found = ob2[i];
    } else if (bs == 4) {
      found = ob4[i];
    } else {
      found = ob8[i];
    }
    return found;
  }
  
  /// <summary>
  /// Row-major ID over the whole map at this level. Unlike getIndex, it is unique for each block.
  /// </summary>
  public static int getID(int by, int bx, int bs)
  {
    int i = by * getBXMax(bs) + bx;
    return i;
  }
  
  /// <summary>
  /// Changes block coordinates into a ring slot. Coordinates outside the map give -1.
  /// </summary>
  public static int getIndex(int by, int bx, int bs)
  {
    if ((by < 0) || (bx < 0) || (by >= getBYMax(bs)) || (bx >= getBXMax(bs))) {
      return -1;
    }
    // The ring width is 32 / bs: 32, 16, 8 or 4. For example, at level 2, block (17, 3) goes to
    // (17 % 16) * 16 + 3 = 19.
    int i = 32 / bs;
    int j = by % i * i + bx % i;
    return j;
  }
  
  public static int getIndex(int bs, int id)
  {
    int i = getIndex(getBY(bs, id), getBX(bs, id), bs);
    return i;
  }
  
  /// <summary>
  /// World origin of the block: block coordinates times s_iBlockSize, with no factor for the level.
  /// </summary>
  public int getRY()
  {
    int i = m_iBY * s_iBlockSize;
    return i;
  }
  
  public int getRX()
  {
    int i = m_iBX * s_iBlockSize;
    return i;
  }
  
  /// <summary>
  /// First visible row at level bs, clamped at 0. getPFX does the same for columns. Dividing by bs
  /// moves the level-1 centre and radius to the coarser level.
  /// </summary>
  public static int getPFY(int bs)
  {
    int i = 0 > (s_iCY - s_iScope) / bs ? 0 : (s_iCY - s_iScope) / bs;
    return i;
  }
  
  public static int getPFX(int bs)
  {
    int i = 0 > (s_iCX - s_iScope) / bs ? 0 : (s_iCX - s_iScope) / bs;
    return i;
  }
  
  /// <summary>
  /// Last visible row at level bs, clamped to the map's last row. getPTX does the same for columns.
  /// </summary>
  public static int getPTY(int bs)
  {
    int i = getBYMax(bs) - 1 < (s_iCY + s_iScope) / bs ? getBYMax(bs) - 1 : (s_iCY + s_iScope) / bs;
    return i;
  }
  
  public static int getPTX(int bs)
  {
    int i = getBXMax(bs) - 1 < (s_iCX + s_iScope) / bs ? getBXMax(bs) - 1 : (s_iCX + s_iScope) / bs;
    return i;
  }
  
  /// <summary>
  /// Number of blocks in the visible square. For example, scope 3 gives side 7 and area 49.
  /// </summary>
  public static int getScopeArea()
  {
    int i = getScopeLength() * getScopeLength();
    return i;
  }
  
  public static int getScopeLength()
  {
    int i = s_iScope * 2 + 1;
    return i;
  }
  
  /// <summary>
  /// World centre of map row my, measured from this block's origin. getX_mx does the same for
  /// columns.
  /// </summary>
  public int getY_my(int my)
  {
    int i = my * Map.m_ms + Map.m_ms / 2 - getRY();
    return i;
  }
  
  public int getX_mx(int mx)
  {
    int i = mx * Map.m_ms + Map.m_ms / 2 - getRX();
    return i;
  }
  
  /// <summary>
  /// Averages the z value of the four corners of face 0, which are at offsets 2, 5, 8 and 11 of its
  /// 12-value vertex list.
  /// </summary>
  public static float getZAvr(TU3D t3d)
  {
    float avr = (t3d.m_ve[0][2] + t3d.m_ve[0][5] + t3d.m_ve[0][8] + t3d.m_ve[0][11]) / 4.0F;
    return avr;
  }
  
  /// <summary>
  /// Allocates the caches and pending lists and builds every shared mesh. It must run before any
  /// other static method because they index these arrays.
  /// </summary>
  public static void init(int bs, int sc, byte nor)
  {
    float[][] vertices = null;
    int[] colors = null;
    int[][] texCoords = null;
    int[][] normals = null;
    TU3D house4a = null;TU3D house4b = null;TU3D house4c = null;TU3D house4d = null;
    TU3D house7 = null;TU3D office4a = null;TU3D office4b = null;TU3D office6a = null;
    TU3D office6b = null;TU3D office8a = null;TU3D office8b = null;TU3D office10a = null;
    TU3D office10b = null;TU3D office12 = null;
    
    // The cache sizes equal (32 / bs) squared, matching getIndex.
    obj = new Put3D[1024];
    ob2 = new Put3D[256];
    ob4 = new Put3D[64];
    ob8 = new Put3D[16];
    s_iBlockSize = bs;
    setScope(sc);
    s_bNormal = nor;
    // Every pending slot starts at -1, meaning nothing is waiting.
    s_iaCreate1 = new int[1024];
    s_iaCreate2 = new int[256];
    s_iaCreate4 = new int[64];
    s_iaCreate8 = new int[16];
    TUJLib.fillArray(s_iaCreate1, -1);
    TUJLib.fillArray(s_iaCreate2, -1);
    TUJLib.fillArray(s_iaCreate4, -1);
    TUJLib.fillArray(s_iaCreate8, -1);
    // A flat quad that covers one map cell, from 0 to Map.m_ms on x and y at z 0.
    vertices = new float[1][];vertices[0] = new float[12];
    vertices[0][0] = 0.0F;vertices[0][1] = 0.0F;vertices[0][2] = 0.0F;
    
    vertices[0][3] = Map.m_ms;vertices[0][4] = 0.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = 0.0F;vertices[0][7] = Map.m_ms;vertices[0][8] = 0.0F;
    
    vertices[0][9] = Map.m_ms;vertices[0][10] = Map.m_ms;vertices[0][11] = 0.0F;
    
    colors = new int[1];colors[0] = 0;
    s_3dGround = new TU3D(vertices, colors, -1);
    // The next mesh's vertices lie along the x axis from -half to +half, with y and z at 0.
    int half = Map.m_ms / 2;
    vertices = new float[1][];vertices[0] = new float[12];
    vertices[0][0] = (-half);vertices[0][1] = 0.0F;vertices[0][2] = 0.0F;
    
    vertices[0][3] = (-half);vertices[0][4] = 0.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = half;vertices[0][7] = 0.0F;vertices[0][8] = 0.0F;
    
    vertices[0][9] = half;vertices[0][10] = 0.0F;vertices[0][11] = 0.0F;
    
    colors = new int[1];colors[0] = 10061943;
    s_3dHoriwari = new TU3D(vertices, colors, -1);
    // Station building: an 80-by-80 box 39 high. Face 0 is a base triangle, faces 1-4 are the
    // walls and face 5 is the roof, each with its own colour.
    vertices = new float[6][];vertices[0] = new float[9];
    vertices[0][0] = -40.0F;vertices[0][1] = -40.0F;vertices[0][2] = 0.0F;
    
    vertices[0][3] = 40.0F;vertices[0][4] = -40.0F;vertices[0][5] = 0.0F;
    
    vertices[0][6] = 40.0F;vertices[0][7] = 40.0F;vertices[0][8] = 0.0F;
    
    vertices[1] = new float[12];
    vertices[1][0] = 40.0F;vertices[1][1] = 40.0F;vertices[1][2] = 0.0F;
    vertices[1][3] = -40.0F;vertices[1][4] = 40.0F;vertices[1][5] = 0.0F;
    vertices[1][6] = 40.0F;vertices[1][7] = 40.0F;vertices[1][8] = 39.0F;
    vertices[1][9] = -40.0F;vertices[1][10] = 40.0F;vertices[1][11] = 39.0F;
    
    vertices[2] = new float[12];
    vertices[2][0] = -40.0F;vertices[2][1] = 40.0F;vertices[2][2] = 0.0F;
    vertices[2][3] = -40.0F;vertices[2][4] = -40.0F;vertices[2][5] = 0.0F;
    vertices[2][6] = -40.0F;vertices[2][7] = 40.0F;vertices[2][8] = 39.0F;
    vertices[2][9] = -40.0F;vertices[2][10] = -40.0F;vertices[2][11] = 39.0F;
    
    vertices[3] = new float[12];
    vertices[3][0] = -40.0F;vertices[3][1] = -40.0F;vertices[3][2] = 0.0F;
    vertices[3][3] = 40.0F;vertices[3][4] = -40.0F;vertices[3][5] = 0.0F;
    vertices[3][6] = -40.0F;vertices[3][7] = -40.0F;vertices[3][8] = 39.0F;
    vertices[3][9] = 40.0F;vertices[3][10] = -40.0F;vertices[3][11] = 39.0F;
    
    vertices[4] = new float[12];
    vertices[4][0] = 40.0F;vertices[4][1] = -40.0F;vertices[4][2] = 0.0F;
    vertices[4][3] = 40.0F;vertices[4][4] = 40.0F;vertices[4][5] = 0.0F;
    vertices[4][6] = 40.0F;vertices[4][7] = -40.0F;vertices[4][8] = 39.0F;
    vertices[4][9] = 40.0F;vertices[4][10] = 40.0F;vertices[4][11] = 39.0F;
    
    vertices[5] = new float[12];
    vertices[5][0] = 40.0F;vertices[5][1] = 40.0F;vertices[5][2] = 39.0F;
    vertices[5][3] = -40.0F;vertices[5][4] = 40.0F;vertices[5][5] = 39.0F;
    vertices[5][6] = 40.0F;vertices[5][7] = -40.0F;vertices[5][8] = 39.0F;
    vertices[5][9] = -40.0F;vertices[5][10] = -40.0F;vertices[5][11] = 39.0F;
    
    colors = new int[6];colors[0] = 0;
    colors[1] = 16777215;
    colors[2] = 16777215;
    colors[3] = 16777215;
    colors[4] = 16777215;
    colors[5] = 15658734;
    s_3dStBuild = new TU3D(vertices, colors, -1);
    // Second station building: the same 80-by-80 footprint but 29 high, with its own wall and roof
    // colours.
    vertices = new float[6][];vertices[0] = new float[9];
    vertices[0][0] = -40.0F;vertices[0][1] = -40.0F;vertices[0][2] = 0.0F;
    vertices[0][3] = 40.0F;vertices[0][4] = -40.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = 40.0F;vertices[0][7] = 40.0F;vertices[0][8] = 0.0F;
    vertices[1] = new float[12];
    vertices[1][0] = 40.0F;vertices[1][1] = 40.0F;vertices[1][2] = 0.0F;
    vertices[1][3] = -40.0F;vertices[1][4] = 40.0F;vertices[1][5] = 0.0F;
    vertices[1][6] = 40.0F;vertices[1][7] = 40.0F;vertices[1][8] = 29.0F;
    vertices[1][9] = -40.0F;vertices[1][10] = 40.0F;vertices[1][11] = 29.0F;
    vertices[2] = new float[12];
    vertices[2][0] = -40.0F;vertices[2][1] = 40.0F;vertices[2][2] = 0.0F;
    vertices[2][3] = -40.0F;vertices[2][4] = -40.0F;vertices[2][5] = 0.0F;
    vertices[2][6] = -40.0F;vertices[2][7] = 40.0F;vertices[2][8] = 29.0F;
    vertices[2][9] = -40.0F;vertices[2][10] = -40.0F;vertices[2][11] = 29.0F;
    vertices[3] = new float[12];
    vertices[3][0] = -40.0F;vertices[3][1] = -40.0F;vertices[3][2] = 0.0F;
    vertices[3][3] = 40.0F;vertices[3][4] = -40.0F;vertices[3][5] = 0.0F;
    vertices[3][6] = -40.0F;vertices[3][7] = -40.0F;vertices[3][8] = 29.0F;
    vertices[3][9] = 40.0F;vertices[3][10] = -40.0F;vertices[3][11] = 29.0F;
    vertices[4] = new float[12];
    vertices[4][0] = 40.0F;vertices[4][1] = -40.0F;vertices[4][2] = 0.0F;
    vertices[4][3] = 40.0F;vertices[4][4] = 40.0F;vertices[4][5] = 0.0F;
    vertices[4][6] = 40.0F;vertices[4][7] = -40.0F;vertices[4][8] = 29.0F;
    vertices[4][9] = 40.0F;vertices[4][10] = 40.0F;vertices[4][11] = 29.0F;
    vertices[5] = new float[12];
    vertices[5][0] = 40.0F;vertices[5][1] = 40.0F;vertices[5][2] = 29.0F;
    vertices[5][3] = -40.0F;vertices[5][4] = 40.0F;vertices[5][5] = 29.0F;
    vertices[5][6] = 40.0F;vertices[5][7] = -40.0F;vertices[5][8] = 29.0F;
    vertices[5][9] = -40.0F;vertices[5][10] = -40.0F;vertices[5][11] = 29.0F;
    colors = new int[6];colors[0] = 0;
    colors[1] = 15654348;
    colors[2] = 15654348;
    colors[3] = 15654348;
    colors[4] = 15654348;
    colors[5] = 14535867;
    s_3dStBuil2 = new TU3D(vertices, colors, -1);
    // Two vertical segments 50 high at y -35 and +35. The single-segment version follows.
    vertices = new float[2][];vertices[0] = new float[6];
    vertices[0][0] = 0.0F;vertices[0][1] = (-35.0F);vertices[0][2] = 0.0F;
    vertices[0][3] = 0.0F;vertices[0][4] = (-35.0F);vertices[0][5] = 50.0F;
    vertices[1] = new float[6];
    vertices[1][0] = 0.0F;vertices[1][1] = 35.0F;vertices[1][2] = 0.0F;
    vertices[1][3] = 0.0F;vertices[1][4] = 35.0F;vertices[1][5] = 50.0F;
    
    colors = new int[2];colors[0] = 13421772;colors[1] = 13421772;
    s_3dPoleH = new TU3D(vertices, colors, 0);
    vertices = new float[1][];vertices[0] = new float[6];
    vertices[0][0] = 0.0F;vertices[0][1] = 0.0F;vertices[0][2] = 0.0F;
    vertices[0][3] = 0.0F;vertices[0][4] = 0.0F;vertices[0][5] = 50.0F;
    colors = new int[1];colors[0] = 13421772;
    s_3dPoleL = new TU3D(vertices, colors, 0);
    // The first three houses are read from model files. The two numbers after the path change from
    // model to model, and the same path is reused with different numbers for the four road meshes.
    s_3dHouse = new TU3D[12];
    s_3dHouse[0] = new TU3D("building/house1", 0, 0);
    s_3dHouse[1] = new TU3D("building/house2", 0, 64);
    s_3dHouse[2] = new TU3D("building/house3", 0, 128);
    // Houses 3-5 stack the house4a/b/c pieces at offsets 0, 30, 60 and so on, and put house4d on
    // the top level. House 3 has 4 levels, house 4 has 5 and house 5 has 6.
    house4a = new TU3D("building/house4a", 0, 192);
    house4b = new TU3D("building/house4b", 0, 192);
    house4c = new TU3D("building/house4c", 0, 192);
    house4d = new TU3D("building/house4d", 0, 192);
    s_3dHouse[3] = new TU3D(house4a);
    s_3dHouse[3].addTU3DBase(house4b, 0, 0, 0);
    s_3dHouse[3].addTU3DBase(house4c, 0, 0, 0);
    s_3dHouse[3].addTU3DBase(house4a, 30, 0, 0);
    s_3dHouse[3].addTU3DBase(house4b, 30, 0, 0);
    s_3dHouse[3].addTU3DBase(house4c, 30, 0, 0);
    s_3dHouse[3].addTU3DBase(house4a, 60, 0, 0);
    s_3dHouse[3].addTU3DBase(house4b, 60, 0, 0);
    s_3dHouse[3].addTU3DBase(house4c, 60, 0, 0);
    s_3dHouse[3].addTU3DBase(house4a, 90, 0, 0);
    s_3dHouse[3].addTU3DBase(house4b, 90, 0, 0);
    s_3dHouse[3].addTU3DBase(house4d, 90, 0, 0);
    s_3dHouse[4] = new TU3D(house4a);
    s_3dHouse[4].addTU3DBase(house4b, 0, 0, 0);
    s_3dHouse[4].addTU3DBase(house4c, 0, 0, 0);
    s_3dHouse[4].addTU3DBase(house4a, 30, 0, 0);
    s_3dHouse[4].addTU3DBase(house4b, 30, 0, 0);
    s_3dHouse[4].addTU3DBase(house4c, 30, 0, 0);
    s_3dHouse[4].addTU3DBase(house4a, 60, 0, 0);
    s_3dHouse[4].addTU3DBase(house4b, 60, 0, 0);
    s_3dHouse[4].addTU3DBase(house4c, 60, 0, 0);
    s_3dHouse[4].addTU3DBase(house4a, 90, 0, 0);
    s_3dHouse[4].addTU3DBase(house4b, 90, 0, 0);
    s_3dHouse[4].addTU3DBase(house4c, 90, 0, 0);
    s_3dHouse[4].addTU3DBase(house4a, 120, 0, 0);
    s_3dHouse[4].addTU3DBase(house4b, 120, 0, 0);
    s_3dHouse[4].addTU3DBase(house4d, 120, 0, 0);
    s_3dHouse[5] = new TU3D(house4a);
    s_3dHouse[5].addTU3DBase(house4b, 0, 0, 0);
    s_3dHouse[5].addTU3DBase(house4c, 0, 0, 0);
    s_3dHouse[5].addTU3DBase(house4a, 30, 0, 0);
    s_3dHouse[5].addTU3DBase(house4b, 30, 0, 0);
    s_3dHouse[5].addTU3DBase(house4c, 30, 0, 0);
    s_3dHouse[5].addTU3DBase(house4a, 60, 0, 0);
    s_3dHouse[5].addTU3DBase(house4b, 60, 0, 0);
    s_3dHouse[5].addTU3DBase(house4c, 60, 0, 0);
    s_3dHouse[5].addTU3DBase(house4a, 90, 0, 0);
    s_3dHouse[5].addTU3DBase(house4b, 90, 0, 0);
    s_3dHouse[5].addTU3DBase(house4c, 90, 0, 0);
    s_3dHouse[5].addTU3DBase(house4a, 120, 0, 0);
    s_3dHouse[5].addTU3DBase(house4b, 120, 0, 0);
    s_3dHouse[5].addTU3DBase(house4c, 120, 0, 0);
    s_3dHouse[5].addTU3DBase(house4a, 150, 0, 0);
    s_3dHouse[5].addTU3DBase(house4b, 150, 0, 0);
    s_3dHouse[5].addTU3DBase(house4d, 150, 0, 0);
    // Houses 6-11 repeat house7 at offsets of 100. House 6 has copies at 0 and 100.
    house7 = new TU3D("building/house7", 128, 96);
    s_3dHouse[6] = new TU3D(house7);
    s_3dHouse[6].addTU3DBase(house7, 100, 0, 0);
    // Each house copies the one before and adds one more house7 at j * 100 - 500. For example, j =
    // 7 adds 200 and j = 11 adds 600, so house 11 holds 7 copies.
    for (int j = 7; j < 12; j++)
    {
      s_3dHouse[j] = new TU3D(s_3dHouse[(j - 1)]);
      s_3dHouse[j].addTU3DBase(house7, j * 100 - 500, 0, 0);
    }
    // Offices 3-10 stack an "a" piece at steps of 30 and put the matching "b" piece at the top
    // offset. The top offset is 90, 120, 150, 180, 210, 240, 270 and 300 for offices 3 to 10.
    s_3dOffice = new TU3D[12];
    s_3dOffice[0] = new TU3D("building/office1", 64, 0);
    s_3dOffice[1] = new TU3D("building/office2", 64, 64);
    s_3dOffice[2] = new TU3D("building/office3", 64, 128);
    office4a = new TU3D("building/office4a", 22, 192);
    office4b = new TU3D("building/office4b", 22, 192);
    s_3dOffice[3] = new TU3D(office4a);
    s_3dOffice[3].addTU3DBase(office4a, 30, 0, 0);
    s_3dOffice[3].addTU3DBase(office4a, 60, 0, 0);
    s_3dOffice[3].addTU3DBase(office4a, 90, 0, 0);
    s_3dOffice[3].addTU3DBase(office4b, 90, 0, 0);
    s_3dOffice[4] = new TU3D(office4a);
    s_3dOffice[4].addTU3DBase(office4a, 30, 0, 0);
    s_3dOffice[4].addTU3DBase(office4a, 60, 0, 0);
    s_3dOffice[4].addTU3DBase(office4a, 90, 0, 0);
    s_3dOffice[4].addTU3DBase(office4a, 120, 0, 0);
    s_3dOffice[4].addTU3DBase(office4b, 120, 0, 0);
    office6a = new TU3D("building/office6a", 35, 192);
    office6b = new TU3D("building/office6b", 35, 192);
    s_3dOffice[5] = new TU3D(office6a);
    s_3dOffice[5].addTU3DBase(office6a, 30, 0, 0);
    s_3dOffice[5].addTU3DBase(office6a, 60, 0, 0);
    s_3dOffice[5].addTU3DBase(office6a, 90, 0, 0);
    s_3dOffice[5].addTU3DBase(office6a, 120, 0, 0);
    s_3dOffice[5].addTU3DBase(office6a, 150, 0, 0);
    s_3dOffice[5].addTU3DBase(office6b, 150, 0, 0);
    s_3dOffice[6] = new TU3D(office6a);
    s_3dOffice[6].addTU3DBase(office6a, 30, 0, 0);
    s_3dOffice[6].addTU3DBase(office6a, 60, 0, 0);
    s_3dOffice[6].addTU3DBase(office6a, 90, 0, 0);
    s_3dOffice[6].addTU3DBase(office6a, 120, 0, 0);
    s_3dOffice[6].addTU3DBase(office6a, 150, 0, 0);
    s_3dOffice[6].addTU3DBase(office6a, 180, 0, 0);
    s_3dOffice[6].addTU3DBase(office6b, 180, 0, 0);
    office8a = new TU3D("building/office8a", 61, 192);
    office8b = new TU3D("building/office8b", 61, 192);
    s_3dOffice[7] = new TU3D(office8a);
    s_3dOffice[7].addTU3DBase(office8a, 30, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 60, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 90, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 120, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 150, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 180, 0, 0);
    s_3dOffice[7].addTU3DBase(office8a, 210, 0, 0);
    s_3dOffice[7].addTU3DBase(office8b, 210, 0, 0);
    s_3dOffice[8] = new TU3D(office8a);
    s_3dOffice[8].addTU3DBase(office8a, 30, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 60, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 90, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 120, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 150, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 180, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 210, 0, 0);
    s_3dOffice[8].addTU3DBase(office8a, 240, 0, 0);
    s_3dOffice[8].addTU3DBase(office8b, 240, 0, 0);
    office10a = new TU3D("building/office10a", 48, 192);
    office10b = new TU3D("building/office10b", 48, 192);
    s_3dOffice[9] = new TU3D(office10a);
    s_3dOffice[9].addTU3DBase(office10a, 30, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 60, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 90, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 120, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 150, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 180, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 210, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 240, 0, 0);
    s_3dOffice[9].addTU3DBase(office10a, 270, 0, 0);
    s_3dOffice[9].addTU3DBase(office10b, 270, 0, 0);
    s_3dOffice[10] = new TU3D(office10a);
    s_3dOffice[10].addTU3DBase(office10a, 30, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 60, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 90, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 120, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 150, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 180, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 210, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 240, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 270, 0, 0);
    s_3dOffice[10].addTU3DBase(office10a, 300, 0, 0);
    s_3dOffice[10].addTU3DBase(office10b, 300, 0, 0);
    // Office 11 repeats office12 at offsets 0, 100, 200 and 300.
    office12 = new TU3D("building/office12", 160, 96);
    s_3dOffice[11] = new TU3D(office12);
    s_3dOffice[11].addTU3DBase(office12, 100, 0, 0);
    s_3dOffice[11].addTU3DBase(office12, 200, 0, 0);
    s_3dOffice[11].addTU3DBase(office12, 300, 0, 0);
    s_3dTanbo = new TU3D("building/tanbo", 128, 0);
    s_3dWoods = new TU3D("building/woods", 128, 128);
    s_3dRoadH = new TU3D("building/road", 192, 0);
    s_3dRoadL = new TU3D("building/road", 192, 64);
    s_3dRoadT = new TU3D("building/road", 192, 128);
    s_3dRoadC = new TU3D("building/road", 192, 192);
    // Six thin strips that run the full 100-unit x span, three at y from -8 to -4 and three at y
    // from 4 to 8, with z from 1 to 3. Every face gets -1 as its normal entry.
    vertices = new float[6][];vertices[0] = new float[12];
    vertices[0][0] = -50.0F;vertices[0][1] = -8.0F;vertices[0][2] = 1.0F;
    vertices[0][3] = 50.0F;vertices[0][4] = -8.0F;vertices[0][5] = 1.0F;
    vertices[0][6] = -50.0F;vertices[0][7] = -7.0F;vertices[0][8] = 3.0F;
    vertices[0][9] = 50.0F;vertices[0][10] = -7.0F;vertices[0][11] = 3.0F;
    vertices[1] = new float[12];
    vertices[1][0] = 50.0F;vertices[1][1] = -4.0F;vertices[1][2] = 1.0F;
    vertices[1][3] = -50.0F;vertices[1][4] = -4.0F;vertices[1][5] = 1.0F;
    vertices[1][6] = 50.0F;vertices[1][7] = -5.0F;vertices[1][8] = 3.0F;
    vertices[1][9] = -50.0F;vertices[1][10] = -5.0F;vertices[1][11] = 3.0F;
    vertices[2] = new float[12];
    vertices[2][0] = -50.0F;vertices[2][1] = -7.0F;vertices[2][2] = 3.0F;
    vertices[2][3] = 50.0F;vertices[2][4] = -7.0F;vertices[2][5] = 3.0F;
    vertices[2][6] = -50.0F;vertices[2][7] = -5.0F;vertices[2][8] = 3.0F;
    vertices[2][9] = 50.0F;vertices[2][10] = -5.0F;vertices[2][11] = 3.0F;
    vertices[3] = new float[12];
    vertices[3][0] = -50.0F;vertices[3][1] = 4.0F;vertices[3][2] = 1.0F;
    vertices[3][3] = 50.0F;vertices[3][4] = 4.0F;vertices[3][5] = 1.0F;
    vertices[3][6] = -50.0F;vertices[3][7] = 5.0F;vertices[3][8] = 3.0F;
    vertices[3][9] = 50.0F;vertices[3][10] = 5.0F;vertices[3][11] = 3.0F;
    vertices[4] = new float[12];
    vertices[4][0] = 50.0F;vertices[4][1] = 8.0F;vertices[4][2] = 1.0F;
    vertices[4][3] = -50.0F;vertices[4][4] = 8.0F;vertices[4][5] = 1.0F;
    vertices[4][6] = 50.0F;vertices[4][7] = 7.0F;vertices[4][8] = 3.0F;
    vertices[4][9] = -50.0F;vertices[4][10] = 7.0F;vertices[4][11] = 3.0F;
    
    vertices[5] = new float[12];
    vertices[5][0] = -50.0F;vertices[5][1] = 5.0F;vertices[5][2] = 3.0F;
    vertices[5][3] = 50.0F;vertices[5][4] = 5.0F;vertices[5][5] = 3.0F;
    vertices[5][6] = -50.0F;vertices[5][7] = 7.0F;vertices[5][8] = 3.0F;
    vertices[5][9] = 50.0F;vertices[5][10] = 7.0F;vertices[5][11] = 3.0F;
    
    texCoords = new int[6][];texCoords[0] = new int[8];
    texCoords[0][0] = 65;texCoords[0][1] = 130;texCoords[0][2] = 66;
    texCoords[0][3] = 130;texCoords[0][4] = 65;texCoords[0][5] = 128;
    
    texCoords[0][6] = 66;texCoords[0][7] = 128;texCoords[1] = new int[8];
    texCoords[1][0] = 65;texCoords[1][1] = 130;texCoords[1][2] = 66;
    texCoords[1][3] = 130;texCoords[1][4] = 65;texCoords[1][5] = 128;
    texCoords[1][6] = 66;texCoords[1][7] = 128;texCoords[2] = new int[8];
    texCoords[2][0] = 65;texCoords[2][1] = 129;texCoords[2][2] = 66;
    texCoords[2][3] = 129;texCoords[2][4] = 65;texCoords[2][5] = 134;
    
    texCoords[2][6] = 66;texCoords[2][7] = 134;texCoords[3] = new int[8];
    texCoords[3][0] = 65;texCoords[3][1] = 130;texCoords[3][2] = 66;
    texCoords[3][3] = 130;texCoords[3][4] = 65;texCoords[3][5] = 128;
    
    texCoords[3][6] = 66;texCoords[3][7] = 128;texCoords[4] = new int[8];
    texCoords[4][0] = 65;texCoords[4][1] = 130;texCoords[4][2] = 66;
    texCoords[4][3] = 130;texCoords[4][4] = 65;texCoords[4][5] = 128;
    
    texCoords[4][6] = 66;texCoords[4][7] = 128;texCoords[5] = new int[8];
    texCoords[5][0] = 65;texCoords[5][1] = 134;texCoords[5][2] = 66;
    texCoords[5][3] = 134;texCoords[5][4] = 65;texCoords[5][5] = 129;
    
    texCoords[5][6] = 66;texCoords[5][7] = 129;normals = new int[6][];
    normals[0] = new int[1];normals[0][0] = -1;
    normals[1] = new int[1];normals[1][0] = -1;
    normals[2] = new int[1];normals[2][0] = -1;
    normals[3] = new int[1];normals[3][0] = -1;
    normals[4] = new int[1];normals[4][0] = -1;
    normals[5] = new int[1];normals[5][0] = -1;
    s_3dRailFe = new TU3D(vertices, texCoords, normals, 0, 0);
    
    // A 100-by-54 slab running from z -8 up to 0, made of five sides and a top. addObject3DRail
    // adds it only for kind 1.
    vertices = new float[6][];vertices[0] = new float[12];
    vertices[0][0] = -50.0F;vertices[0][1] = -27.0F;vertices[0][2] = (-8.0F);
    vertices[0][3] = -50.0F;vertices[0][4] = 27.0F;vertices[0][5] = (-8.0F);
    vertices[0][6] = 50.0F;vertices[0][7] = -27.0F;vertices[0][8] = (-8.0F);
    vertices[0][9] = 50.0F;vertices[0][10] = 27.0F;vertices[0][11] = (-8.0F);
    
    vertices[1] = new float[12];
    vertices[1][0] = 50.0F;vertices[1][1] = 27.0F;vertices[1][2] = (-8.0F);
    vertices[1][3] = -50.0F;vertices[1][4] = 27.0F;vertices[1][5] = (-8.0F);
    vertices[1][6] = 50.0F;vertices[1][7] = 27.0F;vertices[1][8] = 0.0F;
    vertices[1][9] = -50.0F;vertices[1][10] = 27.0F;vertices[1][11] = 0.0F;
    
    vertices[2] = new float[12];
    vertices[2][0] = -50.0F;vertices[2][1] = 27.0F;vertices[2][2] = (-8.0F);
    vertices[2][3] = -50.0F;vertices[2][4] = -27.0F;vertices[2][5] = (-8.0F);
    vertices[2][6] = -50.0F;vertices[2][7] = 27.0F;vertices[2][8] = 0.0F;
    vertices[2][9] = -50.0F;vertices[2][10] = -27.0F;vertices[2][11] = 0.0F;
    
    vertices[3] = new float[12];
    vertices[3][0] = -50.0F;vertices[3][1] = -27.0F;vertices[3][2] = (-8.0F);
    vertices[3][3] = 50.0F;vertices[3][4] = -27.0F;vertices[3][5] = (-8.0F);
    vertices[3][6] = -50.0F;vertices[3][7] = -27.0F;vertices[3][8] = 0.0F;
    vertices[3][9] = 50.0F;vertices[3][10] = -27.0F;vertices[3][11] = 0.0F;
    
    vertices[4] = new float[12];
    vertices[4][0] = 50.0F;vertices[4][1] = -27.0F;vertices[4][2] = (-8.0F);
    vertices[4][3] = 50.0F;vertices[4][4] = 27.0F;vertices[4][5] = (-8.0F);
    vertices[4][6] = 50.0F;vertices[4][7] = -27.0F;vertices[4][8] = 0.0F;
    vertices[4][9] = 50.0F;vertices[4][10] = 27.0F;vertices[4][11] = 0.0F;
    
    vertices[5] = new float[12];
    vertices[5][0] = 50.0F;vertices[5][1] = 27.0F;vertices[5][2] = 0.0F;
    vertices[5][3] = -50.0F;vertices[5][4] = 27.0F;vertices[5][5] = 0.0F;
    vertices[5][6] = 50.0F;vertices[5][7] = -27.0F;vertices[5][8] = 0.0F;
    vertices[5][9] = -50.0F;vertices[5][10] = -27.0F;vertices[5][11] = 0.0F;
    
    texCoords = new int[6][];texCoords[0] = new int[8];
    texCoords[0][0] = 65;texCoords[0][1] = 148;texCoords[0][2] = 66;
    texCoords[0][3] = 148;texCoords[0][4] = 65;texCoords[0][5] = 145;
    
    texCoords[0][6] = 66;texCoords[0][7] = 145;texCoords[1] = new int[8];
    texCoords[1][0] = 65;texCoords[1][1] = 148;texCoords[1][2] = 66;
    texCoords[1][3] = 148;texCoords[1][4] = 65;texCoords[1][5] = 145;
    
    texCoords[1][6] = 66;texCoords[1][7] = 145;texCoords[2] = new int[8];
    texCoords[2][0] = 65;texCoords[2][1] = 148;texCoords[2][2] = 66;
    texCoords[2][3] = 148;texCoords[2][4] = 65;texCoords[2][5] = 145;
    
    texCoords[2][6] = 66;texCoords[2][7] = 145;texCoords[3] = new int[8];
    texCoords[3][0] = 65;texCoords[3][1] = 148;texCoords[3][2] = 66;
    texCoords[3][3] = 148;texCoords[3][4] = 65;texCoords[3][5] = 145;
    
    texCoords[3][6] = 66;texCoords[3][7] = 145;texCoords[4] = new int[8];
    texCoords[4][0] = 65;texCoords[4][1] = 148;texCoords[4][2] = 66;
    texCoords[4][3] = 148;texCoords[4][4] = 65;texCoords[4][5] = 145;
    
    texCoords[4][6] = 66;texCoords[4][7] = 145;texCoords[5] = new int[8];
    texCoords[5][0] = 65;texCoords[5][1] = 148;texCoords[5][2] = 66;
    texCoords[5][3] = 148;texCoords[5][4] = 65;texCoords[5][5] = 145;
    
    texCoords[5][6] = 66;texCoords[5][7] = 145;normals = new int[6][];
    normals[0] = new int[1];normals[0][0] = -1;
    normals[1] = new int[1];normals[1][0] = -1;
    normals[2] = new int[1];normals[2][0] = -1;
    normals[3] = new int[1];normals[3][0] = -1;
    normals[4] = new int[1];normals[4][0] = -1;
    normals[5] = new int[1];normals[5][0] = -1;
    s_3dRailFl = new TU3D(vertices, texCoords, normals, 0, 0);
    
    // Three quads across y -20..20 that rise to z 1 between y -15 and 15. Each vertex has the
    // normal (0, 0, 4096). The next mesh has the same shape and normals with other texture
    // coordinates.
    vertices = new float[3][];vertices[0] = new float[12];
    vertices[0][0] = -50.0F;vertices[0][1] = -20.0F;vertices[0][2] = 0.0F;
    vertices[0][3] = 50.0F;vertices[0][4] = -20.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = -50.0F;vertices[0][7] = -15.0F;vertices[0][8] = 1.0F;
    vertices[0][9] = 50.0F;vertices[0][10] = -15.0F;vertices[0][11] = 1.0F;
    
    vertices[1] = new float[12];
    vertices[1][0] = -50.0F;vertices[1][1] = -15.0F;vertices[1][2] = 1.0F;
    vertices[1][3] = 50.0F;vertices[1][4] = -15.0F;vertices[1][5] = 1.0F;
    vertices[1][6] = -50.0F;vertices[1][7] = 15.0F;vertices[1][8] = 1.0F;
    vertices[1][9] = 50.0F;vertices[1][10] = 15.0F;vertices[1][11] = 1.0F;
    
    vertices[2] = new float[12];
    vertices[2][0] = -50.0F;vertices[2][1] = 15.0F;vertices[2][2] = 1.0F;
    vertices[2][3] = 50.0F;vertices[2][4] = 15.0F;vertices[2][5] = 1.0F;
    vertices[2][6] = -50.0F;vertices[2][7] = 20.0F;vertices[2][8] = 0.0F;
    vertices[2][9] = 50.0F;vertices[2][10] = 20.0F;vertices[2][11] = 0.0F;
    
    texCoords = new int[3][];texCoords[0] = new int[8];
    texCoords[0][0] = 95;texCoords[0][1] = 143;texCoords[0][2] = 81;
    texCoords[0][3] = 143;texCoords[0][4] = 95;texCoords[0][5] = 141;
    
    texCoords[0][6] = 81;texCoords[0][7] = 141;texCoords[1] = new int[8];
    texCoords[1][0] = 95;texCoords[1][1] = 141;texCoords[1][2] = 81;
    texCoords[1][3] = 141;texCoords[1][4] = 95;texCoords[1][5] = 131;
    
    texCoords[1][6] = 81;texCoords[1][7] = 131;texCoords[2] = new int[8];
    texCoords[2][0] = 95;texCoords[2][1] = 131;texCoords[2][2] = 81;
    texCoords[2][3] = 131;texCoords[2][4] = 95;texCoords[2][5] = 129;
    
    texCoords[2][6] = 81;texCoords[2][7] = 129;normals = new int[3][];
    normals[0] = new int[12];normals[0][0] = 0;normals[0][1] = 0;
    normals[0][2] = 4096;normals[0][3] = 0;normals[0][4] = 0;
    normals[0][5] = 4096;normals[0][6] = 0;normals[0][7] = 0;
    normals[0][8] = 4096;normals[0][9] = 0;normals[0][10] = 0;
    
    normals[0][11] = 4096;normals[1] = new int[12];normals[1][0] = 0;
    normals[1][1] = 0;normals[1][2] = 4096;normals[1][3] = 0;
    normals[1][4] = 0;normals[1][5] = 4096;normals[1][6] = 0;
    normals[1][7] = 0;normals[1][8] = 4096;normals[1][9] = 0;
    normals[1][10] = 0;normals[1][11] = 4096;normals[2] = new int[12];
    normals[2][0] = 0;normals[2][1] = 0;normals[2][2] = 4096;
    normals[2][3] = 0;normals[2][4] = 0;normals[2][5] = 4096;
    normals[2][6] = 0;normals[2][7] = 0;normals[2][8] = 4096;
    normals[2][9] = 0;normals[2][10] = 0;normals[2][11] = 4096;
    s_3dRailMG = new TU3D(vertices, texCoords, normals, 0, 0);
    vertices = new float[3][];vertices[0] = new float[12];
    vertices[0][0] = -50.0F;vertices[0][1] = -20.0F;vertices[0][2] = 0.0F;
    vertices[0][3] = 50.0F;vertices[0][4] = -20.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = -50.0F;vertices[0][7] = -15.0F;vertices[0][8] = 1.0F;
    vertices[0][9] = 50.0F;vertices[0][10] = -15.0F;vertices[0][11] = 1.0F;
    
    vertices[1] = new float[12];
    vertices[1][0] = -50.0F;vertices[1][1] = -15.0F;vertices[1][2] = 1.0F;
    vertices[1][3] = 50.0F;vertices[1][4] = -15.0F;vertices[1][5] = 1.0F;
    vertices[1][6] = -50.0F;vertices[1][7] = 15.0F;vertices[1][8] = 1.0F;
    vertices[1][9] = 50.0F;vertices[1][10] = 15.0F;vertices[1][11] = 1.0F;
    
    vertices[2] = new float[12];
    vertices[2][0] = -50.0F;vertices[2][1] = 15.0F;vertices[2][2] = 1.0F;
    vertices[2][3] = 50.0F;vertices[2][4] = 15.0F;vertices[2][5] = 1.0F;
    vertices[2][6] = -50.0F;vertices[2][7] = 20.0F;vertices[2][8] = 0.0F;
    vertices[2][9] = 50.0F;vertices[2][10] = 20.0F;vertices[2][11] = 0.0F;
    
    texCoords = new int[3][];texCoords[0] = new int[8];
    texCoords[0][0] = 95;texCoords[0][1] = 159;texCoords[0][2] = 81;
    texCoords[0][3] = 159;texCoords[0][4] = 95;texCoords[0][5] = 157;
    texCoords[0][6] = 81;texCoords[0][7] = 157;texCoords[1] = new int[8];
    texCoords[1][0] = 95;texCoords[1][1] = 157;texCoords[1][2] = 81;
    texCoords[1][3] = 157;texCoords[1][4] = 95;texCoords[1][5] = 157;
    texCoords[1][6] = 81;texCoords[1][7] = 157;texCoords[2] = new int[8];
    texCoords[2][0] = 95;texCoords[2][1] = 147;texCoords[2][2] = 81;
    texCoords[2][3] = 147;texCoords[2][4] = 95;texCoords[2][5] = 145;
    
    texCoords[2][6] = 81;texCoords[2][7] = 145;normals = new int[3][];
    normals[0] = new int[12];normals[0][0] = 0;normals[0][1] = 0;
    normals[0][2] = 4096;normals[0][3] = 0;normals[0][4] = 0;
    normals[0][5] = 4096;normals[0][6] = 0;normals[0][7] = 0;
    normals[0][8] = 4096;normals[0][9] = 0;normals[0][10] = 0;
    
    normals[0][11] = 4096;normals[1] = new int[12];normals[1][0] = 0;
    normals[1][1] = 0;normals[1][2] = 4096;normals[1][3] = 0;
    normals[1][4] = 0;normals[1][5] = 4096;normals[1][6] = 0;
    normals[1][7] = 0;normals[1][8] = 4096;normals[1][9] = 0;
    normals[1][10] = 0;normals[1][11] = 4096;normals[2] = new int[12];
    normals[2][0] = 0;normals[2][1] = 0;normals[2][2] = 4096;
    normals[2][3] = 0;normals[2][4] = 0;normals[2][5] = 4096;
    normals[2][6] = 0;normals[2][7] = 0;normals[2][8] = 4096;
    normals[2][9] = 0;normals[2][10] = 0;normals[2][11] = 4096;
    s_3dRailME = new TU3D(vertices, texCoords, normals, 0, 0);
    // Same shape again but with per-face colours instead of a texture. addObject3DRail sets its
    // colour from speed before each use.
    vertices = new float[3][];vertices[0] = new float[12];
    vertices[0][0] = -50.0F;vertices[0][1] = -20.0F;vertices[0][2] = 0.0F;
    vertices[0][3] = 50.0F;vertices[0][4] = -20.0F;vertices[0][5] = 0.0F;
    vertices[0][6] = -50.0F;vertices[0][7] = -15.0F;vertices[0][8] = 1.0F;
    vertices[0][9] = 50.0F;vertices[0][10] = -15.0F;vertices[0][11] = 1.0F;
    
    vertices[1] = new float[12];
    vertices[1][0] = -50.0F;vertices[1][1] = -15.0F;vertices[1][2] = 1.0F;
    vertices[1][3] = 50.0F;vertices[1][4] = -15.0F;vertices[1][5] = 1.0F;
    vertices[1][6] = -50.0F;vertices[1][7] = 15.0F;vertices[1][8] = 1.0F;
    vertices[1][9] = 50.0F;vertices[1][10] = 15.0F;vertices[1][11] = 1.0F;
    
    vertices[2] = new float[12];
    vertices[2][0] = -50.0F;vertices[2][1] = 15.0F;vertices[2][2] = 1.0F;
    vertices[2][3] = 50.0F;vertices[2][4] = 15.0F;vertices[2][5] = 1.0F;
    vertices[2][6] = -50.0F;vertices[2][7] = 20.0F;vertices[2][8] = 0.0F;
    vertices[2][9] = 50.0F;vertices[2][10] = 20.0F;vertices[2][11] = 0.0F;
    
    colors = new int[3];colors[0] = 0;
    
    colors[1] = 0;
    colors[2] = 0;s_3dRailMC = new TU3D(vertices, colors, -2);
    // Pier: two hollow 10-by-10 columns at y -23..-13 and 13..23, with eight wall faces reaching
    // from z -1 down to -100.
    vertices = new float[8][];vertices[0] = new float[12];
    vertices[0][0] = -5.0F;vertices[0][1] = -23.0F;vertices[0][2] = (-1.0F);
    vertices[0][3] = -5.0F;vertices[0][4] = -23.0F;vertices[0][5] = (-100.0F);
    
    vertices[0][6] = 5.0F;vertices[0][7] = -23.0F;vertices[0][8] = (-1.0F);
    vertices[0][9] = 5.0F;vertices[0][10] = -23.0F;vertices[0][11] = (-100.0F);
    
    vertices[1] = new float[12];
    vertices[1][0] = 5.0F;vertices[1][1] = -23.0F;vertices[1][2] = (-1.0F);
    vertices[1][3] = 5.0F;vertices[1][4] = -23.0F;vertices[1][5] = (-100.0F);
    
    vertices[1][6] = 5.0F;vertices[1][7] = -13.0F;vertices[1][8] = (-1.0F);
    vertices[1][9] = 5.0F;vertices[1][10] = -13.0F;vertices[1][11] = (-100.0F);
    
    vertices[2] = new float[12];
    vertices[2][0] = 5.0F;vertices[2][1] = -13.0F;vertices[2][2] = (-1.0F);
    vertices[2][3] = 5.0F;vertices[2][4] = -13.0F;vertices[2][5] = (-100.0F);
    
    vertices[2][6] = -5.0F;vertices[2][7] = -13.0F;vertices[2][8] = (-1.0F);
    vertices[2][9] = -5.0F;vertices[2][10] = -13.0F;vertices[2][11] = (-100.0F);
    
    vertices[3] = new float[12];
    vertices[3][0] = -5.0F;vertices[3][1] = -13.0F;vertices[3][2] = (-1.0F);
    vertices[3][3] = -5.0F;vertices[3][4] = -13.0F;vertices[3][5] = (-100.0F);
    
    vertices[3][6] = -5.0F;vertices[3][7] = -23.0F;vertices[3][8] = (-1.0F);
    vertices[3][9] = -5.0F;vertices[3][10] = -23.0F;vertices[3][11] = (-100.0F);
    
    vertices[4] = new float[12];
    vertices[4][0] = -5.0F;vertices[4][1] = 13.0F;vertices[4][2] = (-1.0F);
    vertices[4][3] = -5.0F;vertices[4][4] = 13.0F;vertices[4][5] = (-100.0F);
    
    vertices[4][6] = 5.0F;vertices[4][7] = 13.0F;vertices[4][8] = (-1.0F);
    vertices[4][9] = 5.0F;vertices[4][10] = 13.0F;vertices[4][11] = (-100.0F);
    
    vertices[5] = new float[12];
    vertices[5][0] = 5.0F;vertices[5][1] = 13.0F;vertices[5][2] = (-1.0F);
    vertices[5][3] = 5.0F;vertices[5][4] = 13.0F;vertices[5][5] = (-100.0F);
    
    vertices[5][6] = 5.0F;vertices[5][7] = 23.0F;vertices[5][8] = (-1.0F);
    vertices[5][9] = 5.0F;vertices[5][10] = 23.0F;vertices[5][11] = (-100.0F);
    
    vertices[6] = new float[12];
    vertices[6][0] = 5.0F;vertices[6][1] = 23.0F;vertices[6][2] = (-1.0F);
    vertices[6][3] = 5.0F;vertices[6][4] = 23.0F;vertices[6][5] = (-100.0F);
    
    vertices[6][6] = -5.0F;vertices[6][7] = 23.0F;vertices[6][8] = (-1.0F);
    vertices[6][9] = -5.0F;vertices[6][10] = 23.0F;vertices[6][11] = (-100.0F);
    
    vertices[7] = new float[12];
    vertices[7][0] = -5.0F;vertices[7][1] = 23.0F;vertices[7][2] = (-1.0F);
    vertices[7][3] = -5.0F;vertices[7][4] = 23.0F;vertices[7][5] = (-100.0F);
    
    vertices[7][6] = -5.0F;vertices[7][7] = 13.0F;vertices[7][8] = (-1.0F);
    vertices[7][9] = -5.0F;vertices[7][10] = 13.0F;vertices[7][11] = (-100.0F);
    
    colors = new int[8];colors[0] = 14540236;colors[1] = 13421755;
    colors[2] = 14540236;colors[3] = 13421755;colors[4] = 14540236;
    colors[5] = 13421755;colors[6] = 14540236;colors[7] = 13421755;
    s_3dPier = new TU3D(vertices, colors, -1);
  }
  
  /// <summary>
  /// Returns 1 only when the ring slot holds exactly this block, so a slot filled by another block
  /// that wraps to the same index counts as absent.
  /// </summary>
  public static byte isObj(int by, int bx, int bs)
  {
    Put3D found = null;
    found = getObj(by, bx, bs);
    if ((found != null) && (found.m_iBY == by) && (found.m_iBX == bx)) {
      return 1;
    }
    return 0;
  }
  
  /// <summary>
  /// A level-1 block can always be made. A coarser block is made only when all four children one
  /// level finer, at rows by*2..by*2+1 and columns bx*2..bx*2+1, are cached; otherwise it returns
  /// null.
  /// </summary>
  public static Put3D newObj(int by, int bx, int bs)
  {
    if (bs != 1)
    {
      int i = bs / 2;
      for (int j = by * 2; j < by * 2 + 2; j++) {
        for (int k = bx * 2; k < bx * 2 + 2; k++) {
          if (isObj(j, k, i) == 0) {
            return null;
          }
        }
      }
    }
    return new Put3D(by, bx, bs);
  }
  
  public static Put3D newObj(int bs, int id)
  {
    Put3D created = newObj(getBY(bs, id), getBX(bs, id), bs);
    return created;
  }
  
  /// <summary>
  /// With force set, a missing block is built at once instead of waiting in the pending list. The
  /// build can still fail for a coarse block, and then nothing cached is drawn.
  /// </summary>
  public static byte render(int by, int bx, int bs, byte force)
  {
    if ((force != 0) && (getObj(by, bx, bs) == null)) {
      create(by, bx, bs);
    }
    byte b = render(by, bx, bs);
    return b;
  }
  
  /// <summary>
  /// Draws the cached block and returns 1. If the block is missing at level 1, it draws a single
  /// coloured quad over the block and returns 0. If it is missing at a coarser level, it draws
  /// nothing.
  /// </summary>
  public static byte render(int by, int bx, int bs)
  {
    PrimitiveEx prim = null;
    int[] verts = null;
    Put3D found = getObj(by, bx, bs);
    if (found != null)
    {
      found.render();
    }
    else if (bs == 1)
    {
      int mode = 2048;
      if (s_bNormal != 0) {
        mode |= 0x200;
      }
      prim = new PrimitiveEx(4, mode, 1);
      int j = by * s_iBlockSize;
      int k = bx * s_iBlockSize;
      verts = prim.getVertexArray();
      // Corners go counter-clockwise from the block origin. Each height is read from the map cell
      // under that corner, found by dividing by Map.m_ms.
      verts[0] = k;verts[1] = j;
      verts[2] = Map.getZ(j / Map.m_ms, k / Map.m_ms);
      verts[3] = (k + s_iBlockSize);verts[4] = j;
      
      verts[5] = Map.getZ(j / Map.m_ms, (k + s_iBlockSize) / Map.m_ms);
      verts[6] = (k + s_iBlockSize);verts[7] = (j + s_iBlockSize);
      verts[8] = Map.getZ((j + s_iBlockSize) / Map.m_ms, (k + s_iBlockSize) / Map.m_ms);
      
      verts[9] = k;verts[10] = (j + s_iBlockSize);
      verts[11] = Map.getZ((j + s_iBlockSize) / Map.m_ms, k / Map.m_ms);
      prim.getColorArray()[0] = 8960819;
      if (s_bNormal != 0) {
        TU3D.createNormalArrayFace(prim);
      }
      renderObject3D(prim, null);
    }
    // The result tells put whether a real block was drawn, and put uses it to decide whether to
    // queue the block.
    return found != null ? (byte)1 : (byte)0;
  }
  
  /// <summary>
  /// Draws the group translated by its own stored offset.
  /// </summary>
  public byte render()
  {
    Transform transform = null;
    transform = new Transform();
    transform.translate(m_3dg.m_tx, m_3dg.m_ty, m_3dg.m_tz);
    renderObject3D(m_3dg.getGroup(), transform);
    return 0;
  }
  
  /// <summary>
  /// Returns 1 when the block was drawn from the cache. Otherwise it queues the block for building
  /// and, above level 1, goes down into its four children at the next finer level, so the missing
  /// area is still drawn from finer blocks or level-1 placeholders.
  /// </summary>
  public static byte put(int by, int bx, int bs, byte force)
  {
    if (render(by, bx, bs, force) != 0) {
      return 1;
    }
    // Queuing writes the block ID into its ring slot, so a later request for a block sharing that
    // slot replaces this one.
    setCreate(by, bx, bs);
    if (bs == 1) {
      return 0;
    }
    // Children are at the next finer level with doubled coordinates, as in create and newObj.
    bs /= 2;
    by *= 2;
    bx *= 2;
    put(by, bx, bs, force);
    put(by, bx + 1, bs, force);
    put(by + 1, bx, bs, force);
    put(by + 1, bx + 1, bs, force);
    
    return 0;
  }
  
  /// <summary>
  /// Goes over the visible square at level 1 only. It returns how many blocks were not yet built
  /// and so were drawn as placeholders and queued.
  /// </summary>
  public static int putAll(byte force)
  {
    int i = 0;
    for (int j = getPFY(1); j <= getPTY(1); j++) {
      for (int k = getPFX(1); k <= getPTX(1); k++) {
        if (put(j, k, 1, force) == 0) {
          i++;
        }
      }
    }
    return i;
  }
  
  /// <summary>
  /// Marks a block as waiting by writing its ID into the level's pending list at the block's ring
  /// slot.
  /// </summary>
  public static void setCreate(int by, int bx, int bs)
  {
    setCreate_i(getIndex(by, bx, bs), bs, getID(by, bx, bs));
  }
  
  /// <summary>
  /// i must be a valid ring index for the level. Passing -1 as v is how create(bs, cnt) removes an
  /// entry that has been built.
  /// </summary>
  public static void setCreate_i(int i, int bs, int v)
  {
    if (bs == 1) {
      s_iaCreate1[i] = v;
    } else if (bs == 2) {
      s_iaCreate2[i] = v;
    } else if (bs == 4) {
      s_iaCreate4[i] = v;
    } else {
      s_iaCreate8[i] = v;
    }
  }
  
  /// <summary>
  /// Takes a world position and stores it as block coordinates, using integer division by the block
  /// size.
  /// </summary>
  public static void setCYX(int cy, int cx)
  {
    cy /= s_iBlockSize;
    cx /= s_iBlockSize;
    s_iCY = cy;
    s_iCX = cx;
  }
  
  /// <summary>
  /// Stores ob, which may be null, in the slot. It returns 1 when a block was stored, and create_id
  /// uses this to tell success from failure.
  /// </summary>
  public static byte setObj(int i, int bs, Put3D ob)
  {
    if (bs == 1) {
      obj[i] = ob;
    } else if (bs == 2) {
      ob2[i] = ob;
    } else if (bs == 4) {
      ob4[i] = ob;
    } else {
      ob8[i] = ob;
    }
    byte b = ob != null ? (byte)1 : (byte)0;
    return b;
  }
  
  /// <summary>
  /// When the scope is unchanged and init has already run, it returns without doing anything.
  /// </summary>
  public static void setScope(int sc)
  {
    if ((s_iScope == sc) && (obj != null)) {
      return;
    }
    s_iScope = sc;
  }
  
  /// <summary>
  /// Sets the texture, exclusion list and rail type for later builds. Cached groups already hold
  /// the normal flag and the s_iTrans choices, so they are cleared when either of these changes.
  /// </summary>
  public static void start(TUTexture tex, int[] ex, byte nor, byte rt, int trans)
  {
    s_tex = tex;
    s_exclusion = ex;
    s_bRailType = rt;
    if ((s_bNormal != nor) || (s_iTrans != trans)) {
      clear(nor, trans);
    }
  }
  
  /// <summary>
  /// Draws a primitive (type 6) directly or walks a group (type 7) recursively; other types are
  /// skipped. The same transform is passed to each element, and each primitive pushes and pops it
  /// by itself, so nested groups do not add their transforms together.
  /// </summary>
  public static void renderObject3D(DrawableObject3D obj, Transform transform)
  {
    Group group = null;
    if (obj == null) {
      return;
    }
    // The shared material index is reset to -1 on every call, before anything is drawn.
    TUOGL.s_iMaterial = -1;
    switch (obj.m_iType)
    {
    case 6: 
      renderObject3D_Primitive((PrimitiveEx)obj, transform);
      break;
    case 7: 
      group = (Group)obj;
      for (int i = 0; i < group.getNumElements(); i++) {
        renderObject3D((DrawableObject3D)group.getElement(i), transform);
      }
      break;
    }
  }
  
  /// <summary>
  /// Sets up the transform, texture, lighting and colour state for one primitive, draws it with
  /// three-component vertices, and then undoes that state. The undo steps must follow the same
  /// conditions as the setup, or state will leak into the next draw.
  /// </summary>
  public static void renderObject3D_Primitive(PrimitiveEx pr, Transform transform)
  {
    reflectTransform(transform);
    reflectTexture(pr);
    // With normals, GL_LIGHTING is enabled and a material is set. With no colour array it uses the
    // packed value 16777215. With one colour it uses that colour, and its alpha is the
    // transparency divided by 100 when blending is on.
    if (pr.m_normal != null)
    {
      Module1.glEnable(2896);
      if (pr.m_color == null) {
        m_glMaterialfv(16777215, 1.0F);
      } else if (pr.m_color.Length == 1) {
        if (pr.m_iBlendMode == 0) {
          m_glMaterialfv(pr.m_color[0], 1.0F);
        } else {
          m_glMaterialfv(pr.m_color[0], (float)(pr.m_fTransparency / 100.0D));
        }
      }
    }
    else
    {
      jp.sytelio.free.tugame.TUGraphicsOGL.setColorRGB(16777215);
    }
    // A blended primitive turns blending on with depth writes off and sets its colour with the
    // transparency as alpha. An untextured primitive with a single colour sets that colour
    // instead.
    if (pr.m_iBlendMode != 0)
    {
      setBlend(1);
      jp.sytelio.free.tugame.TUGraphicsOGL.setColor(pr.m_color[0], (int)pr.m_fTransparency);
    }
    else if ((pr.m_texture == null) && (pr.m_color != null) && (pr.m_color.Length == 1))
    {
      jp.sytelio.free.tugame.TUGraphicsOGL.setColorRGB(pr.m_color[0]);
    }
    jp.sytelio.free.tugame.TUGraphicsOGL.drawArraysf<float>((uint)pr._getMode(), 3, pr.getVertexArrayf(), pr.getNormalArray_f(), pr.getTexCoordArray_f(), pr.getColorArrayN_f());
    if (pr.m_iBlendMode != 0) {
      setBlend(0);
    }
    if (pr.m_normal != null) {
      Module1.glDisable(2896);
    }
    // Turns off GL_TEXTURE_2D and GL_ALPHA_TEST and unbinds the texture that reflectTexture
    // enabled.
    if (pr.m_texture != null)
    {
      Module1.glDisable(3553);
      Module1.glBindTexture(3553, 0);
      Module1.glDisable(3008);
    }
    // Matches the glPushMatrix in reflectTransform, which runs only for a non-null transform.
    if (transform != null) {
      Module1.glPopMatrix();
    }
  }
  
  /// <summary>
  /// Pushes the matrix and applies translate, then each rotation, then scale. With OpenGL's matrix
  /// order, vertices are scaled first, then rotated, then translated.
  /// </summary>
  public static void reflectTransform(Transform tr)
  {
    if (tr == null) {
      return;
    }
    Module1.glPushMatrix();
    Module1.glTranslatef(tr.m_fTranslateX, tr.m_fTranslateY, tr.m_fTranslateZ);
    // m_fRotate holds groups of four values (angle, x, y, z), one group for each glRotatef call.
    for (int i = 0; i < tr.m_fRotate.Length; i += 4) {
      Module1.glRotatef(tr.m_fRotate[i], tr.m_fRotate[(i + 1)], tr.m_fRotate[(i + 2)], tr.m_fRotate[(i + 3)]);
    }
    Module1.glScalef(tr.m_fScaleX, tr.m_fScaleY, tr.m_fScaleZ);
  }
  
  /// <summary>
  /// Without a texture, it calls TUOGL._glPixelTransferi(0) and returns. With one, it binds the
  /// texture and sets alpha testing, edge clamping and linear filtering.
  /// </summary>
  public static void reflectTexture(PrimitiveEx pr)
  {
    if (pr.m_texture == null)
    {
      TUOGL._glPixelTransferi(0);
      return;
    }
    pr.getTexCoordArray_f();
    pr._BindTexture();
    // GL_ALPHA_TEST with GL_GREATER 0.5 throws away texels whose alpha is 0.5 or less.
    Module1.glEnable(3008);
    Module1.glAlphaFunc(516, 0.5F);
    // Both texture axes are clamped to the edge, and minification and magnification both use
    // GL_LINEAR.
    Module1.glTexParameteri(3553, 10242, 33071);
    Module1.glTexParameteri(3553, 10243, 33071);
    Module1.glTexParameteri(3553, 10241, 9729);
    Module1.glTexParameteri(3553, 10240, 9729);
    Module1.glEnable(3553);
  }
  
  /// <summary>
  /// Reads RGB triplet i from a float array with components in 0..1, scales each to 0..255 and
  /// packs them as r&lt;&lt;16 | g&lt;&lt;8 | b with alpha 1. For example, (1.0, 0.5, 0.0) becomes
  /// 255, 127, 0.
  /// </summary>
  public static void m_glMaterialfv(float[] ca, int i)
  {
    i *= 3;
    int r = (int)(ca[i] * 255.0D);i++;
    int g = (int)(ca[i] * 255.0D);i++;
    int b = (int)(ca[i] * 255.0D);
    m_glMaterialfv(r << 16 | g << 8 | b, 1.0F);
  }
  
  /// <summary>
  /// A nonzero value enables GL_BLEND with source-alpha and one-minus-source-alpha blending and
  /// stops depth writes, so see-through surfaces do not hide what is drawn after them. Zero turns
  /// depth writes back on and disables blending.
  /// </summary>
  public static void setBlend(byte val)
  {
    if (val != 0)
    {
      Module1.glEnable(3042);
      Module1.glDepthMask(0);
      Module1.glBlendFunc(770, 771);
    }
    else
    {
      Module1.glDepthMask(1);
      Module1.glDisable(3042);
    }
  }
}
