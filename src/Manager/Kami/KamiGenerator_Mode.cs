namespace Kami
{
    /// <summary>
    /// 关卡编辑器的模式, 与模式下拉框的顺序一致: 编辑模式(涂色), 测试模式(按游戏规则填色并记录步骤)
    /// </summary>
    public enum KamiGenerator_Mode
    {
        Edit = 0,
        Test = 1,
    }
}
