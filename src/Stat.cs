namespace RoboMiner2
{
    /// <summary>
    /// Names for the Robo.Statistics indices, after the labels DialogStats puts beside them.
    /// </summary>
    enum Stat
    {
        DIST_DOWN = Robo.Statistics.STAT_MAXDEPTH,
        SCORE = Robo.Statistics.STAT_DIGGED,
        MONEY = Robo.Statistics.STAT_MONEY,
        DEPTH = Robo.Statistics.STAT_FALLEN,
        BLOCKS_DOWN = Robo.Statistics.STAT_CRUSHED,
        DIAMONDS = Robo.Statistics.STAT_EXPLODED,
        FUEL = Robo.Statistics.STAT_OUTOFENERGY,
    }
}
