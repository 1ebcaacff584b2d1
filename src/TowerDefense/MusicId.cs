namespace TowerDefense
{	
	enum MusicId { Background } // music id
} // namespace
