namespace Models.Aqo
{
	using System;
	using System.Collections.Generic;

	using SlimDX;

	/// <summary>
	/// One mesh being imported: its block indices, its bone palette (bone to local index, in order
	/// of first use) and its vertices (position, normal, uv0, uv1, the four local bone indices in
	/// the int's bytes from B0 up, weights).
	/// </summary>
	public class ImportMesh
	{
		public int IndexMATE { get; set; }
		public int IndexREND { get; set; }
		public int IndexSHAD { get; set; }
		public int IndexTSET { get; set; }
		public bool Skinning { get; set; }
		public Dictionary<int, int> Bones { get; private set; }
		public MeshBuilder<Tuple<Vector3, Vector3, Vector3, Vector3, int, Vector4>> MeshBuilder { get; private set; }

		public ImportMesh()
		{
			Bones = new Dictionary<int, int>();
			MeshBuilder = new MeshBuilder<Tuple<Vector3, Vector3, Vector3, Vector3, int, Vector4>>();
		}
	}
}
