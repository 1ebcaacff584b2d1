namespace TowerDefense
{//-----------------------------------------------------------------------------
    // * enumerations, constants...
    public enum eTowerAttackState { eSearchEnemy, eTryToAimEnemy, eFireOnEnemy }
}
