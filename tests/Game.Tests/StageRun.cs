using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads stage texts through the host's loader, with host/stages as the folder that include lines read from.
static class StageRun
{
	public static readonly string StagesDir = FindStagesDir();

	static string FindStagesDir()
	{
		string dir = System.AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(dir, "Program.sln")))
			dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "host", "stages");
	}

	public static Stage Load(string text, int frames = 0)
	{
		Stage stage = Stage.Parse(text, StagesDir);
		if (frames > 0)
			stage.RunTo(frames);
		return stage;
	}

	// A flat stage with Lilac as Player 1 and the effect templates.
	public const string Lilac = "include base.stage\ninclude lilac.stage\ninclude effects.stage\n";
}
