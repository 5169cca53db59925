namespace Models.Aqo
{
	/// <summary>
	/// Import settings; the defaults leave a model as it is.
	/// </summary>
	public class Config
	{
		// Axis names of positions and normals, as GetVector3 takes them
		public string X = "+X";
		public string Y = "+Y";
		public string Z = "+Z";
		public float Magnify = 1f;

		// UV names, as GetVector3 takes them
		public string U = "U";
		public string V = "V";

		public bool Reverse;

		// Skin weights blended over the samples within SkinMaxDistance, by distance^-SkinSmoothExp
		public bool SkinSmooth;
		public float SkinMaxDistance;
		public float SkinSmoothExp;

		public bool Debug;
	}
}
