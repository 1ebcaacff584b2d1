namespace TowerDefense
{	
	/// <summary>Our tower types</summary>
	public enum TowerType { MiniGun, Laser, Rocket, Fire, Lightning, Radio };
} // namespace
