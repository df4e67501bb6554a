using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;

/// <summary>
/// The simulation of MainCanvas: the world advanced by game ticks (nextFrame), the time control
/// (F1 stop, F2 slower, F3 faster), the finance windows and the information windows.
/// </summary>
internal partial class MainCanvas : CanvasEx {
  /// <summary>Running costs (m_la[2], in cost per tick) that make one unit of funds: one game hour of a stopped train.</summary>
  public const int EXPENSE_UNIT = 216000;
  /// <summary>Per cent of the year's profit kept in m_la[13] as the tax due at the end of month 5.</summary>
  public const int TAX_RATE = 30;

  /// <summary>
  /// Advances the world by cnt ticks (1/60 s of game time). f is 1 during the run-up of a new
  /// game (createScenario), when no one travels yet. The time goes in the steps that
  /// advanceTrain_nextCount takes between train events: trains that reached their stop point stop
  /// (arriveTrain), travelers and cars move, running costs are charged, and the calendar (putDT)
  /// rolls over; each new game hour the city grows (develop) and one trip is renewed.
  /// </summary>
  public void nextFrame(int cnt, int f) {
    // Stopped (changeStop): the play frames leave the world as it is.
    if (f == 0 && m_sba[3] <= 0)
      return;
    while (cnt > 0) {
      arriveTrain();
      long h = m_la[0] / 216000L;
      int n = advanceTrain_nextCount(cnt);
      cnt -= n;
      if (f == 0) {
        Traveler.advance(n);
        Car.advance(n);
        if (Traveler.s_bRenew != 0) {
          Traveler.s_bRenew = 0;
          Traveler.renewStationWaitingRide();
          Traveler.renewTrainPassenger();
        }
      }
      long e = m_la[2] / EXPENSE_UNIT;
      if (e != 0) {
        m_la[2] -= e * EXPENSE_UNIT;
        addFund(-e, 1, 1);
      }
      int d = m_iBeforeDay;
      putDT();
      if (d != 0 && d != m_iBeforeDay)
        Station.nextDay();
      if (h != m_la[0] / 216000L) {
        develop();
        renewDestination(0);
      }
    }
    // The trips of the houses and offices start once a second of real time (wm_timer counts
    // m_iWaitPassenger down in thirds of a ms).
    if (f == 0 && m_iWaitPassenger <= 0) {
      m_iWaitPassenger = 3000;
      for (int i = Block.size() - 1; i >= 0; i--) {
        if (Block.m_swaHP[i] > 0)
          departH(i, Block.m_swaHP[i]);
        if (Block.m_swaOP[i] > 0)
          departO(i, Block.m_swaOP[i]);
      }
    }
    m_bRepaint = 1;
  }

  /// <summary>
  /// Trains that came to a point of their run. One braking for a platform (m_ac 5) that came to a
  /// stop there gets its arrival recorded, lets off and takes on travelers (the fares are its
  /// income) and waits until the next slot of the timetable; where its line ends at the platform
  /// (no rail ahead) it turns back. One whose front came to the end of its rail stops and turns back
  /// there (Train.reverse). One cruising (m_ac 4) that reached the point to brake for a
  /// platform it stops at, or still accelerating (m_ac 3) that reached its stop point there,
  /// starts braking; any other goes on to the next platform (searchForm).
  /// </summary>
  public void arriveTrain() {
    for (int i = 0; i < Train.size(); i++) {
      if (Train.isArrange(i) == 0 || Train.m_SP[i] < 0)
        continue;
      int fi = Train.m_NF[i];
      if (fi >= 0 && Train.m_ac[i] == 5 && (Train.m_SP[i] == 0 || Train.m_NP[i] <= 0)) {
        Train.m_NP[i] = 0;
        Train.m_ac[i] = 0;
        Train.m_iNextCount[i] = 0;
        Train.arrive(i, getDiaRecordTime(), fi);
        Train.m_lLastMS[i] = m_la[0];
        if (Train.isTestRun(i) == 0) {
          int[] ai = Traveler.trainGetOff(i);
          addExpense(i, -ai[0] * EXPENSE_UNIT);
          takeTrain(i);
        }
        int u = Sub.getFrame_di(1);
        Train.m_SP[i] = -(u - Sub.getDTDay() % u);
        if (Train_rs.getNextRail(Train.getRI(i, 0)) < 0)
          Train.reverse(i, 0);
        if (i == m_iTrainIdx)
          m_bPutTrainStC = 0;
      } else if (Train_rs.getNextRail(Train.getRI(i, 0)) < 0 && Train.getRP(i, 0) <= 1) {
        Train.m_iNextCount[i] = 0;
        Train.reverse(i, 1);
      } else if (m_bDrive != 0 && i == m_iDriveAN) {
        // driven (運転): no stop point ahead, braking while m_iDriveBreak is set
        Train.m_NP[i] = int.MaxValue;
        Train.m_ac[i] = (sbyte)(m_iDriveBreak != 0 && Train.m_SP[i] > 0 ? 5 : 1);
        m_iDriveSpeed = Train.m_SP[i];
      } else if (Train.m_NP[i] <= 0) {
        Train.m_iNextCount[i] = 0;
        if (fi >= 0 && (Train.m_ac[i] == 3 || Train.m_ac[i] == 4) && Form.getDD(fi, Train.m_di[i]) != 0 && FoBuild.getFormTotalLength(fi) >= Train.length_cm(i)) {
          Train.searchForm_setNP(i, fi);
          Train.searchForm_checkBD(i, 0);
        } else {
          Train.searchForm(i);
        }
      }
    }
  }

  /// <summary>
  /// Starts p people on trip di: by car when a leg of the trip is on the road (transfer types 3
  /// to 5), else on foot and by train. Returns how many started (0 when the table is full).
  /// </summary>
  public int createTraveler(int di, int p) {
    byte car = 0;
    for (int j = 0; j < 8 && Destination.isEndTransfer(di, j) == 0; j++) {
      int t = Destination.getTransferTyp(di, j);
      if (t >= 3 && t <= 5)
        car = 1;
    }
    int n;
    if (car != 0)
      n = Car.add(di, 0, (short)p);
    else
      n = Traveler.add(di, 0, p);
    return n < 0 ? 0 : p;
  }

  //--time control----------------------------------------------------
  /// <summary>F1: stops or restarts the time; the speed is kept as the size of m_sba[3].</summary>
  public void changeStop() {
    m_sba[3] = (sbyte)(-m_sba[3]);
    m_bRepaint = 1;
  }

  /// <summary>F2: halves the game speed, down to speed 1.</summary>
  public void downSpeed() {
    int s = m_sba[3] < 0 ? -m_sba[3] : m_sba[3];
    if (s > 1)
      s--;
    m_sba[3] = (sbyte)(m_sba[3] < 0 ? -s : s);
    m_bRepaint = 1;
  }

  /// <summary>F3: doubles the game speed, up to getMaxSpeed.</summary>
  public void upSpeed() {
    int s = m_sba[3] < 0 ? -m_sba[3] : m_sba[3];
    if (s < getMaxSpeed())
      s++;
    m_sba[3] = (sbyte)(m_sba[3] < 0 ? -s : s);
    m_bRepaint = 1;
  }

  //--finance----------------------------------------------------------
  /// <summary>
  /// The fund window (F7): funds, assets, and for the period m_sba[CS_PROFIT_OVER] (day, month or
  /// term) the last and the current profit, the income and the costs.
  /// </summary>
  public void setFund() {
    int p = m_sba[CS_PROFIT_OVER] == PO_DAY ? 0 : m_sba[CS_PROFIT_OVER] == PO_MONTH ? 1 : 2;
    putBalanceName();
    setFundValue(m_iWndFund, 1, m_la[TUDef.MAT_FUND]);
    setFundValue(m_iWndFund, 3, getAssets());
    setFundValue(m_iWndFund, 5, (long)m_sdwa[3 + p] - m_sdwa[9 + p]);
    setFundValue(m_iWndFund, 7, (long)m_sdwa[p] - m_sdwa[6 + p]);
    setFundValue(m_iWndFund, 9, m_sdwa[p]);
    setFundValue(m_iWndFund, 11, m_sdwa[6 + p]);
    m_bRepaint = 1;
  }

  public void setFundValue(int wnd, int i, long l) {
    J_String s = null;
    LongToFundJString(ref s, l, 13);
    TUWnd.setString(wnd, i, s);
  }

  /// <summary>
  /// The financial status: the assets window (trains, stations, land, equipment, total) and the
  /// income window (sales and costs of the year, profit, equity ratio). The capital state follows
  /// the equity ratio. Returns the year's profit.
  /// </summary>
  public long putStatus() {
    long l = m_la[TUDef.MAT_SALES] - m_la[TUDef.MAT_PURCHASE];
    setFundValue(m_iWndAssets, 1, m_lAssetsT);
    setFundValue(m_iWndAssets, 3, m_lAssetsS);
    setFundValue(m_iWndAssets, 5, m_lAssetsL);
    setFundValue(m_iWndAssets, 7, m_lAssetsE);
    setFundValue(m_iWndAssets, 9, getAssets());
    setFundValue(m_iWndIncome, 1, m_la[TUDef.MAT_SALES]);
    setFundValue(m_iWndIncome, 3, m_la[TUDef.MAT_PURCHASE]);
    setFundValue(m_iWndIncome, 5, l);
    setFundValue(m_iWndIncome, 7, getEquityRatio());
    if (m_iCapitalState < 5)
      m_iCapitalState = getCapitalState();
    m_bRepaint = 1;
    return l;
  }

  /// <summary>
  /// The account at the end of the term (month 3): the tax on the year's taxable profit (kept in
  /// m_la[13] and paid when month 5 ends; none when the setup chose 法人税 なし, row 1 of
  /// m_iWndTitleChoTaxCor, read as startScenario reads m_iWndTitleHajime), then its window.
  /// </summary>
  public void putAccount() {
    long l = m_la[TUDef.MAT_SALES] - m_la[TUDef.MAT_PURCHASE];
    m_la[13] = l > 0 && TUWnd2.m_ia2Pos[m_iWndTitleChoTaxCor] == 0 ? l * TAX_RATE / 100 : 0;
    putAccountValue();
  }

  /// <summary>
  /// The account window from the last term's figures, as the saved game keeps them: its income
  /// (m_sdwa[5]) and costs (m_sdwa[11]), as the fund window's 前期 rows show them, the operating
  /// profit, the tax (m_la[13]) and the profit after tax.
  /// </summary>
  public void putAccountValue() {
    long l = (long)m_sdwa[5] - m_sdwa[11];
    setFundValue(m_iWndAccount, 1, m_sdwa[5]);
    setFundValue(m_iWndAccount, 3, m_sdwa[11]);
    setFundValue(m_iWndAccount, 5, l);
    setFundValue(m_iWndAccount, 7, m_la[13]);
    setFundValue(m_iWndAccount, 9, l - m_la[13]);
    m_bRepaint = 1;
  }

  /// <summary>The window of the information menu's row shown below the menu while it is open (0: none).</summary>
  public int m_iWndCInfoShow;

  /// <summary>
  /// Choice r (from 1) of the information menu (m_iWndCInfo): the fund window shown whole, or
  /// below the menu the assets, the income of the year, or the account of the last term (a
  /// message when no term has ended yet).
  /// </summary>
  public void execCInfo(int r) {
    if (r == 1) {
      m_sba[4] = 3;
      renewWndFundY();
      setFund();
    } else if (r == 4 && m_sdwa[5] == 0 && m_sdwa[11] == 0) {
      m_iWndCInfoShow = 0;
      putMsg(new J_String("決算はまだありません"), 3000);
    } else {
      putStatus();
      putAccountValue();
      m_iWndCInfoShow = new int[] { m_iWndAssets, m_iWndIncome, m_iWndAccount }[r - 2];
    }
    m_bRepaint = 1;
  }

  //--information------------------------------------------------------
  /// <summary>
  /// Station st: its name in window wnd, its rating (getInfoA) and yesterday's worst connection
  /// (getInfoB) with its passengers of last and this month, and the groups waiting there.
  /// </summary>
  public void putStationState(int wnd, int st) {
    TUWnd.setString(wnd, 0, Station.getName(st));
    TUWnd.setString(m_iWndStationInfoA, 0, Station.getInfoA(st), 0, 6);
    TUWnd.setString(m_iWndStationInfoA, 1, "先月 " + Station.m_PLM[st] + "人");
    TUWnd.setString(m_iWndStationInfoA, 2, "今月 " + Station.m_PTM[st] + "人");
    TUWnd.setString(m_iWndStationInfoB, 0, Station.getInfoB(st), 0, 10);
    int[] ai = Traveler.getStationWaitingList(st);
    for (int i = 0; i < 8; i++) {
      string s = "";
      if (i < ai.Length) {
        Traveler t = Traveler.obj[ai[i]];
        int to = t.getRoute(t.m_sbTRI + 1) & 16383;
        s = (Station.isValid(to) != 0 ? new string(Station.getName(to).toCharArray()) : "") + " " + t.m_swNP + "人";
      }
      TUWnd.setString(m_iWndStationWait, i, s);
    }
  }

  /// <summary>
  /// Platform m_iIdx: its station and number, its length, and whether trains stop there now.
  /// </summary>
  public void putFormState() {
    int fi = m_iIdx;
    TUWnd.setString(m_iWndFormState, 0, new string(Station.getName_Form(fi).toCharArray()) + " " + (Form.m_no[fi] + 1) + "番線");
    TUWnd.setString(m_iWndFormState, 1, "長さ " + FoBuild.getFormTotalLength(fi) / 100 + "m");
    TUWnd.setString(m_iWndFormState, 2, "停車 " + (Form.getDD(fi, Sub.getDiaIndex()) != 0 ? "あり" : "なし"));
    setFundValue(m_iWndFormAssets, 1, FoBuild.getValue_fi(fi, getYM()));
  }

  /// <summary>
  /// The coordinates of the fine cursor, "(x,y)", at the right of the map's bottom.
  /// </summary>
  public void putCoordinateR() {
    char[] a = new char[24];
    int n = 0;
    a[n++] = '(';
    n = IntToJString(a, n, m_sdwa[CL_Mx], 1, '0');
    a[n++] = ',';
    n = IntToJString(a, n, m_sdwa[CL_My], 1, '0');
    a[n++] = ')';
    TUWnd.m_iaX[m_iWndCoordinateR] = getWidth() - getFontSize() * (3 * n + 1) / 6;
    TUWnd.m_iaY[m_iWndCoordinateR] = getCoordinateY();
    TUWnd.setString(m_iWndCoordinateR, 0, a, 0, n);
    TUWnd2.put(m_iWndCoordinateR);
  }

  //--choice window on the map-----------------------------------------
  /// <summary>
  /// A click on the map at cell (my, mx), fine point (ry, rx): what stands there (trains,
  /// platforms, stations, junctions, travelers and cars) is listed in the choice window at the
  /// pointer, each row with its kind (execChoiceWnd's, counted from 1) and index in
  /// m_iaChoiceWnd. Returns 1 when something was found and the window opened.
  /// </summary>
  public byte openChoiceWnd(int my, int mx, int ry, int rx) {
    int[] ai;
    int i;
    createChoiceWnd(TUBase.m_iMouseY * 480 / getHeight(), TUBase.m_iMouseX * 480 / getWidth());
    m_iaChoiceWnd = new int[0];
    ai = Train.searchIndex_myx(my, mx);
    for (i = 0; i < ai.Length; i++)
      addChoice(1, ai[i], "列車 " + Train.getName(ai[i], 16));
    ai = Form.searchIndex_myx(my, mx);
    for (i = 0; i < ai.Length; i++)
      addChoice(2, ai[i], "ホーム " + new string(Station.getName_Form(ai[i]).toCharArray()) + " " + (Form.m_no[ai[i]] + 1) + "番線");
    ai = Station.searchStIndex_myx(my, mx);
    for (i = 0; i < ai.Length; i++)
      addChoice(3, ai[i], "駅 " + new string(Station.getName(ai[i]).toCharArray()));
    ai = Bunki.searchIndex_myx(my, mx);
    for (i = 0; i < ai.Length; i++)
      addChoice(4, ai[i], "分岐 " + ai[i]);
    ai = Traveler.searchIndex(ry, rx, m_swa[6] / 2);
    for (i = 0; i < ai.Length && i < 4; i++)
      addChoice(5, ai[i], "旅客 " + Traveler.obj[ai[i]].m_swNP + "人");
    ai = Car.searchIndex(ry, rx, m_swa[6] / 2);
    for (i = 0; i < ai.Length && i < 4; i++)
      addChoice(6, ai[i], "車 " + ai[i]);
    if (m_iaChoiceWnd.Length == 0) {
      TUWnd2.erase(m_iWndChoice);
      m_iWndChoice = 0;
      return 0;
    }
    // left of or above the pointer where it would run off the map
    TUWnd.m_iaX[m_iWndChoice] = System.Math.Min(TUWnd.m_iaX[m_iWndChoice], getWidth() - TUWnd.m_iaV[m_iWndChoice]);
    TUWnd.m_iaY[m_iWndChoice] = System.Math.Min(TUWnd.m_iaY[m_iWndChoice], getMapHeight() - TUWnd.m_iaW[m_iWndChoice]);
    TUWnd2.startCmd(m_iWndChoice);
    m_bWndChoice = 1;
    m_bRepaint = 1;
    return 1;
  }

  public void addChoice(int k, int idx, string s) {
    m_iaChoiceWnd = TUJLib.arrayadd(m_iaChoiceWnd, k, idx);
    TUWnd2.addTextChoice(m_iWndChoice, new J_String(s));
  }

  /// <summary>
  /// A frame of the open choice window: a choice opens what it names (execChoiceWnd), Esc closes.
  /// </summary>
  public void execChoice() {
    int r = checkWndKey(m_iWndChoice);
    if (r == 0)
      return;
    TUWnd2.endCmd(m_iWndChoice);
    m_bWndChoice = 0;
    if (r > 0)
      execChoiceWnd(r - 1);
    m_bRepaint = 1;
  }

  /// <summary>
  /// A frame of the station's info (m_bStation, station m_iIdx): its new name through the IME,
  /// as 駅 > 駅名 takes it, its waiting groups or its platforms in the lower window; Esc closes.
  /// </summary>
  public void execStation() {
    if (m_b2IME == 3) {
      Station.setName(m_iIdx, m_sIME);
      m_b2IME = 0;
      m_bRepaint = 1;
      return;
    }
    int r = checkWndKey(m_iWndStationCmd);
    if (r < 0) {
      TUWnd2.endCmd(m_iWndStationCmd);
      m_bStation = 0;
      m_bCursorM = 1;
    } else if (r == 1) {
      m_sIME.op_Assign(Station.getName(m_iIdx));
      m_b2IME = 1;
    } else if (r == 2) {
      m_iWndStation_p = m_iWndStationWait;
    } else if (r == 3) {
      int n = 0;
      for (int fi = 0; fi < Form.size() && n < 4; fi++) {
        if (Form.isValid(fi) != 0 && Form.m_st[fi] == m_iIdx)
          TUWnd.setString(m_iWndStationState, n++, (Form.m_no[fi] + 1) + "番線 " + FoBuild.getFormTotalLength(fi) / 100 + "m");
      }
      while (n < 4)
        TUWnd.setString(m_iWndStationState, n++, "");
      m_iWndStation_p = m_iWndStationState;
    }
  }

  /// <summary>
  /// A frame of a traveler's (m_bTravelerCmd) or a car's (m_bCarCmd) info: follow it in the 3D
  /// view, or Esc closes.
  /// </summary>
  public void execTravelerCmd() {
    int w = m_bTravelerCmd != 0 ? m_iWndTravelerCmd : m_iWndCarCmd;
    int r = checkWndKey(w);
    if (r == 1) {
      if (m_bTravelerCmd != 0)
        startTravelerView();
      else
        startCarView();
    }
    if (r != 0) {
      m_bTravelerCmd = 0;
      m_bCarCmd = 0;
      m_bCursorM = 1;
    }
  }

  /// <summary>
  /// Paints the open information windows: the status or the account of the term at the top, the
  /// window of the information menu's row below the menu, the choice window, a station's info, a
  /// traveler's or a car's route.
  /// </summary>
  public void putInfoWnd() {
    int y = TUWnd.m_iaY[m_iWndCInfo];
    if (m_bAccount != 0) {
      TUWnd.m_iaY[m_iWndAccount] = y;
      TUWnd2.put(m_iWndAccount);
    } else if (m_bCStatus != 0 && m_iAccountWait > 0) {
      TUWnd.m_iaY[m_iWndAssets] = y;
      TUWnd.m_iaY[m_iWndIncome] = y + TUWnd.m_iaW[m_iWndAssets];
      TUWnd2.put(m_iWndAssets);
      TUWnd2.put(m_iWndIncome);
    }
    if (m_bCInfo != 0 && m_iWndCInfoShow != 0) {
      TUWnd.m_iaY[m_iWndCInfoShow] = y + TUWnd.m_iaW[m_iWndCInfo];
      TUWnd2.put(m_iWndCInfoShow);
    }
    if (m_bWndChoice != 0)
      TUWnd2.put(m_iWndChoice);
    if (m_bStation != 0)
      putStation();
    if (m_bTravelerCmd != 0) {
      putTravelerPrm();
      TUWnd2.put(m_iWndTravelerPrm);
      TUWnd2.put(m_iWndTravelerCmd);
    }
    if (m_bCarCmd != 0) {
      putCarPrm();
      TUWnd2.put(m_iWndCarPrm);
      TUWnd2.put(m_iWndCarCmd);
    }
  }
}
