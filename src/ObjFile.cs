namespace Models.Obj
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;

	using SlimDX;

	/// <summary>
	/// A text mesh file: the vertex lists and the faces, grouped into meshes by o and g lines and
	/// into submeshes by usemtl lines.
	/// </summary>
	public class ObjFile
	{
		public List<Vector3> Positions { get; private set; }
		public List<Vector3> Normals { get; private set; }
		public List<Vector3> TexCoords { get; private set; }
		public List<ObjMesh> Meshes { get; private set; }

		public ObjFile()
		{
			Positions = new List<Vector3>();
			Normals = new List<Vector3>();
			TexCoords = new List<Vector3>();
			Meshes = new List<ObjMesh>();
		}

		/// <summary>
		/// Reads v, vn, vt, o, g, usemtl and f lines and ignores the others. Faces before any o or
		/// g go into a nameless mesh; a face of more than three corners is split into a fan.
		/// </summary>
		public static ObjFile FromFile(string file)
		{
			var f = new ObjFile();
			ObjMesh mesh = null;
			ObjSubMesh sub = null;
			string material = null;
			foreach(var line in File.ReadLines(file))
			{
				var t = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if(t.Length == 0) continue;
				var name = t.Length > 1 ? string.Join(" ", t.Skip(1)) : null;
				switch(t[0])
				{
				case "v":  f.Positions.Add(ParseVector(t)); break;
				case "vn": f.Normals.Add(ParseVector(t)); break;
				case "vt": f.TexCoords.Add(ParseVector(t)); break;
				case "o":
				case "g":
					f.Meshes.Add(mesh = new ObjMesh{ Name = name });
					sub = null;
					material = null;
					break;
				case "usemtl":
					sub = null;
					material = name;
					break;
				case "f":
					if(mesh == null) f.Meshes.Add(mesh = new ObjMesh());
					if(sub == null) mesh.SubMeshes.Add(sub = new ObjSubMesh{ Name = material ?? mesh.Name });
					// Corners are v/vt/vn, 1-based in the file.
					var c = t.Skip(1).Select(i => i.Split('/').Select(j => int.Parse(j) - 1).ToArray()).ToArray();
					for(int i=2; i<c.Length; i++)
					{
						sub.PositionFaces.Add(new Face(c[0][0], c[i-1][0], c[i][0]));
						sub.TexCoordFaces.Add(new Face(c[0][1], c[i-1][1], c[i][1]));
						sub.NormalFaces.Add(new Face(c[0][2], c[i-1][2], c[i][2]));
					}
					break;
				}
			}
			return f;
		}

		/// <summary>
		/// A missing third value is 0.
		/// </summary>
		static Vector3 ParseVector(string[] t)
		{
			var v = t.Skip(1).Select(i => float.Parse(i, CultureInfo.InvariantCulture)).Concat(new[]{ 0f }).ToArray();
			return new Vector3(v[0], v[1], v[2]);
		}
	}

	public class ObjMesh
	{
		public string Name { get; set; }
		public List<ObjSubMesh> SubMeshes { get; private set; }

		public ObjMesh()
		{
			SubMeshes = new List<ObjSubMesh>();
		}
	}

	/// <summary>
	/// The faces of one material, one Face a triangle in each list.
	/// </summary>
	public class ObjSubMesh
	{
		public string Name { get; set; }
		public List<Face> PositionFaces { get; private set; }
		public List<Face> NormalFaces { get; private set; }
		public List<Face> TexCoordFaces { get; private set; }

		public int FaceCount { get { return PositionFaces.Count; } }

		public ObjSubMesh()
		{
			PositionFaces = new List<Face>();
			NormalFaces = new List<Face>();
			TexCoordFaces = new List<Face>();
		}
	}

	/// <summary>
	/// The 0-based indices of a triangle's three corners.
	/// </summary>
	public class Face
	{
		public int A { get; set; }
		public int B { get; set; }
		public int C { get; set; }

		public Face(int a, int b, int c)
		{
			A = a;
			B = b;
			C = c;
		}
	}
}
