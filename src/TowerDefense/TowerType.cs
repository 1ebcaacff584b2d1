namespace TowerDefense
{	
//-----------------------------------------------------------------------------
// %1 Enumerations (no classes no structs)
	/// <summary>Our tower types</summary>
	public enum TowerType { MiniGun, Laser, Rocket, Fire, Lightning, Radio };
} // namespace
