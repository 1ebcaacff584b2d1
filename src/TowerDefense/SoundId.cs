/*
 * SoundCount comes last, so its value, twelve, equals the number of sound ids.
 */
namespace TowerDefense
{	
	enum SoundId { MinigunShoot, LightingShoot, RocketShoot, FlameShoot, LaserShoot, RadioShoot, 
		TowerInstall, TowerSell, CarExplore, MenuSound, ShowTitle, SnapShot, SoundCount } // Sound ids
} // namespace
