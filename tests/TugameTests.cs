/*
 * Exercises the tugame library one job per test: CSV reading, date arithmetic, zip-style archive
 * entries, growable buffers, list removal, the static key pad, mouse, focus and window dispatch,
 * number text, software images, and GL drawing checked through read-back pixels. The GL tests
 * share the single panel from TugameGL.get and do their drawing and getPixel calls inside
 * gl.paint, so these run while the panel paints with its context current. TUKey and TUMain are
 * static and keep state across tests, so the key and focus tests release the keys and remove the
 * focuses they add.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using jp.sytelio.free.tugame;
using Xunit;

/// <summary>
/// Part 003 (jp.sytelio.free.tugame): one test per job, through its own classes. The GL tests draw
/// into one shown TUPanel (TugameGL) and read its pixels back (they need a display: xvfb-run).
/// </summary>
public class TugameTests
{
    /// <summary>
    /// Opaque ARGB colours; the pixel read-backs below return the same form and are compared
    /// against them.
    /// </summary>
    const uint RED = 0xFFFF0000u, GREEN = 0xFF00FF00u, WHITE = 0xFFFFFFFFu;

    // ---- CSV and text files

    [Fact]
    public void CsvReadsShiftJisCellsAsTypedValues()
    {
        string f = Path.GetTempFileName();
        // The cells keep their spaces, so " 0x1F " must parse with spaces around a lowercase hex
        // prefix.
        File.WriteAllText(f, "テスト, 0x1F ,1\n日本,-5,0\n", Encoding.GetEncoding("shift_jis"));
        TUCSV csv = new TUCSV(f);
        File.Delete(f);
        Assert.Equal(2, csv.row());
        Assert.Equal(6, csv.size());
        Assert.Equal("テスト", csv.get(0, 0));
        // " 0x1F " parses as hex 0x1F, which is 31.
        Assert.Equal(31, csv.parseInt(0, 1));
        Assert.Equal(-5, csv.parseInt(1, 1));
        Assert.Equal((sbyte)-5, csv.getSByte(1, 1));
        // Only the cell "0" maps to false. Text such as "テスト" and nonzero numbers such as -5 map
        // to true.
        Assert.Equal(new[] { new[] { true, true, true }, new[] { true, true, false } }, csv.toJagBool());
    }

    [Fact]
    public void CsvBadNumbersAndMissingFileThrow()
    {
        string f = Path.GetTempFileName();
        File.WriteAllText(f, "0X10,200\n");
        TUCSV csv = new TUCSV(f);
        File.Delete(f);
        // "0X10" with an uppercase X is rejected, while the lowercase "0x1F" above parses.
        Assert.Throws<FormatException>(() => csv.parseInt(0, 0));
        // 200 is above sbyte's maximum of 127.
        Assert.Throws<OverflowException>(() => csv.getSByte(0, 1));
        // The file was deleted above, so the constructor finds nothing to open.
        Assert.Throws<FileNotFoundException>(() => new TUCSV(f));
    }

    // ---- dates

    [Fact]
    public void DateAddsTicksInItsUnitToTheBaseDate()
    {
        // 90061000 ticks land 90061 s (1 d 1 h 1 min 1 s) after 2000/12/31 23:59:00, so with 1000
        // as the first argument one tick counts as a millisecond.
        TUDate d = new TUDate(1000, 2000, 12, 31, 23, 59, 0).set(90061000L);
        d.setFormat("yyyy/MM/dd HH:mm:ss");
        Assert.Equal("2001/01/02 01:00:01", d.toString());
        Assert.Equal(2001, d.get(0));
        Assert.Equal(1, d.get(5));
        // The base date is only checked when set runs.
        TUDate bad = new TUDate(1, 2000, 13, 1, 0, 0, 0);
        Assert.Throws<ArgumentOutOfRangeException>(() => bad.set(0));
    }

    // ---- archive

    [Fact]
    public void ArchiveEntryIsALocalHeaderThenNameThenData()
    {
        MemoryStream ms = new MemoryStream();
        new TUArchive(ms).write(new byte[] { 7, 8, 9 }, "a.txt");
        byte[] b = ms.ToArray();
        // A 30-byte local header, the 5-byte name, then the 3 data bytes, with no extra field.
        Assert.Equal(30 + 5 + 3, b.Length);
        // The standard zip local file header signature.
        Assert.Equal(0x04034B50, BitConverter.ToInt32(b, 0));
        // The data's CRC-32, as zip readers check it.
        Assert.Equal(0x4B0BFD3Bu, BitConverter.ToUInt32(b, 14));
        // Compressed and uncompressed sizes are both 3, so the data is stored as is.
        Assert.Equal(3, BitConverter.ToInt32(b, 18));
        Assert.Equal(3, BitConverter.ToInt32(b, 22));
        // The name length is 5 and the extra-field length is 0, so the name starts right at byte
        // 30.
        Assert.Equal(5, BitConverter.ToInt16(b, 26));
        Assert.Equal(0, BitConverter.ToInt16(b, 28));
        Assert.Equal("a.txt", Encoding.ASCII.GetString(b, 30, 5));
        Assert.Equal(new byte[] { 7, 8, 9 }, new[] { b[35], b[36], b[37] });
        // To a path: an older, longer file there is replaced, and close writes the entry out.
        string path = Path.Combine(Path.GetTempPath(), "tugame_archive.zip");
        // At 100 bytes this file is longer than the 38-byte entry. The equality check below shows
        // that the old file is truncated, not overwritten in place.
        File.WriteAllBytes(path, new byte[100]);
        TUArchive file = new TUArchive(path);
        file.write(new byte[] { 7, 8, 9 }, "a.txt");
        file.close();
        Assert.Equal(b, File.ReadAllBytes(path));
        File.Delete(path);
    }

    // ---- buffers

    [Fact]
    public void FloatBufferGrowsAndBuildsUnitNormals()
    {
        TUFloatBuffer fb = new TUFloatBuffer();
        // With 5000 items the capacity ends at 8192, a power of two that is at least the limit.
        for (int i = 0; i < 5000; ++i) fb.add((float)i);
        Assert.Equal(5000, fb.limit());
        Assert.Equal(8192, fb.capacity());
        Assert.Equal(4999f, (float)fb.get(4999));

        // The wrap holds two vectors, (2,0,0) and (0,3,0). Their cross product (0,0,6) is written
        // at index 0, and normalize scales it to (0,0,1).
        TUFloatBuffer v = TUFloatBuffer.wrap(new float[] { 2, 0, 0, 0, 3, 0 });
        v.cross(0, 0);
        v.normalize(0);
        Assert.Equal(new[] { 0f, 0f, 1f }, new[] { (float)v.get(0), (float)v.get(1), (float)v.get(2) });

        TUByteBuffer bb = new TUByteBuffer();
        bb.add((byte)5);
        // Setting index 3 when the limit is 1 extends the limit to 4.
        bb.set(3, (byte)9);
        Assert.Equal(4, bb.limit());
        Assert.Equal((byte)9, (byte)bb.get(3));
        // Copying across element types unboxes the wrong type.
        Assert.Throws<InvalidCastException>(() => fb.put(0, bb, 0));
    }

    [Fact]
    public void ListRemoveAllRemovesEveryItemOfTheCollection()
    {
        TUList<int> l = new TUList<int>();
        l.addAll(new[] { 1, 2, 3, 2 });
        // Both 2s go, and the absent 5 is ignored. The result is true because something was
        // removed, and false below when nothing is.
        Assert.True(l.removeAll(new[] { 2, 5 }));
        Assert.Equal(new[] { 1, 3 }, l);
        Assert.False(l.removeAll(new[] { 7 }));
    }

    // ---- key pad

    [Fact]
    public void KeyPadCountsHoldsAndReleasesAndGivesTheDirection()
    {
        TUKey.wmDown((int)Keys.Right);
        TUKey.wmDown((int)Keys.Up);
        // Right and Up together give 1. With Up alone giving 2 below, the eight directions count
        // from Right toward Up.
        Assert.Equal(1, TUKeyPad.getAngle8());
        // Across one tick the held Right reads 2. After it is released, the next tick reads -2.
        TUKey.wmTimer();
        TUKey.wmDown((int)Keys.Right);
        Assert.Equal((sbyte)2, TUKeyPad.getRight());
        TUKey.wmUp((int)Keys.Right);
        TUKey.wmTimer();
        Assert.Equal((sbyte)-2, TUKeyPad.getRight());
        Assert.Equal(2, TUKeyPad.getAngle8());
        TUKey.wmDown((int)Keys.Left);
        TUKey.wmDown((int)Keys.Right);
        // Left and Right cancel each other, so only Up counts and the direction stays 2.
        Assert.Equal(2, TUKeyPad.getAngle8());
        // Every key code has a slot, up to OemClear (254).
        TUKey.wmDown((int)Keys.OemClear);
        foreach (Keys k in new[] { Keys.Right, Keys.Up, Keys.Left, Keys.OemClear }) TUKey.wmUp((int)k);
        Assert.False(TUKeyPad.isUp());
    }

    // ---- focus, mouse and window dispatch

    class Hit : TUMouseListener, TUFocus
    {
        public float m_x, m_y, m_w, m_h;
        public bool m_bTake;
        public List<string> m_log;
        public Hit(float x, float y, float w, float h, bool take, List<string> log) { m_x = x; m_y = y; m_w = w; m_h = h; m_bTake = take; m_log = log; }
        public float getX() { return m_x; }
        public float getY() { return m_y; }
        public float getWidth() { return m_w; }
        public float getHeight() { return m_h; }
        /// <summary>
        /// Logs this hit's x, the event type and the coordinates it was given, then reports whether
        /// it takes the event.
        /// </summary>
        public bool wmMouse(int type, float x, float y) { m_log.Add(m_x + ":" + type + "," + x + "," + y); return m_bTake; }
        public bool wmKeyPress() { m_log.Add("key" + m_x); return m_bTake; }
    }

    class Win : TUBaseWindow
    {
        public bool m_bTake;
        public List<string> m_log;
        /// <summary>
        /// Logs the window's x so the order of dispatch can be read back.
        /// </summary>
        public override bool wmTimer() { m_log.Add("tick" + m_fX); return m_bTake; }
    }

    [Fact]
    public void MainAndWindowManagerDispatchNewestFirst()
    {
        List<string> log = new List<string>();
        // big covers 10000–10100 × 0–100. small covers 10050–10060 × 50–60, inside big.
        Hit big = new Hit(10000, 0, 100, 100, true, log), small = new Hit(10050, 50, 10, 10, false, log);
        TUMain.addMouseListener(big);
        TUMain.addMouseListener(small);
        // small is newest and gets the point relative to itself, but does not take it.
        Assert.True(TUMain.wmMouse(1, 10055, 57));
        // The point lies outside both, so nothing is logged and the result is false.
        Assert.False(TUMain.wmMouse(1, 10200, 5));
        Assert.Equal(new[] { "10050:1,5,7", "10000:1,55,57" }, log.ToArray());

        log.Clear();
        TUMain.addFocus(big);
        TUMain.addFocus(small);
        // small, added last, is asked first ("key10050") and declines, so big gets the key and
        // takes it.
        Assert.True(TUMain.wmKeyPress());
        TUMain.setFocus(big);
        TUMain.setFocus(small);
        TUMain.removeFocus(big);
        // Only small is left and it does not take the key, so the result is false and one more
        // "key10050" is logged.
        Assert.False(TUMain.wmKeyPress());
        TUMain.removeFocus(small);
        Assert.Equal(new[] { "key10050", "key10000", "key10050" }, log.ToArray());

        log.Clear();
        TUWindowMgr<TUBaseWindow> wm = new TUWindowMgr<TUBaseWindow>();
        wm.add(new Win { m_fX = 1, m_bTake = true, m_log = log });
        wm.add(new Win { m_fX = 2, m_log = log });
        // The newer window 2 ticks first and declines, then window 1 takes the tick.
        Assert.True(wm.wmTimer());
        Assert.Equal(new[] { "tick2", "tick1" }, log.ToArray());
        Assert.False(wm.setEnable(2, false));
        Assert.True(wm.setEnable(1, false));
        Assert.False(wm.isEnable(1));
    }

    // ---- text and images without GL

    [Fact]
    public void CharArrayFormatsNumbersHalfAndFullWidth()
    {
        TUCharArray ca = new TUCharArray(6);
        // "-42" is 3 characters, so set returns 3 and getLength is 3.
        Assert.Equal(3, ca.set(-42, false));
        Assert.Equal(3, ca.getLength());
        // The full-width form still returns 3, but getLength counts 6, two per character.
        Assert.Equal(3, ca.set(-42, true));
        Assert.Equal(6, ca.getLength());
        Assert.Equal("１２", new string(TUCharArray.toZenkaku("12")));
        // A capacity of 2 cannot hold the 3 characters of "-42".
        Assert.Throws<IndexOutOfRangeException>(() => new TUCharArray(2).set(-42, false));
    }

    [Fact]
    public void ImageDrawsLinesAndFloodFillsInsideThem()
    {
        TUImage img = new TUImage(10, 10);
        // The diagonal from (0,0) to (9,9) splits the image. The fill from (9,0) stops at the red
        // line and colours only the upper-right triangle, leaving (0,9) at 0.
        img.setLine(0, 0, 9, 9, RED);
        img.fill(9, 0, GREEN, 0);
        Assert.Equal(RED, img.getPixel(5, 5));
        Assert.Equal(GREEN, img.getPixel(9, 1));
        Assert.Equal(0u, img.getPixel(0, 9));
        // Out of range, setPixel returns false, while fill throws on a negative start.
        Assert.False(img.setPixel(10, 0, RED));
        Assert.Throws<IndexOutOfRangeException>(() => img.fill(-1, 0, GREEN, 0));
        // The subimage at (4,4) begins on the diagonal, so its first pixel is red.
        Assert.Equal(RED, img.getSubimage(4, 4, 2, 2).getPixel(0, 0));
    }

    // ---- GL: window, 2D drawing, tile map and sprites, text, textures, primitives

    [Fact]
    public void PanelPaintsItsClearColourOnEveryPaint()
    {
        TugameGL gl = TugameGL.get();
        uint[] px = new uint[2];
        gl.paint(() => px[0] = gl.m_panel.getPixel(100, 75));
        // (199,0) is the top-right corner pixel of the 200×150 panel.
        gl.paint(() => px[1] = gl.m_panel.getPixel(199, 0));
        Assert.Equal(new[] { TugameGL.CLEAR, TugameGL.CLEAR }, px);
        Assert.Equal(200, gl.m_panel.getWidthp());
    }

    [Fact]
    public void TileMapDrawsChipFramesInCellsAndSpritesMoveOnTicks()
    {
        TugameGL gl = TugameGL.get();
        // The 4×4 map uses -1 for empty cells and 16-pixel cells whose chip has two frames, red
        // (0) and green (1).
        TUImageMap<int> map = new TUImageMap<int>(4, 4, -1);
        map.set(16, 16, TUColor.create(new[] { unchecked((int)RED), unchecked((int)GREEN) }));
        // Cell (1,0) with frame 1 is sampled at (24,8), and cell (2,1) with frame 0 is sampled at
        // (40,24).
        map.seti(1, 0, 1);
        map.seti(2, 1, 0);
        TU2DSprite sp = new TU2DSprite(new TU2DRect(10, 10).setFill(true));
        // Sprite coordinates are in cells, so (2,3) starts at pixel (32,48). The fill colour is
        // white by default.
        sp.setXY(2, 3);
        sp.setSpeed(1, 0);
        map.add(sp);
        uint[] px = new uint[6];
        gl.paint(() =>
        {
            map.draw(0, 0);
            px[0] = gl.m_panel.getPixel(8, 8);
            px[1] = gl.m_panel.getPixel(24, 8);
            px[2] = gl.m_panel.getPixel(40, 24);
            px[3] = gl.m_panel.getPixel(32, 48);
        });
        // One tick moves the sprite one cell right at speed (1,0), from (32,48) to (48,48).
        Assert.False(map.wmTimer());
        gl.paint(() =>
        {
            map.draw(0, 0);
            px[4] = gl.m_panel.getPixel(32, 48);
            px[5] = gl.m_panel.getPixel(48, 48);
        });
        Assert.Equal(new[] { TugameGL.CLEAR, GREEN, RED, WHITE, TugameGL.CLEAR, WHITE }, px);
        // A cell outside the 4×4 map reads as the empty value -1.
        Assert.Equal(-1, map.getTypei(9, 0));
        Assert.Equal(1, map.search(0, 0, new[] { 1 }, 2));
    }

    [Fact]
    public void PanelDrawsEllipsesFilledAndOutlined()
    {
        TugameGL gl = TugameGL.get();
        uint[] px = new uint[6];
        gl.paint(() =>
        {
            // The box at (10,10) with size 40×20, offset to (100,50), spans 110–150 × 60–80. Its
            // centre is (130,70), and (112,62) lies in the box's corner outside the ellipse.
            gl.m_panel.draw(new TU2DEllipse(10, 10, 40, 20).setFill(true), 100, 50);
            // This 40×40 circle spans 20–60 × 60–100. (40,61) lies on its 3-pixel outline, while
            // its centre (40,80) and the corner (22,62) stay clear.
            gl.m_panel.draw(new TU2DEllipse(0, 0, 40, 40).setStroke(3), 20, 60);
            px[0] = gl.m_panel.getPixel(130, 70);
            px[1] = gl.m_panel.getPixel(112, 70);
            px[2] = gl.m_panel.getPixel(112, 62);
            px[3] = gl.m_panel.getPixel(40, 80);
            px[4] = gl.m_panel.getPixel(40, 61);
            px[5] = gl.m_panel.getPixel(22, 62);
        });
        // Inside, then outside the ellipse in its box's corner; the outline leaves its middle clear.
        Assert.Equal(new[] { WHITE, WHITE, TugameGL.CLEAR, TugameGL.CLEAR, WHITE, TugameGL.CLEAR }, px);
    }

    [Fact]
    public void PanelDrawsTextThroughTUFont()
    {
        TugameGL gl = TugameGL.get();
        int ink = 0;
        float w = 0;
        gl.paint(() =>
        {
            gl.m_panel.setColor(WHITE);
            gl.m_panel.draw("■", 100, 50);
            w = gl.m_panel.draw('A', 150, 50);
            // Counts the inked pixels in the 24×24 square where "■" was drawn.
            for (int y = 50; y < 74; ++y)
                for (int x = 100; x < 124; ++x)
                    if (gl.m_panel.getPixel(x, y) != TugameGL.CLEAR) ++ink;
        });
        Assert.True(ink > 100, "inked pixels: " + ink);
        // draw returns the advance of 'A', which is 12 pixels here.
        Assert.Equal(12f, w);
    }

    [Fact]
    public void ImageChipFromAFileDrawsItsFramesAsTextures()
    {
        TugameGL gl = TugameGL.get();
        string name = "tugame_chip.bmp";
        using (Bitmap bmp = new Bitmap(16, 8))
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.FromArgb(unchecked((int)RED)));
                // The left 8×8 half is red and the right half is lime, which matches GREEN.
                g.FillRectangle(Brushes.Lime, 8, 0, 8, 8);
            }
            // The bitmap is saved into the base directory, since the chip below is loaded by its
            // bare name.
            bmp.Save(AppDomain.CurrentDomain.BaseDirectory + name, System.Drawing.Imaging.ImageFormat.Bmp);
        }
        TUImageChip chip = new TUImageChip(name, 8, 8);
        // The 16-pixel width divided by 8-pixel frames gives 2 columns.
        Assert.Equal(2, chip.column());
        uint[] px = new uint[2];
        gl.paint(() =>
        {
            // Frame 1, the green half, is drawn at (20,100) and sampled at (24,104). Frame 0, the
            // red half, is sampled at (44,104).
            chip.draw(1, 20, 100);
            chip.draw(0, 40, 100);
            px[0] = gl.m_panel.getPixel(24, 104);
            px[1] = gl.m_panel.getPixel(44, 104);
        });
        File.Delete(AppDomain.CurrentDomain.BaseDirectory + name);
        Assert.Equal(new[] { GREEN, RED }, px);
        Assert.Throws<ArgumentException>(() => new TUImage("tugame_none.bmp"));
    }

    [Fact]
    public void BoxIn3DViewAndShadowLightMatrix()
    {
        TugameGL gl = TugameGL.get();
        TUShadow sh = new TUShadow();
        sh.m_tex = new TUTexture(64, 32);
        sh.m_light = new TULight();
        sh.m_light.m_dZ = 10;
        sh.m_viewShadow = new TUView();
        sh.m_viewShadow.m_dFOVY = 90;
        sh.m_viewShadow.m_dNear = 1;
        sh.m_viewShadow.m_dFar = 100;
        uint[] px = new uint[2];
        gl.paint(() =>
        {
            // The bounds -100..100 × -75..75 match the 200×150 panel, one unit per pixel. The cube
            // of size 20 at the origin covers the centre, and 15 pixels above it is outside.
            TUGraphicsOGL.setParallelView(-100, 100, -75, 75, -100, 100);
            TUGraphicsOGL.setColor(RED);
            TUGraphicsOGL.fillCube(0, 0, 0, 20);
            px[0] = gl.m_panel.getPixel(100, 75);
            px[1] = gl.m_panel.getPixel(100, 60);
            // A light at z 10 looking at the origin with +y up gives an identity rotation and a z
            // translation of -10, which is element 14 of the column-major modelview matrix.
            sh.Bind().Viewport().Perspective().LookAt(0, 0, 0, 0, 1, 0);
            sh.m_tex.CopyTexSubImage2D();
            // The texture is deleted inside paint, while the GL context is still current.
            sh.m_tex.DeleteTexture();
        });
        Assert.Equal(new[] { RED, TugameGL.CLEAR }, px);
        Assert.Equal(-10.0, sh.m_daModelviewMatrix[14], 6);
        Assert.Equal(1.0, sh.m_daModelviewMatrix[0], 6);
    }

    [Fact]
    public void PrimitiveDrawsColouredVerticesFromBuffersAndUploadsThem()
    {
        TugameGL gl = TugameGL.get();
        TUPrimitive p = new TUPrimitive(new TUFloatBuffer());
        // The triangle (120,100), (180,100), (120,140) contains the sampled point (130,110).
        p.addVertexColor(120, 100, GREEN);
        p.addVertexColor(180, 100, GREEN);
        p.addVertexColor(120, 140, GREEN);
        uint px = 0;
        gl.paint(() =>
        {
            p.draw();
            px = gl.m_panel.getPixel(130, 110);
            p.BufferData();
        });
        Assert.Equal(GREEN, px);
        // BufferData uploads the vertices, which gives the buffer a nonzero GL name.
        Assert.NotEqual(0, p.m_tlVertex.GLBuffer);
    }
}
