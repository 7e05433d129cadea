namespace Kami
{
    /// <summary>
    /// 色块区域在屏幕上的停靠方向: None 居中, Left 靠左, Right 靠右
    /// </summary>
    public enum KamiGravity
    {
        /// <summary>
        /// None is the first member, so an unset KamiGravity value means centred.
        /// </summary>
        None,
        Left,
        Right,
    }
}
