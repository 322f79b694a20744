/*
 * Describes one level: its game type, ID, name, the ID needed to unlock it, and its environment
 * blocks.
 */
using System.Collections.Generic;

public class LevelMap 
{
	public GameType _gameType;
	public string _levelID;
	public string _levelName;
	public string _unlockReqLevelID;

	public List<EnvBlockData> _envBlocksList;

	public LevelMap()
	{

	}

	public LevelMap(LevelMap lmap)
	{
		_gameType 				= lmap._gameType;
		_levelID 					= lmap._levelID;
		_levelName 				= lmap._levelName;
		_unlockReqLevelID		= lmap._unlockReqLevelID;
		// Copies the list itself, so the copy can change its list without touching the source; the
		// block entries are shared.
		_envBlocksList 			= new List<EnvBlockData>(lmap._envBlocksList);
	}
}
