/*
 * Float square root, taken in double by Math.Sqrt, then narrowed.
 */
namespace dratanix {
    public partial class FastMath {
        public static float sqrt(float a) {
            float R = ((float)(global::System.Math.Sqrt(a)));
            return R;
        }
    }
}
