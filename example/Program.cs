using System;
using System.IO;
using System.Linq;
using Models.Aqo;

/// <summary>
/// Imports an .obj into a model: example &lt;model file&gt; &lt;obj file&gt; [--debug]
/// </summary>
class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.Error.WriteLine("usage: example <model file> <obj file> [--debug]");
			return 1;
		}
		var aqo = AFPFile.FromFile(args[0]);
		var importer = new ObjImporter(new Config { Debug = args.Contains("--debug") });
		var ok = importer.Import(args[1], aqo);
		foreach (var m in importer.Messages)
		{
			Console.WriteLine(m);
		}
		if (ok)
		{
			Console.WriteLine(Path.ChangeExtension(args[1], ".aqp"));
		}
		return ok ? 0 : 1;
	}
}
