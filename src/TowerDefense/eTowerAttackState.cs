/*
 * Three tower attack states: searching for, aiming at, and firing on an enemy.
 */
namespace TowerDefense
{
    public enum eTowerAttackState { eSearchEnemy, eTryToAimEnemy, eFireOnEnemy }
}
