/*
 * Context for UnLockGameView that carries whether the unlock is temporary, false by default.
 */
using Hawk;

public class UnLockGameContext : BaseContext {
    public bool IsTempUnlock;

    public UnLockGameContext(bool isTempUnlock = false) : base(UIType.UnLockGameView) {
        IsTempUnlock = isTempUnlock;
    }
}
