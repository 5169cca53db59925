/*
 * Builds an indexed mesh by giving each vertex distinct under T's equality the next index, and
 * records the index of every added vertex in Indices.
 */
namespace Models.Aqo {

using System.Collections.Generic;

public class MeshBuilder<T> {
	public Dictionary<T, int> VertexMap { get; set; }
	public List<T> Vertices { get; set; }
	public List<int> Indices { get; set; }
	public MeshBuilder() {
		VertexMap = new Dictionary<T, int>();
		Vertices = new List<T>();
		Indices = new List<int>();
	}
	/// <summary>
	/// Lazy: vertices are added only as the result is enumerated.
	/// </summary>
	public IEnumerable<int> AddRange(IEnumerable<T> v) {
		foreach(var i in v) {
			yield return Add(i);
		}
	}
	public void Add(T v0, T v1, T v2) {
		Add(v0);
		Add(v1);
		Add(v2);
	}
	public int Add(T v) {
		int index;
		if(!VertexMap.TryGetValue(v, out index)) {
			VertexMap.Add(v, index = VertexMap.Count);
			Vertices.Add(v);
		}
		Indices.Add(index);
		return index;
	}
};
}
