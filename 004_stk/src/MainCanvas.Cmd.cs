using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;

/// <summary>
/// The command menu of the play state (m_iWndCmd and its submenus, opened on the window stack
/// m_vWnd) and the construction it leads to: rail, stations and platforms, signals, land,
/// buildings and roads. A command (m_iCmdNow) works on the map's cursor: the rail cursor
/// (m_bCursorR) or the mesh cursor, with a start point (m_iFY, -1 while none) for the commands
/// that span two points; the paint shows its preview (m_iFT) and the cost window, and money is
/// spent only after the yes/no confirmation.
/// </summary>
internal partial class MainCanvas : CanvasEx
{
  /// <summary>
  /// m_iCmdNow of the commands: the thousands are the command menu's entry, the hundreds and tens
  /// the submenus'. The rail is laid on the ground (1111, also with an embankment 1121 and in a
  /// cutting 1131), elevated (1211) or underground (1311); a platform and a yard are 2031 and 2051
  /// once their start point is set.
  /// </summary>
  public const int CMD_RAIL = 1111, CMD_MORIDO = 1121, CMD_HORIWARI = 1131, CMD_KOUKA = 1211, CMD_TUNNEL = 1311, CMD_REMOVE_RAIL = 1400, CMD_RAIL_SPD = 1500;
  public const int CMD_SUBWAY = 2010, CMD_STATION = 2020, CMD_FORM = 2030, CMD_ST_NAME = 2040, CMD_YARD = 2050, CMD_REMOVE_ST = 2060, CMD_REMOVE_FORM = 2070;
  public const int CMD_SET_SIGNAL = 4010, CMD_ERASE_SIGNAL = 4020, CMD_BUY_TOCHI = 5010, CMD_SELL_TOCHI = 5020;
  public const int CMD_HOUSE = 6010, CMD_OFFICE = 6020, CMD_REMOVE_PROP = 6030, CMD_ROAD = 7010, CMD_ERASE_ROAD = 7020;

  /// <summary>The station menu's commands, in its order.</summary>
  public static readonly int[] s_iaCmdStation = { CMD_STATION, CMD_SUBWAY, CMD_FORM, CMD_YARD, CMD_ST_NAME, CMD_REMOVE_ST, CMD_REMOVE_FORM };
  /// <summary>The gradients (m_iCmdPrm, extendRail's z) of the elevated and underground menus.</summary>
  public static readonly int[] s_iaKouka = { 5, 0, -5 }, s_iaChika = { -5, 0, 5 };

  /// <summary>
  /// The command menu, called every frame of the play state while it is open (m_bCmd): the train
  /// menu (execCTrain), the functions menu (execCFunc) or the command at work, else the menu on
  /// top of m_vWnd; a choice of the information menu goes to execCInfo. Esc closes a menu.
  /// </summary>
  public void execCmd()
  {
    int ms = 1000 / m_sba[22];
    if (m_bCTrain != 0) {
      execCTrain(ms);
      return;
    }
    if (m_bCFunc != 0) {
      execCFunc(ms);
      return;
    }
    // a command of this menu at work (the train menu's commands leave m_iCmdNow set, but open no
    // cost window)
    if (m_bCCost != 0) {
      execCmdNow(ms);
      return;
    }
    int w = m_vWnd.last();
    int r = checkWndKey(w);
    if (r == 0) {
      return;
    }
    if (r < 0) {
      endCmdWnd();
      setCmdWndFlag(w, 0);
      if (w == m_iWndCmd) {
        m_bCmd = 0;
        m_bCursorM = 1;
      }
      return;
    }
    if (w == m_iWndCmd) {
      if (r == 3) {
        startCmdWnd(m_iWndCTrain);
        m_bCTrain = 1;
      } else if (r <= 9) {
        w = new int[] { m_iWndCRail, m_iWndCStation, 0, m_iWndCSignal, m_iWndCProp, m_iWndCPBuild, m_iWndCRoad, m_iWndCFunc, m_iWndCInfo }[r - 1];
        startCmdWnd(w);
        setCmdWndFlag(w, 1);
      }
    } else if (w == m_iWndCRail) {
      if (r <= 3) {
        w = new int[] { m_iWndCRSecchi, m_iWndCRKouka, m_iWndCRKFusetsu }[r - 1];
        startCmdWnd(w);
        setCmdWndFlag(w, 1);
      } else {
        startCmd(r == 4 ? CMD_REMOVE_RAIL : CMD_RAIL_SPD, 32767);
      }
    } else if (w == m_iWndCRSecchi) {
      startCmd(new int[] { CMD_RAIL, CMD_MORIDO, CMD_HORIWARI }[r - 1], 32767);
    } else if (w == m_iWndCRKouka) {
      startCmd(CMD_KOUKA, s_iaKouka[r - 1]);
    } else if (w == m_iWndCRKFusetsu) {
      startCmd(CMD_TUNNEL, s_iaChika[r - 1]);
    } else if (w == m_iWndCStation) {
      startCmd(s_iaCmdStation[r - 1], 0);
    } else if (w == m_iWndCSignal) {
      startCmd(4000 + r * 10, 0);
    } else if (w == m_iWndCProp) {
      startCmd(5000 + r * 10, 0);
    } else if (w == m_iWndCPBuild) {
      startCmd(6000 + r * 10, 0);
    } else if (w == m_iWndCRoad) {
      startCmd(7000 + r * 10, 0);
    } else if (w == m_iWndCInfo) {
      execCInfo(r);
    }
  }

  /// <summary>The flag that marks menu w open.</summary>
  public void setCmdWndFlag(int w, int b)
  {
    if (w == m_iWndCRail) m_bCRail = b;
    else if (w == m_iWndCRSecchi) m_bCRSecchi = b;
    else if (w == m_iWndCRKouka) m_bCRKouka = b;
    else if (w == m_iWndCRKFusetsu) m_bCRKFusetsu = b;
    else if (w == m_iWndCStation) m_bCStation = b;
    else if (w == m_iWndCSignal) m_bCSignal = b;
    else if (w == m_iWndCProp) m_bCPorp = b;
    else if (w == m_iWndCPBuild) m_bCPBuild = b;
    else if (w == m_iWndCRoad) m_bCRoad = b;
    else if (w == m_iWndCFunc) m_bCFunc = b;
    else if (w == m_iWndCInfo) {
      m_bCInfo = b;
      m_iWndCInfoShow = 0;
    }
  }

  /// <summary>
  /// Command c begins with the gradient prm: its cursor, its preview (m_iFT) and the cost window;
  /// rail laying and its speed also show the rail's speed (m_bRailTyp: '*' and '#' change it).
  /// </summary>
  public void startCmd(int c, int prm)
  {
    m_iCmdNow = c;
    m_iCmdPrm = prm;
    m_iFY = -1;
    m_iNY = -1;
    m_sqwCost = 0;
    m_iaRailList = null;
    m_iaMeshList = null;
    m_iaUseMesh = null;
    m_bCRMorido = (byte)(c == CMD_MORIDO ? 1 : 0);
    m_bCRTunnel = (byte)(c == CMD_TUNNEL ? 1 : 0);
    m_iIdx = c == CMD_HOUSE ? 28 : c == CMD_OFFICE ? 40 : m_iIdx;
    m_iFT = c == CMD_HORIWARI ? 2 : c == CMD_KOUKA ? 1 : c < CMD_REMOVE_RAIL ? 0 : c == CMD_REMOVE_RAIL ? 200 : c == CMD_RAIL_SPD ? 210
      : c == CMD_FORM || c == CMD_YARD ? 300 : c == CMD_REMOVE_FORM ? 301 : c == CMD_BUY_TOCHI ? 100 : c == CMD_SELL_TOCHI ? 101
      : c == CMD_ROAD ? 500 : c == CMD_ERASE_ROAD ? 501 : -1;
    m_bCursorR = (c < 2000 && c != CMD_REMOVE_RAIL) || c == CMD_FORM || c == CMD_YARD || c == CMD_REMOVE_FORM || (c > 4000 && c < 5000) ? 1 : 0;
    m_bCursorM = 1 - m_bCursorR;
    m_bCCost = 1;
    m_vWnd.push(m_iWndCost);
    setWndCost(0);
    if (c < 2000 && c != CMD_REMOVE_RAIL) {
      // m_iRailSpd is 0 until a speed is chosen: addRailSpd's wrap gives its lowest speed.
      if (m_iRailSpd <= 0) {
        addRailSpd(-1);
        addRailSpd(1);
      }
      m_bRailTyp = 1;
      m_vWnd.push(m_iWndRailTyp);
      putRailTyp();
    }
    m_bRepaint = 1;
  }

  /// <summary>The command ends: its windows close and the menu it came from has the keys.</summary>
  public void endCmd()
  {
    if (m_bRailTyp != 0) {
      m_vWnd.pop();
      m_bRailTyp = 0;
    }
    if (m_bCCost != 0) {
      m_vWnd.pop();
      m_bCCost = 0;
    }
    m_iCmdNow = 0;
    m_iFY = -1;
    m_iaUseMesh = null;
    m_bCRMorido = 0;
    m_bCRTunnel = 0;
    m_bCursorR = 0;
    m_bCursorM = 1;
    m_bRepaint = 1;
  }

  /// <summary>The rail's speed in the rail-type window (between its arrows, texts 0 and 1).</summary>
  public void putRailTyp()
  {
    TUWnd.setString(m_iWndRailTyp, 2, new J_String("速度" + IntToString(m_iRailSpd, 4, " ")));
  }

  /// <summary>The cost window: the cost of the command at the cursor (-1 where it cannot be done).</summary>
  public void setWndCost(long l)
  {
    J_String s = null;
    LongToFundJString(ref s, l, 13);
    TUWnd.setString(m_iWndCost, 1, s);
  }

  /// <summary>
  /// A frame of command m_iCmdNow: the yes/no asked before money is spent, a station's name
  /// given by the IME, else the cursor with the cost that follows it. Enter or a click sets the
  /// start point, or asks to carry the command out; Esc drops the start point, or ends the command.
  /// </summary>
  public void execCmdNow(int ms)
  {
    int c = m_iCmdNow;
    if (m_bYesNo != 0) {
      int r = checkYesNoKey(0, 0);
      if (r == 1) {
        execCmdYes();
      }
      if (r != 0) {
        m_bRepaint = 1;
      }
      return;
    }
    if (c == CMD_ST_NAME && m_b2IME == 3) {
      Station.setName(m_iIdx, m_sIME);
      m_b2IME = 0;
      m_bRepaint = 1;
      return;
    }
    int k = m_bCursorR != 0 ? checkCursorKeyR(ms) : checkCursorKeyM(ms);
    // the speed as the cursor keys' '*' and '#' (or a click on an arrow) left it
    if (m_bRailTyp != 0) {
      putRailTyp();
    }
    if (c == CMD_HOUSE || c == CMD_OFFICE) {
      renewCostBuildProp();
    } else if (c == CMD_REMOVE_PROP) {
      renewCostRemoveProp();
    } else if (m_iFY != -1 && (c == CMD_FORM + 1 || c == CMD_YARD + 1)) {
      renewCostForm((byte)(c == CMD_YARD + 1 ? 1 : 0));
      if (m_sqwCost != -1) {
        m_sdwa[12] = m_iNZ;
      }
      setWndCost(m_sqwCost);
    } else if (m_iFY != -1 && c == CMD_REMOVE_FORM) {
      renewCostRForm();
      setWndCost(m_sqwCost);
    } else if (m_iFY != -1 && c == CMD_REMOVE_RAIL) {
      // the rails of the region, found again only when the cursor moves (m_iNY/m_iNX, as
      // renewCostBuildProp does)
      if (m_swa[4] != m_iNY || m_swa[5] != m_iNX) {
        m_iNY = m_swa[4];
        m_iNX = m_swa[5];
        m_iaRailList = TUJLib.arrayadd(getRailListM(0, 1), getRailListM(1, 1)) ?? new int[0];
        setWndCost(getRemoveRailCost());
      }
    } else if (m_iFY != -1 && m_bCursorM != 0) {
      // the region or the line as the paint's preview (putCursorM) priced it; a sale as execCmdClick asks it
      setWndCost(c == CMD_SELL_TOCHI ? -(m_sqwCost * 95L / 100L) : m_sqwCost);
    }
    if (k < 0) {
      if (m_iFY == -1) {
        endCmd();
        return;
      }
      m_iFY = -1;
      m_iNY = -1;
      if (c == CMD_FORM + 1 || c == CMD_YARD + 1) {
        m_iCmdNow--;
      }
      m_iaUseMesh = null;
      setWndCost(0);
      m_bRepaint = 1;
    } else if (k > 0) {
      m_bMouseClick = 1;
      execCmdClick();
      m_bRepaint = 1;
    }
  }

  /// <summary>The start point at the cursor: on the rail where one passes, else on the ground.</summary>
  public void setCmdStart()
  {
    if (m_bCursorM != 0) {
      m_iFY = m_swa[4];
      m_iFX = m_swa[5];
      return;
    }
    m_iFY = m_sdwa[13];
    m_iFX = m_sdwa[14];
    m_iFZ = m_sdwa[12];
    int[] ra = Rail.getAll_RYX(m_iFY, m_iFX);
    if (ra.Length > 0) {
      m_iFZ = Rail.getZ(ra[0], m_iFY, m_iFX);
    }
  }

  /// <summary>
  /// Enter or a click on the map: the start point of a command that spans two points, else the
  /// cost of the command there, refused where the site does not allow it, and the yes/no.
  /// </summary>
  public void execCmdClick()
  {
    int c = m_iCmdNow;
    int y = m_sdwa[13];
    int x = m_sdwa[14];
    if (m_iFY == -1 && (c < 2000 || c == CMD_FORM || c == CMD_YARD || c == CMD_REMOVE_FORM || c == CMD_BUY_TOCHI || c == CMD_SELL_TOCHI || c == CMD_ROAD || c == CMD_ERASE_ROAD)) {
      setCmdStart();
      if (c == CMD_FORM || c == CMD_YARD) {
        m_iCmdNow++;
      }
      return;
    }
    if (c == CMD_RAIL_SPD) {
      m_iaRailList = TUJLib.arrayadd(getRailListR(m_iFY, m_iFX, y, x, 0), getRailListR(m_iFY, m_iFX, y, x, 1)) ?? new int[0];
      long l = 0;
      for (int i = 0; i < m_iaRailList.Length; i += 5) {
        if (Rail.getSpd(m_iaRailList[i]) != m_iRailSpd) {
          l += getRailCost(Rail.length_cm(m_iaRailList[i]), m_iRailSpd);
        }
      }
      if (m_iaRailList.Length == 0) {
        putMsg(new J_String("線路がありません"), 3000);
      } else {
        askCmd(l);
      }
    } else if (c < 2000 && c != CMD_REMOVE_RAIL) {
      // the preview of extendRail gives the cost (rail and land) and the end point (m_iN*)
      m_sqwCost = 0;
      if (extendRail(0, m_iFT) <= 0) {
        putMsg(new J_String("線路を敷設できません"), 3000);
      } else {
        askCmd(m_sqwCost);
      }
    } else if (c == CMD_REMOVE_RAIL) {
      m_iaRailList = TUJLib.arrayadd(getRailListM(0, 1), getRailListM(1, 1)) ?? new int[0];
      if (m_iaRailList.Length == 0) {
        putMsg(new J_String("線路がありません"), 3000);
      } else {
        askCmd(getRemoveRailCost());
      }
    } else if (c == CMD_STATION || c == CMD_SUBWAY) {
      long l = StBuild.getCost(c == CMD_SUBWAY ? 1 : 0);
      if (isJisya(m_swa[4], m_swa[5]) == 0) {
        l += getLandValue_myx(m_swa[4], m_swa[5]);
      }
      askCmd(l);
    } else if (c == CMD_FORM + 1 || c == CMD_YARD + 1 || c == CMD_REMOVE_FORM) {
      if (m_sqwCost == -1) {
        putMsg(new J_String(c == CMD_REMOVE_FORM ? "撤去するホームがありません" : "ホームを設置できません"), 3000);
      } else {
        m_iNY = y;
        m_iNX = x;
        askCmd(m_sqwCost);
      }
    } else if (c == CMD_ST_NAME) {
      int[] sa = Station.searchStIndex_myx(m_swa[4], m_swa[5]);
      if (sa.Length == 0) {
        putMsg(new J_String("駅がありません"), 3000);
      } else {
        m_iIdx = sa[0];
        m_sIME.op_Assign(Station.getName(m_iIdx));
        m_b2IME = 1;
      }
    } else if (c == CMD_REMOVE_ST) {
      if (StBuild.searchIndex(m_swa[4], m_swa[5]) < 0) {
        putMsg(new J_String("駅舎がありません"), 3000);
      } else {
        askCmd(1000);
      }
    } else if (c == CMD_SET_SIGNAL || c == CMD_ERASE_SIGNAL) {
      int[] ra = Rail.getAll_RYX(y, x);
      if (ra.Length == 0) {
        putMsg(new J_String("線路がありません"), 3000);
        return;
      }
      m_iNZ = Rail.getZ(ra[0], y, x);
      m_iNY = y;
      m_iNX = x;
      if (c == CMD_SET_SIGNAL) {
        askCmd(1000);
      } else {
        eraseSignal(m_iNZ, y, x);
      }
    } else if (c == CMD_BUY_TOCHI || c == CMD_SELL_TOCHI) {
      selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], c == CMD_BUY_TOCHI ? -1 : -2);
      if (m_sqwCost == 0) {
        putMsg(new J_String(c == CMD_BUY_TOCHI ? "購入できる土地がありません" : "売却できる土地がありません"), 3000);
      } else {
        // a sale shows what it brings in (95% of the value, as sellTochi pays) as a negative cost
        askCmd(c == CMD_BUY_TOCHI ? m_sqwCost : -(m_sqwCost * 95L / 100L));
      }
    } else if (c == CMD_HOUSE || c == CMD_OFFICE) {
      if (m_sqwCost <= 0) {
        putMsg(new J_String("建設できません"), 3000);
      } else {
        askCmd(m_sqwCost);
      }
    } else if (c == CMD_REMOVE_PROP) {
      if (m_sqwCost < 0) {
        putMsg(new J_String("撤去できません"), 3000);
      } else {
        askCmd(m_sqwCost);
      }
    } else if (c == CMD_ROAD || c == CMD_ERASE_ROAD) {
      selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], c == CMD_ROAD ? 0 : 1);
      if (m_iaMeshList.Length == 0) {
        putMsg(new J_String(c == CMD_ROAD ? "道路を建設できません" : "道路がありません"), 3000);
      } else {
        askCmd(m_sqwCost);
      }
    }
  }

  /// <summary>The cost of removing the rails of m_iaRailList: 20 a rail, each once, as removeRail charges.</summary>
  public long getRemoveRailCost()
  {
    long l = 0;
    for (int i = 0; i < m_iaRailList.Length; i += 5) {
      int j = 0;
      while (m_iaRailList[j] != m_iaRailList[i]) {
        j += 5;
      }
      l += j == i ? 20 : 0;
    }
    return l;
  }

  /// <summary>
  /// Asks yes or no before cost l is spent, shown in the cost window; refused when the funds and
  /// the assets together fall short of it, as a train's purchase is (buyTrain_main).
  /// </summary>
  public void askCmd(long l)
  {
    setWndCost(l);
    if (l > 0 && m_la[TUDef.MAT_FUND] + getAssets() < l) {
      putMsg(new J_String("資金が足りません"), 3000);
      return;
    }
    startWndYesNo();
  }

  /// <summary>
  /// Yes: the command is carried out by its action, which spends the money. Laying rail goes on
  /// from the end just laid; a command over two points begins again from a new start point.
  /// </summary>
  public void execCmdYes()
  {
    int c = m_iCmdNow;
    long f = m_la[TUDef.MAT_FUND];
    if (c == CMD_TUNNEL) {
      constructTunnel();
    } else if (c == CMD_MORIDO) {
      constructMorido();
    } else if (c < CMD_REMOVE_RAIL) {
      constructRail();
    } else if (c == CMD_REMOVE_RAIL) {
      removeRail();
    } else if (c == CMD_RAIL_SPD) {
      changeRail();
    } else if (c == CMD_STATION || c == CMD_SUBWAY) {
      if (constructStation() < 0) {
        putMsg(new J_String("駅を建設できません"), 3000);
      }
    } else if (c == CMD_FORM + 1 || c == CMD_YARD + 1) {
      if (constructFoBuild((byte)(c == CMD_YARD + 1 ? 1 : 0)) < 0) {
        putMsg(new J_String("ホームを設置できません"), 3000);
      }
      m_iCmdNow--;
    } else if (c == CMD_REMOVE_FORM) {
      removeFoBuild();
    } else if (c == CMD_REMOVE_ST) {
      removeStBuild();
    } else if (c == CMD_SET_SIGNAL) {
      setSignal(m_iNZ, m_iNY, m_iNX);
      if (f == m_la[TUDef.MAT_FUND]) {
        putMsg(new J_String("信号を設置できません"), 3000);
      }
    } else if (c == CMD_BUY_TOCHI) {
      buyTochi();
    } else if (c == CMD_SELL_TOCHI) {
      sellTochi();
    } else if (c == CMD_HOUSE || c == CMD_OFFICE) {
      buildProp();
    } else if (c == CMD_REMOVE_PROP) {
      removeProp();
    } else if (c == CMD_ROAD) {
      createRoad(m_iaMeshList, 0);
    } else if (c == CMD_ERASE_ROAD) {
      eraseRoad(m_iaMeshList);
    }
    if (c >= CMD_REMOVE_RAIL) {
      m_iFY = -1;
    }
    m_iNY = -1;
    m_iaUseMesh = null;
    setWndCost(0);
  }
}
