using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;

/// <summary>
/// Trains and timetables of MainCanvas: the train menu (buy, sell, list; placing a train on a
/// platform), the train's info window, and the timetable windows of a platform (its stop pattern
/// Form.m_DD) and of a junction (its setting per slot, Bunki.m_sbaDia).
/// </summary>
internal partial class MainCanvas : CanvasEx
{
  /// <summary>m_iCmdNow of the train menu's commands: buy, sell, list, drive.</summary>
  public const int CMD_BUY_TRAIN = 3010, CMD_SELL_TRAIN = 3020, CMD_TRAIN_LIST = 3030, CMD_DRIVE_TRAIN = 3040;

  /// <summary>
  /// The train menu (m_iWndCTrain, open while m_bCTrain is set), called every frame of the play
  /// state with the ms since the last one. Buy, sell and list each open the train list (a
  /// ListViewEx screen of the train numbers); when it closes the command goes on with the chosen
  /// number: a purchase opens the catalogue of the loaded train specs (m_app.m_lvBuyTrain), then
  /// the window of cars and colour, then places the new train; a sale asks yes or no; the list
  /// places an unplaced train or opens the train's info; drive (運転) drives a placed train
  /// (checkFunctionKey reads its keys) until Esc. Esc closes the menu.
  /// </summary>
  public void execCTrain(int ms)
  {
    if (m_bDrive != 0) {
      if (isKeyCancel() != 0) {
        // back to its timetable: it searches its next platform
        m_bDrive = 0;
        Train.m_NF[m_iDriveAN] = -1;
        Train.m_NP[m_iDriveAN] = 0;
        Train.m_ac[m_iDriveAN] = 0;
        m_bRepaint = 1;
      }
    } else if (m_bTrain != 0) {
      execTrainList();
    } else if (m_bBuyTrain != 0) {
      execBuyTrainList();
    } else if (m_bBuyTrainPrm != 0) {
      execBuyTrainPrm();
    } else if (m_bCursorR != 0) {
      execPutTrain(ms);
    } else if (m_bTrainCmd != 0) {
      execTrainCmd();
    } else if (m_bYesNo != 0) {
      execSellTrain();
    } else {
      int r = checkWndKey(m_iWndCTrain);
      if (r < 0) {
        endCmdWnd();
        m_bCTrain = 0;
      } else if (r > 0) {
        m_iCmdNow = 3000 + r * 10;
        m_bTrain = 1;
        createTrainList();
      }
    }
  }

  /// <summary>
  /// The train list has closed: the number chosen (m_pos, -1 when cancelled) goes to the command.
  /// </summary>
  public void execTrainList()
  {
    m_bTrain = 0;
    m_bRepaint = 1;
    ListViewEx lv = m_app.m_lvTrainList;
    if (lv.m_pos < 0) {
      return;
    }
    m_iTLStart = lv.m_start;
    m_iTLPos = lv.m_pos;
    int ti = Train.toIndex(lv.m_pos);
    if (m_iCmdNow == CMD_BUY_TRAIN) {
      if (ti >= 0) {
        putMsg(new J_String("その番号の列車は購入済みです"), 3000);
      } else if (TrainSpec.size() == 0) {
        putMsg(new J_String("購入できる列車がありません"), 3000);
      } else {
        // The catalogue: the loaded specs with their price for one car.
        string[] sa = new string[TrainSpec.size()];
        for (int i = 0; i < sa.Length; i++) {
          sa[i] = LongToFundString(TrainSpec.getPrice(i), 13) + " " + TrainSpec.getName(i);
        }
        lv = m_app.m_lvBuyTrain;
        lv.setAdapter(sa);
        lv.m_start = m_iBTStart;
        lv.m_pos = m_iBTPos < sa.Length ? m_iBTPos : 0;
        m_bBuyTrain = 1;
        m_app.setCurrentListView(lv);
      }
    } else if (ti < 0) {
      putMsg(new J_String("その番号の列車はありません"), 3000);
    } else if (m_iCmdNow == CMD_SELL_TRAIN) {
      m_iTrainIdx = ti;
      putTrainPrm();
      startWndYesNo();
    } else if (m_iCmdNow == CMD_DRIVE_TRAIN && Train.isNonPlacement(ti) == 0) {
      // no platform to run for (m_NF -2): searchForm leaves it be
      m_bDrive = 1;
      m_iDriveAN = ti;
      Train.m_NF[ti] = -2;
      m_iTrainIdx = ti;
      startTrainView(1);
    } else if (Train.isNonPlacement(ti) != 0) {
      startPutTrain(ti);
    } else {
      m_iTrainIdx = ti;
      m_iaTrainPassenger = null;
      m_bTrainCmd = 1;
      putTrainPrm();
    }
  }

  /// <summary>
  /// The catalogue has closed: a spec chosen opens the window of cars and colour.
  /// </summary>
  public void execBuyTrainList()
  {
    m_bBuyTrain = 0;
    m_bRepaint = 1;
    ListViewEx lv = m_app.m_lvBuyTrain;
    if (lv.m_pos < 0) {
      return;
    }
    m_iBTStart = lv.m_start;
    m_iBTPos = lv.m_pos;
    if (m_iBuyTrainCom >= getMaxCompose()) {
      m_iBuyTrainCom = getMaxCompose() - 1;
    }
    m_iBuyTrainP = 0;
    TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
    putBuyTrainPrm();
    m_vWnd.push(m_iWndBuyTrainPrm);
    m_bBuyTrainPrm = 1;
  }

  /// <summary>
  /// The window of cars and colour: decide buys the train (refused without the funds) and goes on
  /// to place it; cancel goes back to the menu.
  /// </summary>
  public void execBuyTrainPrm()
  {
    int r = checkBuyTrainPrmKey();
    if (r == 0) {
      return;
    }
    if (r > 0 && buyTrain() == 0) {
      putMsg(new J_String("資金が足りません"), 3000);
      m_bRepaint = 1;
      return;
    }
    TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
    m_vWnd.pop();
    m_bBuyTrainPrm = 0;
    m_bRepaint = 1;
    if (r > 0) {
      startPutTrain(Train.toIndex(m_app.m_lvTrainList.m_pos));
    }
  }

  /// <summary>
  /// Placing train ti: the rail cursor chooses a point on a platform, then the arrow its heading.
  /// </summary>
  public void startPutTrain(int ti)
  {
    m_iBuyTrain = ti;
    m_bCursorR = 1;
    m_iArrowR = -1;
    putMsg(new J_String("配置するホームを選んでください"), 3000);
    m_bRepaint = 1;
  }

  /// <summary>
  /// The point on a platform (the train waits there for the platform's first start slot, so the
  /// platform must have one and its block must be free), then the heading; Esc steps back.
  /// </summary>
  public void execPutTrain(int ms)
  {
    if (m_iArrowR < 0) {
      int r = checkCursorKeyR(ms);
      if (r < 0) {
        m_bCursorR = 0;
        m_bRepaint = 1;
      } else if (r > 0) {
        int[] ra = Rail.getAll_RYX(m_sdwa[13], m_sdwa[14]);
        int i = ra.Length - 1;
        while (i >= 0 && FoBuild.searchForm_rail(ra[i]) < 0) {
          i--;
        }
        if (i < 0) {
          putMsg(new J_String("ホームがありません"), 3000);
        } else if (Form.isHaichi(FoBuild.searchForm_rail(ra[i])) == 0) {
          putMsg(new J_String("ホームに始発の設定がありません"), 3000);
        } else if (Heisoku.isHaichi_ri(ra[i]) == 0) {
          putMsg(new J_String("ホームに列車がいます"), 3000);
        } else {
          m_iArrowR = ra[i];
          m_iArrowY = Rail.getVectorY(ra[i]);
          m_iArrowX = Rail.getVectorX(ra[i]);
        }
        m_bRepaint = 1;
      }
    } else {
      int r = checkArrowKey();
      if (r < 0) {
        m_iArrowR = -1;
        m_bRepaint = 1;
      } else if (r > 0) {
        int y = m_sdwa[13];
        int x = m_sdwa[14];
        Train.haichi(m_iBuyTrain, Rail.getZ(m_iArrowR, y, x), y, x, m_iArrowY, m_iArrowX);
        m_iArrowR = -1;
        m_bCursorR = 0;
        m_bRepaint = 1;
      }
    }
  }

  /// <summary>
  /// The sale asked yes or no: yes takes the train m_iTrainIdx off the rail (its passengers get
  /// off) and sells it.
  /// </summary>
  public void execSellTrain()
  {
    int r = checkYesNoKey(0, 0);
    if (r == 0) {
      return;
    }
    if (r == 1) {
      Traveler.setTrainNonPlacement(m_iTrainIdx);
      sellTrain(m_iTrainIdx);
      if (m_bTrainLock != 0) {
        m_bTrainLock = 0;
        m_iTrainView = 0;
      }
      if (m_bTrainCmd != 0) {
        endCmdWnd();
        m_bTrainCmd = 0;
        m_bCursorM = 1;
      }
      m_iaTrainPassenger = null;
      m_iTrainIdx = -1;
    }
    m_bRepaint = 1;
  }

  /// <summary>
  /// The train's info (m_bTrainCmd; opened from the list or the choice window on the map): follow
  /// it, its passengers by the station they go to, or sell it. Esc closes it.
  /// </summary>
  public void execTrainCmd()
  {
    if (m_bYesNo != 0) {
      execSellTrain();
      return;
    }
    if (m_vWnd.m_v.Count == 0 || m_vWnd.last() != m_iWndTrainCmd) {
      startCmdWnd(m_iWndTrainCmd);
    }
    int r = checkWndKey(m_iWndTrainCmd);
    if (r == 0) {
      return;
    }
    if (r < 0 || r == 1) {
      endCmdWnd();
      m_bTrainCmd = 0;
      m_iaTrainPassenger = null;
      m_bCursorM = 1;
      if (r == 1) {
        startTrainView(1);
      }
    } else if (r == 2) {
      if (m_iaTrainPassenger != null) {
        m_iaTrainPassenger = null;
      } else {
        m_iaTrainPassenger = Traveler.getPassengerListSort(m_iTrainIdx);
        for (int i = 0; i < 8; i++) {
          if (i * 2 < m_iaTrainPassenger.Length) {
            TUWnd.setString(m_iWndTrainPassenger, i, new J_String(Station.getName(m_iaTrainPassenger[i * 2])._toString() + " " + m_iaTrainPassenger[i * 2 + 1] + "人"));
          } else {
            TUWnd.setString(m_iWndTrainPassenger, i, new J_String(""));
          }
        }
      }
    } else if (r == 3) {
      startWndYesNo();
    }
    m_bRepaint = 1;
  }

  /// <summary>
  /// Fills the info window of train m_iTrainIdx: name, speed, passengers and its income this year.
  /// </summary>
  public void putTrainPrm()
  {
    int ti = m_iTrainIdx;
    if (Train.isValid(ti) == 0) {
      return;
    }
    TUWnd.setString(m_iWndTrainPrm, 1, Train.getJName(ti, 16));
    int sp = Train.m_SP[ti] < 0 ? 0 : Train.m_SP[ti] * 4 / Train.m_timesc;
    TUWnd.setString(m_iWndTrainPrm, 3, new J_String(IntToString(sp, 4, " ") + "km/h"));
    TUWnd.setString(m_iWndTrainPrm, 5, new J_String(IntToString(Train.getTakeP(ti), 4, " ") + "/" + Train.getCapacity(ti)));
    TUWnd.setString(m_iWndTrainPrm, 7, new J_String(LongToFundString(Train.m_IncomeY[ti] / EXPENSE_UNIT, 13)));
  }

  /// <summary>
  /// Paints the windows of the trains and timetables that are open: the train's info, its
  /// passengers, the yes/no of a sale, the heading arrow of a train being placed, a platform's or
  /// junction's timetable, and the platform the followed train is at.
  /// </summary>
  public void putCTrain()
  {
    if (m_bFormCmd != 0) {
      putFormDia();
    }
    if (m_bBunkiCmd != 0) {
      putPointDia();
      if (m_bBunkiDia != 0) {
        drawArrow();
      }
    }
    if (m_bCursorR != 0 && m_iArrowR >= 0) {
      drawArrow();
    }
    if (m_bTrainCmd != 0 || (m_bCTrain != 0 && m_bYesNo != 0)) {
      putTrainPrm();
      TUWnd2.put(m_iWndTrainPrm);
      if (m_iaTrainPassenger != null) {
        TUWnd2.put(m_iWndTrainPassenger);
      }
    }
    if (m_bPutTrainStC != 0 && m_bTrainLock != 0) {
      TUWnd2.put(m_iWndTrainStateC);
    }
    if (m_bDrive != 0) {
      TUWnd.setString(m_iWndDriveStateA, 1, new J_String(IntToString(m_iDriveSpeed * 4 / Train.m_timesc, 4, " ") + "km/h"));
      TUWnd.setString(m_iWndDriveStateA, 3, new J_String(IntToString(m_iDriveMaxSpeed * 4 / Train.m_timesc, 4, " ") + "km/h"));
      TUWnd2.put(m_iWndDriveStateA);
    }
  }

  //--timetables------------------------------------------------------
  /// <summary>
  /// Opens a platform's timetable (m_iIdx the form): its commands first (set the timetable, or
  /// switch the info window between the platform's state and its value).
  /// </summary>
  public void setWndFormDia()
  {
    m_bFormDia = 0;
    TUWnd2.startCmd(m_iWndFormCmd, 0);
    m_bRepaint = 1;
  }

  /// <summary>
  /// A platform's timetable (m_bFormCmd): left and right move the slot; in the setting the window
  /// chooses pass, stop or start (a start is a stop the trains placed there leave from) and Enter
  /// sets the slot. Copy keeps the day's slots, paste sets them on this platform. Esc steps back,
  /// and out.
  /// </summary>
  public void execFormCmd()
  {
    if (m_bFormDia == 0) {
      int r = checkDiaKey(m_iWndFormCmd);
      if (r < 0) {
        TUWnd2.endCmd(m_iWndFormCmd);
        m_bFormCmd = 0;
        m_bCursorM = 1;
      } else if (r == 1) {
        m_bFormDia = 1;
        int d = Form.getDD(m_iIdx, m_iDiaPos);
        TUWnd2.startCmd(m_iWndFormDia, d >= 32 ? 2 : d != 0 ? 1 : 0);
      } else if (r == 2) {
        m_iWndForm_p = m_iWndForm_p == m_iWndFormState ? m_iWndFormAssets : m_iWndFormState;
      } else if (r == 3) {
        Form.copyDia(m_iIdx, m_sbaDiaForm);
      } else if (r == 4) {
        Form.pasteDia(m_iIdx, m_sbaDiaForm);
      }
    } else {
      int r = checkDiaKey(m_iWndFormDia);
      if (r < 0) {
        TUWnd2.endCmd(m_iWndFormDia);
        m_bFormDia = 0;
      } else if (r > 0) {
        Form.m_DD[m_iIdx * Sub.getDiaCount() + m_iDiaPos] = (sbyte)(r == 1 ? 0 : r == 2 ? 3 : 35);
      }
    }
    m_bRepaint = 1;
  }

  /// <summary>
  /// Opens a junction's timetable (m_iIdx the junction): its commands first (set the timetable,
  /// or switch the junction for the slot shown).
  /// </summary>
  public void setWndBunkiDia()
  {
    m_bBunkiDia = 0;
    TUWnd2.startCmd(m_iWndPointCmd, 0);
    m_bRepaint = 1;
  }

  /// <summary>
  /// A junction's timetable (m_bBunkiCmd): left and right move the slot; in the setting the window
  /// chooses straight on or the branch, the arrow shows it on the map, and Enter sets the slot.
  /// The switch command turns the slot shown to the other way; copy and paste as a platform's.
  /// Esc steps back, and out.
  /// </summary>
  public void execBunkiCmd()
  {
    if (m_bBunkiDia == 0) {
      int r = checkDiaKey(m_iWndPointCmd);
      int n = m_iIdx * Sub.getDiaCount() + m_iDiaPos;
      if (r < 0) {
        TUWnd2.endCmd(m_iWndPointCmd);
        m_bBunkiCmd = 0;
        m_bCursorM = 1;
      } else if (r == 1) {
        m_bBunkiDia = 1;
        TUWnd2.startCmd(m_iWndBunkiDia, Bunki.m_sbaDia[n] & 1);
        setArrowPoint();
      } else if (r == 2) {
        Bunki.m_sbaDia[n] = (sbyte)(1 - (Bunki.m_sbaDia[n] & 1));
      } else if (r == 3) {
        Bunki.copyDia(m_iIdx, m_sbaDiaBunki);
      } else if (r == 4) {
        Bunki.pasteDia(m_iIdx, m_sbaDiaBunki);
      }
    } else {
      int p = TUWnd2.m_ia2Pos[m_iWndBunkiDia];
      int r = checkDiaKey(m_iWndBunkiDia);
      if (p != TUWnd2.m_ia2Pos[m_iWndBunkiDia]) {
        setArrowPoint();
      }
      if (r < 0) {
        TUWnd2.endCmd(m_iWndBunkiDia);
        m_bBunkiDia = 0;
      } else if (r > 0) {
        Bunki.m_sbaDia[m_iIdx * Sub.getDiaCount() + m_iDiaPos] = (sbyte)(r - 1);
      }
    }
    m_bRepaint = 1;
  }
}
