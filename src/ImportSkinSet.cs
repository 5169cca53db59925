namespace Models.Aqo
{
	using System;
	using System.Collections.Generic;

	using SlimDX;

	/// <summary>
	/// Skin samples of a model's existing vertices: the position, the four bones and their weights.
	/// </summary>
	public class ImportSkinSet
	{
		public List<Tuple<Vector3, int[], float[]>> Skins { get; private set; }

		public ImportSkinSet()
		{
			Skins = new List<Tuple<Vector3, int[], float[]>>();
		}

		/// <summary>
		/// The vertices' bone indices are local to the vertex set, so each goes through its
		/// palette.
		/// </summary>
		public void Create(VertexAccessor va, int numVert, ushort[] bones)
		{
			for(int i=0; i<numVert; i++)
			{
				Skins.Add(Tuple.Create(
					new Vector3(va.PX[i], va.PY[i], va.PZ[i]),
					new int[]{ bones[va.B0[i]], bones[va.B1[i]], bones[va.B2[i]], bones[va.B3[i]] },
					new float[]{ va.W0[i], va.W1[i], va.W2[i], va.W3[i] }));
			}
		}
	}
}
