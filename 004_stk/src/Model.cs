/// <summary>
/// A plugin's 3D model (MainCanvas.m_modelPlugin): dratanix's TUModel.
/// </summary>
class Model : dratanix.TUModel
{
}
