/*
 * Holds the view type that a context was created for; it is set once, in the constructor.
 */
namespace Hawk
{
    /// <summary>
    /// 界面上下文: 记录要显示的界面类型及其参数
    /// </summary>
    public class BaseContext
    {
        public UIType ViewType { get; private set; }

        public BaseContext(UIType viewType)
        {
            ViewType = viewType;
        }
    }
}
