/*
 * Draws the main canvas's diagram grid, rail lines, signals and info panels, moves the map cursor
 * onto a train, traveler or car, and reads save data. The two diagram screens first draw hour
 * labels and grid lines through putDiaMain, then putDiaData colours one cell per time slot and
 * either outlines the cursor slot or fills a selected range split into single-row pieces. Rail
 * drawing picks a 2D style from m_sba[5], or, in putRail, only stores the endpoints in the
 * m_iPutRail fields for a later 3D pass. The cursor setters write matching values into
 * m_sdwa[13..16], m_la[15..16] and m_swa[4..5]. loadGameProcess rebuilds derived tables in a fixed
 * order, and the readDIS overloads fill buffers while swallowing read exceptions.
 */
using System;
using dratanix;
using nstu;
using jp.sytelio.free.stk;
using J_String = nsj.String;
using DataInputStream = nsj.DataInputStream;
using DataOutputStream = nsj.DataOutputStream;
using IOException = nsj.IOException;

partial class MainCanvas : CanvasEx {
public float get3DVX() {
	// Integer division rounds (m_swa[3] / 2 + 45) down to a multiple of 90 before the cosine, e.g.
	// m_swa[3] = 100 gives 50 + 45 = 95, which becomes 90.
	return FastMath.cos((m_swa[3] / 2 + 45) / 90 * 90);
}
public int getRailColor( int rn ) {
	return Sub.getRailColor_spd( Rail.m_spd[ rn ] );
}
public int getSignalType_spd( int spd ) {
	// Speeds up to 9 map to type 0; 10 and above map to type 1.
	if( spd <= 9 ) {
		return 0;
	} else {
		return 1;
	}
}
/// <summary>
/// Wraps the raw byte pointer in a J_String, copies it, and forwards it to the managed overload,
/// which sets the message window and its wait.
/// </summary>
public unsafe void putMsg( sbyte* s, int t ) {
	J_String sa = null;
	sa = new J_String( s );
	J_String ss = new J_String( sa );
	putMsg( ss, t );
}
public void putMsg( J_String s, int t ) {
	J_String ss = new J_String( s );
	// The width set next grows with the byte length, e.g. 10 bytes at font size 12 give (60 + 6) *
	// 12 / 12 = 66, and font size 24 doubles it to 132.
	TUWnd.setString( m_iWndMsg, 0, ss );
	// the window as wide as the message, on a black ground over the windows
	TUWnd.m_iaV[ m_iWndMsg ] = ( ss.getBytes().Length * 6 + 6 ) * getFontSize() / 12;
	m_iMsgWait = t;
}
public int getDiaY() {
	// The top of the diagram window plus one small-font height, leaving a band above the first row
	// of cells.
	return TUWnd.m_iaY[ m_iWndDiaM ] + getFontSizeSmall();
}
public int getDiaX() {
	// A left margin of 2.25 small-font sizes for the hour labels that putDiaMain draws at
	// fontSmall / 4, e.g. font size 8 gives 18.
	return getFontSizeSmall() * 9 / 4;
}
public void putDiaData( sbyte [] asb ) {
	int i, x, y, px, py;
	byte bs;
	// Each m_iIdx owns getDiaCount consecutive bytes of the array, e.g. count 144 and m_iIdx 2
	// start at byte 288.
	int id_o = m_iIdx * Sub.getDiaCount();
	y = getDiaY();
	x = getDiaX();
	for( i = 0; i < Sub.getDiaCount(); i ++ ) {
		// Slots run row-major: 6 columns put slot 8 in row 1, column 2.
		py = ( i / Sub.getDiaColumn() * m_iDiaSizeY + y );
		px = ( i % Sub.getDiaColumn() * m_iDiaSizeX + x );
		// Bit 32 picks the narrower cell, which putDiaData_fill draws 2 pixels less wide.
		bs = ( asb[ i + id_o ] & 32 ) != 0 ? ( (byte)1 ) : ( (byte)0 );
		// The low five bits pick one of eight fill colours; values 8 to 31 leave the cell
		// unpainted.
		switch( ( asb[ i + id_o ] & 31 ) ) {
		case 0:
			putDiaData_fill( px, py, 0x00ff00, bs );
			break;
		case 1:
			putDiaData_fill( px, py, 0xff00ff, bs );
			break;
		case 2:
			putDiaData_fill( px, py, 0x00ffff, bs );
			break;
		case 3:
			putDiaData_fill( px, py, 0xffffcc, bs );
			break;
		case 4:
			putDiaData_fill( px, py, 0xffff00, bs );
			break;
		case 5:
			putDiaData_fill( px, py, 0xffa500, bs );
			break;
		case 6:
			putDiaData_fill( px, py, 0xff5500, bs );
			break;
		case 7:
			putDiaData_fill( px, py, 0xff0000, bs );
			break;
		}
	}
	// This colour serves both the cursor outline and the range fill, since putDiaData_plan_main
	// sets no colour of its own.
	TUW_Text.setColor( 0x000066 );
	// With no range start (-1) only the cursor slot is outlined, its time goes in column 0 of the
	// time window, and columns 1 and 2 are blanked.
	if( m_iDiaPF == -1 ) {
		int x2, y2;
		y2 = ( y + m_iDiaPos / Sub.getDiaColumn() * m_iDiaSizeY );
		x2 = ( x + m_iDiaPos % Sub.getDiaColumn() * m_iDiaSizeX );
		TUW_Text.drawRect( x2 + 1, y2 + 4, m_iDiaSizeX - 2, m_iDiaSizeY - 7 );
		J_String s = null;
		createTimeString( ref s, Sub.getDiaHour( m_iDiaPos ), Sub.getDiaMinutes( m_iDiaPos ) );
		TUWnd.setString( m_iWndDiaTime, 0, s );
		TUWnd.setString( m_iWndDiaTime, 1, "" );
		TUWnd.setString( m_iWndDiaTime, 2, "" );
	} else {
		J_String s = null;
		int f = m_iDiaPF;
		int t = m_iDiaPos;
		// A range whose end lies before its start wraps past the last slot, e.g. count 144, start
		// 140, cursor 3: t becomes 147, so slots 0..3 fill first and then 140..143.
		if( t < f ) {
			t += Sub.getDiaCount();
		}
		if( t >= Sub.getDiaCount() ) {
			putDiaData_plan( 0, t - Sub.getDiaCount() );
			t = Sub.getDiaCount() - 1;
		}
		putDiaData_plan( f, t );
		TUWnd.setString( m_iWndDiaTime, 1, "-" );
		// The end time is the cursor slot's minute plus the unit minus 1, e.g. unit 10 at 8:30
		// shows 8:39.
		createTimeString( ref s, Sub.getDiaHour( m_iDiaPos ), Sub.getDiaMinutes( m_iDiaPos ) + m_sba[ 24 ] - 1 );
		TUWnd.setString( m_iWndDiaTime, 2, s );
	}
	// The time window is drawn in the small font, and the standard font is restored afterwards.
	setFontSmall();	// m_iWndDiaTime
	TUWnd2.put( m_iWndDiaTime );
	setFontStandard();
}
public void putDiaData_fill( int x, int y, int c, byte e ) {
	// The cell starts 3 pixels below the row top and is m_iDiaSizeY - 5 high.
	int w = m_iDiaSizeX;
	if( e != 0 ) {
		// 枠
		w -= 2;
	}
	TUW_Text.setColor( c );
	TUW_Text.fillRect( x, y + 3, w, m_iDiaSizeY - 5 );
}
public void putDiaData_plan( int f, int t ) {
	int i;
	// Splits [f, t] into one piece per row, because each fill covers a single row, e.g. 6 columns
	// with f = 4, t = 13 give 4..5, 6..11 and 12..13.
	int y = f / Sub.getDiaColumn();
	for( i = y; i <= t / Sub.getDiaColumn(); i ++ ) {
		int nt, nf;
		if( i * Sub.getDiaColumn() + ( Sub.getDiaColumn() - 1 ) < t ) {
			nt = ( i * Sub.getDiaColumn() + ( Sub.getDiaColumn() - 1 ) );
		} else {
			nt = t;
		}
		if( i * Sub.getDiaColumn() > f ) {
			nf = i * Sub.getDiaColumn();
		} else {
			nf = f;
		}
		putDiaData_plan_main( nf, nt );
	}
}
public void putDiaData_plan_main( int f, int t ) {
	int y, x;
	y = getDiaY();
	x = getDiaX();
	// Converts a same-row range to row-local columns and moves y down by the row, then fills t - f
	// + 1 cells less 2 pixels.
	int ny = f / Sub.getDiaColumn();
	if( ny > 0 ) {
		f -= ( ny * Sub.getDiaColumn() );
		t -= ( ny * Sub.getDiaColumn() );
		y += ny * m_iDiaSizeY;
	}
	TUW_Text.fillRect( x + f * m_iDiaSizeX, y + 1, m_iDiaSizeX * ( t - f + 1 ) - 2, m_iDiaSizeY - 2 );
}
public void putDiaGraduation() {
	int x, y;
	int i, j;
	// gradation
	y = TUWnd.m_iaY[ m_iWndDiaM ];
	x = getDiaX() - 1;
	// Draws getDiaColumn() + 1 lines so that both the left and right edges of the grid get one.
	for( i = 0; i <= Sub.getDiaColumn(); i ++ ) {
		x = getDiaX() - 1 + m_iDiaSizeX * i;
		// j is the minute within the hour at this column boundary, e.g. unit 10 gives 30 at i = 3
		// and 0 at i = 6; hour, half-hour, 10- and 5-minute marks get distinct colours.
		j = i * m_sba[ 24 ] % 60;
		if( j == 0 ) {
			TUW_Text.setColor( 0xffff00 );
		} else if( j == 30 ) {
			TUW_Text.setColor( 0xcccc99 );
		} else if( j % 10 == 0 ) {
			TUW_Text.setColor( 0x9999cc );
		} else if( j % 5 == 0 ) {
			TUW_Text.setColor( 0x666699 );
		} else {
			TUW_Text.setColor( 0x0000cc );
		}
		// Each line runs from the top of the diagram window to the bottom of the canvas.
		TUW_Text.drawLine( x, y, x, getHeight() - 1 );
	}
}
public void putDiaMain() {
	TUWnd2.put( m_iWndDiaM );
	setFontSmall();
	// Centres the small text vertically within a row of height m_iDiaSizeY.
	int y = TUWnd.m_iaY[ m_iWndDiaM ] + getFontSizeSmall()
		+ ( m_iDiaSizeY - getFontSizeSmall() ) / 2;
	// Steps 24 / m_sba[25] hours per row, e.g. 8 rows label 0, 3, 6, ... 21.
	for( int i = 0; i < 24; i += ( 24 / (int) m_sba[ 25 ] ) ) {	// 行数
		string s = "" + i + "時";
		TUW_Text.drawString( s, getFontSizeSmall() / 4, y, 0xffffff );
		y += m_iDiaSizeY;
	}
	setFontStandard();
	putDiaGraduation();
}
public void putPointDia() {
	// 列、時間背景
	putDiaMain();
	// 列車データ
	putDiaData( Bunki.m_sbaDia );
	// m_bBunkiDia chooses whether the command window or the diagram window is drawn over the grid.
	if( m_bBunkiDia == 0 ) {
		TUWnd2.put( m_iWndPointCmd );
	} else {
		TUWnd2.put( m_iWndBunkiDia );
	}
}
public void putFormDia() {
	// 列、時間背景
	putDiaMain();
	// 列車データ
	putDiaData( Form.m_DD );
	// The station shown is the one Form.m_st holds for the current index.
	putStationState( m_iWndStationNameS, Form.m_st[ m_iIdx ] );
	putFormState();
	
	TUWnd2.put( m_iWndStationNameS );
	TUWnd2.put( m_iWndForm_p );
	
	// m_bFormDia chooses between the command window and the diagram window, as in putPointDia.
	if( m_bFormDia == 0 ) {
		TUWnd2.put( m_iWndFormCmd );
	} else {
		TUWnd2.put( m_iWndFormDia );
	}
}
public void putStation() {
	putStationState( m_iWndStationName, m_iIdx );
	TUWnd2.put( m_iWndStationName );
	TUWnd2.put( m_iWndStationInfoA );
	TUWnd2.put( m_iWndStationInfoB );
	TUWnd2.put( m_iWndStation_p );
	TUWnd2.put( m_iWndStationCmd );
}
public byte isScreen( int y, int x ) {
	// Returns 1 only for points inside [0, width) by [0, height); the arguments come as y, x.
	if( y < 0 ) {
		return 0;
	} else if( y >= getHeight() ) {
		return 0;
	} else if( x < 0 ) {
		return 0;
	} else if( x >= getWidth() ) {
		return 0;
	}
	return 1;
}
public void putRail( int fz, int fy, int fx, int tz, int ty, int tx, int c, byte el ) {
	// Modes 0 and 1 draw at once in 2D, with the route-map style only in mode 0; higher modes only
	// store the endpoints and colour and flag m_bPutRail3D, and el is not kept.
	if( m_sba[ 5 ] < 2 ) {
		byte hs;
		if( m_sba[ 5 ] == 0 ) {
			hs = 1;
		} else {
			hs = 0;
		}
		putRail2D( fy, fx, ty, tx, c, el, hs );
		putRailGrid2D( fy, fx, ty, tx );
	} else {
		m_bPutRail3D = 1;
		m_iPutRailFZ = fz;
		m_iPutRailFY = fy;
		m_iPutRailFX = fx;
		m_iPutRailTZ = tz;
		m_iPutRailTY = ty;
		m_iPutRailTX = tx;
		m_iPutRailCol = c;
	}
}
public void putRail2D( int rn, int c, byte el, byte hs ) {
	putRail2D_main( rn, c, el, hs );
	putRailGrid2D( Rail.m_iFY[ rn ], Rail.m_iFX[ rn ], Rail.m_iTY[ rn ], Rail.m_iTX[ rn ] );
}
public void putRail2D( int fy, int fx, int ty, int tx, int c, byte el, byte hs ) {
	int fsx, fsy, tsx, tsy;
	// Converts both rail endpoints to screen coordinates before choosing the style.
	fsy = getPYfromRY( fy );
	fsx = getSXfromRX( fx );
	tsy = getPYfromRY( ty );
	tsx = getSXfromRX( tx );
	if( hs != 0 ) {// 路線図
		// Black 13, colour 9 and black 7 stack into a coloured outline, and the 3-pixel core is
		// then drawn inside it.
		if( el != 0 ) {// elevated
			TUW_Text.setColor( 0x000000 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 13.0f );
			TUW_Text.setColor( c );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 9.0f );
			TUW_Text.setColor( 0x000000 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 7.0f );
		}
		TUW_Text.setColor( c );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 3.0f );
	} else {		// ダイヤ
		if( el != 0 ) {
			TUW_Text.setColor( 0xaa4422 );
			// Widths scale with the block size within bounds, e.g. block 30 gives 20 for the
			// elevated band, 18 for the rail and 9 for the black centre.
			int w = 6 > ( m_iBlockSize * 2 / 3 ) ? 6 : ( m_iBlockSize * 2 / 3 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 28 < w ? 28 : w );
		}
		TUW_Text.setColor( c );
		int wr = 4 > ( m_iBlockSize * 3 / 5 ) ? 4 : ( m_iBlockSize * 3 / 5 );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 24 < wr ? 24 : wr );
		TUW_Text.setColor( 0x000000 );
		int wb = 3 > ( m_iBlockSize * 3 / 10 ) ? 3 : ( m_iBlockSize * 3 / 10 );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 12 < wb ? 12 : wb );
	}
}
public void putRail2D( int idx ) {
	// Reads one put-list record: offsets 0, 1, 2, 4, 5, 7 and 8 hold el, rt, hi, fy, fx, ty and
	// tx.
	putRail2D_main(	(int)Rail.m_iaPutList[ idx + 0 ], (int)Rail.m_iaPutList[ idx + 1 ], (int)Rail.m_iaPutList[ idx + 2 ],
			(int)Rail.m_iaPutList[ idx + 4 ], (int)Rail.m_iaPutList[ idx + 5 ], (int)Rail.m_iaPutList[ idx + 7 ], (int)Rail.m_iaPutList[ idx + 8 ] );
}
public void putRail2D_main( int rn, int c, byte el, byte hs ) {
	if( Rail.isValid( rn ) == 0 ) {
		return;
	}
	// When m_sba[14] is set, only a plain white request is replaced by the rail's speed colour;
	// other colours are kept.
	if( m_sba[ 14 ] != 0 ) {
		if( c == 0xffffff ) {
			c = getRailColor( rn );
		}
	}
	if( hs != 0 ) {// 路線図
		// When m_sba[12] is set, a train held in the rail's Heisoku entry (index 0 or more)
		// replaces the colour.
		if( m_sba[ 12 ] != 0 ) {
			int ti = Heisoku.m_ti[ Rail.m_iHS[ rn ] ];
			if( ti >= 0 ) {
				c = Train.m_Clr[ ti ];
			}
		}
		putRail2D( Rail.m_iFY[ rn ], Rail.m_iFX[ rn ], Rail.m_iTY[ rn ], Rail.m_iTX[ rn ], c, el, hs );
	} else {
		putRail2D( Rail.m_iFY[ rn ], Rail.m_iFX[ rn ], Rail.m_iTY[ rn ], Rail.m_iTX[ rn ], c, el, hs );
		// In the diagram style the occupying train shows as a thin overlay of width max(2, block *
		// 3 / 10), which has no upper cap.
		if( m_sba[ 12 ] != 0 ) {
			int ti = Heisoku.m_ti[ Rail.m_iHS[ rn ] ];
			if( ti >= 0 ) {
				TUW_Text.setColor( Train.m_Clr[ ti ] );
				TUW_Text.drawLineD( getSXfromRX( Rail.m_iFX[ rn ] ), getPYfromRY( Rail.m_iFY[ rn ] ), getSXfromRX( Rail.m_iTX[ rn ] ), getPYfromRY( Rail.m_iTY[ rn ] ), 2 > ( m_iBlockSize * 3 / 10 ) ? 2 : ( m_iBlockSize * 3 / 10 ) );
			}
		}
	}
}
public void putRail2D_main( int el, int rt, int hi, int fy, int fx, int ty, int tx ) {
	int fsx, fsy, tsx, tsy;
	fsy = getPYfromRY( fy );
	fsx = getSXfromRX( fx );
	tsy = getPYfromRY( ty );
	tsx = getSXfromRX( tx );
	// Mode 0 draws the route-map style; any other mode draws the block-scaled style.
	if( m_sba[ 5 ] == 0 ) {
		int c;
		c = 0xffffff;
		if( m_sba[ 14 ] != 0 ) {
			c = Sub.getRailColor_spd( rt );
		}
		if( m_sba[ 12 ] != 0 ) {
			if( hi >= 0 ) {
				int ti = Heisoku.m_ti[ hi ];
				if( ti >= 0 ) {
					c = Train.m_Clr[ ti ];
				}
			}
		}
		// Non-elevated rails get a single black 7-pixel band under the 3-pixel core.
		if( el > 0 ) {
			TUW_Text.setColor( 0x000000 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 13.0f );
			TUW_Text.setColor( c );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 9.0f );
			TUW_Text.setColor( 0x000000 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 7.0f );
		} else {
			TUW_Text.setColor( 0x000000 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 7.0f );
		}
		TUW_Text.setColor( c );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 3.0f );
		putRailGrid2D( fy, fx, ty, tx );
	} else {// 3d
		if( el > 0 ) {
			TUW_Text.setColor( 0xaa4422 );
			int w = 5 > ( m_iBlockSize * 2 / 3 ) ? 5 : ( m_iBlockSize * 2 / 3 );
			TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 24 < w ? 24 : w );
		}
		int i, c, ic;
		c = 0xffffff;
		if( m_sba[ 14 ] != 0 ) {
			c = Sub.getRailColor_spd( rt );
		}
		TUW_Text.setColor( c );
		// Widths here are max(3, block / 2) capped at 20 and max(2, block / 4) capped at 10, e.g.
		// block 30 gives 15 and 7; the inner line stays black unless a train holds the block.
		i = 3 > ( m_iBlockSize * 3 / 6 ) ? 3 : ( m_iBlockSize * 3 / 6 );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 20 < i ? 20 : i );
		ic = 0x000000;
		if( m_sba[ 12 ] != 0 ) {
			if( hi >= 0 ) {
				int ti = Heisoku.m_ti[ hi ];
				if( ti >= 0 ) {
					ic = Train.m_Clr[ ti ];
				}
			}
		}
		TUW_Text.setColor( ic );
		i = 2 > ( m_iBlockSize * 3 / 12 ) ? 2 : ( m_iBlockSize * 3 / 12 );
		TUW_Text.drawLineD( fsx, fsy, tsx, tsy, 10 < i ? 10 : i );
		putRailGrid2D( fy, fx, ty, tx );
	}
}
public void putRailGrid2D( int fy, int fx, int ty, int tx ) {
	// Grid markers are drawn only while m_bRailGrid is set.
	if( m_bRailGrid == 0 ) { return; }
	int i;
	int dy, dx, gcdrq, yy, xx;
	if( true ) {
		int ddnum, ydfc;
		dy = ty - fy;
		dx = tx - fx;
		// Dividing by the GCD gives the smallest whole step along the rail, e.g. dy = 6, dx = 4
		// become (3, 2) and reach the end after 2 steps; the loop stops only on the exact
		// endpoint.
		ddnum = TUJLib.getGCD( dy, dx );
		dy = ( dy / ddnum );
		dx = ( dx / ddnum );
		
		TUW_Text.setColor( 0xff0000 );
		for( i = 0; ; i ++ ) {
			yy = fy + dy * i;
			xx = fx + dx * i;
			// Marks points whose coordinates are both multiples of m_swa[7], e.g. 4: 8 passes,
			// while 9 gives 9 / 4 * 4 = 8 and fails.
			if( ( yy / m_swa[7] * m_swa[7] == yy ) && ( xx / m_swa[7] * m_swa[7] == xx ) ) {
				ydfc = getPYfromRY( yy );
				gcdrq = getSXfromRX( xx );
				TUW_Text.drawRect( gcdrq - 2, ydfc - 2, 5, 5 );
				TUW_Text.drawRect( gcdrq - 1, ydfc - 1, 3, 3 );
			}
			if( yy == ty && xx == tx ) {
				break;
			}
		}
	}
}
public void putSignal2D( int rn ) {
	int y, x, angle;
	long q;
	int si = (int)Rail.getSignal( rn );
	// A signal index of -1 means the rail has no signal.
	if( si == -1 ) { return; }
	q = Rail.getStartRYXq( rn );
	// The packed start coordinate holds y in part 0 and x in part 1.
	y = TUJLib.toInt( q, 0 );
	x = TUJLib.toInt( q, 1 );
	// Moves the signal 1/8 block along the mirrored rail angle and then 1/5 block at 270 degrees
	// from it, e.g. block 40 gives 5 and 8 pixels.
	angle = 360 - (int)Rail.getAngle( rn );
	y = getPYfromRY( y ) + (int)( (double)FastMath.sin( angle ) * m_iBlockSize / 8.0 );
	x = getSXfromRX( x ) + (int)( (double)FastMath.cos( angle ) * m_iBlockSize / 8.0 );
	angle = ( angle + 270 ) % 360;
	y += (int)( (double)FastMath.sin( angle ) * m_iBlockSize / 5.0 );
	x += (int)( (double)FastMath.cos( angle ) * m_iBlockSize / 5.0 );
	
	if( true ) {
		int st = Signal.m_st[ si ];
		// Any other state keeps whatever colour was set before.
		switch( st ) {
		case SignalType.Red:
			TUW_Text.setColor( 0xff0000 );
			break;
		case SignalType.Yellow:
			TUW_Text.setColor( 0xffff00 );
			break;
		case SignalType.Green:
			TUW_Text.setColor( 0x00ff00 );
			break;
		}
		int g = 1 > ( m_iBlockSize / 6 ) ? 1 : ( m_iBlockSize / 6 );
		// The square side is block / 6 but at least 1.
		TUW_Text.fillRect( x - m_iBlockSize / 10, y - m_iBlockSize / 10, g, g );
	}
}
public void createTrainList() {
	string [] ss = null;
	ss = new string[ Train.m_max ];
	int i;
	for( i = 0; i < Train.m_max; i ++ ) {
		// Each row starts with the 3-digit train number, followed by dashes if the train is not
		// purchased, a not-placed label if it is not placed, or else its x, y position divided by
		// m_swa[6], then a name of up to 32.
		ss[ i ] = IntToString( i, 3, "0" ) + " ";
		if( Train.isNonPurchaseFromNo( i ) != 0 ) {
			ss[ i ] = ss[ i ] + " --------- ";
		} else if( Train.isNonPlacementFromNo( i ) != 0 ) {
			ss[ i ] = ss[ i ] + "  未配置   ";
		} else {
			int j = Train.toIndex( i );
			ss[ i ] = ss[ i ] + "(" + IntToString( Train.getRX( j, 0 ) / m_swa[ 6 ], 4, " " ) + "," + IntToString( Train.getRY( j, 0 ) / m_swa[ 6 ], 4, " " ) + ")";
		}
		ss[ i ] = ss[ i ] + " " + Train.getNameFromNo( i, 32 );
	}
	// The list view reopens at the saved start and position.
	m_app.m_lvTrainList = createListView( ss, m_iTLStart, m_iTLPos );
}
public void putTravelerPrm() {
	J_String s = default(J_String);
	J_String s0 = default(J_String);
	if( Traveler.obj[ m_iIdx ].isValid() == 0 ) {
		return;
	}
	// Row 0 gets the start point, and each later row gets the next station of the route.
	int di = Traveler.obj[ m_iIdx ].m_swDI;
	int i;
	for( i = 0; i < 7; i ++ ) {
		if( i == 0 ) {
			Destination.getSXY( ref s0, di );
			TUWnd.setString( m_iWndTravelerPrm, i, s0 );
			continue;
		}
		int j = Destination.getStationIndex( di, -1, i - 1 );
		// At the first missing station the end point takes this row and the remaining rows are
		// blanked; if all six stations exist, no end row is written.
		if( j < 0 ) {
			Destination.getEXY( ref s, di );
			TUWnd.setString( m_iWndTravelerPrm, i, s );
			i ++;
			while( i < 7 ) {
				TUWnd.setString( m_iWndTravelerPrm, i, "" );
				i ++;
			}
			break;
		}
		TUWnd.setString( m_iWndTravelerPrm, i, Station.getName( j ) );
	}
}
public void putCarPrm() {
	J_String s = default(J_String);
	int i;
	Car cr = null;
	cr = Car.getObj( m_iIdx );
	if( cr == null ) { return; }
	int di = cr.getDI();
	for( i = 0; i < 7; i ++ ) {
		if( i == 0 ) {
			Destination.getSXY( ref s, di );
			TUWnd.setString( m_iWndCarPrm, i, s );
		}
		int c = 0xffffff;
		// Rows up to m_sbDTI are greyed and the row just after it is highlighted.
		if( i <= cr.m_sbDTI ) {
			c = 0xaaaaaa;
		} else if( i - 1 == cr.m_sbDTI ) {
			c = 0xfffa82;
		}
		TUWnd.setTextFC( m_iWndCarPrm, i, c );
		int j;
		string st = null;
		// Transfer i's station goes in row i + 1; a missing transfer leaves that row's earlier
		// text in place.
		j = Destination.getTransferEXY( di, i );
		if( j != -1 ) {
			st = Transfer.m_sSta[ j ];
		}
		if( st == null ) {
			continue;
		}
		TUWnd.setString( m_iWndCarPrm, i + 1, st );
	}
}
public int getMainHeight() {
	// Leaves room for three big-font lines below the main area.
	return getHeight() - getFontSizeBig() * 3;
}
public void setTakeTrainInf() {
	// A negative train index keeps the previous list and count.
	if( m_iTrainIdx < 0 ) { return; }
	m_iaTakeTrain = Traveler.getTakeTrainList( m_iTrainIdx );
	m_iTakeTrainNum = 0;
	// The count is the sum of m_swNP over every traveler on the train.
	for( int i = m_iaTakeTrain.Length - 1; i >= 0; i -- ) {
		m_iTakeTrainNum += Traveler.obj[ m_iaTakeTrain[ i ] ].m_swNP;
	}
}
public long getAssets() {
	long aTA = m_lAssetsT + m_lAssetsS + m_lAssetsL + m_lAssetsE;
	return aTA;
}
public void setCursorTrain() {
	// Target and current cursor pairs are set equal; m_la holds the coordinates times 1000, and
	// m_swa[4..5] is that divided by 10 and twice by m_swa[6], e.g. y 500 with m_swa[6] 20 gives
	// 50000 / 400 = 125.
	m_sdwa[ 15 ] = Train.getRCY( m_iTrainIdx, 0 );
	m_sdwa[ 16 ] = Train.getRCX( m_iTrainIdx, 0 );
	m_sdwa[ 13 ] = m_sdwa[ 15 ];
	m_sdwa[ 14 ] = m_sdwa[ 16 ];
	m_lMCZ = Train.getRZ( m_iTrainIdx, 0 ) * 1000;
	m_la[ 17 ] = m_sdwa[ 15 ] * 1000;
	m_la[ 15 ] = m_la[ 17 ];
	m_la[ 18 ] = m_sdwa[ 16 ] * 1000;
	m_la[ 16 ] = m_la[ 18 ];
	m_swa[ 4 ] = (short)( ( m_la[ 15 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
	m_swa[ 5 ] = (short)( ( m_la[ 16 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
}
public byte setCursorTraveler() {
	int [] xyz = null;
	// A merged traveler replaces m_iIdx itself, so later panels follow the merge target.
	int mi = Traveler.getMerge(m_iIdx);
	if( mi >= 0 ) {
		m_iIdx = mi;
	}
	// Valid travelers waiting to ride use their own stored x, y and z; others use the route
	// position and the map height there, and a null position returns 0 with the cursor unchanged.
	if( Traveler.isValid(m_iIdx) != 0 && Traveler.isRideWaiting(m_iIdx) ) {
		m_sdwa[ 16 ] = Traveler.obj[ m_iIdx ].m_x;
		m_sdwa[ 15 ] = Traveler.obj[ m_iIdx ].m_y;
		m_lMCZ = Traveler.obj[ m_iIdx ].m_z * 1000;
	} else {
		xyz = Traveler.getRYX( m_iIdx );
		if( xyz == null ) { return 0; }
		m_sdwa[ 15 ] = xyz[ 0 ];
		m_sdwa[ 16 ] = xyz[ 1 ];
		m_lMCZ = (long)( Map.getZ_RYX( xyz[ 0 ], xyz[1] ) * 1000.0 );
	}
	m_sdwa[ 13 ] = m_sdwa[ 15 ];
	m_sdwa[ 14 ] = m_sdwa[ 16 ];
	m_la[ 15 ] = m_sdwa[ 15 ] * 1000;
	m_la[ 16 ] = m_sdwa[ 16 ] * 1000;
	m_swa[ 4 ] = (short)( ( m_la[ 15 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
	m_swa[ 5 ] = (short)( ( m_la[ 16 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
	return 1;
}
public void setCursorCar() {
	int [] xyz = null;
	// With no valid car the car view and lock are dropped, m_bCursorM is set, and m_sba[5] keeps
	// only its low three bits.
	if( m_carView == null || m_carView.isValid() == 0 ) {
		m_carView = null;
		m_bCarLock = 0;
		m_bCursorM = 1;
		m_sba[ 5 ] &= 7;
		return;
	}
	xyz = m_carView.getRYX();
	m_sdwa[ 15 ] = xyz[ 0 ];
	m_sdwa[ 16 ] = xyz[ 1 ];
	m_sdwa[ 13 ] = m_sdwa[ 15 ];
	m_sdwa[ 14 ] = m_sdwa[ 16 ];
	// Unlike the traveler case, the height goes through MathFP.toFP_ before being stored.
	m_lMCZ = MathFP.toFP_( Map.getZ_RYX( xyz[ 0 ], xyz[1] ) * 1000 );
	m_la[ 15 ] = m_sdwa[ 15 ] * 1000;
	m_la[ 16 ] = m_sdwa[ 16 ] * 1000;
	m_swa[ 4 ] = (short)( ( m_la[ 15 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
	m_swa[ 5 ] = (short)( ( m_la[ 16 ] / 10 ) / m_swa[ 6 ] / m_swa[ 6 ] );
}
public void renewDiaUnit() {
	setDiaUnit( (int) m_sba[ 24 ] );
}
/// <summary>
/// Stores the unit in both m_sba[24] and Sub, then sizes two new arrays from getDiaCount, which
/// drops their earlier contents.
/// </summary>
public void setDiaUnit( int du ) {
	m_sba[ 24 ] = (sbyte)du;
	Sub.s_sbDiaUnit = (sbyte)du;
	m_sbaDiaForm = new sbyte[ Sub.getDiaCount() ];
	m_sbaDiaBunki = new sbyte[ Sub.getDiaCount() ];
}
// s011	セーブロード
public byte createSavedata_0() {
	try {
		// Creates save slot 0 holding a single zero byte; any exception returns 0.
		DataOutputStream dos = openSavedataOutput( 0 );
		dos.writeByte( 0 );
		dos.close();
	} catch( Exception e ) {
		return 0;
	}
	return 1;
}
public DataInputStream openSavedata_0() {
	DataInputStream dis = null;
	dis = null;
	// A failed open triggers creation of the save data, and the loop then retries; if creation
	// fails, null is returned.
	do {
		try {
			dis = openSavedataInput( 0 );
		} catch( IOException e ) {
		}
		if( dis == null && createSavedata_0() == 0 ) {
			return null;
		}
	} while( dis == null );
	return dis;
}
// s012	ロード
public void loadGameProcess() {
	// Arrays are reset first and the derived tables renewed afterwards, then the building blocks
	// are re-added, and the diagram defaults (unit 10, 8 rows) replace any value at or below 0.
	Train.resizeDia();
	Train.init_ary();
	Rail.init_ary();
	Form.init_ary();
	FoBuild.init_ary();
	Building.init_ary();
	Rail.renewFormRIRP();
	Traveler.renewStationWaitingRide();
	Traveler.renewTrainPassenger();
	Destination.renewBlockDestiantion();
	Building.renewOwner();
	Station.renewMesh();
	Crossing.setRoadCrossingAll();
	renewDiaUnit();
	m_iaUseMesh = null;
	clearGroundID();
	Building.clearDL();
	int i;
	// Primitive buildings are used when m_sba[5] is above 2.
	setPrimitiveBuilding( ( m_sba[ 5 ] > 2 ) ? (byte)1 : (byte)0 );
	for( i = 0; i < Building.size(); i++ ) {
		if( Building.isValid( i ) != 0 ) {
			// Map positions are divided by Map.m_bms to give block coordinates.
			addBlockP( (int)( Building.obj[ i ].m_my / Map.m_bms ), (int)( Building.obj[ i ].m_mx / Map.m_bms ), Building.obj[ i ].m_type );
		}
	}
	renewSumLv();
	// Only bit 0 of m_sba[2] survives a load.
	m_sba[ 2 ] &= 1;
	m_bLoad = 1;
	if( m_sba[ 24 ] <= 0 ) {
		setDiaUnit( 10 );
	}
	if( m_sba[ 25 ] <= 0 ) {
		setDiaLines( 8 );
	} else {
		setDiaLines( m_sba[ 25 ] );
	}
	renewBlockSize( 0 );
}
public void renewSumLv() {
	m_iSumHouseLv = 0;
	m_iSumOfficeLv = 0;
	for( int i = 0; i < Building.size(); i ++ ) {
		if( Building.isValid( i ) == 0 ) { continue; }
		int t = Building.obj[ i ].m_type;
		if( isHouse( t ) != 0 ) {
			// A house's level is its type minus 27, e.g. type 30 adds 3; an office's level is its
			// type minus 39.
			m_iSumHouseLv += ( t - 28 + 1 );
		}
		if( isOffice( t ) != 0 ) {
			m_iSumOfficeLv += ( t - 40 + 1 );
		}
	}
}
public int readDIS(dratanix.FileDataInput fdi, ref J_String s) {
	int i;
	char[] x = null;
	x = new char[4096];
	i = 0;
	try {
		// The first byte gives the character count, and a count of 0 or below reads nothing;
		// reading stops after a NUL, which stays in the count, or at 4096 characters.
		for (int j = fdi.readByte(); j > 0; j--) {
			x[i] = (char)fdi.readByte();
			char c = x[i];
			i++;
			if (c == '\0' || i >= x.Length) {
				break;
			}
		}

		// Each byte becomes one character; on an exception s keeps its prior value while i is
		// still returned.
		s = J_String.CreateString(new J_String(x, 0, i));
	} catch (Exception e) {
	}

	return i;
}

public int readDIS( DataInputStream dis, ref J_String s ) {
	int i;
	char[] x = null;
	x = new char[ 4096 ];
	i = 0;
	try {
		// Same scheme as the byte reader, but each character is read as a two-byte char.
		for( int j = dis.readByte(); j > 0; j -- ) {
			x[ i ] = dis.readChar();
			char c = x[ i ];
			i ++;
			if( c == '\0' || i >= x.Length ) {
				break;
			}
		}
		s = new J_String( x, 0, i );
	} catch( Exception e ) {}
	return i;
}

public void readDIS(dratanix.FileDataInput fdi, long[] v) {
    try
    {
        // Fills the array in order; an exception ends the fill and leaves the remaining elements
        // as they were.
        for(int i = 0; i < v.Length; i++)
            v[i] = fdi.readLong();

    }
    catch(Exception exception) { }
}

public void readDIS( DataInputStream dis, long [] v ) {
	try {
		for( int i = 0; i < v.Length; i ++ ) {
			v[ i ] = dis.readLong();
		}
	} catch( Exception e ) {}
}

public void readDIS(dratanix.FileDataInput fdi, int[] v) {
    try
    {
        for(int i = 0; i < v.Length; i++)
            v[i] = fdi.readInt();

    }
    catch(Exception exception) { }
}

public void readDIS( DataInputStream dis, int [] v ) {
	try {
		for( int i = 0; i < v.Length; i ++ ) {
			v[ i ] = dis.readInt();
		}
	} catch( Exception e ) {}
}

public void readDIS(dratanix.FileDataInput fdi, short[] v) {
    try
    {
        for(int i = 0; i < v.Length; i++)
            v[i] = fdi.readShort();

    }
    catch(Exception exception) { }
}

public void readDIS( DataInputStream dis, short [] v ) {
	try {
		// Reads the whole short array in a single read call, and any exception is ignored.
		dis.read( v );
	} catch( Exception e ) {}
}

public void readDIS(dratanix.FileDataInput fdi, sbyte[] v) {
    try {
        // Fills the whole array with readFully, and any exception is ignored.
        fdi.readFully(v);
    } catch(Exception exception) { }
}

public void readDIS( DataInputStream dis, sbyte [] v ) {
	try {
		dis.read( v );
	} catch( Exception e ) {}
}
public long [] readDISAry(dratanix.FileDataInput fdi, long[] v) {
	// The leading int is a byte size, e.g. 80 means 10 longs; the array is reallocated only when
	// the size differs, so callers must keep the returned array, and an exception from this
	// readInt is not caught.
	int s = fdi.readInt();
	if( ( s / 8 ) != v.Length ) {
		v = new long[ s / 8 ];
	}
	readDIS( fdi, v );
	return v;
}
}
