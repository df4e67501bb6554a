/*
 * Polls keyboard and mouse state for the main canvas and turns it into changes of speed, block
 * size, view angles, driving controls, selections and raised-ground work. Per-key entries in
 * m_sbaKey and m_swaKey, the TUBase mouse fields, m_iMouseWheel and m_bMouseMove are read on each
 * call, and m_bRepaint is set to 1 whenever something visible changes. The function-bar hit test
 * feeds execFunctionKey, which reuses the same actions as the key polling. The window, dia and
 * yes/no handlers share one return convention: the selected position plus one on decide, its
 * negation on cancel, and 0 while nothing is decided.
 */
using System;
using nstu;
using jp.sytelio.free.stk;

internal partial class MainCanvas : CanvasEx {
  /// <summary>
  /// Called with the elapsed milliseconds ms, which scale only the driving adjustments. Tests of
  /// the form == 1 fire only when the entry is exactly 1, while &amp; 3 accepts any entry with
  /// either low bit set.
  /// </summary>
  public void checkFunctionKey(int ms) {
    if (m_sbaKey[11] == 1) {
      changeStop();
    }
    // A pending middle-mouse count is consumed here only while key state 16 reads negative;
    // otherwise the same count is consumed at the end of the method by change3D.
    if (m_iMouseM > 0 && Module1.GetKeyState(16) < 0) {
      m_iMouseM = 0;
      changeStop();
    }
    if (m_sbaKey[12] == 1) {
      downSpeed();
    }
    if (m_sbaKey[13] == 1) {
      upSpeed();
    }
    if (m_sbaKey[17] == 1) {
      zaimu();
      m_bRepaint = 1;
    }
    // Wheel notches with key state 16 negative change speed one step each; without it the loops
    // further down spend them on block size instead.
    while (Module1.GetKeyState(16) < 0 && m_iMouseWheel > 0) {
      m_iMouseWheel--;
      downSpeed();
    }
    while (Module1.GetKeyState(16) < 0 && m_iMouseWheel < 0) {
      m_iMouseWheel++;
      upSpeed();
    }
    if ((m_sbaKey[14] & 3) != 0) {
      // Retries renewBlockSize with the same step until it returns nonzero or m_sba[5] reaches 2,
      // in which case a single call is made; shrinking also stops once m_swa[2] is 1 or less.
      do {
        if (m_swa[2] > 1 && renewBlockSize(-1) == 0 && m_sba[5] < 2)
          continue;
        break;
      } while (true);
      m_bRepaint = 1;
    }
    if ((m_sbaKey[15] & 3) != 0) {
      do {
        if (renewBlockSize(1) == 0 && m_sba[5] < 2)
          continue;
        break;
      } while (true);
      m_bRepaint = 1;
    }
    while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) {
      m_iMouseWheel--;
      do {
        // Each wheel notch scales the step with the current size: m_swa[2] = 40 gives 40 / 8 + 1 =
        // 6, and a size of 1 never enters the shrink loop.
        if (m_swa[2] > 1 && renewBlockSize(-(m_swa[2] / 8 + 1)) == 0 && m_sba[5] < 2)
          continue;
        break;
      } while (true);
      m_bRepaint = 1;
    }
    while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0) {
      m_iMouseWheel++;
      do {
        if (renewBlockSize(m_swa[2] / 8 + 1) == 0 && m_sba[5] < 2)
          continue;
        break;
      } while (true);
      m_bRepaint = 1;
    }
    if ((m_sbaKey[6] & 3) != 0 && m_bRailTyp == 0) {
      m_iVA += 100;
      m_bRepaint = 1;
    }
    if ((m_sbaKey[7] & 3) != 0 && m_bRailTyp == 0) {
      // The lower bound keeps m_iVA above zero: 150 is left unchanged, since it is not greater
      // than 100 after a step would give 50.
      if (m_iVA > 100) {
        m_iVA -= 100;
      }
      m_bRepaint = 1;
    }
    if (m_iTrainView > 0 || m_bTravelerView != 0 || m_carView != null) {
      if ((m_sbaKey[0] & 3) != 0) {
        m_iVV++;
        m_bRepaint = 1;
      }
      if ((m_sbaKey[1] & 3) != 0 && m_iVV > 2) {
        m_iVV--;
        m_bRepaint = 1;
      }
      if ((m_sbaKey[2] & 3) != 0) {
        m_iVH--;
        m_bRepaint = 1;
      }
      if ((m_sbaKey[3] & 3) != 0) {
        m_iVH++;
        m_bRepaint = 1;
      }
      if ((m_sbaKey[18] & 3) != 0) {
        // The post-increment compares the old value, so a view at 360 becomes 0 instead of 361.
        if (m_iVR++ >= 360) {
          m_iVR = 0;
        }
        m_bRepaint = 1;
      }
      if ((m_sbaKey[19] & 3) != 0) {
        if (m_iVR-- == 0) {
          m_iVR = (m_iVR - 360);
        }
        m_bRepaint = 1;
      }
    }
    if (m_bDrive != 0) {
      // Reset on every call, then rebuilt: 1 at full handle lock, plus 2 while m_swaKey[4] is
      // held, giving values 0 to 3.
      m_iDriveBreak = 0;
      if ((m_sbaKey[0] & 3) != 0) {
        // The change grows with ms and with pow_2(6 - m_sba[17]), so smaller m_sba[17] values make
        // larger steps.
        m_iDriveMaxSpeed += ms * pow_2(6 - m_sba[17]) * 3;
      }
      if ((m_sbaKey[1] & 3) != 0) {
        m_iDriveMaxSpeed -= ms * pow_2(6 - m_sba[17]) * 3;
        if (m_iDriveMaxSpeed < 0) {
          m_iDriveMaxSpeed = 0;
        }
      }
      if (m_swaKey[2] > 0) {
        m_iDriveHandle += ms;
        m_iDriveHandle = m_iDriveHandle < (int)800 ? m_iDriveHandle : (int)800;
      } else if (m_swaKey[3] > 0) {
        m_iDriveHandle -= ms;
        m_iDriveHandle = m_iDriveHandle > -(int)800 ? m_iDriveHandle : -(int)800;
      } else {
        // With no steering key held, the handle returns toward zero by at most ms per call; with
        // handle -30 and ms 50, d is 30, and the handle becomes -30 - 30 * getSign(-30).
        int d = ms < abs(m_iDriveHandle) ? ms : abs(m_iDriveHandle);
        m_iDriveHandle -= d * getSign(m_iDriveHandle);
      }
      if (abs(m_iDriveHandle) == 800) {
        m_iDriveBreak = 1;
      }
      if ((m_sbaKey[18] & 3) != 0) {
        if (m_iVR++ >= 360) {
          m_iVR = 0;
        }
        m_bRepaint = 1;
      }
      if ((m_sbaKey[19] & 3) != 0) {
        if (m_iVR-- == 0) {
          m_iVR = (m_iVR - 360);
        }
        m_bRepaint = 1;
      }
      if (m_swaKey[4] > 0) {
        m_iDriveBreak += 2;
      }
    } else {
      // The camera angle m_swa[3] runs from 0 to 719, stepping by 6, or by 45 when m_sba[5] is 2.
      int a = 6;
      if (m_sba[5] == 2) {
        a = 360 / 8;
      }
      if ((m_sbaKey[18] & 3) != 0) {
        m_swa[3] += (short)a;
        if (m_swa[3] >= 720) {
          m_swa[3] -= 720;
        }
        if (m_sba[5] == 2) {
          // Integer division snaps the angle to a multiple of 45, so 100 becomes 90.
          m_swa[3] = (short)(m_swa[3] / (360 / 8) * (360 / 8));
        }
        m_bRepaint = 1;
      }
      if ((m_sbaKey[19] & 3) != 0) {
        m_swa[3] -= (short)a;
        if (m_swa[3] < 0) {
          m_swa[3] += 720;
        }
        if (m_sba[5] == 2) {
          m_swa[3] = (short)(m_swa[3] / (360 / 8) * (360 / 8));
        }
        m_bRepaint = 1;
      }
      if (m_sbaKey[16] == 1) {
        change3D();
      }
      if (m_iMouseM > 0 && Module1.GetKeyState(16) >= 0) {
        m_iMouseM = 0;
        change3D();
      }
    }
  }

  public void changePutFunc() {
    // Flips only bit 0 of m_sba[19], which isPutFunc reads as the function-bar switch.
    m_sba[19] = (sbyte)(m_sba[19] ^ 1);
    m_bRepaint = 1;
  }

  public byte isPutFunc() {
    // The bar counts as shown only when the switch is on and none of m_bTrain, m_bFormCmd or
    // m_bBunkiCmd is set.
    if (m_sba[19] != 0 && m_bTrain == 0 && m_bFormCmd == 0 && m_bBunkiCmd == 0)
      return 1;
    return 0;
  }

  /// <summary>
  /// Returns -3 when the bar is hidden, -2 when the pointer is above it, -1 past the twelfth cell,
  /// else a cell 0 to 11, and execFunctionKey ignores every negative value. With width 80, height
  /// 30 and 2 lines, each row holds 6 cells, so mouse x 170 at 35 pixels below the bar top gives 2
  /// + 1 * 6 = 8.
  /// </summary>
  public int getFuncAreaIndex() {
    if (isPutFunc() == 0)
      return -2 - 1;
    int my = TUBase.m_iMouseY - getFuncY();
    int mx;
    if (my < 0)
      return -1 - 1;
    mx = TUBase.m_iMouseX / getFuncWidth();
    mx += (my / getFuncHeight()) * (12 / getFuncLines());
    if (mx >= 12)
      return -1;
    return mx;
  }

  public byte clickFuncArea() {
    Console.WriteLine("clickFuncArea");
    // The console line traces every click that reaches the bar.
    byte bRet = execFunctionKey(getFuncAreaIndex());
    return bRet;
  }

  public void syousai() {
    // Same retry loop as the key-driven shrink in checkFunctionKey.
    do {
      if (m_swa[2] > 1 && renewBlockSize(-1) == 0 && m_sba[5] < 2)
        continue;
      break;
    } while (true);
    m_bRepaint = 1;
  }

  public void kouiki() {
    do {
      if (renewBlockSize(1) == 0 && m_sba[5] < 2)
        continue;
      break;
    } while (true);
    m_bRepaint = 1;
  }

  public void zaimu() {
    // Cycles m_sba[4] through 0, 1, 2, 3 and back to 0, then moves the fund and cost windows to
    // match.
    m_sba[4] = (sbyte)((m_sba[4] + 1) & (4 - 1));
    renewWndFundY();
  }

  public int getMapHeight() {
    // With the bar shown, the map ends at the bar's top edge, so the windows placed by
    // renewWndFundY sit above it.
    if (isPutFunc() == 0)
      return getHeight();
    return getFuncY();
  }

  public void renewWndFundY() {
    // With m_sba[4] at 0, e is 0 and the fund window's top is a sixth of the font size above the
    // map's bottom edge.
    int e = m_sba[4] & (8 / 2 - 1);
    if (m_sba[4] == (8 / 2)) {
      e = 1;
    }
    // Each step is two rows, getFontSize() * 13 / 6, so font 12 gives 26 pixels, above the
    // window's top margin of a sixth of the font; the cost window sits one step above the fund window.
    TUWnd.m_iaY[m_iWndFund] = getMapHeight() - getFontSize() * (13 * e + 1) / 6;
    TUWnd.m_iaY[m_iWndCost] = getMapHeight() - getFontSize() * (13 * (e + 1) + 1) / 6;
  }

  public byte execFunctionKey(int i) {
    // l is the rotation step for buttons 8 and 9, the same 6 or 45 used by the key path.
    int l = 6;
    if (m_sba[5] == 2) {
      l = 45;
    }
    switch (i) {
    case 0:
      m_sbaKey[5] = 1;
      // Sets the key entry to 1 before calling wm_timer_main(-1, 0).
      wm_timer_main(-1, 0);
      break;
    case 1:
      changeStop();
      break;
    case 2:
      downSpeed();
      break;
    case 3:
      upSpeed();
      break;
    case 4:
      syousai();
      break;
    case 5:
      kouiki();
      break;
    case 6:
      change3D();
      break;
    case 7:
      zaimu();
      repaint();
      break;
    case 8:
      m_swa[3] = (short)((m_swa[3] + l) % 720);
      m_bRepaint = 1;
      break;
    case 9:
      // Adding 720 before the modulo keeps the result non-negative: 3 - 6 + 720 = 717.
      m_swa[3] = (short)((m_swa[3] - l + 720) % 720);
      m_bRepaint = 1;
      break;
    case 10:
      m_iVA += 100;
      m_bRepaint = 1;
      break;
    case 11:
      // Clamps at 100 instead of skipping the step, so 150 becomes 100.
      m_iVA = 100 > m_iVA - 100 ? 100 : m_iVA - 100;
      m_bRepaint = 1;
      break;
    default:
      return 0;
    }
    // Marks the click as consumed, which makes isMouseClickL return 0 until m_bMouseClick is
    // cleared.
    m_bMouseClick = 1;
    return 1;
  }

  /// <summary>
  /// Rows 0 to 5 are tracked in m_iBuyTrainP: row 0 is the car count, rows 1 to 3 are colour bytes,
  /// row 4 decides and row 5 cancels. Each highlight move swaps the colour of the old row and then
  /// of the new one, so exactly one row stays highlighted.
  /// </summary>
  public int /* -1 escape / 1 decide */checkBuyTrainPrmKey() {
    if ((m_sbaKey[0] & 3) != 0 && m_iBuyTrainP > 0) {
      TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
      m_iBuyTrainP--;
      TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
      m_bRepaint = 1;
    }
    if ((m_sbaKey[1] & 3) != 0 && m_iBuyTrainP < 5) {
      TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
      m_iBuyTrainP++;
      TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
      m_bRepaint = 1;
    }
    int my;
    int mi;
    int color, sc;
    int px;
    int ret;
    int y = TUWnd.m_iaY[m_iWndBuyTrainPrm];
    int x;
    
    x = TUWnd.m_iaX[m_iWndBuyTrainPrm];
    // Converts the pointer to a row of height getFontSize() * 13 / 12 below a top margin of a
    // sixth of the font size.
    my = (TUBase.m_iMouseY - y - getFontSize() / 6) / (getFontSize() * 13 / 12);
    if (m_bMouseMove != 0 && x < TUBase.m_iMouseX && TUBase.m_iMouseX < x + getFontSize() * 50 / 6) {
      if (my >= 0 && my < 4) {
        TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
        m_iBuyTrainP = my;
        TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
        m_bRepaint = 1;
      } else {
        my = TUWnd2.searchTextIndex(m_iWndBuyTrainPrm, TUBase.m_iMouseY, TUBase.m_iMouseX);
        if (my == 4 || my == 5) {
          TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
          m_iBuyTrainP = my;
          TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
          m_bRepaint = 1;
        }
      }
    }
    if (my >= 0 && my < 4) {
      if (TUBase.m_iMouseL == 1 || TUBase.m_iMouseL > 200) {
        // A press on font-size column 4 or 7 of a value row sets the left or right key entry, so
        // the pointer drives the same decrement and increment code below.
        mi = (TUBase.m_iMouseX - x - getFontSize() / 6) / getFontSize();
        if (mi == 4) {
          m_sbaKey[2] = 1;
        }
        if (mi == 7) {
          m_sbaKey[3] = 1;
        }
      }
    }
    px = m_app.m_lvBuyTrain.m_pos;
    color = TrainSpec.getColor(px);
    // Selects the byte of the packed colour for this row: row 1 shifts by 16, row 3 by 0. For
    // colour 0x336699 at row 2 the shift is 8 and the byte is 0x66.
    sc = (3 - m_iBuyTrainP) * 8;
    color >>= sc;
    color &= 0xff;
    if ((m_sbaKey[2] & 3) != 0) {
      if (m_iBuyTrainP == 0) {
        if (m_iBuyTrainCom > 0) {
          m_iBuyTrainCom -= 1;
        }
      } else if (m_iBuyTrainP < 4 && color > 0) {
        // Changing the value by 1 << sc alters only the chosen byte, and the 0 and 255 guards keep
        // it from borrowing from or carrying into its neighbour.
        TrainSpec.s_o[px].m_color -= 1 << sc;
      }
      putBuyTrainPrm();
      m_bRepaint = 1;
    }
    if ((m_sbaKey[3] & 3) != 0) {
      if (m_iBuyTrainP == 0) {
        // The count stays between 0 and getMaxCompose() - 1.
        if (m_iBuyTrainCom < getMaxCompose() - 1) {
          m_iBuyTrainCom += 1;
        }
      } else if (m_iBuyTrainP < 4 && color < 255) {
        TrainSpec.s_o[px].m_color += 1 << sc;
      }
      putBuyTrainPrm();
      m_bRepaint = 1;
    }
    // The decide key on the cancel row returns -1, so row 5 cancels by either path.
    if (m_sbaKey[4] == 1 || (isMouseClickL() != 0 && m_iBuyTrainP == 4)) {
      if (m_iBuyTrainP == 5) {
        ret = -1;
      } else {
        ret = 1;
      }
    } else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1 || (isMouseClickL() != 0 && m_iBuyTrainP == 5)) {
      ret = -1;
    } else {
      ret = 0;
    }
    return ret;
  }

  public int getDiaDatWndY() {
    return m_fontT.getHeight() * 5 + getFontSize();
  }

  public int getDiaWndSize() {
    // Counts the font-size rows that fit below getDiaDatWndY with one row of margin: height 600, Y
    // 82 and font 12 give (600 - 82 - 12) / 12 = 43.
    return (getHeight() - getDiaDatWndY() - getFontSize()) / getFontSize();
  }

  public int checkDiaKey(int iWnd) {
    if ((m_sbaKey[2] & 3) != 0) {
      // A step over 1 is undone once it passes below m_iDiaPF; a step of 1 wraps from below 0 to
      // the last entry.
      m_iDiaPos -= m_iDiaPS;
      if (m_iDiaPS > 1 && m_iDiaPos < m_iDiaPF) {
        m_iDiaPos += m_iDiaPS;
      }
      if (m_iDiaPS == 1 && m_iDiaPos < 0) {
        m_iDiaPos = Sub.getDiaCount() - 1;
      }
      m_bRepaint = 1;
    }
    if ((m_sbaKey[3] & 3) != 0) {
      m_iDiaPos += m_iDiaPS;
      // With m_iDiaPF at -1, moving past the last entry wraps to 0; otherwise a step leaving the
      // range from m_iDiaPF through m_iDiaPF + count - 1 is undone.
      if (m_iDiaPF == -1 && m_iDiaPos == Sub.getDiaCount()) {
        m_iDiaPos = 0;
      }
      if (m_iDiaPS > 1 && m_iDiaPF != -1 && m_iDiaPF <= m_iDiaPos - Sub.getDiaCount()) {
        m_iDiaPos -= m_iDiaPS;
      }
      if (m_iDiaPF >= 0 && m_iDiaPF + Sub.getDiaCount()-1 < m_iDiaPos) {
        m_iDiaPos -= m_iDiaPS;
      }
      m_bRepaint = 1;
    }
    if (m_bMouseMove != 0) {
      int i = getDiaPos_Mouse();
      if (i >= 0) {
        int px = i - m_iDiaPos;
        // Truncating division keeps the jump a whole number of steps: an offset of 7 with step 3
        // moves by 6.
        px = px / m_iDiaPS * m_iDiaPS;
        m_iDiaPos += px;
        m_bRepaint = 1;
      }
    }
    if( m_sbaKey[1] == 1 ){
      TUWnd2.cmdDown( iWnd);
      m_bRepaint = 1;
    }
    if( m_sbaKey[0] == 1 ){
      TUWnd2.cmdUp( iWnd);
      m_bRepaint = 1;
    }
    while ( m_iMouseWheel > 0){
      m_iMouseWheel--;
      TUWnd2.cmdUp( iWnd);
      m_bRepaint = 1;
    }
    while ( m_iMouseWheel < 0){
      m_iMouseWheel++;
      TUWnd2.cmdDown( iWnd);
      m_bRepaint = 1;
    }
    if (m_sbaKey[4] == 1 || isMouseClickL() != 0) {
      if (isMouseClickL() != 0) {
        m_bMouseClick = 1;
        if (TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0) {
          m_bRepaint = 1;
          return 0;
        }
      }
      // Adding one keeps a decision on position 0 distinct from the 0 that means nothing happened.
      return TUWnd2.m_ia2Pos[iWnd] + 1;
    } else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1) {
      return -TUWnd2.m_ia2Pos[iWnd] - 1;
    } else {
      return 0;
    }
  }

  public int getDiaPos_Mouse() {
    int my;
    int mx;
    // Maps the pointer to a grid cell of m_iDiaSizeX by m_iDiaSizeY, with m_sba[25] rows, numbered
    // row by row.
    my = (TUBase.m_iMouseY - getDiaY()) / m_iDiaSizeY;
    mx = (TUBase.m_iMouseX - getDiaX()) / m_iDiaSizeX;
    if (mx < 0 || mx >= Sub.getDiaColumn()) {
      return -1;
    }
    if (my < 0 || my >= m_sba[25]) {
      return -1;
    }
    return my * Sub.getDiaColumn() + mx;
  }

  public byte isMouseClickL() {
    // A left click counts only with button state -1, no earlier consumer, and the pointer still at
    // the position stored in m_iMouseLY and m_iMouseLX, so a drag does not count.
    if (TUBase.m_iMouseL == -1 && m_bMouseClick == 0 && m_iMouseLY == TUBase.m_iMouseY && m_iMouseLX == TUBase.m_iMouseX) {
      return 1;
    }
    return 0;
  }

  public int checkWndKey( int iWnd) {
    if( m_sbaKey[1] == 1 ){
      TUWnd2.cmdDown( iWnd);
      m_bRepaint = 1;
    }
    if( m_sbaKey[0] == 1 ){
      TUWnd2.cmdUp( iWnd);
      m_bRepaint = 1;
    }
    if ( m_bMouseMove != 0) {
      // Clearing the flag handles each pointer move only once.
      m_bMouseMove = 0;
      if (TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0) {
        m_bRepaint = 1;
      }
    }
    while ( m_iMouseWheel > 0){
      m_iMouseWheel--;
      TUWnd2.cmdUp( iWnd);
      m_bRepaint = 1;
    }
    while ( m_iMouseWheel < 0){
      m_iMouseWheel++;
      TUWnd2.cmdDown( iWnd);
      m_bRepaint = 1;
    }
    if (m_sbaKey[4] == 1 || isMouseClickL() != 0) {
      if (isMouseClickL() != 0) {
        m_bMouseClick = 1;
        // When cmdSet returns nonzero, the click only moves the selection and 0 is returned;
        // otherwise the click decides on the current position.
        if (TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0) {
          m_bRepaint = 1;
          return 0;
        }
      }
      m_bRepaint = 1;
      return TUWnd2.m_ia2Pos[iWnd] + 1;
    } else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1) {
      m_bRepaint = 1;
      return -TUWnd2.m_ia2Pos[iWnd] - 1;
    } else {
      return 0;
    }
  }

  public int checkWndKey() {
    // Works on the window that m_vWnd.last() returns.
    return checkWndKey( m_vWnd.last());
  }

  public int checkYesNoKey(int iWnd, int bSub) {
    // m_iYesNoY 0 means the focus is on the yes/no pair; -1 and -2 are rows of iWnd at text
    // indexes 5 and 4. Up is accepted only when iWnd is nonzero.
    if ((iWnd != 0 && (m_sbaKey[0] & 3) != 0) || (m_sbaKey[1] & 3) != 0) {
      if (m_iYesNoY == 0) {
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
        // While the focus leaves the pair, the unselected answer is drawn in 0x666666, and
        // 0xffffff restores it on return.
        TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0x666666);
      } else {
        TUWnd.swapTextColor(iWnd, m_iYesNoY + 6);
      }
      if ((m_sbaKey[0] & 3) != 0) {
        if (m_iYesNoY > -2) {
          m_iYesNoY--;
        }
      } else {
        if (m_iYesNoY < 0) {
          m_iYesNoY++;
        }
      }
      if (m_iYesNoY == 0) {
        TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xffffff);
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
      } else {
        TUWnd.swapTextColor(iWnd, m_iYesNoY + 6);
      }
      m_bRepaint = 1;
    }
    if ((m_sbaKey[2] & 3) != 0 || (m_sbaKey[3] & 3) != 0) {
      if (m_iYesNoY == 0) {
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
        // Left and right flip the answer between 0 and 1, but only while the focus is on the pair.
        TUWnd2.m_ia2Pos[m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos[m_iWndYesNo];
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
      }
      m_bRepaint = 1;
    }
    if (m_bMouseMove != 0) {
      m_bMouseMove = 0;
      if (iWnd != 0) {
        if (m_iYesNoY < 0) {
          TUWnd.swapTextColor(iWnd, m_iYesNoY + 6);
        } else {
          TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
        }
        int i = TUWnd2.searchTextIndex(iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX);
        if (i >= 4) {
          // Text index 4 gives row -2 and 5 gives -1.
          m_iYesNoY = (i - 6);
        } else {
          m_iYesNoY = 0;
          i = TUWnd2.searchTextIndex(m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX);
          if (i == 0) {
            TUWnd2.m_ia2Pos[m_iWndYesNo] = 0;
          }
          if (i == 1) {
            TUWnd2.m_ia2Pos[m_iWndYesNo] = 1;
          }
        }
        if (m_iYesNoY < 0) {
          TUWnd.swapTextColor(iWnd, m_iYesNoY + 6);
        } else {
          TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
        }
        m_bRepaint = 1;
      } else {
        if (TUWnd2.cmdSet( m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0) {
          m_bRepaint = 1;
        }
      }
    }
    if (m_sbaKey[4] == 1 || isMouseClickL() != 0) {
      if (m_iYesNoY == 0) {
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
      } else {
        // With bSub 0, deciding on a sub-row returns at once and leaves m_bYesNo set.
        if (bSub == 0) {
          return TUWnd2.m_ia2Pos[m_iWndYesNo] + 1;
        }
        TUWnd.swapTextColor(iWnd, m_iYesNoY + 2);
        if (TUWnd2.m_ia2Pos[m_iWndYesNo] != 0) {
          return 0;
        }
        TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xffffff);
        m_iYesNoY = 0;
      }
      m_bYesNo = 0;
      return TUWnd2.m_ia2Pos[m_iWndYesNo] + 1;
    } else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1) {
      if (m_iYesNoY == 0) {
        TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
      } else {
        TUWnd.swapTextColor(iWnd, m_iYesNoY + 6);
        TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xffffff);
        if (bSub != 0) {
          m_iYesNoY = 0;
        }
      }
      m_bYesNo = 0;
      return -TUWnd2.m_ia2Pos[m_iWndYesNo] - 1;
    } else {
      return 0;
    }
  }

  public void constructMorido(int fy, int fx, int ty, int tx) {
    // Takes both end heights from the map and passes the segment to constructMorido_main as a
    // start point and a difference vector.
    int fz = (int)Map.getZ_RYX(fy, fx);
    int tz = (int)Map.getZ_RYX(ty, tx);
    constructMorido_main(fz, fy, fx, tz-fz, ty-fy, tx-fx);
  }

  public void constructMorido() {
    constructMorido_main(m_iFZ, m_iFY, m_iFX, m_iNZ-m_iFZ, m_iNY-m_iFY, m_iNX-m_iFX);
    // Rails are built after the ground has been raised.
    constructRail();
  }

  public void constructMorido_main(int fz, int fy, int fx, int vz, int vy, int vx) {
    int py;
    int lx, ly, kx, ky, j;
    int i;
    // The offset (vx, -vy) is scaled by e / 24 so its longer side is about 24: vx 240 and vy 0
    // give e 240, divisor 10 and an offset of 24 in y, 0 in x.
    int s = vx;
    int t = -vy;
    int e = abs(vy) > abs(vx) ? abs(vy) : abs(vx);
    s /= e / 24;
    t /= e / 24;
    // Two passes with the offset negated raise both sides of the line.
    for (int c = 0; c < 2; c++) {
      ky = -1;
      kx = -1;
      for (i = 0; i <= e / m_swa[6]; i++) {
        // Samples every m_swa[6] units along the longer axis and interpolates the height linearly
        // from fz to fz + vz.
        int k = fz+vz*i*m_swa[6]/e;
        j = fy+vy*i*m_swa[6]/e+s;
        py = fx+vx*i*m_swa[6]/e+t;
        ly = j/m_swa[6];
        lx = py/m_swa[6];
        // changeSeaLevel runs once per cell of size m_swa[6] that the offset line enters, plus
        // once at the final sample, so the end point is always written.
        if (ky != ly || kx != lx || i == e/m_swa[6]) {
          ky = ly;
          kx = lx;
          changeSeaLevel(k, j, py);
        }
      }
      s = -s;
      t = -t;
    }
  }
}
