/*
 * Turns a Config into per-run state: the constructor builds the position, normal and UV mappers
 * from its axis names and copies its flags into read-only properties, and AddMessage formats text
 * into Messages for the caller to read after a run.
 */
namespace Models.Aqo
{
	using System.Collections.Generic;

	/// <summary>
	/// Hands the config's axis mappings and options on to an importer or exporter, and collects
	/// its messages.
	/// </summary>
	public class ImpExpBase
	{
		public GetVector3 GetPos { get; private set; }
		public GetVector3 GetNrm { get; private set; }
		public GetVector3 GetUV { get; private set; }

		public bool  Reverse { get; private set; }
		public bool  SkinSmooth { get; private set; }
		public float SkinMaxDistance { get; private set; }
		public float SkinSmoothExp { get; private set; }
		public bool  Debug { get; private set; }

		public List<string> Messages { get; private set; }

		public ImpExpBase(Config config, bool exp)
		{
			// Magnify is passed only to the position mapper; normals take the same axis names
			// without it.
			GetPos          = new GetVector3(config.X, config.Y, config.Z, config.Magnify, exp);
			GetNrm          = new GetVector3(config.X, config.Y, config.Z, exp);
			GetUV           = new GetVector3(config.U, config.V, exp);
			Reverse         = config.Reverse;
			SkinSmooth      = config.SkinSmooth;
			SkinMaxDistance = config.SkinMaxDistance;
			SkinSmoothExp   = config.SkinSmoothExp;
			Debug           = config.Debug;
			Messages        = new List<string>();
		}

		public void AddMessage(string format, params object[] args)
		{
			Messages.Add(string.Format(format, args));
		}
	}
}
