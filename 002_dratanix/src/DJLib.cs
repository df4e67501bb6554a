/*
 * Draws a centred dialog with a title, a message line and up to three buttons, hit-tests points
 * against those buttons, and holds a few drawing and math helpers. drawDialog picks three fonts
 * from the screen size and stores them in static fields. Every getDialog* geometry method is
 * measured in the height of s_fontT, so drawDialog must run before getDialogWhich or
 * isDialogButton read that font. With u as that height, the dialog is an 18u by 10u box with
 * buttons 5.5u wide and 2u tall on the row 7u down.
 */
using System;
using nsj;
using nstu;

namespace dratanix
{
    #pragma warning disable 108

    public class DJLib : nsj.Object
    {

        /// <summary>
        /// These three fonts are replaced on every drawDialog call and stay null until the first
        /// one; the geometry getters read s_fontT.
        /// </summary>
        public static Font s_fontM = null;
        public static Font s_fontS = null;
        public static Font s_fontT = null;

        public static void drawDialog(Graphics g, string title, string message, string[] button, int which)
        {
            int min;
            if (Display.getWidth()<Display.getHeight()){
                min = Display.getWidth();
            }else{
                min = Display.getHeight();
            }
            // hu is one sixtieth of the shorter screen side; 240x320 gives 4, so the requested
            // font sizes are 24, 16 and 12.
            int hu = min/60;
            
            s_fontM = IApplicationEx.getDJFont(hu*6);
            s_fontS = IApplicationEx.getDJFont(hu*4);
            s_fontT = IApplicationEx.getDJFont(hu*3);
            
            int u = s_fontT.getHeight();
            int w = getDialogW();
            int h = getDialogH();
            int x = getDialogX();
            int y = getDialogY();

            g.setColor(Graphics.getColorOfRGB(0,0,0));
            g.fillRect(x,y,w,h);
            // Only 0 to 2 draws a highlight: a cyan rectangle 3 pixels larger on each side than
            // the chosen button; the white button fill later covers its middle, leaving a cyan
            // border.
            if (which>=0 && which<3){
                g.setColor(Graphics.getColorOfRGB(0,255,255));
                g.fillRect(getDialogBX(which)-3, getDialogBY()-3, getDialogBW()+6, getDialogBH()+6);
            }
            // White stays current for the frame, title, rule, message and the button fills below.
            g.setColor(Graphics.getColorOfRGB(255,255,255));
            g.fillRect(x+2,y+1,w-4,2);
            g.fillRect(x+2,y+h-3,w-4,2);
            g.fillRect(x+1,y+2,2,h-4);
            g.fillRect(x+w-3,y+2,2,h-4);
            
            g.setFont(s_fontM);
            int hh = s_fontM.getAscent();
            // Text rows: the title baseline is one ascent below y+u, the separator is at y+4u, and
            // the message starts at y+5u.
            g.drawString("▼ "+title, x+u, y+u+hh);
            g.drawLine(x+u,y+u*4,x+w-u,y+u*4);

            g.setFont(s_fontS);
            hh = s_fontS.getAscent();
            g.drawString(message, x+u,y+u*5+hh);
            
            // button needs at least three entries; a null entry leaves that slot unfilled and
            // unlabelled.
            for (int i=0; i<3; i++){
                if (button[i] == null){
                    continue;
                }
                g.fillRect(getDialogBX(i), getDialogBY(), getDialogBW(), getDialogBH());
            }

            g.setColor(Graphics.getColorOfRGB(0,0,0));
            g.setFont(s_fontT);
            hh = s_fontT.getAscent();
            for (int i=0; i<3; i++){
                if (button[i] == null){
                    continue;
                }
                // Label x is u*i*23/4 + u*3/4 from the dialog edge, a little right of
                // getDialogBX(i); with u=10 and i=1 that is 64 against 62. The baseline starts
                // half a unit below the button top at 7u.
                g.drawString(button[i], x+u*i*23/4+u*3/4, y+u*30/4+hh);
            }
        }

        /// <summary>
        /// Returns im unchanged; the other overload keeps whatever this returns as its cached
        /// image.
        /// </summary>
        public static Image drawText(Image im, char[] text, int index, int count, float x, float y, float size, int argb, int bgrgb)
        {
            return im;
        }

        public static Image drawText(Graphics g, char[] text, int index, int count, float x, float y, float size, int argb, int bgrgb, Image im, int it)
        {
            // With no cached image, a new one is made, sized to the text's bounding-box width by
            // size pixels, and passed to the overload above; otherwise bit 0 of it asks for the
            // cached image to be redrawn. The image is returned so the caller can pass it back as
            // im.
            if (im == null){
                im = drawText(Image.createImage(IApplicationEx.getBBoxWidth(text, index, count, (int)(double)size), (int)(double)size), text, index, count, x, y, size, argb, bgrgb);
            }else if ((it&1) != 0){
                drawText(im, text, index, count, x, y, size, argb, bgrgb);
            }
            g.drawImage(im, (int)(double)x, (int)(double)y);
            return im;
        }

        public static float getAngle(float x, float y)
        {
            // y == 0 avoids atan2: positive x gives 0, and any other x, the origin included, gives
            // 180. For y < 0 both arguments are negated and 180 is added, shifting the result by a
            // half turn.
            float ret;
            if (y == 0){
                if (x>0){
                    ret = 0;
                }else{
                    ret = 180;
                }
            }else if (y<0){
                ret = (float)(FastMath.atan2(-x, -y)+180);
            }else{
                ret = FastMath.atan2(x, y);
            }
            return ret;
        }

        public static int getColorOfRGB(int rgb)
        {
            // Splits a packed 0xRRGGBB value: 0x123456 gives r 0x12, g 0x34, b 0x56; bits above
            // the low 24 are dropped.
            int ret = Graphics.getColorOfRGB((rgb>>16)&255, (rgb>>8)&255, (rgb)&255);
            return ret;
        }

        public static int getDialogH()
        {
            int ret = s_fontT.getHeight()*10;
            return ret;
        }

        public static int getDialogW()
        {
            int ret = s_fontT.getHeight()*18;
            return ret;
        }

        public static int getDialogWhich(float x, float y)
        {
            // Returns the first of the three slots containing the point, or -1; all three slots
            // are tested whatever labels were drawn.
            int ret = 0;
            for (ret=0; ret<3; ret++){
                if (isDialogButton(ret, x, y) != 0){
                    break;
                }
            }
            if (ret >= 3){
                ret = -1;
            }
            return ret;
        }

        public static int getDialogX()
        {
            int ret = (Display.getWidth()-getDialogW())/2;
            return ret;
        }

        public static int getDialogY()
        {
            int ret = (Display.getHeight()-getDialogH())/2;
            return ret;
        }

        public static int getDialogBH()
        {
            int ret = s_fontT.getHeight()*2;
            return ret;
        }

        public static int getDialogBW()
        {
            int ret = s_fontT.getHeight()*11/2;
            return ret;
        }

        /// <summary>
        /// With u=10 the buttons start 5, 62 and 120 pixels from the dialog's left edge, each 55
        /// wide.
        /// </summary>
        public static int getDialogBX(int i)
        {
            int ret = getDialogX()+s_fontT.getHeight()*(i*23+2)/4;
            return ret;
        }

        public static int getDialogBY()
        {
            int ret = getDialogY()+s_fontT.getHeight()*7;
            return ret;
        }

        public static byte isDialogButton(int i, float x, float y)
        {
            byte ret;
            int bx = getDialogBX(i);
            int by = getDialogBY();
            // Half-open test: the left and top edges count as inside, the right and bottom edges
            // do not.
            if (bx <= (x)
             && (x) < bx+getDialogBW()
             && by <= (y)
             && (y) < by+getDialogBH()){
                ret = 1;
            }else{
                ret = 0;
            }
            return ret;
        }
    }
}
