namespace Hawk
{
    /// <summary>
    /// 把解密后的章节文本转换为关卡对象
    /// </summary>
    public delegate object SectionStringToObject(string sectionStr);
}
