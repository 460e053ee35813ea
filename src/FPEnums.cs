// The game's shared enumerations and constants.

public enum FPDirection { FACING_LEFT, FACING_RIGHT }

// Compared against FPDirection values.
public static class FPDirection4 {
	public const FPDirection RIGHT = FPDirection.FACING_RIGHT;
}

// Assigned to FPBase360.quadrant, which uses the QUADRANT_ constants.
public static class FPQuadrant {
	public const int FLOOR = 0;
}

// The results of DamageCheck under the names the bosses use.
public static class FPDamageResult {
	public const int DEALT_DAMAGE = 1;
	public const int KILLING_BLOW = 2;
	public const int INVINCIBLE = 3;
}

public enum FPActivationMode { XY_RANGE, ALWAYS_ACTIVE }

public enum FPCharacterID { LILAC, CAROL, MILLA, NEERA, BIKECAROL }

public enum FPPowerup { EXTRA_STOCK, MINUS_STOCK, CHEAPER_STOCKS, PRICY_STOCKS, EXPENSIVE_STOCKS, STOCK_DRAIN, MAX_LIFE_UP, MAX_LIFE_DOWN, POWERUP_START, ONE_HIT_KO, DOUBLE_DAMAGE, EASY_GUARDING, NO_GUARDING, FULL_REVIVALS, NO_REVIVALS }

public enum FPExplodeType { NONE, EXPLOSION, SMOKEBLAST, WHITEBURST, EGGBOMB }

public enum FPStageState { STATE_RUNNING, STATE_PAUSED }

// Indexes into FPResources.material.
public enum FPShaders { DEFAULT = FPResources.MATERIAL_DEFAULT, FLASH_WHITE = FPResources.MATERIAL_FLASH }

// Indexes into FPResources.childSprite.
public enum FPChildSprites { ICE_BLOCK = FPResources.CHILDSPRITE_ICEBLOCK, ICE_BLOCK_HIT = FPResources.CHILDSPRITE_ICEBLOCKBACK }

// Layer masks of the stage's drawing planes.
public enum StageLayerIDs { FG_PLANE = 1 << 8 }
