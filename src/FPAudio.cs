using UnityEngine;

/// <summary>
/// The game's sound channels: sound effects (by clip or by index into the shared effect table), music and
/// jingles. Nothing is heard here; each call is stored so that a trace can show it.
/// </summary>
public static class FPAudio {

	// Indexes into the shared sound effect table.
	public const int SFX_ENEMYHIT_BASIC = 5;
	public const int SFX_ENEMYHIT_WHACK = 6;
	public const int SFX_ENEMYHIT_FREEZEHIT = 8;
	public const int SFX_ENEMYICEBREAK = 9;

	// Which jingle its caller started; 0 when none.
	public static int currentJingle;

	public static AudioClip lastSfx;
	public static int lastSfxIndex = -1;
	public static AudioClip music;
	public static bool musicFading;
	public static AudioClip jingle;
	public static int jingleIndex;

	public static void PlaySfx (AudioClip clip) {
		lastSfx = clip;
	}

	public static void PlaySfx (int sfxIndex) {
		lastSfxIndex = sfxIndex;
	}

	// For sounds that must not be cut off by the next effect.
	public static void PlayStaticSfx (AudioClip clip) {
		lastSfx = clip;
	}

	public static void PlayMusic (AudioClip clip) {
		music = clip;
		musicFading = false;
	}

	public static void StopMusic () {
		music = null;
		musicFading = false;
	}

	public static void FadeMusic () {
		musicFading = true;
	}

	public static void PlayJingle (int id) {
		jingleIndex = id;
		jingle = null;
	}

	public static void PlayJingle (AudioClip clip) {
		jingle = clip;
		jingleIndex = 0;
	}

	public static void StopJingle () {
		jingle = null;
		jingleIndex = 0;
	}
}
