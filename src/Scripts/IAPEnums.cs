/// <summary>
/// 打开商店的位置
/// </summary>
public enum IAPFrom
{
    other,
    gamepage,
    homepage,
}

/// <summary>
/// 购买发生的页面
/// </summary>
public enum IAPPage
{
    Shop,
    Promotion,
}
