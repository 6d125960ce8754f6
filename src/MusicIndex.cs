/// <summary>
/// Internal music track indices, implicitly numbered 0 for MUSIC_BOILER through 6 for
/// MUSIC_ENDGAME.
/// </summary>
enum MusicIndex
{
	MUSIC_BOILER,
	MUSIC_DARTS,
	MUSIC_SCRATCH,
	MUSIC_PACHI,
	MUSIC_SUSHI,
	MUSIC_GACHA,
	MUSIC_ENDGAME,
}
