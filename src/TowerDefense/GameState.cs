namespace TowerDefense
{	
//-----------------------------------------------------------------------------
// %1 Enumerations (no classes no structs)
	enum GameState { Init,Playing,Over }
} // namespace
