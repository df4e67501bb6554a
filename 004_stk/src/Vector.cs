using JObject = nsj.Object;
/// <summary>
/// A growable list of objects, as java.util.Vector.
/// </summary>
internal class Vector : JObject {
	public System.Collections.Generic.List<object>	m_list = new System.Collections.Generic.List<object>();

	public void addElement(object o) { m_list.Add(o); }
	public int size() { return m_list.Count; }
	public object elementAt(int i) { return m_list[i]; }
}
