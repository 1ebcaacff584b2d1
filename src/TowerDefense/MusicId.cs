namespace TowerDefense
{	
//-----------------------------------------------------------------------------
// %1 Enumerations (no classes no structs)
	enum MusicId { Background } // music id
} // namespace
