/*
 * Four camera or canvas categories a view can use.
 */
namespace Hawk
{
    /// <summary>
    /// 界面所用的相机/画布类型
    /// </summary>
    public enum CameraType
    {
        Normal,
        Dialog,
        Overlay,
        Pop,
    }
}
