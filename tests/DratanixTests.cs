/*
 * Each test drives one piece of the dratanix layer directly and checks the result by value or by
 * pixels read back from the framebuffer. Every drawing test goes through lockGL, which draws on
 * the single 240 by 320 window that DratanixGL.get makes once and then makes current each time, so
 * a test must clear the surface before drawing. Several statics carry over between tests:
 * Graphics.s_bOGL, the TUBase size, Font.s_font, IApplicationEx.s_djf and the Display's current
 * canvas. Tests that depend on one of these reset or restore it themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using dratanix;
using Xunit;

/// <summary>
/// Part 002 (dratanix): 2D and 3D drawing through Graphics on the GL back end, fonts, the 3D
/// objects and their math, models, storage, dialogs, keys and timers.
/// </summary>
[Collection("Dratanix")]
public unsafe class DratanixTests
{
    /// <summary>
    /// Packed as 0xRRGGBB, the same layout DratanixGL.pixel returns, so pixel reads compare
    /// directly.
    /// </summary>
    const int BLACK = 0, RED = 0xFF0000, GREEN = 0x00FF00, CYAN = 0x00FFFF, WHITE = 0xFFFFFF;

    /// <summary>A GL Graphics on the test window, locked (2D view) and cleared to black.</summary>
    static Graphics lockGL()
    {
        HDC__* hDC = DratanixGL.get();
        // The flag is static and is set before the Graphics is made; it stays set for every later
        // test.
        Graphics.s_bOGL = 1;
        // A background of zero is what lets _clearRect leave the black that the BLACK assertions
        // expect.
        Graphics.s_iBColor = 0;
        Graphics g = new Graphics();
        // Points the Graphics at the test window's device context, so lock draws where pixel
        // reads.
        g.m_hDCO = hDC;
        // lock is paired with unlock(0), which each caller must make when it has finished drawing.
        g.@lock();
        g._clearRect();
        return g;
    }

    [Fact]
    public void Graphics_GL_drawsRectsLinesAndTextAtScreenPositions()
    {
        Graphics g = lockGL();
        g.setColor(Graphics.getColorOfRGB(255, 0, 0));
        // Covers x 10..39 and y 20..59. So (25, 40) and the corner (10, 20) fall inside it, while
        // (25, 60) just below and (40, 40) just right fall outside.
        g.fillRect(10, 20, 30, 40);
        g.drawLineOfRGB(100, 50, 200, 50, Graphics.getColorOfRGB(0, 255, 0));
        g.setColor(Graphics.getColorOfRGB(255, 255, 255));
        // The baseline is moved down by the ascent so the glyphs' top lands near y = 100, where
        // the count below starts.
        g.drawString("WWW", 10, 100 + g.m_font.getAscent());
        // Graphics colours are COLORREF and y runs down from the top, as on the GDI back end.
        Assert.Equal(RED, DratanixGL.pixel(25, 40));
        Assert.Equal(RED, DratanixGL.pixel(10, 20));
        Assert.Equal(BLACK, DratanixGL.pixel(25, 60));
        Assert.Equal(BLACK, DratanixGL.pixel(40, 40));
        // A one-pixel horizontal line can rasterise onto either neighbouring row, so both rows are
        // accepted.
        Assert.True(DratanixGL.pixel(150, 49) == GREEN || DratanixGL.pixel(150, 50) == GREEN);
        int lit = 0;
        // Counts the non-black pixels in the text's box. More than 10 shows the text was drawn,
        // without fixing the glyph shapes.
        for (int x = 10; x < 10 + g.m_font.getBBoxWidth("WWW"); x++)
            for (int y = 100; y < 100 + g.m_font.getHeight(); y++)
                if (DratanixGL.pixel(x, y) != BLACK) lit++;
        Assert.True(lit > 10);
        g.unlock(0);
    }

    [Fact]
    public void Font_sizesFollowTheScreenAndMeasureText()
    {
        nstu.TUBase._wm_size(320, 240);
        // Emptying the cache keeps fonts made by earlier tests at another size from coming back.
        Font.s_font = new Font[6];
        // The shorter side (240) sets the scale: small 240/30*2, medium 240/20*2, tiny 240/40*2.
        Assert.Equal(16, Font.getFont(Font.STYLE_PLAIN | Font.SIZE_SMALL).getHeight());
        Assert.Equal(24, Font.getFont(Font.STYLE_PLAIN | Font.SIZE_MEDIUM).getHeight());
        Assert.Equal(12, Font.getFont(Font.STYLE_BOLD | Font.SIZE_TINY).getHeight());
        Font small = Font.getFont(Font.STYLE_PLAIN | Font.SIZE_SMALL);
        // A second request returns the same object, so getFont caches by style and size.
        Assert.Same(small, Font.getFont(Font.STYLE_PLAIN | Font.SIZE_SMALL));
        Assert.Equal(4, Font.getFont(0, 1).getHeight());
        // A resize drops the cache, so the next font is made at the new size.
        nstu.TUBase._wm_size(480, 640);
        Font._wm_size();
        // The new shorter side is 480, so small is 480/30*2 = 32.
        Assert.Equal(32, Font.getFont(Font.STYLE_PLAIN | Font.SIZE_SMALL).getHeight());
        // Restores the test window's size and empties the cache again, so later tests get fonts
        // for 240 by 320.
        nstu.TUBase._wm_size(320, 240);
        Font._wm_size();

        Font f = Font.getFont(0, 16);
        int w1 = f.getBBoxWidth("W"), w3 = f.getBBoxWidth("WWW");
        Assert.True(w1 > 4 && w1 < 24);
        // Widths add up to within 3 pixels, which allows for rounding between glyphs.
        Assert.InRange(w3, 3 * w1 - 3, 3 * w1 + 3);
        Assert.Equal(0, f.getBBoxWidth(""));
        Assert.True(Font.getFont(0, 32).getBBoxWidth("W") > w1);
        // The application's six fonts: the largest no taller than the size asked for.
        IApplicationEx.s_djf = null;
        Assert.Equal(12, IApplicationEx.getDJFont(13).getHeight());
        Assert.Equal(4, IApplicationEx.getDJFont(1).getHeight());
        Assert.Equal(0, IApplicationEx.getBBoxWidth(null, 12));
        Assert.Equal(IApplicationEx.getDJFont(16).getBBoxWidth("ab"), IApplicationEx.getBBoxWidth("ab", 16));
    }

    [Fact]
    public void Graphics_drawStringSetsTextOnTheBaselineItIsGiven()
    {
        Graphics g = lockGL();
        g.setFont(Font.getFont(0, 24));
        g.setColor(Graphics.getColorOfRGB(255, 255, 255));
        g.drawString("H", 10, 100);
        // The H stands on y = 100: its ink is above it, give or take the drawing's rounding.
        int top = 0, bottom = 0;
        // Scans upward from 130 to 60. bottom keeps the first (lowest) inked row found and top the
        // last (highest).
        for (int y = 130; y >= 60; y--)
            for (int x = 10; x < 30; x++)
                if (DratanixGL.pixel(x, y) != BLACK) { top = y; if (bottom == 0) bottom = y; }
        // Unlocking before the assertions releases the Graphics even when an assertion fails.
        g.unlock(0);
        Assert.InRange(top, 80, 88);
        Assert.InRange(bottom, 98, 102);
    }

    [Fact]
    public void Transform_copyKeepsEverythingAndVectorMath()
    {
        Transform t = new Transform();
        t.translate(1, 2, 3);
        // Translations add up, (1, 2, 3) + (1, 0, 0) = (2, 2, 3). The scale is set as given, and a
        // rotation is stored as angle then axis.
        t.translate(1, 0, 0);
        t.scale(2, 3, 4);
        t.rotate(0, 1, 0, 90);
        Transform c = new Transform(t);
        Assert.Equal(new float[] { 2, 2, 3, 2, 3, 4 }, new[] { c.m_fTranslateX, c.m_fTranslateY, c.m_fTranslateZ, c.m_fScaleX, c.m_fScaleY, c.m_fScaleZ });
        Assert.Equal(new float[] { 90, 0, 1, 0 }, c.m_fRotate);
        // Rotating the copy appends four floats to c's list only, which shows the copy has an
        // array of its own.
        c.rotate(1, 0, 0, 45);
        Assert.Equal(4, t.m_fRotate.Length);
        Transform a = new Transform();
        a.op_Assign(c);
        // Holds two rotations of four floats each, taken from c.
        Assert.Equal(8, a.m_fRotate.Length);
        // Clears every rotation and sets the scales back to 1.
        a.setIdentity();
        Assert.Empty(a.m_fRotate);
        Assert.Equal(1, a.m_fScaleY);

        Vector3D v = new Vector3D(1, 0, 0);
        // The cross product is taken in place: x cross y gives z.
        v.cross(new Vector3D(0, 1, 0));
        Assert.Equal(new float[] { 0, 0, 1 }, new[] { v.getX(), v.getY(), v.getZ() });
        Vector3D n = new Vector3D(3, 4, 0);
        // 3*3 + 4*4 = 25; normalizing divides by the length 5.
        Assert.Equal(25, n.dot(n));
        n.normalize();
        Assert.Equal(0.6f, n.getX(), 5);
        Assert.Equal(0.8f, n.getY(), 5);
        int[] fixedPoint = { 0, 300, 400 };
        // Scales to a length of 4096 and truncates: 300/500*4096 = 2457.6 gives 2457, and
        // 400/500*4096 = 3276.8 gives 3276.
        Primitive.normalize(fixedPoint, 0);
        Assert.Equal(new[] { 0, 2457, 3276 }, fixedPoint);
    }

    [Fact]
    public void Primitive_arraysBecomeGLArrays()
    {
        // A quad ABCD is drawn as the triangles A,B,D and D,B,C.
        Primitive q = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 1);
        int[] va = q.getVertexArray();
        // Each of the four vertices takes three ints, A = 0..2, B = 3..5, C = 6..8 and D = 9..11.
        // The buffer below can therefore be read as vertex indices.
        for (int i = 0; i < 12; i++) va[i] = i;
        nsj.ShortBuffer sb = q.getVertexArray_sb();
        int[] order = { 0, 1, 2, 3, 4, 5, 9, 10, 11, 9, 10, 11, 3, 4, 5, 6, 7, 8 };
        for (int i = 0; i < order.Length; i++) Assert.Equal(order[i], sb.get(i));
        // One colour per face, as RGBA bytes on each of the six vertices.
        q.getColorArray()[0] = 0x123456;
        nsj.ByteBuffer bb = q.getColorArray_bb();
        // Six vertices (two triangles) of four bytes each.
        Assert.Equal(6 * 4, bb.remaining());
        // Bytes 20..23 are the sixth vertex's colour; an alpha of 0xFF reads back as -1 in a
        // signed byte.
        Assert.Equal(new sbyte[] { 0x12, 0x34, 0x56, -1 }, new[] { bb.get(20), bb.get(21), bb.get(22), bb.get(23) });
        // 4 is GL_TRIANGLES, since quads are sent as triangles.
        Assert.Equal(4, q._getMode());

        // A face normal is copied to its three vertices, 4096 being 1.0.
        Primitive t = new Primitive(Primitive.PRIMITIVE_TRIANGLES, Primitive.NORMAL_PER_FACE | Primitive.TEXTURE_COORD_PER_VERTEX, 2);
        // Index 5 is z of the second face's normal, because each face takes three ints.
        t.getNormalArray()[5] = -4096;
        float[] nf = t.getNormalArray_f();
        // Two faces of three vertices with three floats each; the second face's nine values start
        // at index 9.
        Assert.Equal(18, nf.Length);
        Assert.Equal(new float[] { 0, 0, -1, 0, 0, -1, 0, 0, -1 }, new ArraySegment<float>(nf, 9, 9));
        // Texel coordinates scale by the texture's size, v counted from the bottom.
        Assert.Equal(0, t.setTexture(null));
        Texture tex = new Texture();
        tex.m_iTexW = 64;
        tex.m_iTexH = 32;
        Assert.Equal(1, t.setTexture(tex));
        int[] tc = t.getTextureCoordArray();
        tc[0] = 32;
        tc[1] = 8;
        float[] tf = t.getTexCoordArray_f();
        // 32/64 = 0.5. v counts from the bottom, so 1 - 8/32 = 0.75.
        Assert.Equal(0.5f, tf[0]);
        Assert.Equal(0.75f, tf[1]);
        // With no normals the float array is null rather than empty.
        Assert.Null(new Primitive(Primitive.PRIMITIVE_LINES, Primitive.COLOR_NONE, 1).getNormalArray_f());
    }

    /// <summary>A red square of two triangles (one quad) at z = -10, side 100, centred.</summary>
    static TU3DBuf square()
    {
        TU3DBuf b = new TU3DBuf(2, 0, 0, 1);
        // The two triangles share the edge (50,-50)..(-50,50), so the buffer joins them into the
        // one quad the render test draws.
        float[] v = { -50, -50, -10, 50, -50, -10, -50, 50, -10 };
        float[] w = { -50, 50, -10, 50, -50, -10, 50, 50, -10 };
        sbyte[] red = { 0, 0, -1, 0 };
        // The last argument is 0, so the vertex order is kept (the groups test passes 1 for the
        // swapped order).
        b.put(v, 0, null, 0, null, 0, red, 0, 0);
        b.put(w, 0, null, 0, null, 0, red, 0, 0);
        return b;
    }

    [Fact]
    public void TU3DBuf_groupsTrianglesAndQuads()
    {
        TU3DBuf b = new TU3DBuf(3, 0, 0, 0);
        // 1.5 and -1.5 round to 2 and -2. After the swap the vertices read (2,0,0), (0,0,0),
        // (0,-2,0).
        float[] lone = { 0, 0, 0, 1.5f, 0, 0, 0, -1.5f, 0 };
        b.put(lone, 0, null, 0, null, 0, null, 0, 1);
        float[] a = { 0, 0, 1, 2, 0, 1, 0, 2, 1 };
        // a and c share the edge (2,0,1)..(0,2,1), so they form one quad in the order a0, a1, c2,
        // a2.
        float[] c = { 0, 2, 1, 2, 0, 1, 2, 2, 1 };
        b.put(a, 0, null, 0, null, 0, null, 0, 0);
        b.put(c, 0, null, 0, null, 0, null, 0, 0);
        // Rewinds the vertex buffer to its start before the buffer is counted and grouped.
        b.m_bv.position(0);
        Assert.Equal(1, b.count(1));
        Group g = b.getGroup(1);
        Assert.Equal(2, g.getNumElements());
        Primitive tri = (Primitive)g.getElement(0), quad = (Primitive)g.getElement(1);
        Assert.Equal(Primitive.PRIMITIVE_TRIANGLES, tri.getPrimitiveType());
        // rev swapped the first two vertices; scaled values round half away from zero.
        Assert.Equal(new[] { 2, 0, 0, 0, 0, 0, 0, -2, 0 }, tri.getVertexArray());
        Assert.Equal(Primitive.PRIMITIVE_QUADS, quad.getPrimitiveType());
        Assert.Equal(new[] { 0, 0, 1, 2, 0, 1, 2, 2, 1, 0, 2, 1 }, quad.getVertexArray());
        // A later call, even with another argument, returns the same Group.
        Assert.Same(g, b.getGroup(5));

        Group big = new Group();
        // 300 elements check that the group keeps growing and keeps its order.
        for (int i = 0; i < 300; i++) big.addElement(tri);
        Assert.Equal(300, big.getNumElements());
        Assert.Same(tri, big.getElement(299));
    }

    [Fact]
    public void Graphics_GL_rendersAGroupWithACopiedTransform()
    {
        Graphics g = lockGL();
        // A parallel view over the window's 240 by 320, centred at (120, 160).
        g.setParallelView(DratanixGL.W, DratanixGL.H);
        Group gr = square().getGroup(1);
        Transform t = new Transform();
        t.translate(60, 0, 0);
        g.renderObject3D(gr, new Transform(t));
        // The square spans -50..50 around the centre (120, 160), moved 60 to the right.
        Assert.Equal(RED, DratanixGL.pixel(225, 160));
        Assert.Equal(BLACK, DratanixGL.pixel(100, 160));
        // With no transform the square covers x 70..170 and y 110..210. (100, 160) is now red and
        // (120, 100) lies above the top edge.
        g.renderObject3D(gr, null);
        Assert.Equal(RED, DratanixGL.pixel(100, 160));
        Assert.Equal(BLACK, DratanixGL.pixel(120, 100));
        // A null group must be accepted.
        g.renderObject3D(null, null);
        g.unlock(0);
    }

    [Fact]
    public void TUModel_readsItsTsvFilesIntoAQuad()
    {
        // A fresh directory per run keeps runs apart; the finally block removes it.
        string dir = Path.Combine(Path.GetTempPath(), "dratanix_model_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            // One strip of four vertices: two triangles that share an edge, so one quad.
            System.IO.File.WriteAllText(dir + "/vertex.tsv", "0\t0\t0\t10\t0\t0\t0\t10\t0\t10\t10\t0\r\n");
            // 16711680 is 0xFF0000 in decimal.
            System.IO.File.WriteAllText(dir + "/color.tsv", "16711680\r\n");
            TUModel m = new TUModel(dir);
            Assert.Equal(2, m.count(0));
            Assert.Null(m.m_jn[0]);
            Group g = m.getTU3DBuf(0).getGroup(1);
            Assert.Equal(1, g.getNumElements());
            Primitive p = (Primitive)g.getElement(0);
            Assert.Equal(Primitive.PRIMITIVE_QUADS, p.getPrimitiveType());
            Assert.Equal(new[] { 0, 0, 0, 10, 0, 0, 10, 10, 0, 0, 10, 0 }, p.getVertexArray());
            Assert.Equal(new[] { 0xFF0000 }, p.getColorArray());
            // The buffer is built once and then returned again.
            Assert.Same(m.getTU3DBuf(0), m.getTU3DBuf(0));
            // Rows without normals count only for the types that take them.
            Assert.Equal(0, m.count(1));
            Assert.Equal(2, m.count(-1));
            // A model directory that does not exist throws on construction.
            Assert.ThrowsAny<nsj.IOException>(() => new TUModel(dir + "/none"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void Storage_savesAndReadsBack()
    {
        // A unique name keeps runs from reading each other's file.
        string name = "dratanix_test_" + Guid.NewGuid().ToString("N") + ".bin";
        Folder fo = StorageDevice.getInstance("").getFolder(DoJaStorageService.getAccessToken(0, DoJaStorageService.SHARE_APPLICATION));
        FileEntity fe = fo.createFile(name).open(dratanix.File.MODE_WRITE_ONLY);
        FileDataOutput fdo = fe.openDataOutput();
        fdo.writeByte(-2);
        fdo.writeShort(-300);
        fdo.writeInt(0x12345678);
        fdo.writeLong(-5L);
        // Writes only the elements at offsets 1 and 2, that is 2 and 3.
        fdo.write(new sbyte[] { 1, 2, 3 }, 1, 2);
        fdo.flush();
        fdo.close();
        fe.close();
        string path = AppDomain.CurrentDomain.BaseDirectory + "data/Storage/" + name;
        try
        {
            // Big-endian, as Java's DataOutput writes.
            byte[] raw = System.IO.File.ReadAllBytes(path);
            // 1 + 2 + 4 + 8 + 2 = 17 bytes.
            Assert.Equal(17, raw.Length);
            // -2 is 0xFE, and -300 is 0xFED4 with the high byte first.
            Assert.Equal(new byte[] { 0xFE, 0xFE, 0xD4, 0x12, 0x34, 0x56, 0x78 }, new ArraySegment<byte>(raw, 0, 7));

            fe = fo.getFile(name).open(dratanix.File.MODE_READ_ONLY);
            FileDataInput fdi = fe.openDataInput();
            Assert.Equal(-2, fdi.readByte());
            Assert.Equal(-300, fdi.readShort());
            Assert.Equal(0x12345678, fdi.readInt());
            Assert.Equal(-5L, fdi.readLong());
            sbyte[] b = new sbyte[2];
            fdi.readFully(b);
            Assert.Equal(new sbyte[] { 2, 3 }, b);
            // Only 17 bytes were written, so reading past the end throws.
            Assert.Throws<nsj.EOFException>(() => fdi.readInt());
            fdi.close();
            fe.close();

            // Read-write keeps what the file holds: the byte written replaces the first one only.
            fe = fo.createFile(name).open(dratanix.File.MODE_READ_WRITE);
            fe.openDataOutput().writeByte(7);
            fe.close();
            raw[0] = 7;
            Assert.Equal(raw, System.IO.File.ReadAllBytes(path));
        }
        finally
        {
            System.IO.File.Delete(path);
        }
        // A file that is not there can't be opened for reading, so reading fails.
        fe = fo.getFile(name).open(dratanix.File.MODE_READ_ONLY);
        Assert.ThrowsAny<nsj.IOException>(() => fe.openDataInput().readByte());
        Assert.False(System.IO.File.Exists(path));
    }

    [Fact]
    public void DJLib_dialogIsCentredAndHitTested()
    {
        Graphics g = lockGL();
        // Rebuilds the application's fonts at the current 240 by 320 size before the dialog
        // measures with them.
        IApplicationEx.s_djf = null;
        DJLib.drawDialog(g, "Title", "Message", new string[] { "Yes", "No", null }, 1);
        // 240 by 320: the button font is 12 high, the dialog 18 by 10 of it, centred.
        Assert.Equal(new[] { 12, 100, 216, 120 }, new[] { DJLib.getDialogX(), DJLib.getDialogY(), DJLib.getDialogW(), DJLib.getDialogH() });
        int bx = DJLib.getDialogBX(1), by = DJLib.getDialogBY();
        Assert.Equal(1, DJLib.getDialogWhich(bx, by));
        Assert.Equal(1, DJLib.getDialogWhich(bx + DJLib.getDialogBW() - 1, by + DJLib.getDialogBH() - 1));
        Assert.Equal(0, DJLib.getDialogWhich(DJLib.getDialogBX(0) + 1, by + 1));
        // The right and bottom edges are outside, as is the gap between buttons.
        Assert.Equal(-1, DJLib.getDialogWhich(bx + DJLib.getDialogBW(), by));
        Assert.Equal(-1, DJLib.getDialogWhich(bx, by + DJLib.getDialogBH()));
        // (120, 110) lies inside the dialog but on no button.
        Assert.Equal(-1, DJLib.getDialogWhich(120, 110));
        // The chosen button has a cyan ring around its white face, on the black dialog.
        Assert.Equal(CYAN, DratanixGL.pixel(bx - 2, by + 5));
        Assert.Equal(WHITE, DratanixGL.pixel(bx + 1, by + 1));
        Assert.Equal(BLACK, DratanixGL.pixel(DJLib.getDialogX() + 5, DJLib.getDialogY() + 40));
        g.unlock(0);
    }

    class KeyCanvas : Canvas
    {
        public List<int> m_ev = new List<int>();
        public override void paint(Graphics g) { }
        /// <summary>
        /// Events are recorded as type*100 + param. The expected list shows a press as type 0 and a
        /// release as type 1.
        /// </summary>
        public override void processEvent(int type, int param) { m_ev.Add(type * 100 + param); }
    }

    [Fact]
    public void Display_passesPCKeysAndSoftKeysToTheCanvas()
    {
        DratanixGL.get();
        Graphics.s_bOGL = 1;
        KeyCanvas c = new KeyCanvas();
        Display.setCurrent(c);
        // lParam: the scan code in bits 16..23, bit 24 for the extended keys.
        Display._wm_keydown(28 << 16);
        Assert.Equal(1 << Canvas.KEY_SELECT, c.getKeypadState());
        Display._wm_keyup(28 << 16);
        // Scan 72 with the extended bit maps to KEY_UP and without it to KEY_8. Scan 30 maps to no
        // key: it adds neither a state bit nor an event.
        Display._wm_keydown(72 << 16 | 1 << 24);
        Display._wm_keydown(72 << 16);
        Display._wm_keydown(30 << 16);
        Assert.Equal(1 << Canvas.KEY_UP | 1 << Canvas.KEY_8, c.getKeypadState());
        Display._wm_keyup(72 << 16 | 1 << 24);
        Display._wm_keyup(72 << 16);
        Display._wm_keyup(30 << 16);
        Assert.Equal(0, c.getKeypadState());
        Assert.Equal(new[] { Canvas.KEY_SELECT, 100 + Canvas.KEY_SELECT, Canvas.KEY_UP, Canvas.KEY_8, 100 + Canvas.KEY_UP, 100 + Canvas.KEY_8 }, c.m_ev);

        // A click on a soft key's label presses it; without a label nothing happens.
        c.m_ev.Clear();
        // The bottom-left corner of the screen, where soft key 1's label would sit.
        IApplicationEx.s_wm_lbuttondown(DratanixGL.H - 2, 5);
        Assert.Empty(c.m_ev);
        c.setSoftLabel(Frame.SOFT_KEY_1, "Menu");
        try
        {
            IApplicationEx.s_wm_lbuttondown(DratanixGL.H - 2, 5);
            // The middle of the screen is no soft key, so it adds nothing to the events.
            IApplicationEx.s_wm_lbuttondown(DratanixGL.H / 2, 5);
            Assert.Equal(new[] { Canvas.KEY_SOFT1 }, c.m_ev);
            // Locks and unlocks the canvas's Graphics on the test window with a label set, so that
            // drawing runs once.
            Graphics g = c.getGraphics();
            g.m_hDCO = DratanixGL.get();
            g.@lock();
            g.unlock(0);
        }
        finally
        {
            // Clearing the label keeps later tests that use the Display from seeing it.
            c.setSoftLabel(Frame.SOFT_KEY_1, null);
        }
    }

    class Expiry : TimerListener
    {
        /// <summary>
        /// The listener is called on the timer's thread, so the test waits on an event.
        /// </summary>
        public ManualResetEvent m_e = new ManualResetEvent(false);
        public dratanix.Timer m_src;
        public void timerExpired(dratanix.Timer source) { m_src = source; m_e.Set(); }
    }

    [Fact]
    public void Timer_expiryCallsTheListener()
    {
        dratanix.Timer t = new dratanix.Timer();
        Expiry l = new Expiry();
        t.setListener(l);
        t.setTime(20);
        t.start();
        Assert.True(l.m_e.WaitOne(5000));
        Assert.Same(t, l.m_src);
    }

    class Ticks : TimerListener
    {
        public int m_n;
        /// <summary>
        /// Incremented from the timer's thread, hence Interlocked.
        /// </summary>
        public void timerExpired(dratanix.Timer source) { Interlocked.Increment(ref m_n); }
    }

    [Fact]
    public void Timer_repeatsUntilStopped()
    {
        dratanix.Timer t = new dratanix.Timer();
        Ticks l = new Ticks();
        t.setListener(l);
        t.setTime(10);
        t.setRepeat(1);
        t.start();
        // Waits up to about 3 seconds for three expiries.
        for (int i = 0; i < 300 && l.m_n < 3; i++) Thread.Sleep(10);
        t.stop();
        // Lets an expiry already running finish. The count must then stay the same over the next
        // 100 ms, which shows stop ends the repeats.
        Thread.Sleep(50);
        int n = l.m_n;
        Thread.Sleep(100);
        Assert.True(n >= 3, "expiries: " + n);
        Assert.Equal(n, l.m_n);
    }

    [Fact]
    public void PalettedImage_fromABmpFileOrItsBytesHasTheBitmapsSize()
    {
        // Bitmap file bytes for a 12 by 5 image, used both as a file and as an array.
        sbyte[] data = new nstu.TUBMP(12, 5, 8).m_bb._array();
        string path = Path.GetTempFileName();
        // The CLR allows an sbyte[] to be cast to byte[] through Array, so no copy is made.
        System.IO.File.WriteAllBytes(path, (byte[])(Array)data);
        PalettedImage f = PalettedImage.createPalettedImage(path);
        System.IO.File.Delete(path);
        PalettedImage m = PalettedImage.createPalettedImage(data);
        Assert.Equal(new[] { 12, 5, 12, 5 }, new[] { f.getWidth(), f.getHeight(), m.getWidth(), m.getHeight() });
    }
}
