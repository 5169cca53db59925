/*
 * Holds a triangle as an index array read by position; ToString prints the first three.
 */
namespace Models.Aqo {
public class Triangle {
	public ushort[] Indices{ get; set; }
	public ushort this[int index] { get { return Indices[index]; } }
	public Triangle(params ushort[] indices) { Indices = indices; }
	public override string ToString() {
		return string.Format("{0} {1} {2}", Indices[0], Indices[1], Indices[2]);
	}
}
}
