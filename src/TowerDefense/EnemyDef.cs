namespace TowerDefense {
	/// <summary>Main enemy type</summary>
	public enum EnemyType { 
		/// <summary>Regular human</summary>
		Human, 
		/// <summary>Any vehicle</summary>
		Vehicle, 
		/// <summary>Aircraft</summary>
		AirCraft 
	}

	/// <summary>All types of enemies in the game</summary>
	public enum EnemyDef {
		/// <summary>
		/// Infantry entries, grouped first; the enum order groups enemies by kind, so reordering
		/// shifts their underlying integer values.
		/// </summary>
		Soldier,
		YellowSoldier,
		BlueSoldier,

		/// <summary>
		/// Ground vehicles follow the infantry group.
		/// </summary>
		Truck,
		Hummer,
		Buggy,
		Quad,
		SixWheel,
		LightTank,
		HeavyTank,
		Goliath,
		GreenTank,

		/// <summary>
		/// Flying enemies close the list, drones and helicopters before planes.
		/// </summary>
		Drone,
		Helicopter,
		
		Plane,
		BTwo,
		B52 };
} // namespace
