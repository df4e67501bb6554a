namespace dratanix {
    using System;
    using dratanix;
    using nsj;
    using nstu;
    using Microsoft.VisualC;
    
    
    // FastMath
    public partial class FastMath : nsj.Object {
        
        // メソッド : public static float abs(float a);
        public static float abs(float a) {
            float R;
            if ((a < 0)) {
                R = (-a);
            }
            else {
                R = a;
            }
            return R;
        }
        
        // メソッド : public static float atan2(float a, float b);
        public static float atan2(float a, float b) {
            // The arguments go to Math.atan2 swapped, so a acts as x and b as y; the result is in
            // degrees.
            float R = ((float)((nsj.Math.atan2(b, a) * 180) / 3.141592653589793));
            if ((R < 0)) {
                // Negative angles are shifted by 360, so results lie in 0 to 360; for
                // example -90 becomes 270.
                R = (R + 360);
            }
            float R2 = R;
            return R2;
        }
        
        // メソッド : public static float cos(float a);
        public static float cos(float a) {
            // Input is in degrees; for example 90 becomes PI/2 before the call.
            float R = ((float)(nsj.Math.cos(((a * nsj.Math.PI) / 180))));
            return R;
        }
        
        // メソッド : public static float sin(float a);
        public static float sin(float a) {
            float R = ((float)(nsj.Math.sin(((a * nsj.Math.PI) / 180))));
            return R;
        }
    }
}
