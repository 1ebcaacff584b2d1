namespace TowerDefense{
    /// <summary>
    /// One explosion kind per effect.
    /// </summary>
    public enum ExplosionType { eRocketExp, eLaserExp, eRadioExp, eCarExp, eLightExp};

}
