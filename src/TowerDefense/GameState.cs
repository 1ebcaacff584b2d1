/*
 * Three game states, Init, Playing and Over, visible only inside this assembly.
 */
namespace TowerDefense
{	
	enum GameState { Init,Playing,Over }
} // namespace
