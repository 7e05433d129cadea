/// <summary>
/// 由 DialogLogic 按优先级弹出的对话框
/// </summary>
public interface IDiaplayDialog
{
    bool NeedShow();

    bool Show();
}
