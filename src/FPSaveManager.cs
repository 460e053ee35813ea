/// <summary>
/// The player's settings.
/// </summary>
public static class FPSaveManager {
	public static float volumeSfx = 1f;
	public static float volumeVoices = 1f;
	// 0 to 2 pick the legacy zoom thresholds; 3 and up is the smooth auto-zoom.
	public static int autoZoom;
	// The boss that last hurt the player.
	public static string previousBoss = string.Empty;
}
