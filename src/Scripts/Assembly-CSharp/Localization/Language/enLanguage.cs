/// <summary>
/// 语言, 名称即字符串表文件名 (localization/bytes/名称)
/// </summary>
public enum enLanguage
{
    system,
    id,
    de,
    en,
    es,
    fr,
    pt,
    ru,
    tr,
    zh,
    zf,
    Arabic,
}
