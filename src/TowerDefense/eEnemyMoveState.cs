/*
 * Three enemy movement states: on the path, dying, or at the base.
 */
namespace TowerDefense {
	public enum eEnemyMoveState { eMoveOnPath, eDying, eBase };}
