/// <summary>
/// 金币变化原因
/// </summary>
public enum enCoinChangeType
{
    levelup,
    use_props,
    use_props_half_off,
    shop,
    video,
    mission,
    unlock,
    unlock_section,
    chest,
}

/// <summary>
/// 任务奖励金币的来源任务
/// </summary>
public enum enCoinChangeMissionType
{
    m_daily_levelpass,
    m_daily_timesum,
    m_levelsum,
    m_lvup,
    m_unlock,
}

/// <summary>
/// 经验变化原因
/// </summary>
public enum enXpChangeType
{
    level_complete,
    chest,
}

/// <summary>
/// 游戏解锁方式
/// </summary>
public enum enUnlockGameType
{
    levelup,
    trial,
    buy,
}
