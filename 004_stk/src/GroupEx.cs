using dratanix;
/// <summary>
/// The Group that 004's own renderers walk (a DrawableObject3D of type 7).
/// </summary>
public class GroupEx : Group
{
}
