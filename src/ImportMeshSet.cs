namespace Models.Aqo
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using SlimDX;

	/// <summary>
	/// Builds the imported meshes face by face, giving each corner the bones and weights of the
	/// model's skin samples near it.
	/// </summary>
	public class ImportMeshSet
	{
		public bool  SkinSmooth { get; set; }
		public float SkinMaxDistance { get; set; }
		public float SkinSmoothExp { get; set; }
		public List<ImportMesh> Meshes { get; private set; }

		public ImportMeshSet()
		{
			Meshes = new List<ImportMesh>();
		}

		public void AddFace(ImportSkinSet skins,
			Vector3 p0, Vector3 n0, Vector3 uv0,
			Vector3 p1, Vector3 n1, Vector3 uv1,
			Vector3 p2, Vector3 n2, Vector3 uv2)
		{
			if(Meshes.Count == 0) Meshes.Add(new ImportMesh());
			var m = Meshes[0];
			m.MeshBuilder.Add(
				CreateVertex(m, skins, p0, n0, uv0),
				CreateVertex(m, skins, p1, n1, uv1),
				CreateVertex(m, skins, p2, n2, uv2));
		}

		/// <summary>
		/// The .obj has one uv set, so uv1 is uv0. With no samples, the weight is 1 on local index 0.
		/// </summary>
		Tuple<Vector3, Vector3, Vector3, Vector3, int, Vector4> CreateVertex(ImportMesh m, ImportSkinSet skins, Vector3 p, Vector3 n, Vector3 uv)
		{
			var b = new byte[4];
			var w = new float[]{ 1f, 0f, 0f, 0f };
			var weights = GetWeights(skins, p);
			for(int i=0; i<weights.Length; i++)
			{
				int local;
				if(!m.Bones.TryGetValue(weights[i].Key, out local))
					m.Bones.Add(weights[i].Key, local = m.Bones.Count);
				b[i] = (byte)local;
				w[i] = weights[i].Value;
			}
			return Tuple.Create(p, n, uv, uv, BitConverter.ToInt32(b, 0), new Vector4(w[0], w[1], w[2], w[3]));
		}

		/// <summary>
		/// The nearest sample's bones and weights; with SkinSmooth, the bones of every sample
		/// within SkinMaxDistance (or else the nearest), weighted by distance^-SkinSmoothExp, the
		/// four heaviest kept and their weights summing to 1.
		/// </summary>
		KeyValuePair<int, float>[] GetWeights(ImportSkinSet skins, Vector3 p)
		{
			if(skins.Skins.Count == 0) return new KeyValuePair<int, float>[0];
			var nearest = skins.Skins.MinBy(s => (s.Item1 - p).LengthSquared());
			if(!SkinSmooth) return nearest.Item2.Zip(nearest.Item3, (b, w) => new KeyValuePair<int, float>(b, w)).ToArray();

			var sum = new Dictionary<int, double>();
			foreach(var s in skins.Skins.Where(s => (s.Item1 - p).LengthSquared() <= SkinMaxDistance * SkinMaxDistance).DefaultIfEmpty(nearest))
			{
				// A sample on the point itself gets the weight of one a millionth away.
				var k = Math.Pow(Math.Max(Math.Sqrt((s.Item1 - p).LengthSquared()), 1e-6), -SkinSmoothExp);
				for(int i=0; i<4; i++)
				{
					double v;
					sum.TryGetValue(s.Item2[i], out v);
					sum[s.Item2[i]] = v + k * s.Item3[i];
				}
			}
			var top = sum.OrderByDescending(i => i.Value).Take(4).ToArray();
			var total = top.Sum(i => i.Value);
			return top.Select(i => new KeyValuePair<int, float>(i.Key, (float)(i.Value / total))).ToArray();
		}
	}
}
