/*
 * Contract for an object that reports an angle and an integer y and x position, as implemented by
 * BaseBuildEx.
 */
using JObject = nsj.Object;

abstract class BaseBuild : JObject {
    public abstract double getAngle();

    public abstract int getRCY();

    public abstract int getRCX();

}
