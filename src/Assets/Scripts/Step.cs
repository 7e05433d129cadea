/// <summary>
/// Blendoku 关卡生成器的步骤:
/// One 选择格子, Two 选择克隆格子, Three 填充颜色, Four 设置默认显示
/// </summary>
public enum Step
{
    None,
    One,
    Two,
    Three,
    Four
}
