/// <summary>
/// 分享类型, 数值用于分享链接
/// </summary>
public enum enShareType
{
    askfriend,
    levelpass,
    setting,
}
